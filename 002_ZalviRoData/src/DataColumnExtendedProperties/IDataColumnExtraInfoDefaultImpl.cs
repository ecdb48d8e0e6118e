namespace ZalviRo.Data.DataColumnExtendedProperties
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text.RegularExpressions;

    public class IDataColumnExtraInfoDefaultImpl : IDataColumnExtraInfo
    {
        protected TreatStringAsEnum treatStringAs;

        /// <summary>
        /// Captures the first three digit runs separated by any single non-digit. Example:
        /// "2021-03-07" gives 2021, 3 and 7, and "12:30:05" gives 12, 30 and 5.
        /// </summary>
        protected static Regex defaultRegEx = new Regex(@"(?:([\d]+)[^\d]([\d]+)[^\d]([\d]+))");

        /// <summary>
        /// Components that are not found, or that fail to parse, come back as 0. TryParse writes 0
        /// on failure, which overwrites the caller's value. When the regex does not match, every
        /// group is empty, so a, b and c all become 0.
        /// </summary>
        private static void parseComponents(String s, ref int a, ref int b, ref int c)
        {
            Match matchComponents = defaultRegEx.Match(s);
            if (matchComponents != null)
            {
                GroupCollection gcoll = matchComponents.Groups;
                int count = gcoll.Count;
                if (count > 1)
                {
                    Int32.TryParse(gcoll[1].Value, out a);
                    if (count > 2)
                    {
                        Int32.TryParse(gcoll[2].Value, out b);
                        if (count > 3)
                            Int32.TryParse(gcoll[3].Value, out c);
                    }
                }
            }
        }

        #region IDataColumnExtraInfo Members

        /// <summary>
        /// -1 means the digit count has not been set.
        /// </summary>
        protected int totalDigits = -1;

        /// <summary>
        ///     How many digits does this parameter have in total?
        /// </summary>
        public int TotalDigits
        {
            get { return totalDigits; }
            set { totalDigits = value; }
        }

        protected int fractionDigits = -1;

        /// <summary>
        ///     How many digits does this parameter have in the fractional part?
        /// </summary>
        public Int32 FractionDigits
        {
            get { return fractionDigits; }
            set { fractionDigits = value; }
        }

        /// <summary>
        ///     Enum to indicate how to regenerate strings...
        /// </summary>
        public Enum TreatStringAs
        {
            get { return treatStringAs; }
            // The setter casts to TreatStringAsEnum, so an Enum of any other type throws
            // InvalidCastException.
            set { treatStringAs = (TreatStringAsEnum) value; }
        }

        /// <summary>
        ///     Function to indicate how to convert strings (0000-00-00) to dates, when we know that those strings actually
        ///     represent dates or times
        /// </summary>
        /// <param name="obj">string form of the dates</param>
        /// <returns></returns>
        public Object ConvertStringFromNativeToTreatedAs(Object obj)
        {
            // Non-string values are converted with ToString before parsing. The original obj is
            // returned unchanged for modes other than Date and Time.
            if (obj == null)
                return null;
            String sobj;
            if (!(obj is String))
                sobj = obj.ToString();
            else
                sobj = (String) obj;
            int a = 0, b = 0, c = 0;
            switch (treatStringAs)
            {
                case TreatStringAsEnum.Date:
                    if ("" == sobj) return null;
                    parseComponents(sobj, ref a, ref b, ref c);
                    // All-zero components, such as "0000-00-00", mean "no date" and map to null.
                    if (a == 0 && b == 0 && c == 0)
                        return null;
                    // Out-of-range low parts are clamped. The year is raised to at least 1900, and
                    // the month and day to at least 1. Example: "0000-05-00" becomes 1900-05-01.
                    // Values that are too high, such as month 13, still fail and give null.
                    if (a < 1900) a = 1900;
                    if (b < 1) b = 1;
                    if (c < 1) c = 1;
                    try
                    {
                        return new DateTime(a, b, c);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        return null;
                    }
                case TreatStringAsEnum.Time:
                    if ("" == sobj) return null;
                    parseComponents(sobj, ref a, ref b, ref c);
                    try
                    {
                        // Only the time of day is meaningful, so the date part is fixed at
                        // 0001-01-01. An hour above 23, or a minute or second above 59, gives
                        // null.
                        return new DateTime(1, 1, 1, a, b, c);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        return null;
                    }
                    // case DateTime: default: treat as is... 
            }
            return obj;
        }

        /// <summary>
        ///     Reverse function...
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public Object ConvertStringFromTreatedAsToNative(Object obj)
        {
            // Non-DateTime input is parsed with the invariant culture, so unparsable text throws
            // FormatException.
            if (obj == null)
                return null;
            DateTime dt;
            if (obj is DateTime)
                dt = (DateTime) obj;
            else
                dt = DateTime.Parse(obj.ToString(), CultureInfo.InvariantCulture);

            switch (treatStringAs)
            {
                case TreatStringAsEnum.Date:
                    // This writes back the same yyyy-MM-dd shape that the forward conversion
                    // parses.
                    return dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case TreatStringAsEnum.Time:
                    return dt.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
            }
            // case DateTime: default: treat as is... 

            return obj;
        }

        #endregion

        #region IUpdateDataColumn Members

        protected Dictionary<Object, Object> mapObj2Obj = new Dictionary<Object, Object>();

        /// <summary>
        ///     This function shall return null if the key is not defined...
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public object this[object key]
        {
            // A missing key returns null, so null cannot tell an absent key from a stored null
            // value.
            get
            {
                if (!mapObj2Obj.ContainsKey(key))
                    return null; // don't use exceptions, this might be very slow !!!
                return mapObj2Obj[key];
            }
            set { mapObj2Obj[key] = value; }
        }

        #endregion
    }
}
