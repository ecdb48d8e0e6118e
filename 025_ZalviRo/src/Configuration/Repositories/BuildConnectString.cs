/*
 * Base for the connection string builders. It finds the password for a repository connection and
 * appends it as a PWD entry to a SecureString. Plain-text copies of the password are passed to
 * Wipe as soon as they have been used. The password source is chosen from Extra and Options before
 * falling back to the repository parameters.
 */
using ZalviRo.Core.Runtime.Interop;
using ZalviRo.Core.Strings;
using System;
using System.Security;
using System.Runtime.InteropServices;

namespace ZalviRo.Configuration.Repositories
{
    public class BuildConnectString
    {
        /// <summary>
        /// Flags that steer building. Here only EnableScriptGetConnectInfo is read, and it lets a
        /// COM script object supply the password.
        /// </summary>
        public GetConnectionStringExOptions Options { get; set; }

        /// <summary>
        /// An optional credential source. Its runtime type decides which branch GetPassword and
        /// GetUserId take.
        /// </summary>
        public Object Extra { get; set; }

        /// <summary>
        /// Checks the sources in a fixed order: IProvideCredentials, then
        /// IProvideSecureCredentials, then a COM IDispatch script when the option flag is set, and
        /// finally parameters.SecurePassword. It can return null, in which case AddPWD adds
        /// nothing.
        /// </summary>
        private SecureString GetPassword(IRepositoryParameters parameters)
        {
            SecureString securePwd = null;
            if (Extra is IProvideCredentials)
            {
                String pwd = null;

                try
                {
                    pwd = (Extra as IProvideCredentials).GetPassword();
                    if (pwd != null)
                    {
                        securePwd = pwd.ToSecureString();
                    }
                }
                finally
                {
                    // The plain password is passed to Wipe in finally, so this happens even when
                    // the conversion throws.
                    if (pwd != null)
                    {
                        pwd.Wipe();
                    }
                }
            }
            else if (Extra is IProvideSecureCredentials)
            {
                securePwd = (Extra as IProvideSecureCredentials).GetPassword();
            }
            else if (((Options & GetConnectionStringExOptions.EnableScriptGetConnectInfo) != 0)
                && Extra != null && Marshal.IsComObject(Extra))
            {
                // Script callback function GetConnectInfo (first with pOptions = true, else = false)
                // if the return pOptions = true, it's the password, else (false) userId
                if (Extra is IDispatch)
                {
                    // This branch is reached only for COM objects. One that is not IDispatch
                    // leaves the password null, and parameters.SecurePassword is then not
                    // consulted.
                    object _Extra = Extra;
                    String pwd = null;

                    try
                    {
                        // GetConnectInfo returns a BSTR and not a Variant
                        // Microsoft.CSharp.RuntimeBinder.Binder allows only a final cast to String only if the method result is declared as dynamic
                        // hence the `as` cast below
                        pwd = (_Extra as dynamic).GetConnectInfo(true);
                        if (pwd != null)
                        {
                            securePwd = pwd.ToSecureString();
                        }
                    }
                    finally
                    {
                        if (pwd != null)
                        {
                            pwd.Wipe();
                        }
                    }
                }
            }
            else if (parameters.SecurePassword != null)
            {
                securePwd = parameters.SecurePassword;
            }

            return securePwd;
        }

        /// <summary>
        /// Appends the PWD entry to s one character at a time. With withAccolade, the value is
        /// wrapped in braces and every closing brace is doubled, so the password a}b becomes
        /// PWD={a}}b};. With the default separator, the text appended is "; PWD={a}}b};". Without
        /// braces the value is written as given.
        /// </summary>
        protected void AddPWD(ref SecureString s, IRepositoryParameters parameters, bool withAccolade, bool insertSeparatorBeforePWD = true)
        {
            String pwd = null;
            String escapedPwd = null;
            String secureString = null;

            try
            {
                SecureString securePwd = GetPassword(parameters);

                if (securePwd != null)
                {
                    securePwd.ToNonSecureString(out pwd);
                }

                if (pwd != null)
                {
                    if (withAccolade)
                    {
                        escapedPwd = pwd.Replace("}", "}}");
                        secureString = "PWD={" + escapedPwd + "};";
                    }
                    else
                    {
                        secureString = "PWD=" + pwd + ";";
                    }

                    if (insertSeparatorBeforePWD)
                    {
                        secureString = "; " + secureString;
                    }

                    for (int i = 0; i < secureString.Length; ++i)
                    {
                        s.AppendChar(secureString[i]);
                    }
                }
            }
            finally
            {
                // Every intermediate plain string is passed to Wipe here, also when building fails
                // part way through.
                if (secureString != null)
                {
                    secureString.Wipe();
                }
                if (escapedPwd != null)
                {
                    escapedPwd.Wipe();
                }
                if (pwd != null)
                {
                    pwd.Wipe();
                }
            }
        }
    }
}
