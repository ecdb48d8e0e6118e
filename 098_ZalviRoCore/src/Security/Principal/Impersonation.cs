/*
 * Logs on a Windows account and impersonates it, and carries the settings for doing so. Helper
 * calls LogonUser and DuplicateToken through P/Invoke and returns a WindowsImpersonationContext.
 * ImpersonateUser splits user strings into user and domain and packs them into
 * ImpersonateUserParameters, which ImpersonateEx hands to Helper; it wraps the returned context in
 * an ImpersonatedUser, whose Dispose or RevertToSelf undoes the impersonation.
 * ImpersonateUserParameters keeps the password as a SecureString and round-trips through XML,
 * where the password appears only as EncryptedPassword, produced by an IEncryptDecryptPassword
 * loaded from a stored assembly path and class name. Temporary plaintext copies of passwords are
 * wiped in finally blocks.
 */
using System;
using System.Text.RegularExpressions;
using System.Security;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using System.Xml;
using ZalviRo.Core.Strings;
using ZalviRo.Core.Exceptions;
using ZalviRo.Core.IO;


namespace ZalviRo.Core.Security.Principal
{

    /// <summary>
    /// Win32 logon and token calls plus queries about the identity of the current process.
    /// </summary>
    public static class Helper
    {
        #region C++ import parameters
        /// <summary>
        /// Passed to DuplicateToken as an int, so the declaration order fixes the values:
        /// SecurityAnonymous is 0 and SecurityDelegation is 3.
        /// </summary>
        public enum SECURITY_IMPERSONATION_LEVEL
        {
            SecurityAnonymous,
            SecurityIdentification,
            SecurityImpersonation,
            SecurityDelegation
        }
        /// <summary>
        /// Lets LogonUser use the system's default logon provider.
        /// </summary>
        private const int LOGON32_PROVIDER_DEFAULT = 0;

        public const int LOGON32_LOGON_NETWORK = 3;
        public const int LOGON32_LOGON_INTERACTIVE = 2;
        /// <summary>
        /// Default logon type of ImpersonateUser. With this type, the resulting token keeps the
        /// caller's local identity and uses the supplied credentials only for outbound network
        /// connections.
        /// </summary>
        public const int LOGON32_LOGON_NEW_CREDENTIALS = 9;
        #endregion C++ import parameters


        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why logon failed. The token written
        /// to phToken must be released with CloseHandle.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LogonUser(string pszUsername, string pszDomain,
                    string pszPassword, int dwLogonType, int dwLogonProvider,
                    ref IntPtr phToken);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public extern static bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Produces an impersonation token at the requested level from a primary logon token; the
        /// copy also needs CloseHandle.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        public extern static bool DuplicateToken(IntPtr ExistingTokenHandle, int SECURITY_IMPERSONATION_LEVEL, ref IntPtr DuplicateTokenHandle);


