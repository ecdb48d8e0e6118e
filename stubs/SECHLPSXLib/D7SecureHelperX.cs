// Stand-in for the security server's helper class that DVBLL.DVSecurity creates by CLSID D5DB9FE2-E4E8-11D1-BF9C-400000000113
// (absent here; Mono can't create a COM class by CLSID): the users' data-source logins, as "alias\tlogin\tpassword"
// lines. Plain: it keeps what it is given for as long as the process lives; the password comes back as it was given.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace SECHLPSXLib
{
    public class D7SecureHelperX
    {
        private static readonly ConcurrentDictionary<string, List<string[]>> _logins = new ConcurrentDictionary<string, List<string[]>>();

        private static List<string[]> Of(string user)
        {
            return _logins.GetOrAdd(user ?? string.Empty, u => new List<string[]>());
        }

        public string[] GetDataSourceLoginsForUser(string user)
        {
            var logins = Of(user);
            lock (logins)
                return logins.Count == 0 ? null : logins.Select(l => string.Join("\t", l)).ToArray();
        }

        public void AddDataSourceLogin(string aliasDDI, string user, string login, string password)
        {
            var logins = Of(user);
            lock (logins)
            {
                logins.RemoveAll(l => l[0] == aliasDDI);
                logins.Add(new[] { aliasDDI, login, password });
            }
        }

        public void DeleteDataSourceLogin(string aliasDDI, string user)
        {
            var logins = Of(user);
            lock (logins)
                logins.RemoveAll(l => l[0] == aliasDDI);
        }

        public void UpdateDataSourceLogin(string aliasDDI, string user, string newAliasDDI, string newUser, string newLogin, string newPassword)
        {
            DeleteDataSourceLogin(aliasDDI, user);
            AddDataSourceLogin(newAliasDDI, newUser, newLogin, newPassword);
        }
    }
}
