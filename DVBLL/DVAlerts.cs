using System;
using System.Collections.Generic;

namespace DVBLL
{
    /// <summary>The alerts shown to a user, in the language they were loaded for (DWState.DVStockAlerts).</summary>
    [Serializable]
    public class DVAlerts
    {
        public DVAlerts() { Alerts = new List<string>(); }

        public string CurrentCultureName { get; private set; }
        public List<string> Alerts { get; private set; }

        public void LoadAlerts(string cultureName)
        {
            CurrentCultureName = cultureName;
            Alerts.Clear();
        }
    }
}
