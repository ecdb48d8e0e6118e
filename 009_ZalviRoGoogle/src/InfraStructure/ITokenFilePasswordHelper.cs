using System;
using Google.Apis.Services;
using Google.Apis.Authentication.OAuth2;
using System.Security.Cryptography.X509Certificates;
using System.Security;
using System.Runtime.InteropServices;

namespace ZalviRo.Google.InfraStructure
{
    /// <summary>
    /// The password is expressed in a SecureString.
    /// Implement your own ITokenFilePasswordHelper to accept NON INTERACTIVE software.
    /// </summary>
    [ComVisible(true)]
    [Guid("23191B2D-317F-412F-87B0-A2093B2BA02C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ITokenFilePasswordHelper
    {
    /// <summary>
    /// Exposed to COM as a dual interface under a fixed Guid. Member order fixes the vtable layout,
    /// so reordering or inserting members breaks existing COM clients unless they are rebuilt.
    /// </summary>
    string UserId { get; set; }

    /// <summary>
    /// The current password is always null or a valid value. It's never an empty string.
    /// </summary>
    SecureString Password { get; set; }

    /// <summary>
    /// Optional customisation for persistence
    /// </summary>
    string GetPassword();

    /// <summary>
    /// Save a value for password
    /// </summary>
    /// <param name="password">if null, will call ClearPassword</param>
    void SetPassword(string password);

    /// <summary>
    /// Clear the current value of password
    /// </summary>
    void ClearPassword();
  }

  /// <summary>
  /// implement only optionally (using nuget package Selective)
  /// </summary>
  public interface ITokenFilePasswordHelperGui
  {
    void SetAskPasswordOnce();
  }
}
