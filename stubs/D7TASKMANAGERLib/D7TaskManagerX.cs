// Stand-in for the D7TASKMANAGERLib COM type library (the native engine's task manager server,
// absent here), with the members that 077 and the service-profile wizard (056) call. Plain: it keeps
// the menu-alias renames and the default account it is told of, as the server would pass them on to
// the scheduled tasks. The wizard creates the server by its CLSID; with no COM server registered
// (always so under Mono) that creation fails and the wizard counts the step as an error.
using System.Collections.Generic;

namespace D7TASKMANAGERLib
{
    public class D7TaskManagerX
    {
        private static readonly Dictionary<string, string> _renamedMenuAliases = new Dictionary<string, string>();
        private static string _defaultUser, _defaultPassword;

        public void RenameMenuAlias(string oldAlias, string newAlias)
        {
            lock (_renamedMenuAliases)
            {
                _renamedMenuAliases[oldAlias] = newAlias;
            }
        }

        /// <summary>Account the scheduled tasks run as by default; empty user and password for the service's own account.</summary>
        public void SetAccountInformation(string user, string password)
        {
            _defaultUser = user;
            _defaultPassword = password;
        }
    }
}
