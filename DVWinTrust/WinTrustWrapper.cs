using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using ZalviRo.Security.Cryptography.Pkcs;

namespace DVWinTrust
{
	/// <summary>
	/// Reads the time at which a file was signed from its Authenticode signature: the signing time
	/// of the timestamp countersignature, else the signer's own signing time.
	/// </summary>
	public class WinTrustWrapper : IDisposable
	{
		private const string SigningTimeOid = "1.2.840.113549.1.9.5";

		/// <summary>
		/// Throws when the file is not signed or its signature holds no signing time.
		/// </summary>
		public void GetDateTimeSignature(string file, ref DateTime dateTimeSignature)
		{
			SignedCms signedCms = Signature.GetSignatureInfos(file);
			if (signedCms == null || signedCms.SignerInfos.Count == 0)
				throw new CryptographicException("The file is not signed: " + file);
			SignerInfo signer = signedCms.SignerInfos[0];
			foreach (SignerInfo counterSigner in signer.CounterSignerInfos)
			{
				if (tryGetSigningTime(counterSigner, ref dateTimeSignature))
					return;
			}
			if (!tryGetSigningTime(signer, ref dateTimeSignature))
				throw new CryptographicException("The signature holds no signing time: " + file);
		}

		private static bool tryGetSigningTime(SignerInfo signerInfo, ref DateTime dateTimeSignature)
		{
			foreach (CryptographicAttributeObject attribute in signerInfo.SignedAttributes)
			{
				if (attribute.Oid.Value == SigningTimeOid && attribute.Values.Count > 0)
				{
					dateTimeSignature = new Pkcs9SigningTime(attribute.Values[0].RawData).SigningTime;
					return true;
				}
			}
			return false;
		}

		public void Dispose()
		{
		}
	}
}