        /// <summary>
        /// Impersonate a user
        /// </summary>
        /// <param name="sUsername">username</param>
        /// <param name="sDomain">The domain. If null or empty string, the local machine name will be used</param>
        /// <param name="sPassword">The password</param>
        /// <exception cref="ZalviRo.Core.Exceptions.Win32Exception">Logon Failed - (from execpetion Native Win32ErrorCode property holds the extended error)</exception>
        /// <returns></returns>
        public static WindowsImpersonationContext ImpersonateUser(string sUsername, 
            string sDomain, string sPassword, int logonType = LOGON32_LOGON_NEW_CREDENTIALS, 
            SECURITY_IMPERSONATION_LEVEL securityImpersonationLevel = SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation)
        {
            // Both handles start at zero, so the finally block closes only handles that were
            // actually obtained.
            IntPtr tokenHandle = new IntPtr(0);
            IntPtr token = new IntPtr(0);
            tokenHandle = IntPtr.Zero;
            token = IntPtr.Zero;

            if (string.IsNullOrWhiteSpace(sDomain))
                sDomain = System.Environment.MachineName;

            try
            {
                // Call LogonUser to obtain a handle to an access token.
                bool returnValue = LogonUser(sUsername, sDomain, sPassword,
                                    logonType, LOGON32_PROVIDER_DEFAULT,
                                    ref tokenHandle);
                // The Win32Exception from ZalviRo.Core.Exceptions carries the error code LogonUser
                // left behind.
                if (false == returnValue)
                    throw new Win32Exception(Marshal.GetLastWin32Error());

                if (false == DuplicateToken(tokenHandle, (int)securityImpersonationLevel, ref token))
                {
                    // The error is read before CloseHandle, because that call can overwrite the
                    // last Win32 error.
                    int error = Marshal.GetLastWin32Error();
                    CloseHandle(tokenHandle);	//close access token
                    // Zeroing the handle keeps the finally block from closing it a second time.
                    tokenHandle = IntPtr.Zero;
                    throw new Win32Exception(error);
                }
                // WindowsIdentity duplicates the token it is given, so closing token in the
                // finally block does not end the impersonation that Impersonate starts.
                WindowsIdentity windowsIdentity = new WindowsIdentity(token);	// Create new access token from duplicated token
                return windowsIdentity.Impersonate();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and on failure, releasing both native handles; the returned
                // context keeps its own copy.
                if (tokenHandle != IntPtr.Zero)
                    CloseHandle(tokenHandle);
                if (token != IntPtr.Zero)
                    CloseHandle(token);
            }
        }


        /// <summary>
        /// Uses the default logon type and impersonation level, and wipes the temporary plaintext
        /// copy even if logon throws.
        /// </summary>
        public static WindowsImpersonationContext ImpersonateUser(string username, string domain, SecureString password)
        {
            string clearText = password.ToNonSecureString();
            try
            {
                return ImpersonateUser(username, domain, clearText);
            }
            finally
            {
                clearText.Wipe();
            }
        }

        /// <summary>
        /// Check if we are running under the specified well-known SID
        /// </summary>
        /// <param name="sidType"></param>
        /// <returns></returns>
        public static bool IsRunningUnderWellKnownSID(WellKnownSidType sidType)
        {
            // Compares SID strings. For example, under LocalSystem the current user's SID and the
            // SID built for LocalSystemSid are both the same string, so the result is true.
            string myUserSID = WindowsIdentity.GetCurrent().User.ToString();         // User.ToString() returns the SID
            string sidLocalSystem = new SecurityIdentifier (sidType, null).ToString();
            return (myUserSID == sidLocalSystem);
        }


        /// <summary>
        /// Check if the user logged in to Windows is a real (logical) user (not system, network service, local service or anonymous)
        /// </summary>
        /// <param name="wi"></param>
        /// <returns></returns>
        public static bool IsRealUser(WindowsIdentity wi)
        {
            // A null identity means the identity of the current process.
            if (wi == null)
                wi = WindowsIdentity.GetCurrent();

            // System and anonymous identities are rejected before the user SID is examined.
            if (wi.IsSystem || wi.IsAnonymous)
                return false;

            // An identity without a user SID cannot be a real user.
            if (wi.User == null)
                return false;

            // Service accounts are excluded by SID; any other identity that passed the earlier
            // checks counts as a real user.
            if (wi.User.IsWellKnown(WellKnownSidType.LocalSystemSid) ||
                wi.User.IsWellKnown(WellKnownSidType.NetworkServiceSid) ||
                wi.User.IsWellKnown(WellKnownSidType.LocalServiceSid))
                    return false;

            return true;
        }


