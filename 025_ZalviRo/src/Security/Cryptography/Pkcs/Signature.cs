using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;

namespace ZalviRo.Security.Cryptography.Pkcs
{
    /// <summary>
    /// Authenticode signature of a PE file (exe, dll), read from the file's certificate table.
    /// </summary>
    public static class Signature
    {
        private const int WIN_CERT_TYPE_PKCS_SIGNED_DATA = 2;

        /// <summary>
        /// The PKCS#7 signature embedded in the file, or null when the file carries none.
        /// </summary>
        public static SignedCms GetSignatureInfos(string filePath)
        {
            byte[] file = File.ReadAllBytes(filePath);
            int certTableOffset, certTableSize, securityEntryOffset, checksumOffset;
            if (!readSecurityDirectory(file, out checksumOffset, out securityEntryOffset, out certTableOffset, out certTableSize) || certTableSize < 8)
                return null;
            int length = BitConverter.ToInt32(file, certTableOffset);
            int certificateType = BitConverter.ToUInt16(file, certTableOffset + 6);
            if (certificateType != WIN_CERT_TYPE_PKCS_SIGNED_DATA || length <= 8 || certTableOffset + length > file.Length)
                return null;
            var signedCms = new SignedCms();
            signedCms.Decode(file.Skip(certTableOffset + 8).Take(length - 8).ToArray());
            return signedCms;
        }

        /// <summary>
        /// 0 when the file is signed, its signature and (unless verifySignatureOnly) the signer's
        /// certificate chain are valid, and the signed digest is that of the file; otherwise a
        /// non-zero code: 1 not signed, 2 signature or chain invalid, 3 file changed since signing.
        /// </summary>
        public static int CheckSignature(string filePath, bool verifySignatureOnly)
        {
            SignedCms signedCms = GetSignatureInfos(filePath);
            if (signedCms == null)
                return 1;
            try
            {
                signedCms.CheckSignature(verifySignatureOnly);
            }
            catch (CryptographicException)
            {
                return 2;
            }
            string digestOid = signedCms.SignerInfos[0].DigestAlgorithm.Value;
            byte[] digest = authenticodeDigest(File.ReadAllBytes(filePath), HashAlgorithm.Create(new Oid(digestOid).FriendlyName));
            byte[] content = signedCms.ContentInfo.Content;
            // The file digest is the last field of the signed SpcIndirectDataContent.
            bool same = content.Length >= digest.Length && content.Skip(content.Length - digest.Length).SequenceEqual(digest);
            return same ? 0 : 3;
        }

        /// <summary>
        /// The Authenticode hash: the whole file up to the certificate table, without the checksum
        /// and the security directory entry.
        /// </summary>
        private static byte[] authenticodeDigest(byte[] file, HashAlgorithm hash)
        {
            int certTableOffset, certTableSize, securityEntryOffset, checksumOffset;
            readSecurityDirectory(file, out checksumOffset, out securityEntryOffset, out certTableOffset, out certTableSize);
            int end = certTableOffset > 0 ? certTableOffset : file.Length;
            hash.TransformBlock(file, 0, checksumOffset, null, 0);
            hash.TransformBlock(file, checksumOffset + 4, securityEntryOffset - checksumOffset - 4, null, 0);
            hash.TransformFinalBlock(file, securityEntryOffset + 8, end - securityEntryOffset - 8);
            return hash.Hash;
        }

        private static bool readSecurityDirectory(byte[] file, out int checksumOffset, out int securityEntryOffset, out int certTableOffset, out int certTableSize)
        {
            checksumOffset = securityEntryOffset = certTableOffset = certTableSize = 0;
            if (file.Length < 0x40 || file[0] != 'M' || file[1] != 'Z')
                return false;
            int pe = BitConverter.ToInt32(file, 0x3C);
            if (pe < 0 || pe + 24 > file.Length || BitConverter.ToUInt32(file, pe) != 0x00004550)
                return false;
            int optionalHeader = pe + 24;
            bool pe32Plus = BitConverter.ToUInt16(file, optionalHeader) == 0x20B;
            checksumOffset = optionalHeader + 64;
            securityEntryOffset = optionalHeader + (pe32Plus ? 112 : 96) + 4 * 8;
            if (securityEntryOffset + 8 > file.Length)
                return false;
            certTableOffset = BitConverter.ToInt32(file, securityEntryOffset);
            certTableSize = BitConverter.ToInt32(file, securityEntryOffset + 4);
            return certTableOffset > 0 && certTableOffset + certTableSize <= file.Length;
        }
    }
}
