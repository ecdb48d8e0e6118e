/*
 * Reads Windows accounts and groups through System.DirectoryServices, using either Active
 * Directory over LDAP or the local machine's WinNT provider. GetDirectoryType decides which one
 * applies, and callers pass its integer back in as DirType. User group lookups strip any domain
 * prefix, collect group names from the directory and optionally merge names translated from a
 * token's identity references. They then return a sorted array, or null when nothing was found.
 * The GetDomain* methods and GetLocalGroupUsers list groups or group members, and the domain ones
 * can bind with explicit credentials.
 */
using System;
using System.Security.Principal;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Text;


namespace QUANELIA
{
	[Guid("A297C5F1-5652-439e-AD54-663807289D45")]
	[ComVisible(true)]
	public class DVAuthWin : IDVAuthWin
	{
		/// <summary>
		/// These values match the DirType integers, but GetUserGroups compares against the literals
		/// 1 and 2 rather than the enum.
		/// </summary>
		public enum DirectoryType
		{
			LDAP = 1,
			WinNT = 2,
		};

		/// <summary>
		/// Captures the first CN value of a distinguished name, e.g. CN=Sales,OU=Groups,DC=corp
		/// yields Sales.
		/// </summary>
		static Regex regexCN = new Regex(@"CN=(?<CN>[^,]+)", RegexOptions.Compiled);

