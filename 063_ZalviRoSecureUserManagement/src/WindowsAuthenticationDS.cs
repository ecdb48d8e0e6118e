namespace ZalviRo.Secure.UserManagement
{
  /// <summary>
  /// Directory sources of WindowsAuthentication (its DirType argument).
  /// </summary>
  public static class WindowsAuthenticationDS
  {
    /// <summary>
    /// The directory of the machine holding the CnDBAI security database: the domain (LDAP)
    /// when the machine belongs to one, else the local accounts (WinNT).
    /// </summary>
    public static int CnDBAI
    {
      get { return WindowsAuthentication.GetDirectoryType(); }
    }
  }
}
