/*
 * Reads Windows account and group data through System.DirectoryServices, either from the Active
 * Directory domain over LDAP or from the local machine through the WinNT provider.
 * GetDirectoryType picks which of the two a caller passes as the int DirType to GetAllGroups and
 * GetUserGroups, while the GetDomain methods take an explicit domain path and credentials and
 * GetLocalGroupUsers works on the local machine. Group and user names come back as sorted string
 * arrays of bare names, with distinguished-name and domain prefixes stripped. The GetDomain
 * methods let bind and search failures reach the caller, while the machine-wide and local lookups
 * catch them and return null or a partial list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Diagnostics;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;

namespace ZalviRo.Secure.UserManagement
{
  public static class WindowsAuthentication
  {
    public enum DirectoryType {LDAP=1, WinNT}
    /// <summary>
    /// Probes for a domain join: GetComputerDomain throws when the machine has no domain, so any
    /// exception selects WinNT; the result is the enum value as an int, 1 for LDAP and 2 for WinNT,
    /// which is what GetAllGroups and GetUserGroups compare DirType against.
    /// </summary>
    public static int GetDirectoryType()
    {
      try
      {
        Domain.GetComputerDomain();
        return (int)DirectoryType.LDAP;
      }
      catch (Exception)
      { 
        return (int)DirectoryType.WinNT; 
      }
    }

    public static string GetDomainSID()
    {
      try
      {
        // Reads the binary objectSid of the computer's domain and turns it into the S-1-5-...
        // string form; any failure, including having no domain, yields an empty string.
        byte[] sid = (byte[])(Domain.GetComputerDomain().GetDirectoryEntry().Properties["objectSid"].Value);

        string SID = new SecurityIdentifier(sid, 0).Value;      // SID layout from http://support.microsoft.com/kb/243330
        return SID;
      }
      catch (Exception)
      {
        // we're probably a local workgroup
        return string.Empty;
      }
    }

    public static string GetUser()
    {
      return WindowsIdentity.GetCurrent().Name;
    }

    // escapes the special characters of an LDAP search filter value
    private static string EscapeLdapFilterValue(string value)
    {
      // Backslash, asterisk, parentheses and NUL become a backslash plus two hex digits, so "a*b"
      // becomes "a\2ab" and matches literally instead of as a wildcard; each char is handled once,
      // so inserted backslashes are not escaped again, and null or empty input comes back
      // unchanged.
      if (string.IsNullOrEmpty(value)) return value;

      StringBuilder sb = new StringBuilder();
      foreach (char ch in value)
      {
        switch (ch)
        {
          case '\\': sb.Append(@"\5c"); break;
          case '*': sb.Append(@"\2a"); break;
          case '(': sb.Append(@"\28"); break;
          case ')': sb.Append(@"\29"); break;
          case '\0': sb.Append(@"\00"); break;
          default: sb.Append(ch); break;
        }
      }
      return sb.ToString();
    }

    #region group retrieval
    // regular expression to pull CN from group string
    static private Regex regexCN = new Regex(@"CN=(?<CN>[^,]+)", RegexOptions.Compiled);

    /// <summary>
    /// Lists every group name in the whole domain (LDAP) or on the local machine (WinNT), sorted;
    /// it returns null when the LDAP query fails, when nothing was collected, or when DirType
    /// matches neither value.
    /// </summary>
    public static string[] GetAllGroups(int DirType)
    {
      StringCollection collection = new StringCollection();
      if (DirType == (int)DirectoryType.LDAP)
      {
        Trace.WriteLine("Getting all groups --- DirType = LDAP");

        DirectoryEntry rootDSE = null;
        DirectoryEntry rootPath = null;

        try
        {
          using (rootDSE = new DirectoryEntry("LDAP://rootDSE"))
          {
            using (rootPath = new DirectoryEntry("LDAP://" + rootDSE.Properties["defaultNamingContext"][0]?.ToString()))
            {
              using (DirectorySearcher Searcher = new DirectorySearcher(rootPath))
              {
                //Find every securitygroup in the domain
                Searcher.PageSize = 1000;
                // The nonzero PageSize set above turns on paged retrieval, so groups beyond a
                // server's per-query limit are still returned; with caching off the client does
                // not keep the result set for re-enumeration.
                Searcher.CacheResults = false;
                Searcher.PropertiesToLoad.Add("name");
                // Requiring both objectCategory and objectClass limits hits to group objects; only
                // the name attribute is loaded, and its first value is taken per hit.
                Searcher.Filter = "(&(objectCategory=group)(objectClass=group))";
                using (SearchResultCollection results = Searcher.FindAll())
                {
                  results.GetEnumerator().MoveNext();

                  foreach (SearchResult result in results) collection.Add((string)result.Properties["name"][0]);
                  results.Dispose();
                }
              }
              rootPath.Close();
            }
          }
        }
        catch (Exception)
        {
          return null;
        }
        finally
        {
          if (rootDSE != null) rootDSE.Close();
          if (rootPath != null) rootPath.Close();
        }

      }
      else if (DirType == (int)DirectoryType.WinNT)
      {
        try
        {
          using (DirectoryEntry machine = new DirectoryEntry("WinNT://.,Computer"))
          {
            // The schema filter restricts the machine's children to group entries, skipping the
            // users and services in the same container.
            machine.Children.SchemaFilter.Add("group");
            foreach (DirectoryEntry group in machine.Children)
            {
              collection.Add((string)group.Properties["name"][0]);
              group.Dispose();
            }
          }
        }
        catch (Exception ex)
        {
          string msg = ex.Message;
        }
      }      
      // Both branches meet here: an empty collection, whether there were no groups or a WinNT
      // failure was caught, becomes null rather than an empty array.
      if (collection.Count == 0) return null;

      string[] toReturn = new string[collection.Count];
      collection.CopyTo(toReturn, 0);
      Array.Sort(toReturn);

      return toReturn;
    }

    // the IdentityReferenceCollection parameter is a fall back mechanics during protocol authentication
    public static string[] GetUserGroups(int DirType, string User, IdentityReferenceCollection irc)
    { 
      // Returns the sorted groups of one user from the domain or the local machine, merged
      // case-insensitively with the groups named in irc.
      StringCollection collection = new StringCollection();
      string[] ss = User.Split('\\');
      // A qualified name keeps only the part after the first backslash, so "CORP\bob" is looked up
      // as "bob"; an unqualified name is used as is.
      User = ss.Length == 1 ? ss[0] : ss[1];

      if (DirType == (int)DirectoryType.LDAP)
      {
        DirectoryEntry rootDSE = null;
        DirectoryEntry rootPath = null;

        try
        {
          using (rootDSE = new DirectoryEntry("LDAP://rootDSE"))
          {
            using (rootPath = new DirectoryEntry("LDAP://" + rootDSE.Properties["defaultNamingContext"][0]?.ToString()))
            {
              using (DirectorySearcher Searcher = new DirectorySearcher(rootPath))
              {
                // Matching on the escaped sAMAccountName finds the account wherever it sits in the
                // tree; FindOne takes the first match.
                Searcher.Filter = string.Format("(&(objectCategory=person)(objectClass=user)(sAMAccountName={0}))", EscapeLdapFilterValue(User));

                SearchResult result = Searcher.FindOne();
                if (result != null)
                {
                  ResultPropertyValueCollection values = result.Properties["memberOf"];            //Get all groups that the user belongs to

                  for (int i = 0; i < values.Count; i++)
                  {
                    string cnGroup = values[i].ToString();
                    // Each memberOf value is a distinguished name; the regex keeps its first CN
                    // component, so "CN=Sales,OU=Groups,DC=corp" adds "Sales".
                    collection.Add(regexCN.Match(cnGroup).Groups["CN"].Value);
                  }
                }
              }
            }
          }
        }
        catch (Exception) 
        {
          // In case we fail connectivity to the domain, fall back to the identity references if we have them
          if (irc == null) return null;
        }
        finally
        {
          if (rootDSE != null) rootDSE.Close();
          if (rootPath != null) rootPath.Close();
        }
      }
      else if (DirType == (int)DirectoryType.WinNT)
      {
        try
        {
          using (DirectoryEntry osUser = new DirectoryEntry("WinNT://./" + User))
          {
            // The ADSI Groups method enumerates the local groups holding this user; each native
            // object is wrapped in a DirectoryEntry to read its Name.
            foreach (object group in (IEnumerable)osUser.Invoke("Groups"))
            {
              DirectoryEntry groupEntry = new DirectoryEntry(group);
              collection.Add(groupEntry.Name);
            }

            // S-1-5-32-545 is Builtin/Users group. SID is language independant, name is NOT.
            string sLocalUsers = new SecurityIdentifier("S-1-5-32-545").Translate(typeof(NTAccount)).Value.Split('\\')[1];
            // Builtin Users is added whatever the enumeration returned, under its localized name,
            // found by translating the fixed SID.
            if (!collection.Contains(sLocalUsers)) collection.Add(sLocalUsers);
          }
        }
        catch (Exception ex)
        {
          string msg = ex.Message;
        }
      }

      // The identity references are merged after either branch and also after an LDAP failure,
      // since that catch returns only when irc is null.
      if (irc != null)
      {
        Dictionary<string, int> htSeen = new Dictionary<string, int>();
        // Collected names are keyed in lower case, so a reference that differs only in case is not
        // added twice.
        foreach (var name in collection) htSeen[name.ToLower()] = 1;
        foreach (IdentityReference i in irc)
        {
          try
          {
            if (i.IsValidTargetType(typeof(NTAccount)))
            {
              var ss2 = ((NTAccount)i.Translate(typeof(NTAccount))).Value.Split('\\');
              // Only translations of the DOMAIN\name form are used, keeping the part after the
              // backslash; a reference that throws during translation is skipped by the empty
              // catch.
              if (ss2.Length != 2) continue;
              var name = ss2.Length == 1 ? ss2[0] : ss2[1]; var lname = name.ToLower();
              if (!htSeen.ContainsKey(lname)) { collection.Add(name); htSeen[lname] = 1; }
            }
          }
          catch (Exception) { }
        }
      }

      // As in GetAllGroups, an empty result is reported as null and a non-empty one is sorted.
      if (collection.Count == 0) return null;

      string[] toReturn = new string[collection.Count];
      collection.CopyTo(toReturn, 0);
      Array.Sort(toReturn);

      return toReturn;
    }
    #endregion

    #region domain group retrieval

    /// <summary>
    /// Lists every group under the given domain path, binding with the process credentials when
    /// username is empty and with username and password otherwise; RefreshCache forces the bind at
    /// once, so an unreachable domain or bad credentials throw to the caller.
    /// </summary>
    public static string[] GetDomainGroups(string domain, string username, string password)
    {
      DirectoryEntry de = null, person = null; DirectorySearcher searcher = null;
      SearchResultCollection results = null;
      var groups = new List<string>();

      try
      {
        if (username.Length == 0)
        {
          de = new DirectoryEntry("LDAP://" + domain);
        }
        else
        {
          de = new DirectoryEntry("LDAP://" + domain, username, password);
        }

        de.RefreshCache();

        using (searcher = new DirectorySearcher(de))
        {
          searcher.PageSize = 1000;
          searcher.Filter = "(&(objectClass=group))";
          searcher.SearchScope = SearchScope.Subtree;

          using (results = searcher.FindAll())
          {
            // An entry's Name is its relative name such as "CN=Sales"; removing "CN=" leaves
            // "Sales".
            foreach (SearchResult result in results) { using (person = result.GetDirectoryEntry()) { groups.Add(person.Name.Replace("CN=", "")); } }

            groups.Sort();

            String[] gs = groups.ToArray();
            return gs;
          }
        }
      }
      finally
      {
        if (de != null) de.Dispose();
      }
    }

    private static string GetDomainSAMAccountName(string domain, string userCN, string username, string password)
    {
      // Binds to a member's distinguished name under the domain and searches that subtree for a
      // user object, returning its sAMAccountName; when nothing matches, FindOne returns null and
      // the call throws, which GetDomainGroupUsers catches to leave that member out.
      DirectoryEntry de = null, person = null; DirectorySearcher searcher = null;

      try
      {
        if (username.Length == 0)
        {
          de = new DirectoryEntry("LDAP://" + domain + "/" + userCN);
        }
        else
        {
          de = new DirectoryEntry("LDAP://" + domain + "/" + userCN, username, password);
        }

        de.RefreshCache();

        using (searcher = new DirectorySearcher(de))
        {
          searcher.Filter = "(&(objectClass=user))";
          searcher.SearchScope = SearchScope.Subtree;

          using (person = searcher.FindOne().GetDirectoryEntry())
          {
            return (string)person.Properties["sAMAccountName"][0];
          }
        }
      }
      finally
      {
        if (de != null) de.Dispose();
      }
    }

    public static string[] GetDomainGroupUsers(string domain, string username, string password, string group)
    {
      // Finds the first group whose cn equals the escaped name, then resolves each member DN
      // through GetDomainSAMAccountName, one extra bind per member; members that fail are dropped,
      // while a missing group or failed bind throws to the caller.
      DirectoryEntry de = null, person = null; DirectorySearcher searcher = null;
      var users = new List<string>();

      try
      {
        if (username.Length == 0)
        {
          de = new DirectoryEntry("LDAP://" + domain);
        }
        else
        {
          de = new DirectoryEntry("LDAP://" + domain, username, password);
        }

        de.RefreshCache();

        using (searcher = new DirectorySearcher(de))
        {
          searcher.Filter = "(&(objectClass=group)(cn=" + EscapeLdapFilterValue(group) + "))";
          searcher.SearchScope = SearchScope.Subtree;

          using (person = searcher.FindOne().GetDirectoryEntry())
          {
            PropertyValueCollection members = person.Properties["member"];
            for (int i = 0; i < members.Count; i++)
            {
              try
              {
                string m = GetDomainSAMAccountName(domain, (string)members[i], username, password);
                users.Add(m);
              }
              catch (Exception)
              {

              }
            }
          }

          users.Sort();
          return users.ToArray();
        }
      }
      finally
      {
        if (de != null) de.Dispose();
      }
    }

    public static string[] GetLocalGroupUsers(string group)
    {
      // Reads a local group's members through the WinNT members method; any failure ends the
      // enumeration quietly, and the names gathered so far are returned sorted, as an empty array
      // rather than null when there are none.
      var users = new List<string>();

      try
      {
        using (var g = new DirectoryEntry("WinNT://./" + group + ",group"))
        {
          foreach (object member in (IEnumerable)g.Invoke("members"))
            using (DirectoryEntry m = new DirectoryEntry(member)) users.Add(m.Name);
        }
      }
      catch (Exception ex)
      {
        string msg = ex.Message;
      }

      users.Sort();
      return users.ToArray();
    }
    #endregion
  }
}
