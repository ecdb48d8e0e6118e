/*
 * Exposes the Core impersonation helper to COM callers. Impersonate and GenerateXML build an
 * ImpersonateUserParameters from plain arguments, casting the integer logon type and impersonation
 * level to the Core enums. Impersonate passes the parameters to the shared Core helper and wraps
 * the result in an ImpersonatedUser, while GenerateXML returns their ToString text.
 * ImpersonateFromXML goes the other way: it parses such a string and reports parse failures
 * through retCode. Each method disposes its parameters object in a finally block, whether the call
 * succeeds or throws.
 */
using System;
using System.Runtime.InteropServices;

using ZalviRo.Core;
using ZalviRo.Core.Security.Principal;
using ZalviRo.Core.Strings;

using CoreImpersonateUser = ZalviRo.Core.Security.Principal.ImpersonateUser;

namespace ZalviRo.Interop.Security.Principal
{
    [ComVisible(true)]
    [Guid("7FF01B0D-E2FD-48D4-B0C8-FA855DD60602")]
    [ComDefaultInterface(typeof(IImpersonateUser))]
    public class ImpersonateUser : IImpersonateUser
    {
        /// <summary>
        /// One Core helper per COM object, and every impersonation call on this instance goes
        /// through it.
        /// </summary>
        CoreImpersonateUser _hlp = new CoreImpersonateUser();

        /// <summary>
        /// Impersonates a user with the specified parameters
        /// </summary>
        public IImpersonatedUser Impersonate(String user, String domain, String password, Int32 logonType = (Int32)ZalviRo.Core.Security.Principal.LogonType.LOGON32_LOGON_NEW_CREDENTIALS, Int32 securityImpersonationLevel = (Int32)ZalviRo.Core.Security.Principal.SecurityImpersonationLevel.SecurityImpersonation)
        {
            // Declared outside the try so the finally block can dispose it; it stays null if
            // construction throws.
            ZalviRo.Core.Security.Principal.IImpersonateUserParameters parms = null;

            try
            {
                parms = new ImpersonateUserParameters()
                    {
                        Domain = domain,
                        User = user,
                        LogonType = (ZalviRo.Core.Security.Principal.LogonType)logonType,
                        SecurityImpersonationLevel = (ZalviRo.Core.Security.Principal.SecurityImpersonationLevel)securityImpersonationLevel,
                    };

                parms.SetPassword(password, true);

                // The Core result is wrapped so COM callers get the interop IImpersonatedUser; the
                // finally block still disposes parms after this returns.
                return new ImpersonatedUser(_hlp.ImpersonateEx(parms));
            }
            finally
            {
                if (parms != null)
                {
                    parms.Dispose();
                }

                // The null check guards the Wipe extension call, which runs on the caller's string
                // whether or not impersonation threw.
                if (password != null)
                    password.Wipe();
            }
        }
        /// <summary>
        /// Impersonates a user with the specified XML Context parameters
        /// </summary>
        public IImpersonatedUser ImpersonateFromXML(String xml, out Int32 retCode)
        {
            // A nonzero start means retCode is 0 only after the wrapper has been built. Parse
            // failures overwrite it with the exception's Type value.
            retCode = 1;

            ZalviRo.Core.Security.Principal.IImpersonateUserParameters parms = null;

            try
            {
                // Parsing has its own try, so only ImpersonateUserParametersException becomes a
                // return code. Other exceptions, including any from ImpersonateEx, propagate.
                parms = ZalviRo.Core.Security.Principal.ImpersonateUserParameters.FromString(xml, false);
            }
            catch (ImpersonateUserParametersException ex)
            {
                // parms is still null here, so nothing needs disposing before returning null.
                retCode = (Int32)ex.Type;
                return null;
            }

            try
            {
                IImpersonatedUser impersonatedUser = new ImpersonatedUser(_hlp.ImpersonateEx(parms));
                retCode = 0;
                return impersonatedUser;
            }
            finally
            {
                if (parms != null)
                {
                    parms.Dispose();
                }
            }
        }

        /// <summary>
        /// Generates a context Xml string for the specified impersonation parameters
        /// </summary>
        public String GenerateXML(String user, String domain, String password, Int32 logonType = (Int32)ZalviRo.Core.Security.Principal.LogonType.LOGON32_LOGON_NEW_CREDENTIALS, Int32 securityImpersonationLevel = (Int32)ZalviRo.Core.Security.Principal.SecurityImpersonationLevel.SecurityImpersonation)
        {
            ZalviRo.Core.Security.Principal.IImpersonateUserParameters parms = null;

            try
            {
                parms = new ImpersonateUserParameters()
                {
                    Domain = domain,
                    User = user,
                    LogonType = (ZalviRo.Core.Security.Principal.LogonType)logonType,
                    SecurityImpersonationLevel = (ZalviRo.Core.Security.Principal.SecurityImpersonationLevel)securityImpersonationLevel,
                };

                parms.SetPassword(password, true);

                // The text is produced after SetPassword, and parms is disposed only once this
                // value exists.
                return parms.ToString();
            }
            finally
            {
                if (parms != null)
                {
                    parms.Dispose();
                }

                // As in Impersonate, Wipe runs on the caller's password whether the XML was
                // produced or an exception was thrown.
                if (password != null)
                    password.Wipe();
            }
        }
    }
}
