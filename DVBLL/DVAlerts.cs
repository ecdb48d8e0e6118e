using System;
using System.Collections.Generic;

namespace DVBLL
{
    /// <summary>
    /// The alerts an export task may send (DWState.DVStockAlerts), in the language they were loaded for. The kinds of
    /// alert are those the scheduler's alert plug-ins declare; none is installed here, so the list stays empty.
    /// </summary>
    [Serializable]
    public class DVAlerts
    {
        public DVAlerts() { AlertsList = new List<DVAlert>(); }

        public string CurrentCultureName { get; private set; }
        public List<DVAlert> AlertsList { get; private set; }

        public void LoadAlerts(string cultureName)
        {
            CurrentCultureName = cultureName;
            AlertsList.Clear();
        }
    }

    /// <summary>A kind of alert and its attributes (one entry of each array per attribute).</summary>
    [Serializable]
    public class DVAlert
    {
        public string Name { get; set; }
        public bool Disabled { get; set; }
        public string[] AttrNames { get; set; }
        public string[] AttrDescriptions { get; set; }
        public string[] AttrDefaultValues { get; set; }
        public bool[] AttrReadOnly { get; set; }
        public bool[] AttrVisible { get; set; }
        public int[] AttrTypes { get; set; }
        public bool[] AttrMultiline { get; set; }
        /// <summary>Per attribute, "text;value" entries separated by '|' when the value is picked from a list.</summary>
        public string[] AttrOptions { get; set; }
    }

    /// <summary>The alert an export task sends: its kind, the link to the output and each attribute's value.</summary>
    [Serializable]
    public class DVAlertItem
    {
        public DVAlertItem() { Attributes = new List<DVTaskParam>(); }

        public string AlertName { get; set; }
        public string UrlBase { get; set; }
        public List<DVTaskParam> Attributes { get; private set; }

        public void AddAttribut(string name, string value)
        {
            Attributes.Add(new DVTaskParam { Name = name, Value = value });
        }
    }
}
