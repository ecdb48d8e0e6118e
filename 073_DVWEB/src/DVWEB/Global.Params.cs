using System;

namespace DVWEB
{
    /// <summary>The settings of the report parameter controls (appSettings, else these defaults).</summary>
    public partial class Global
    {
        /// <summary>How many values a parameter's list shows without scrolling.</summary>
        public static int NbParamValuesToDisplay { get { return GetInt("NbParamValuesToDisplay", 10); } }

        /// <summary>The number a control's ID ends with (the parameter's slot: "ListValuesControl3" gives 3).</summary>
        public static int GetControlNum(string controlID)
        {
            int i = controlID.Length;
            while (i > 0 && char.IsDigit(controlID[i - 1]))
                --i;
            return int.Parse(controlID.Substring(i), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
