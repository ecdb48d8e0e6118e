/*
 * Holds one repository's connection settings and converts them to and from XML with XmlSerializer,
 * the form Repositories keeps in its INI file. The password lives only in a SecureString.
 * Serialization reaches it through SerializedPassword, which asks the attached password manager to
 * encode it on write and decode it on read. ToString produces single-line XML, and FromString
 * parses it back with DTDs prohibited, wrapping XML errors in RepositoryException.
 * GetConnectionStringEx hands the whole object to a builder chosen by target provider.
 */
using ZalviRo.Core.Strings;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;



namespace ZalviRo.Configuration.Repositories
{
    [ComVisible(true)]
    [Guid("1EF5C67B-FC43-414C-ACDD-1A8E1B7F28A4")]
    [ComDefaultInterface(typeof(IRepositoryParameters))]
    [XmlInclude(typeof(PasswordsMgrSerializer))]
    [XmlInclude(typeof(TestExtraData))]
    public class RepositoryParameters : IRepositoryParameters
    {
        //
        // Summary:
        //     This is here to able to create a serializer instance of this class
        [XmlIgnore]
        public IPasswordsMgr PasswordsMgr
        {
            // A view over the serializer wrapper, so PasswordsMgrSerializer must not be null; a
            // value that does not implement both interfaces becomes null through the as casts.
            get { return PasswordsMgrSerializer.PasswordsMgr as IPasswordsMgr; }
            set { PasswordsMgrSerializer.PasswordsMgr = value as IXmlSerializable; }
        }
        public PasswordsMgrSerializer PasswordsMgrSerializer { get; set; }
        public RepositoryParameters()
            : this(null)
        {
        }
        /// <summary>
        /// Every instance starts with a PasswordsMgr built from the given key, so
        /// SerializedPassword has a manager to call even when the XML holds no manager element.
        /// </summary>
        public RepositoryParameters(string key)
        {
            IPasswordsMgr pos = new PasswordsMgr(key);
            PasswordsMgrSerializer = new PasswordsMgrSerializer
            {
                PasswordsMgr = pos as IXmlSerializable,
            };
        }
        public DatabaseType DatabaseType { get; set; }
        public string OdbcDriverVersion { get; set; }
        public string Server { get; set; }
        public string Instance { get; set; }
        public string Database { get; set; }
        public AuthenticationMode AuthenticationMode { get; set; }
        public string ServerSPN { get; set; }
        public string UserID { get; set; }

        /// <summary>
        /// Write-only: null clears the stored password, and any other value is copied into a new
        /// SecureString.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            set
            {
                if (value == null)
                    SecurePassword = null;
                else
                    SecurePassword = value.ToSecureString() ;

            }
        }
        /// <summary>
        /// Leaves s null when no password is set; otherwise fills it with a plain copy that the
        /// caller then owns.
        /// </summary>
        public void GetPassword(ref string s)
        {
            if (SecurePassword == null)
            {
                s = null;
            }
            else
                SecurePassword.ToNonSecureString(out s);
        }

