/*
 * Represents the account a service runs under, which is either one of three built-in accounts with
 * well-known SIDs or a named domain or local user with a password. The constructors resolve the
 * account to a SID and classify it against the built-in table. For any other account, the password
 * is checked with a logon attempt. FromStartName rebuilds a profile from a stored start name. Two
 * profiles are equal when their account text and password match.
 */
using System;
using System.Linq;
using System.Text;
using System.Management;
using System.Resources;
using System.ComponentModel;
using System.Security.Principal;
using System.Collections.Generic;
using ZalviRo.Windows.Security;
using ZalviRo.Configuration.SvcProfileWizard.Properties;
using SecurityIdentifier = ZalviRo.Windows.Security.SecurityIdentifier;

namespace ZalviRo.Configuration.SvcProfileWizard
{
    enum ServiceAccountType
    {
        LocalSystem,
        NetworkService,
        LocalService,
        Other,
    }

    class ServiceProfile
    {
        /// <summary>
        /// Holds the well-known SIDs of the built-in accounts. Other has no entry, so indexing this
        /// table with it throws.
        /// </summary>
        static Dictionary<ServiceAccountType, string> _builtinSIDs = new Dictionary<ServiceAccountType, string>()
        {
            { ServiceAccountType.LocalSystem,   "S-1-5-18" },
            { ServiceAccountType.NetworkService, "S-1-5-20"},
            { ServiceAccountType.LocalService,   "S-1-5-19" }
        };

        SecurityPrincipal _principal;
        /// <summary>
        /// Empty for built-in accounts, null when a profile is rebuilt from the SID of any other
        /// account, and otherwise the password passed in.
        /// </summary>
        string _password;

        public string Domain
        {
            get
            {
                return _principal.Domain;
            }
        }

        public string User
        {
            get
            {
                return _principal.User;
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            private set
            {
                _password = value;
            }
        }
        public ServiceAccountType AccountType
        {
            get;
            private set;
        }

        public static IList<KeyValuePair<ServiceAccountType,string>> GetBuiltinAccounts()
        {
            var tmp = new Dictionary<ServiceAccountType, string>();
            foreach (var k in _builtinSIDs.Keys)
            {
                // Display names come from resources whose keys are the enum member names, for
                // example "LocalSystem".
                tmp.Add(k, Resources.ResourceManager.GetString(k.ToString()));
            }
            return tmp.ToList();
        }

        private void InitializeFromSid(SecurityIdentifier sid)
        {
            _principal = sid.GetPrincipal();
            // Starts as Other with no password and switches to a built-in type with an empty
            // password only when the SID string matches a table entry.
            AccountType = ServiceAccountType.Other;
            Password = null;
            var sidStr = sid.ToString();
            foreach(var t in _builtinSIDs.Keys)
            {
                if(_builtinSIDs[t] == sidStr)
                {
                    AccountType = t;
                    Password = "";
                    break;
                }
            }
        }

        private ServiceProfile(SecurityIdentifier sid)
        {
            InitializeFromSid(sid);
        }

        public ServiceProfile(ServiceAccountType account)
        {
            using (var sid = new SecurityIdentifier(_builtinSIDs[account]))
            {
                _principal = sid.GetPrincipal();
            }
            Password = "";
            AccountType = account;
        }

        public ServiceProfile(string domain,string user,string password)
        {
            _principal = new SecurityPrincipal(domain, user);
            try
            {
                // Local accounts written with the "." domain are looked up by the bare user name,
                // and all others by their full text.
                var name = _principal.Domain == "." ? _principal.User : _principal.ToString();
                using (var sid = SecurityIdentifier.LookupAccountName(name))
                {
                    InitializeFromSid(sid);
                }
            }
            catch
            {
                // A failed lookup is not fatal here: the account is treated as Other, and the
                // logon attempt below decides.
                AccountType = ServiceAccountType.Other;
            }

            if (ServiceAccountType.Other == AccountType)
            {
                Password = password;
                var result = _principal.TryLogon(Password, LogonType.Interactive);
                // Error 1385 means the credentials were accepted but interactive logon is not
                // granted, which still proves the password, so only other non-zero codes throw.
                if (result != 0 && ERROR_LOGON_TYPE_NOT_GRANTED != result)
                    throw new Win32Exception(result);
            }
        }

        internal static ServiceProfile FromStartName(string username)
        {
            foreach(var at in _builtinSIDs.Keys)
            {
                // Built-in accounts are matched by their enum name, for example "NetworkService",
                // and are built from the SID table.
                if(at.ToString() == username)
                    return new ServiceProfile(at);
            }

            var name = username;
            // Strips a two-character local prefix before the SID lookup, so ".\svc" becomes "svc".
            if (name.StartsWith("."))
                name = name.Substring(2);
            using (var sid = SecurityIdentifier.LookupAccountName(name))
                return new ServiceProfile(sid);
        }

        public SecurityIdentifier GetSid()
        {
            return SecurityIdentifier.LookupAccountName(_principal);
        }

        const int ERROR_LOGON_TYPE_NOT_GRANTED = 1385;

        public bool CanLogonAsService()
        {
            var result = _principal.TryLogon(Password, LogonType.Service);
            // Both probes return true only when the logon attempt with the stored password gives a
            // zero result code.
            return 0 == result;
        }

        public bool CanLogonAsBatch()
        {
            var result = _principal.TryLogon(Password, LogonType.Batch);
            return 0 == result;
        }

        public override string ToString()
        {
            return _principal.ToString();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            var other = obj as ServiceProfile;
            if ((object)other == null)
                return false;
            // Equality, both operators and the hash all use the account text plus the password, so
            // the same account with a different password counts as a different profile.
            return ToString() == other.ToString() && Password == other.Password;
        }

        public bool Equals(ServiceProfile sp)
        {
            if ((object)sp == null)
                return false;
            return ToString() == sp.ToString() && Password == sp.Password;
        }

        public static bool operator==(ServiceProfile a,ServiceProfile b)
        {
            if (object.ReferenceEquals(a, b))
                return true;
            if ((object)a == null || (object)b == null)
                return false;
            return a.ToString() == b.ToString() && a.Password == b.Password;
        }

        public static bool operator!=(ServiceProfile a, ServiceProfile b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            var tmp = ToString() + ":" + Password;
            return tmp.GetHashCode();
        }
    }
}
