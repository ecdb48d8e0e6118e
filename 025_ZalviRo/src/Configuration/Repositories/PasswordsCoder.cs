/*
 * Turns a SecureString password into a text form that can be stored, and back again, and lets that
 * password manager travel inside XML as a typed element. PasswordsMgr.SetPassword encrypts with
 * AESProvider while _useProtectedData stays false, and with Windows DPAPI otherwise, using fixed
 * entropy and machine scope. GetPassword picks the decoder from the stored text's prefix, so text
 * in either form can be read back. PasswordsMgrSerializer writes the runtime type name as an
 * attribute and the manager's own XML inside a data child. On reading, it recreates that type by
 * reflection and then hands the reader to it.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using ZalviRo.Core.Strings;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Security;
using ZalviRo.Security.Cryptography;
namespace ZalviRo.Configuration.Repositories
{
    public class PasswordsMgr : IPasswordsMgr,IXmlSerializable
    {
        /// <summary>
        /// Chooses the encoding in SetPassword only; GetPassword never reads it and decides by the
        /// stored text itself.
        /// </summary>
        private static bool _useProtectedData = false;


        public PasswordsMgr()
            : this(null)
        {
        }

        /// <summary>
        /// The same entropy goes to both Protect and Unprotect, so text protected with any other
        /// entropy fails to unprotect here.
        /// </summary>
        private byte[] _additionalEntropy = Encoding.UTF8.GetBytes("ZalviRo");

        private DataProtectionScope _dataProtectionScope;
        public PasswordsMgr(string key)
        {
            this.key = key;
            // LocalMachine scope lets any account on the same machine unprotect the value, but not
            // another machine.
            _dataProtectionScope = DataProtectionScope.LocalMachine;
        }
        /// <summary>
        /// Get Encrypted Password
        /// </summary>
        /// <param name="pwd">The Unencrypted Password</param>
        /// <returns>The encrypted password or null</returns>
        public string SetPassword(SecureString pwd)
        {
            // A null password gives a null result, so an absent password round-trips as absent.
            if (pwd == null)
                return null;

            string password = null;
            byte[] cipherTextBytes = null;

            string encryptedPassword = null;
            try
            {
                // The plain copy exists only inside the try, and the finally wipes it and zeroes
                // the UTF-8 bytes even when encryption throws.
                pwd.ToNonSecureString(out password);
                if (_useProtectedData)
                {
                    cipherTextBytes = Encoding.UTF8.GetBytes(password);
                    encryptedPassword = Convert.ToBase64String(ProtectedData.Protect(cipherTextBytes, _additionalEntropy, _dataProtectionScope));
                }
                else
                {
                    encryptedPassword = (new AESProvider()).Encrypt2(password, _cryptoKey);
                }
            }
            finally
            {
                if (password != null)
                    password.Wipe();
                if (cipherTextBytes != null)
                    for (int i = 0; i < cipherTextBytes.Length; i++)
                        cipherTextBytes[i] = 0;
            }
            return encryptedPassword;
        }


        // Key placeholder: supply the real 64-byte key.
        private static String _cryptoKey = System.Text.Encoding.ASCII.GetString(new byte[64]);

        public SecureString GetPassword(string opaque)
        {
            if (opaque == null)
                return null;

            // When this check returns false the result is null rather than an exception, so
            // callers see the same result as for a null input.
            if (!DigitalSignatureChecking.CheckCallerIsSignedByZalviRo(false))
                return null;

            string s = "";
            byte[] cipherTextBytes = null;
            try
            {
                // Text starting with "ENC2 " is passed whole, prefix included, to the AES decoder.
                // Anything else is treated as Base64 DPAPI output, so malformed Base64 throws
                // FormatException.
                if (opaque.StartsWith("ENC2 "))
                {
                    s = (new AESProvider()).Decrypt2(opaque, _cryptoKey);
                }
                else
                {
                    cipherTextBytes = ProtectedData.Unprotect(Convert.FromBase64String(opaque), _additionalEntropy, _dataProtectionScope);
                    s = Encoding.UTF8.GetString(cipherTextBytes);
                }
                return s.ToSecureString(true);
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                s.Wipe();
                if (cipherTextBytes != null)
                    for (int i = 0; i < cipherTextBytes.Length; i++)
                        cipherTextBytes[i] = 0;
            }


        }

        public virtual XmlSchema GetSchema() { return (null); }

        public void ReadXml(XmlReader reader)
        {
        }
        private string key;

        public void WriteXml(XmlWriter writer)
        {
        }

    }


    public class PasswordsMgrSerializer : IXmlSerializable
    {
        public IXmlSerializable PasswordsMgr { get; set; }
        public XmlSchema GetSchema() { return (null); }

        public void ReadXml(XmlReader reader)
        {
            // Acts only when the current element is named after this class; under any other name
            // the reader is left where it is and PasswordsMgr stays unset.
            if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == GetType().Name)
            {
                // The type name comes from the document and is resolved with throwOnError set, so
                // an unresolvable name throws instead of yielding null.
                var type = Type.GetType(reader["type"].ToString(), true);
                // Both interfaces are required because the instance is held here as
                // IXmlSerializable and read back as IPasswordsMgr by RepositoryParameters.
                if (!typeof(IPasswordsMgr).IsAssignableFrom(type) || !typeof(IXmlSerializable).IsAssignableFrom(type))
                    throw new XmlException("Unsupported password manager type (" + type.FullName + ")");
                // Activator needs a public parameterless constructor, which PasswordsMgr has by
                // chaining to its key constructor with null.
                PasswordsMgr = Activator.CreateInstance(type) as IXmlSerializable;
                // Moves past the outer start element so ReadStartElement can consume the data
                // child; the manager then reads its content and ReadEndElement closes data.
                reader.Read();
                reader.ReadStartElement("data");
                PasswordsMgr.ReadXml(reader);
                reader.ReadEndElement();
            }

        }

        public void WriteXml(XmlWriter writer)
        {
            // This full name is what ReadXml passes to Type.GetType, and without an assembly name
            // that lookup searches only the calling assembly and the core library.
            writer.WriteAttributeString("type", PasswordsMgr.GetType().FullName);
            writer.WriteStartElement("data");
            PasswordsMgr.WriteXml(writer);
            writer.WriteEndElement();
        }


    }
}
