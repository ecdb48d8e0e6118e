/*
 * Packs a user name and its authentication mode into one string and parses it back. ToString joins
 * the mode name and the user with char 1 as separator, then appends a check field made by Plus1
 * over both. FromString accepts that three-field form only if the check matches; otherwise the
 * whole string is taken as the user name.
 */
using System;

namespace ZalviRo.Secure.UserManagement
{
  public class UserAndAuthenticationMode
  {
    public enum AuthMode { None=0, NT, ZALVIRO, DDI, RADIUS, External};
    public string User { get; set; }
    public AuthMode AuthenticationMode { get; set; }

    private static string Plus1(string s) 
    {
      string s1 = String.Empty;

      // Each char is raised by one code unit, so "NT" becomes "OU" and separator char 1 becomes
      // char 2.
      for (int i = 0; i < s.Length; i++) s1 += ((char)(s[i] + 1)).ToString();
      return s1;
    }

    public override string ToString()
    {
      string s, sSep = ((char)(1)).ToString();

      if (AuthenticationMode == AuthMode.ZALVIRO) return User; // just a special case 'transposition'

      s = AuthenticationMode.ToString() + sSep + User;
      s += sSep + Plus1(s);
      return s;
    }

    public static UserAndAuthenticationMode FromString(string userOrExternallyAuthenticatedString, bool assumeZalviRoAuthentAsDefault = true)
    {
      UserAndAuthenticationMode user = null;
      AuthMode authenticationMode = AuthMode.None;

      var fields = userOrExternallyAuthenticatedString.Split((char)1);
      if (fields.Length == 3)
      {
        var a = fields[0]; var u = fields[1]; var ener = fields[2];
        if (Plus1(a + ((char)(1)).ToString() + u) == ener)
        {
          authenticationMode = (AuthMode)Enum.Parse(typeof(AuthMode), a);
          user = new UserAndAuthenticationMode() { User = u, AuthenticationMode = authenticationMode };
        }
      }
      if(user==null)
      {
        user = new UserAndAuthenticationMode() { User = userOrExternallyAuthenticatedString };
        // An unchecked string gets ZALVIRO, which is the mode ToString writes as a bare user name;
        // with the flag false the mode stays None.
        if (assumeZalviRoAuthentAsDefault) user.AuthenticationMode = AuthMode.ZALVIRO;
      }
      return user;
    }
  }

}
