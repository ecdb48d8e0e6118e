using System;

namespace ZalviRo.Data.Ddi.Unsafe
{
    public partial class Helpers
    {
        /// <summary>
        /// Runs once before any member of Helpers is used, so m_st_key is set before
        /// VerifySignature reads it.
        /// </summary>
        static Helpers()
        {
            byte[] st_key = new byte[]
            {
                0x00 // placeholder for the public key of the expected signing certificate
            };

            m_st_key = st_key;
        }

        internal static byte[] m_st_key;


        /// <summary>
        /// Throws unless the file at A.Location carries a signing certificate whose public key
        /// equals m_st_key byte for byte, and a signature that holds for the file's content.
        /// </summary>
        internal static void VerifySignature(System.Reflection.Assembly A)
        {
            System.Security.Cryptography.X509Certificates.X509Certificate Cs = null;

            string Es = null;

            {
                Es = null;

                System.Exception Ee = null;
                Cs = null;
                    
                Es = string.Empty;

                try
                {
                    // Throws if the file is unsigned or cannot be read; the catch below keeps that
                    // message for the thrown exception.
                    Cs = System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromSignedFile(A.Location);
                    if (!ZalviRo.ggotools.Arrays.Helper.ArraysEqual(Cs.GetPublicKey(), m_st_key)
                        || ZalviRo.Security.Cryptography.Pkcs.Signature.CheckSignature(A.Location, true) != 0)
                    {
                        // A key mismatch, or a file changed since signing, is signalled only by
                        // clearing Cs, so the null check below throws.
                        Cs = null;
                    }
                }
                catch (System.Exception ex)
                {
                    Ee = ex;
                    Es = Ee.Message;
                }

                if (Es != string.Empty)
                {
                    Es = Es + System.Environment.NewLine;
                }

                // A failure with message M gives "M" + newline + "invalid signature."; a plain
                // mismatch gives just "invalid signature.".
                Es = Es + "invalid signature.";


                if (null == Cs)
                {
                    throw new System.Exception(Es);
                }
            }
        }
    }
}
