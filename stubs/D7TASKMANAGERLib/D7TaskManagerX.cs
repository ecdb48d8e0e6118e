// Stand-in for the D7TASKMANAGERLib COM type library (the native engine's task manager server,
// absent here). Plain: it keeps the menu-alias renames it is told of, as the server would pass
// them on to the scheduled tasks that name a menu.
using System.Collections.Generic;

namespace D7TASKMANAGERLib
{
    public class D7TaskManagerX
    {
        private static readonly Dictionary<string, string> _renamedMenuAliases = new Dictionary<string, string>();

        public void RenameMenuAlias(string oldAlias, string newAlias)
        {
            lock (_renamedMenuAliases)
            {
                _renamedMenuAliases[oldAlias] = newAlias;
            }
        }
    }
}