        public string GetPassword()
        {
            string s = null;
            GetPassword(ref s);
            return s; ;

        }
        /// <summary>
        /// The only password field that serialization writes. The getter returns the manager's
        /// encoded text, or null when there is no password. The setter decodes during
        /// deserialization, and if the manager returns null, the password ends up unset.
        /// </summary>
        [XmlElement]
        public string SerializedPassword
        {
            get { return PasswordsMgr.SetPassword(SecurePassword); }
            set
            {
                SecurePassword = PasswordsMgr.GetPassword(value);
            }
        }
        /// <summary>
        /// Accepts a plain-text password from hand-written XML but always reads back null, so
        /// serialized output never contains it. Null or empty input leaves the current password as
        /// it was, and the input string is wiped once it has been copied.
        /// </summary>
        public string ClearPassword
        {
            get { return null; }//do not store clear text password in ser form
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    try
                    {
                        SecurePassword = value.ToSecureString(true);
                    }
                    finally
                    {
                        value.Wipe();
                    }
                }
            }
        }
        private SecureString securePassword = null;
        [XmlIgnore]
        public SecureString SecurePassword
        {
            get
            {
                // Runs on every read of the property, including the read that SerializedPassword's
                // getter makes while serializing.
                DigitalSignatureChecking.CheckCallerIsSignedByZalviRo(true);
                if (securePassword == null) return null;
                return securePassword;
            }
            set
            {
                securePassword = value;
            }
        }
        public DatabaseAccess DatabaseAccess { get; set; }



        public ushort TCPPort { get; set; }
        public string ServerVersion { get; set; }
        public object Extra { get; set; }

        /// <summary>
        /// The default text form is single-line XML, which is what Repositories writes into its INI
        /// entry.
        /// </summary>
        public override string ToString()
        {
            return ToString(true);
        }

        public SecureString GetConnectionStringEx(TargetDataProvider targetDataProvider, GetConnectionStringExOptions options, object extra)
        {
            IBuildConnectionString builder;
            // ODBC, SqlClient and ADO each get their own builder, with ADO using the OLE DB one;
            // any other target throws NotImplementedException before anything is built.
            switch (targetDataProvider)
            {
                case TargetDataProvider.ODBC:
                    builder = new BuildODBCConnectionString { Options = options, Extra = extra };
                    break;
                case TargetDataProvider.SqlClient:
                    builder = new BuildSqlClientConnectionString { Options = options, Extra = extra };
                    break;
                case TargetDataProvider.ADO:
                    builder = new BuildOLEDBConnectionString { Options = options, Extra = extra };
                    break;
                default:
                    throw new NotImplementedException("Unsupported target (" + targetDataProvider.ToString() + ")");

            }
            return builder.BuildConnectionSecureString(this);
        }
        public SecureString GetConnectionString(TargetDataProvider targetDataProvider)
        {
            return GetConnectionStringEx(targetDataProvider, GetConnectionStringExOptions.Zero, null);
        }


        /// <summary>
        /// Serializes with the runtime type, so a derived class writes its own root element. With
        /// removeNewLines every CR and LF is dropped: "&lt;a&gt;\r\n  &lt;b/&gt;" becomes
        /// "&lt;a&gt;  &lt;b/&gt;", and the indentation spaces stay.
        /// </summary>
        public string ToString(bool removeNewLines)
        {

            XmlSerializer ser = new XmlSerializer(GetType());
            StringWriter onStream = new StringWriter();
            ser.Serialize(onStream, this);
            // Now read Result in OnStream
            string s = onStream.ToString();
            if (removeNewLines)
                s = System.Text.RegularExpressions.Regex.Replace(s, @"\n|\r", "");
            return s;
        }
        public static RepositoryParameters FromString(string s)
        {
            // Null, empty or whitespace-only text, which is what a repository with no INI entry
            // reads as, is reported as NoConfigData rather than as an XML error.
            if (string.IsNullOrWhiteSpace(s))
                throw new RepositoryException("The required repository configuration does not exist or is invalid", RepositoryExceptionExceptionEnum.NoConfigData);

            try
            {
                var stringReader = new System.IO.StringReader(s);
                var ser = new System.Xml.Serialization.XmlSerializer(typeof(RepositoryParameters));
                // DTD processing is prohibited and no resolver is set, so the input cannot pull in
                // external entities or documents.
                var xmlReader = XmlReader.Create(stringReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
                return (RepositoryParameters)ser.Deserialize(xmlReader);

            }
            catch (InvalidOperationException exp) when (exp.InnerException is XmlException)
            {
                throw new RepositoryException("Invalid XML", exp, RepositoryExceptionExceptionEnum.Generic);
            }
            catch (XmlException exp)
            {
                throw new RepositoryException("Invalid XML", exp, RepositoryExceptionExceptionEnum.Generic);




            }
        }
    }
    /// <summary>
    /// Minimal type registered through XmlInclude, so it can be carried in Extra and serialized
    /// with it.
    /// </summary>
    public class TestExtraData
    {
        public int MyProperty { get; set; }
    }

}
