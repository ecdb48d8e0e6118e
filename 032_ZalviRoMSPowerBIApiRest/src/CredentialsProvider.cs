/*
 * Keeps a user name and a password held in a SecureString, exposed to COM through
 * ICredentialsProvider. SetPassword swaps in a new secret by clearing the old one, converting the
 * plain string with ToSecureString and, by default, calling Wipe on the input afterwards. Dispose
 * clears and disposes the stored secret once, and the finalizer calls Dispose as well.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using ZalviRo.Core.Strings;

namespace ZalviRo.MS.PowerBI.Api.Rest
{
    [ComVisible(true)]
    [Guid("228736BF-4D59-48E5-B957-2B6B5C09F76A")]
    [ComDefaultInterface(typeof(ICredentialsProvider))]
    public class CredentialsProvider : ICredentialsProvider
    {
        #region Private Fields

        /// <summary>
        /// Shared by Password, SetPassword and Dispose; null means no password is set.
        /// </summary>
        private SecureString _password;
        /// <summary>
        /// Set by the first Dispose call so that later calls, including the finalizer's, do
        /// nothing.
        /// </summary>
        private bool _disposed;
        #endregion
        /// <summary>
        /// Calls Dispose so the secret is cleared even when the caller never disposes the provider.
        /// </summary>
        ~CredentialsProvider()
        {
            Dispose();
        }

        #region Properties

        public string UserName { get; set; }

        public SecureString Password
        {
            get { return _password; }
            // Stores the caller's instance as it is, with no clearing of the previous value.
            set { _password = value; }
        }

        #endregion

        #region Credentials

        /// <summary>
        /// Passing null leaves Password null after clearing the old one. The finally block still
        /// runs on that early return, so with wipePwd true Wipe is called on every path.
        /// </summary>
        public void SetPassword(string pwd, bool wipePwd = true)
        {
            try
            {
                if (_password != null)
                    _password.Clear();

                if (pwd == null)
                {
                    _password = null;
                    return;
                }
                _password = pwd.ToSecureString(wipePwd);
            }
            finally
            {
                if (wipePwd)
                    pwd.Wipe();
            }
        }

        #endregion

        #region IDisposable
        
        ///<summary>
        /// Release and wipes all data.
        ///</summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;

                // Clear and Dispose failures are swallowed so Dispose, which also runs from the
                // finalizer, never throws; the field is nulled in either case.
                if (_password != null)
                {
                    try
                    {
                        _password.Clear();
                        _password.Dispose();
                    }
                    catch (Exception ) { }
                    _password = null;
                }
            }
        }

        #endregion

    }
}
