using System;
using System.Runtime.InteropServices;
using ZalviRo.Core;
using ZalviRo.Core.Security.Principal;

namespace ZalviRo.Interop.Security.Principal
{
    /// <summary>
    /// Interop exposure interface for ImpersonateUser
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("9A3BAF30-F098-418B-BCE0-45765AF7CBD5")]
    public interface IImpersonateUser
    {
        /// <summary>
        /// Impersonates a user with the specified parameters
        /// </summary>
        IImpersonatedUser Impersonate(string user, string domain, string password, int logonType = (int)ZalviRo.Core.Security.Principal.LogonType.LOGON32_LOGON_NEW_CREDENTIALS, int securityImpersonationLevel = (int)ZalviRo.Core.Security.Principal.SecurityImpersonationLevel.SecurityImpersonation);

        /// <summary>
        /// Impersonates a user with the specified XML Context parameters
        /// </summary>
        IImpersonatedUser ImpersonateFromXML(string xml, out Int32 retCode);

        /// <summary>
        /// Generates a context Xml string for the specified impersonation parameters
        /// </summary>
        String GenerateXML(string user, string domain, string password, int logonType = (int)ZalviRo.Core.Security.Principal.LogonType.LOGON32_LOGON_NEW_CREDENTIALS, int securityImpersonationLevel = (int)ZalviRo.Core.Security.Principal.SecurityImpersonationLevel.SecurityImpersonation);
    }
}
