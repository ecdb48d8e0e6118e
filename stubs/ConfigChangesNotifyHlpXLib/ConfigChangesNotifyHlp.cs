// Stand-in for the configuration-change notifier of the native engine (ConfigChangesNotifyHlpXLib
// COM server ConfigChangesNotifyHlp, absent here). Plain: one notifier per process; whoever changes
// the security configuration in this process calls RaiseConfigChanged, and each connected helper
// is told the kind of change.
using System;

namespace ConfigChangesNotifyHlpXLib
{
    public class ConfigChangesNotifyHlp : IConfigChangesNotifyHlp
    {
        public static event Action<object> ConfigChanged;

        public void Ping()
        {
        }

        public static void RaiseConfigChanged(NotifyConfigChanged_ENUM what)
        {
            var handler = ConfigChanged;
            if (handler != null)
                handler((int)what);
        }
    }
}