		/// <summary>
		/// Replaces each character that is special in an LDAP search filter with a backslash and
		/// two hex digits, e.g. a(b)* becomes a\28b\29\2a. Null or empty input comes back
		/// unchanged.
		/// </summary>
		private static string EscapeLdapFilter(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}
			StringBuilder sb = new StringBuilder();
			foreach (char c in value)
			{
				switch (c)
				{
					case '\\': sb.Append(@"\5c"); break;
					case '*': sb.Append(@"\2a"); break;
					case '(': sb.Append(@"\28"); break;
					case ')': sb.Append(@"\29"); break;
					case '\0': sb.Append(@"\00"); break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		public int GetDirectoryType()
		{
			try
			{
				// Only whether this call succeeds matters: a machine in a domain gets LDAP, and
				// any exception gets WinNT.
				Domain dom = Domain.GetComputerDomain();
				return (int)DirectoryType.LDAP;
			}
			catch (Exception)
			{
				return (int)DirectoryType.WinNT;
			}
		}

		public string GetDomainSID()
		{
			try
			{
				Domain dom = Domain.GetComputerDomain();
				DirectoryEntry deComputer = dom.GetDirectoryEntry();
				// objectSid is read as a byte array and returned in SID string form; any failure
				// returns an empty string.
				SecurityIdentifier sidComputer = new SecurityIdentifier((byte[])deComputer.Properties["objectSid"].Value, 0);
				return sidComputer.Value;
			}
			catch (Exception)
			{
				return string.Empty;
			}
		}

		public string GetUser()
		{
			WindowsIdentity ident = WindowsIdentity.GetCurrent();

			return ident.Name;
		}

		public string[] GetAllGroups(int DirType)
		{
			StringCollection sc = new StringCollection();
			if (DirType == (int)DirectoryType.LDAP)
			{
				DirectoryEntry dech = null;
				DirectoryEntry deach = null;
				try
				{
					// rootDSE supplies defaultNamingContext, the domain root DN, which becomes the
					// search base.
					using (DirectoryEntry de = dech = new DirectoryEntry("LDAP://rootDSE"))
					{
						using (DirectoryEntry den = deach = new DirectoryEntry("LDAP://" + de.Properties["defaultNamingContext"][0]))
						{
							using (DirectorySearcher searcher = new DirectorySearcher(deach))
							{
								searcher.Filter = "(&(objectCategory=group)(objectClass=group))";
								using (SearchResultCollection rc = searcher.FindAll())
								{
									rc.GetEnumerator().MoveNext();
									foreach (SearchResult sr in rc)
									{
										sc.Add((string)sr.Properties["name"][0]);
									}
									rc.Dispose();
								}
							}
							deach.Close();
						}
					}
				}
				catch (Exception)
				{
					// Any LDAP failure returns null at once, and the finally block still closes
					// both entries.
					return null;
				}
				finally
				{
					if (dech != null)
					{
						dech.Close();
					}
					if (deach != null)
					{
						deach.Close();
					}
				}
			}
			else if (DirType == (int)DirectoryType.WinNT)
			{
				try
				{
					using (DirectoryEntry de = new DirectoryEntry("WinNT://.,Computer"))
					{
						de.Children.SchemaFilter.Add("group");
						foreach (DirectoryEntry deGroup in de.Children)
						{
							sc.Add((string)deGroup.Properties["name"][0]);
							deGroup.Dispose();
						}
					}
				}
				catch (Exception e)
				{
					 // Errors on the WinNT path are swallowed, so whatever was collected is still
					 // returned, or null if nothing was added.
					 e.Message.ToString();
				}
			}

			// An empty result is reported as null rather than an empty array; otherwise names are
			// sorted with the default string comparison.
			if (sc.Count == 0)
			{
				return null;
			}
			else
			{
				string[] array = new string[sc.Count];
				sc.CopyTo(array, 0);
				Array.Sort(array);
				return array;
			}
		}

		public string[] GetUserGroupsWithCurrentIRC(int DirType, string User)
		{
			return GetUserGroups(DirType, User, WindowsIdentity.GetCurrent().Groups);
		}

		public string[] GetUserGroupsWithIRC(int DirType, string User, IdentityReferenceCollection irc)
		{
			return GetUserGroups(DirType, User, irc);
		}

		public string[] GetUserGroupsWithoutIRC(int DirType, string User)
		{
			return GetUserGroups(DirType, User, null);
		}

		/// <summary>
		/// Collects groups from the directory for DirType 1 or 2; any other value skips that step.
		/// When irc is given, it then adds account names from those references that are not already
		/// listed.
		/// </summary>
		private string[] GetUserGroups(int DirType, string User, IdentityReferenceCollection irc)
		{
			StringCollection sc = new StringCollection();

			// protect from read error on startsite
			string[] aUsers = User.Split('\\');
			User = aUsers.Length == 1 ? aUsers[0] : aUsers[1];

			if (DirType == 1)
			{
				DirectoryEntry debase = null;
				DirectoryEntry dech = null;
				try
				{
					using (DirectoryEntry de = debase = new DirectoryEntry("LDAP://rootDSE"))
					{

						using (DirectoryEntry den = dech = new DirectoryEntry("LDAP://" + debase.Properties["defaultNamingContext"][0]))
						{
							using (DirectorySearcher searcher = new DirectorySearcher(dech))
							{
								// The account name is escaped so that characters such as * or (
								// match literally instead of widening the filter.
								searcher.Filter = string.Format("(&(objectCategory=person)(objectClass=user)(sAMAccountName={0}))", EscapeLdapFilter(User));

								SearchResult sr = searcher.FindOne();
								if (sr != null)
								{
									ResultPropertyValueCollection rpvc = sr.Properties["memberOf"];
									for (int i = 0; i < rpvc.Count; i++)
									{
										string t = rpvc[i].ToString();
										sc.Add(regexCN.Match(t).Groups["CN"].Value);
									}
								}
							}
						}
					}
				}
				catch (Exception)
				{
					// A failed LDAP lookup returns null only when there is no irc to fall back on;
					// otherwise the token's groups are still merged.
					if (irc == null)
					{
						return null;
					}
				}
				finally
				{
					if (debase != null)
					{
						debase.Close();
					}
					if (dech != null)
					{
						dech.Close();
					}
				}
			}
			else if (DirType == 2)
			{
				try
				{
					using (DirectoryEntry de = new DirectoryEntry("WinNT://./" + User))
					{
						// The ADSI groups method returns an enumerable of COM group objects, and
						// each one is wrapped in a DirectoryEntry to read its Name.
						object member = de.Invoke("groups", null);
						foreach (object groupObject in (System.Collections.IEnumerable)member)
						{
							DirectoryEntry deGroup = new DirectoryEntry(groupObject);
							sc.Add(deGroup.Name);
						}
					}
				}
				catch (Exception e)
				{
					e.Message.ToString();
				}
			}	// sinon renvoi une colleciton vide

			if (irc != null)
			{	// merge les identitereference dans la collection
				// Keys are lower-cased, so a token group that differs only in case from a
				// directory group is not added twice.
				Dictionary<string, int> d = new Dictionary<string, int>();
				foreach (string f in sc)
				{
					d[f.ToLower()] = 1;
				}
				foreach (IdentityReference i in irc)
				{
					try
					{
						// References that cannot translate to an NTAccount, or whose translation
						// throws, are skipped.
						if (i.IsValidTargetType(typeof(NTAccount)))
						{
							NTAccount ntacc = (NTAccount)i.Translate(typeof(NTAccount));
							string[] parts = ntacc.Value.Split('\\');
							// Only DOMAIN\name forms are merged, and only their name part, e.g.
							// BUILTIN\Users adds Users.
							if (parts.Length != 2) continue;
							string t = parts.Length == 1 ? parts[0] : parts[1];
							string t1 = t.ToLower();
							if (!d.ContainsKey(t1))
							{
								sc.Add(t);
								d[t1] = 1;
							}
						}
					}
					catch (Exception )
					{
					}
				}
			}

			if (sc.Count == 0)
			{
				return null;
			}
			else
			{
				string[] array = new string[sc.Count];
				sc.CopyTo(array, 0);
				Array.Sort(array);
				return array;
			}
		}

		public string[] GetDomainGroups(string domain, string username, string password)
		{
			DirectoryEntry entry = null;
			DirectoryEntry deserv = null;
			DirectorySearcher searcher = null;
			SearchResultCollection sr = null;

			List<string> arrList = new List<string>();

			try
			{
				// An empty username binds with default credentials; otherwise username and
				// password are used for the bind.
				if (username.Length == 0)
				{
					entry = new DirectoryEntry("LDAP://" + domain);
				}
				else
				{
					entry = new DirectoryEntry("LDAP://" + domain, username, password);
				}
				// RefreshCache forces the bind now, so a bad domain or bad credentials throw here;
				// there is no catch, so the exception reaches the caller.
				entry.RefreshCache();

				using (searcher = new DirectorySearcher(entry))
				{
					searcher.Filter = "(&(objectClass=group))";
					searcher.SearchScope = System.DirectoryServices.SearchScope.Subtree;
					using (sr = searcher.FindAll())
					{
						foreach (SearchResult result in sr)
						{
							using (deserv = result.GetDirectoryEntry())
							{
								// Name is the relative name such as CN=Sales, and removing CN=
								// leaves Sales.
								arrList.Add(deserv.Name.Replace("CN=", ""));
							}
						}
					}
				}
				arrList.Sort();
				return (arrList.ToArray());
			}
			finally
			{
				if (entry != null)
				{
					entry.Dispose();
				}
			}
		}

		private string GetDomainSAMAccountName(string domain, string userCN, string username, string password)
		{
			DirectoryEntry entry = null;
			DirectoryEntry deserv = null;
			DirectorySearcher searcher = null;

			SearchResult sr = null;

			List<string> arrList = new List<string>(); // pour evit les .count qui sont lentes en javascript

			try
			{
				if (username.Length == 0)
				{
					entry = new DirectoryEntry("LDAP://" + domain + "/" + userCN);
				}
				else
				{
					entry = new DirectoryEntry("LDAP://" + domain + "/" + userCN, username, password);
				}
				entry.RefreshCache();
				using (searcher = new DirectorySearcher(entry))
				{
					searcher.Filter = "(&(objectClass=user))";
					searcher.SearchScope = System.DirectoryServices.SearchScope.Subtree;
					// FindOne returns null when the path is not a user, and the next line then
					// throws; GetDomainGroupUsers catches that for each member.
					sr = searcher.FindOne();
					using (deserv = sr.GetDirectoryEntry())
					{
						PropertyValueCollection pvc = deserv.Properties["sAMAccountName"];
						return (string)(pvc[0]);
					}
				}
			}
			finally
			{
				if (entry != null)
				{
					entry.Dispose();
				}
			}
		}

		public string[] GetDomainGroupUsers(string domain, string username, string password, string group)
		{
			DirectoryEntry entry = null;
			DirectoryEntry deserv = null;
			DirectorySearcher searcher = null;
			SearchResult sr = null;

			List<string> arrList = new List<string>(); // pour evit les .count qui sont lentes en javascript

			try
			{
				if (username.Length == 0)
				{
					entry = new DirectoryEntry("LDAP://" + domain);
				}
				else
				{
					entry = new DirectoryEntry("LDAP://" + domain, username, password);
				}
				entry.RefreshCache();

				using (searcher = new DirectorySearcher(entry))
				{
					searcher.Filter = "(&(objectClass=group)(cn=" + EscapeLdapFilter(group) + "))";
					searcher.SearchScope = System.DirectoryServices.SearchScope.Subtree;

					sr = searcher.FindOne();
					using (deserv = sr.GetDirectoryEntry())
					{
						// member holds distinguished names, and each is resolved to its
						// sAMAccountName through a separate bind; members that fail to resolve,
						// such as non-user objects, are skipped.
						PropertyValueCollection pvc = deserv.Properties["member"];
						for (int i = 0; i < pvc.Count; i++)
						{
							try
							{
								string samname = GetDomainSAMAccountName(domain, (string)pvc[i], username, password);
								arrList.Add(samname);
							}
							catch (Exception)
							{
								continue; // keep on
							}
						}
					}
				}
				arrList.Sort();

				return (arrList.ToArray());
			}
			finally
			{
				if (entry != null)
				{
					entry.Dispose();
				}
			}

		}

		public string[] GetLocalGroupUsers(string group)
		{
			List<string> arrList = new List<string>(); // pour evit les .count qui sont lentes en javascript
			try
			{
				// Binds to the local group by name; a missing group is caught below and yields an
				// empty array.
				using (DirectoryEntry agroup = new DirectoryEntry("WinNT://./" + group + ",group"))
				{
					foreach (object member in (System.Collections.IEnumerable)agroup.Invoke("members", new object[] { }))
					{
						using (DirectoryEntry auser = new DirectoryEntry(member))
						{
							arrList.Add(auser.Name);
						}
					}
				}
			} // si le groupe n'existe pas, pas grave
			catch (Exception e)
			{
				e.Message.ToString();
			}
			// Unlike the user group lookups, these listing methods return an empty array, not
			// null, when nothing is found.
			arrList.Sort();
			return (arrList.ToArray());
		}
	}
}