        /// <summary>
        /// Get the name of the current user
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentUserName()
        {
            return WindowsIdentity.GetCurrent().Name;
        }

    }

    /// <summary>
    /// An impersonated user. Disposing it reverts the impersonation.
    /// </summary>
    [ComVisible(true),
    Guid("92BD6BA8-05E4-46E8-B463-DC6CD546A983"),
    ComDefaultInterface(typeof(IImpersonatedUser))]
    public class ImpersonatedUser : IImpersonatedUser, IDisposable
    {
        /// <summary>
        /// Makes Dispose idempotent; only the first call attempts a revert.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Null after a revert, which is what IsImpersonated reports.
        /// </summary>
        internal WindowsImpersonationContext ImpersonationContext { get; set; }

        internal ImpersonatedUser(WindowsImpersonationContext impersonationContext)
        {
            ImpersonationContext = impersonationContext;
        }

        public bool IsImpersonated
        {
            get
            {
                return (ImpersonationContext != null);
            }
        }

        /// <summary>
        /// Undo restores the thread's previous identity, then the context is disposed and cleared.
        /// Later calls, including the one from Dispose, therefore do nothing.
        /// </summary>
        public void RevertToSelf()
        {
            if (ImpersonationContext != null)
            {
                ImpersonationContext.Undo();
                ImpersonationContext.Dispose();
                ImpersonationContext = null;
            }
        }

        /// <summary>
        /// Exceptions from the revert are swallowed so disposal never throws. A direct RevertToSelf
        /// call does propagate them.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                try
                {
                    RevertToSelf();
                }
                catch (Exception)
                {
                }
            }
        }
    }

    /// <see cref="ImpersonateUserParameters"/>
    [ComVisible(true),
    Guid("368088CF-8E5C-4471-827A-70037FF9C028"),
    ComDefaultInterface(typeof(IImpersonateUserParameters))]
    public class ImpersonateUserParameters : IImpersonateUserParameters, IDisposable
    {
        /// <summary>
        /// Only the user part; a domain embedded in the assigned value is moved into Domain by the
        /// User setter.
        /// </summary>
        private string _user;
        /// <summary>
        /// Replaced by SecurePassword, SetPassword and the EncryptedPassword setter. It is cleared
        /// and disposed only when DisposePassword is true.
        /// </summary>
        private SecureString _password;

        /// <summary>
        /// Set to true in order to dispose the secure password when the object is disposed
        /// </summary>
        public bool DisposePassword { get; set; }

        #region constructors

        /// <summary>
        /// Creates an ImpersonateUserParameters instance with new-credentials logon, impersonation level,
        /// empty user, empty password, empty domain and the default password encryptor.
        /// </summary>
        public ImpersonateUserParameters ()
        {
            LogonType = Security.Principal.LogonType.LOGON32_LOGON_NEW_CREDENTIALS;
            SecurityImpersonationLevel = Security.Principal.SecurityImpersonationLevel.SecurityImpersonation;
            // Goes through the User setter; an empty string does not split, so _user becomes empty
            // and Domain is untouched until the next line.
            User = string.Empty;
            SetPassword(string.Empty, true);
            Domain = string.Empty;
            // Going through the setter records this assembly's path and the EncryptDecryptPassword
            // class name. Its final step reads Extra through GetEncryptEncryptPassword, which
            // loads and creates the default encryptor during construction.
            EncryptEncryptPassword = null;
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        /// <see cref="Dispose"/>
        ~ImpersonateUserParameters()
        {
            // Disposes the password only if DisposePassword is true; otherwise the finalizer
            // leaves it alone.
            Dispose();
        }
        #endregion

        #region IEncryptDecryptPassword

        /// <summary>
        /// File passed to Assembly.LoadFrom when the encryptor is created; it is written to and
        /// read from the XML.
        /// </summary>
        public string EncryptEncryptPasswordAssemblyPath { get; set; }

        /// <summary>
        /// Full type name created from that assembly and compared case-insensitively with the
        /// cached instance's type to decide whether to reload.
        /// </summary>
        public string EncryptEncryptPasswordClass { get; set; }

        public string EncryptEncryptPasswordExtra 
        { 
            get
            {
                return _encryptEncryptPasswordExtra;
            }
            set
            {
                _encryptEncryptPasswordExtra = value;
                // Pushes the value onto the current encryptor, loading it first if needed, so
                // encryption immediately uses the new entropy text.
                GetEncryptEncryptPassword().Extra = _encryptEncryptPasswordExtra;
            }
        }

        [XmlIgnore]
        public IEncryptDecryptPassword EncryptEncryptPassword
        {
            get
            {
                return GetEncryptEncryptPassword();
            }
            set
            {
                _encryptEncryptPassword = value;
                if (value == null)
                {
                    // If set to null reset to the default value, which is EncryptDecryptPassword
                    EncryptEncryptPasswordAssemblyPath = Assembly.GetExecutingAssembly().Location;
                    EncryptEncryptPasswordClass = typeof(EncryptDecryptPassword).FullName;
                }
                else
                {
                    EncryptEncryptPasswordAssemblyPath = _encryptEncryptPassword.GetAssembly().Location;
                    EncryptEncryptPasswordClass = EncryptEncryptPassword.GetType().FullName;
                }

                // A stored Extra is pushed onto the new encryptor. Otherwise, the next line adopts
                // the encryptor's own Extra, so both end up equal.
                if (EncryptEncryptPasswordExtra != null)
                    EncryptEncryptPassword.Extra = EncryptEncryptPasswordExtra;

                EncryptEncryptPasswordExtra = EncryptEncryptPassword.Extra;
            }
        }

        /// <summary>
        /// Lazily creates the encryptor. It reloads when none exists or when the cached instance's
        /// class name differs from EncryptEncryptPasswordClass, for example after XML sets a
        /// different class. A type that does not implement IEncryptDecryptPassword yields null
        /// through the as cast.
        /// </summary>
        private IEncryptDecryptPassword GetEncryptEncryptPassword()
        {
            if (_encryptEncryptPassword == null ||
                !string.Equals(_encryptEncryptPassword.GetType().FullName, EncryptEncryptPasswordClass, StringComparison.OrdinalIgnoreCase))
            {
                Assembly assembly = Assembly.LoadFrom(EncryptEncryptPasswordAssemblyPath);
                // CreateInstance is called with ignoreCase true, matching the case-insensitive
                // comparison above.
                _encryptEncryptPassword = assembly.CreateInstance(EncryptEncryptPasswordClass, true) as IEncryptDecryptPassword;
                if (_encryptEncryptPassword != null && _encryptEncryptPasswordExtra != null)
                    _encryptEncryptPassword.Extra = _encryptEncryptPasswordExtra;
            }
            return _encryptEncryptPassword;
        }

        private IEncryptDecryptPassword _encryptEncryptPassword;

        private string _encryptEncryptPasswordExtra;

        #endregion


        /// <summary>
        /// Decryption uses whatever encryptor is configured when this setter runs. During
        /// deserialization, the path, class and Extra must already hold their final values, or the
        /// wrong encryptor or entropy is used.
        /// </summary>
        public string EncryptedPassword { 
            get
            {
                // Encrypts SecurePassword again on every read. A value written by one reader can
                // only be read back with the same encryptor, Extra and scope.
                return GetEncryptEncryptPassword().Encrypt(SecurePassword);
            }

            set
            {
                SecurePassword = GetEncryptEncryptPassword().Decrypt(value);
            }
        }

        /// <summary>
        /// The user that will be impersonated. If written in a format of [domain + "\\"]username or username[ + "@"]domain,
        /// then the username will be parsed into the <see cref= "User"/> and domain into <see cref="Domain"/>.
        /// </summary>
        /// <remarks>
        /// Set the Domain property to null or empty string to use the local machine
        /// </remarks>
        public string User
        {
            get
            {
                return _user;
            }
            set
            {
                // Splits on the backslash first; only the first two parts are used. For example,
                // "DOM\bob" gives Domain "DOM" and user "bob", and "a\b\c" gives Domain "a" and
                // user "b". A null value throws at Split.
                string[] usrDom = value.Split(new char[] { '\\' });
                if (usrDom.Length > 1)
                {
                    Domain = usrDom[0];
                    _user = usrDom[1];
                    return;
                }

                usrDom = value.Split(new char[] { '@' });
                if (usrDom.Length > 1)
                {
                    Domain = usrDom[1];
                    _user = usrDom[0];
                    return;
                }
                _user = value;
            }
        }


        /// <summary>
        /// <see cref="ZalviRo.Core.Security.Principal.LogonType"/>
        /// </summary>
        public LogonType LogonType { get; set; }

        /// <summary>
        /// <see cref="ZalviRo.Core.Security.Principal.SecurityImpersonationLevel"/>
        /// </summary>
        public SecurityImpersonationLevel SecurityImpersonationLevel { get; set; }

        /// <summary>
        /// Same as <see cref="Password"/> but in <see cref="SecureString"/>. This property's type is not supported in COM
        /// </summary>
        /// <seealso cref="Password"/>
        [XmlIgnore]
        public SecureString SecurePassword
        {
            get
            {
                return _password;
            }

            set
            {
                // Stores the reference as given. Dispose may later clear and dispose that same
                // instance when DisposePassword is true.
                _password = value;
            }
        }

        /// <summary>
        /// The domain of the user to impersonate. Leave empty or set to null to use the local machine
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// Sets the <see cref="LogonType"/> property from a string.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="throwOnInvalidOption"></param>
        public void SetLogonType(string s, bool throwOnInvalidOption = true)
        {
            // Parses s through ToEnum, with LOGON32_LOGON_NEW_CREDENTIALS as the defaultVal
            // argument.
            LogonType = LogonType.LOGON32_LOGON_NEW_CREDENTIALS.FromString(s, throwOnInvalidOption);
        }

        public void SetSecurityImpersonationLevel(string s, bool throwOnInvalidOption = true)
        {
            // Same as SetLogonType, with SecurityImpersonation as the defaultVal argument.
            SecurityImpersonationLevel = SecurityImpersonationLevel.SecurityImpersonation.FromString(s, throwOnInvalidOption);
        }

        [XmlIgnore]
        public string Password
        {
            // Each read builds a new plaintext string from the SecureString; ImpersonateEx wipes
            // its copy after use.
            get
            {
                if (_password == null)
                    return null;
                return _password.ToNonSecureString();
            }
        }

        public void SetPassword(string pwd, bool wipePwd = true)
        {
            // Clears the old SecureString before replacing it, so any other holder of that
            // instance sees it emptied.
            if (_password != null)
                _password.Clear();
            if (pwd == null)
            {
                _password = null;
                return;
            }

            // With wipePwd true, the source string is handed to ToSecureString for wiping as well
            // as copying.
            _password = pwd.ToSecureString(wipePwd);
        }

        /// <summary>
        /// Serializes the parameters to an XML string without new lines.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return ToString(true);
        }

        private bool _disposed;
        /// <see cref="DisposePassword"/>
        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                // Nothing is released unless DisposePassword is set, so a caller that shares the
                // SecureString can keep using it.
                if (DisposePassword && _password != null)
                {
                    try
                    {
                        // SecureString.Clear throws on a read-only instance, so it is skipped
                        // then. Any failure from Clear or Dispose is swallowed.
                        if (!_password.IsReadOnly())
                            _password.Clear();
                        _password.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                    _password = null;
                }
            }
        }


        public string ToString(bool removeNewLines)
        {
            // XmlSerializer writes the public read/write properties not marked XmlIgnore. The
            // password therefore leaves only as EncryptedPassword, and reading that property runs
            // the encryptor.
            XmlSerializer x = new XmlSerializer(this.GetType());
            StringWriter w = new StringWriter();
            x.Serialize(w, this);
            string s = w.ToString();
            if (removeNewLines)
                s = Regex.Replace(s, @"\n|\r", "");
            return s;
        }

        public static ImpersonateUserParameters FromString(string xml, bool throwOnError = true)
        {
            // A null, empty or whitespace input either throws with FromStringNullOrEmptyString or
            // returns null, depending on throwOnError.
            if (string.IsNullOrWhiteSpace(xml))
            {
                if (throwOnError)
                    throw new ImpersonateUserParametersException("Can't serialize the provided xml string to a new ImpersonateUserParameters", ImpersonateUserParametersExceptionEnum.FromStringNullOrEmptyString);
                return null;
            }
        
            try
            {
                StringReader stringReader = new StringReader(xml);
                XmlSerializer x = new XmlSerializer(typeof(ImpersonateUserParameters));

                // Deserializing runs the constructor defaults and then the property setters,
                // including the EncryptedPassword setter, which decrypts into SecurePassword.
                return (ImpersonateUserParameters)x.Deserialize(stringReader);
            }
            catch (XmlException ex)
            {
                if (throwOnError)
                    throw new ImpersonateUserParametersException("Can't serialize the provided xml string to a new ImpersonateUserParameters: Invalid XML", ex, ImpersonateUserParametersExceptionEnum.InvalidXml);
                return null;
            }
            catch (InvalidOperationException ex)
            {
                if (throwOnError)
                    throw new ImpersonateUserParametersException("Can't serialize the provided xml string to a new ImpersonateUserParameters: Invalid XML", ex, ImpersonateUserParametersExceptionEnum.InvalidXml);
                return null;
            }
        }
    }

    /// <see cref="ImpersonateUserParameters"/>
    public class ImpersonateUserParametersException : Exception<ImpersonateUserParametersExceptionEnum>
    {
        /// <summary>
        /// The overloads without a type argument use Generic as the category.
        /// </summary>
        public ImpersonateUserParametersException(string msg, ImpersonateUserParametersExceptionEnum type) :
            base(msg, null, type) { }
        public ImpersonateUserParametersException(string msg) :
            base(msg, null, ImpersonateUserParametersExceptionEnum.Generic) { }

        public ImpersonateUserParametersException(string msg, Exception innerException, ImpersonateUserParametersExceptionEnum type) :
            base(msg, innerException, type) { }
        public ImpersonateUserParametersException(string msg, Exception innerException) :
            base(msg, innerException, ImpersonateUserParametersExceptionEnum.Generic) { }
    }


    /// <see cref="ImpersonateUserParameters"/>
    [ComVisible(true),
    Guid("274B60B4-7325-44EC-A54E-0E7F95CB0D96"),
    ComDefaultInterface(typeof(IImpersonateUser))]
    public class ImpersonateUser : ImpersonateUserBase, IImpersonateUser
    {

        /// <summary>
        /// Impersonates a user. If the user is in the form: domain\\username or username@domain, they will be stripped out and used to
        /// determine the domain
        /// </summary>
        /// <param name="user"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public IImpersonatedUser Impersonate(string user, string password)
        {
            // Splits domain from user like the User setter, except that no domain falls back to
            // the machine name. For example, "bob" on PC1 gives domain "PC1".
            try
            {
                string domain;
                string[] usrDom = user.Split(new char[] { '\\' });
                if (usrDom.Length > 1)
                {
                    domain = usrDom[0];
                    user = usrDom[1];
                }
                else
                {
                    usrDom = user.Split(new char[] { '@' });
                    if (usrDom.Length > 1)
                    {
                        domain = usrDom[1];
                        user = usrDom[0];
                    }
                    else
                    {
                        domain = System.Environment.MachineName;
                    }
                }

                return Impersonate2(user, domain, password);
            }
            finally
            {
                // The plaintext password is wiped whether impersonation succeeds or throws.
                password.Wipe();
            }
        }

        /// <summary>
        /// <see cref="IImpersonateUser.Impersonate(String, SecureString)"/>
        /// </summary>
        /// <param name="user"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public IImpersonatedUser Impersonate(string user, SecureString password)
        {
            string clearText = null;
            try
            {
                // A null SecureString passes null on, instead of throwing here.
                clearText = password == null ? null : password.ToNonSecureString();
                return Impersonate(user, clearText);
            }
            finally
            {
                if (clearText != null)
                    clearText.Wipe();
            }
        }

        /// <summary>
        /// Impersonates a user. 
        /// </summary>
        /// <param name="user">user name without domain</param>
        /// <param name="domain">The domain string. If empty string or null, the local machine domain will be used.</param>
        /// <param name="password"></param>
        /// <returns></returns>
        public IImpersonatedUser Impersonate2(string user, string domain, string password)
        {
            // The initializer sets Domain before User. If user still contains a separator, the
            // domain parsed by the User setter replaces the domain argument.
            return ImpersonateEx(new ImpersonateUserParameters()
            {
                Domain = domain,
                User = user,
                SecurePassword = password.ToSecureString(true)
            });
        }

        /// <summary>
        /// <see cref="IImpersonateUser.Impersonate(String, String, SecureString)"/>
        /// </summary>
        /// <param name="user"></param>
        /// <param name="domain"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public IImpersonatedUser Impersonate2(string user, string domain, SecureString password)
        {
            string clearText = null;
            try
            {
                clearText = password == null ? null : password.ToNonSecureString();
                return Impersonate2(user, domain, clearText);
            }
            finally
            {
                if (clearText != null)
                    clearText.Wipe();
            }
        }

        /// <summary>
        /// See <see cref="ImpersonateUserParameters"/>
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public IImpersonatedUser ImpersonateEx(IImpersonateUserParameters parameters)
        {
            // Password creates a fresh plaintext copy, which the finally block wipes whatever the
            // outcome.
            string clearText = parameters.Password;
            try
            {
                // Both casts convert by numeric value, so the values of LogonType and
                // SecurityImpersonationLevel must equal the matching Win32 constants and Helper
                // enum members.
                WindowsImpersonationContext winImpersonationContext =
                    Helper.ImpersonateUser(parameters.User, parameters.Domain, clearText,
                                            (int)parameters.LogonType, (Helper.SECURITY_IMPERSONATION_LEVEL)parameters.SecurityImpersonationLevel);
                // The caller owns the returned object; disposing it reverts the impersonation.
                return new ImpersonatedUser(winImpersonationContext);
            }
            finally
            {
                clearText.Wipe();
            }
        }

    }

    /// <see cref="IImpersonateUser"/>
    public class ImpersonateUserBase : IImpersonateUserBase
    {
        protected WindowsImpersonationContext ImpersonationContext { get; set; }

        /// <summary>
        /// Impersonates the given Windows identity.
        /// </summary>
        /// <param name="wi"></param>
        /// <returns></returns>
        public IImpersonatedUser Impersonate(WindowsIdentity wi)
        {
            // Starts impersonating an existing identity without a logon. A null wi throws, and
            // disposing the returned object reverts.
            return new ImpersonatedUser(wi.Impersonate());
        }

       
    }

    public static class LogonTypeExtensions
    {
        /// <summary>
        /// The receiver serves only as the default passed to ToEnum; its own value is otherwise
        /// ignored.
        /// </summary>
        public static LogonType FromString(this LogonType defaultVal, string s, bool throwOnInvalidOption = true)
        {
            return s.ToEnum<LogonType>(defaultVal, throwOnInvalidOption);
        }
    }

    public static class SecurityImpersonationLevelExtensions
    {
        public static SecurityImpersonationLevel FromString(this SecurityImpersonationLevel defaultVal, string s, bool throwOnInvalidOption = true)
        {
            // Same pattern as LogonTypeExtensions: the receiver is passed as the defaultVal
            // argument of ToEnum.
            return s.ToEnum<SecurityImpersonationLevel>(defaultVal, throwOnInvalidOption);
        }
    }

}
