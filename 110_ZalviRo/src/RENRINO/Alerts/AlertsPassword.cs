/*
 * Turns a stored encrypted alert password into a SecureString. It tries a user-bound decryption
 * first and falls back to a fixed key and IV.
 */
using System;
using ZalviRo.Core.Strings;
using ZalviRo.Security.Cryptography;

namespace ZalviRo.RENRINO.Alerts;

internal class AlertsPassword
{
    public static System.Security.SecureString? Decrypt(string encryptedAlertPassword, string userId)
    {
        // Null, empty or whitespace input yields null instead of throwing.
        if (string.IsNullOrWhiteSpace(encryptedAlertPassword))
            return null;
        string szUnprotectedAlertPassword = null;
        try
        {
            var engine2 = new AESProvider();
            szUnprotectedAlertPassword = engine2.Decrypt2(encryptedAlertPassword, userId);
            // A null result from Decrypt2 selects the fallback with the static key and IV.
            if (szUnprotectedAlertPassword is null)
            {
                engine2.Initialize(Convert.FromBase64String(_szCryptKey2),
                    Convert.FromBase64String(_szCryptIV2));
                szUnprotectedAlertPassword = engine2.Decrypt(encryptedAlertPassword);
            }
            return szUnprotectedAlertPassword.ToSecureString(false);
        }
        finally
        {
            // The plain-text copy is wiped whether decryption succeeds or throws.
            szUnprotectedAlertPassword?.Wipe(default(WipeBehavior));
        }
    }

    private static string _szCryptKey2 = "<BASE64_AES_KEY_PLACEHOLDER>";
    private static string _szCryptIV2 = "<BASE64_AES_IV_PLACEHOLDER>";
}
