/*
 * Converts parameter values between the stored form, which uses DVParam formats with the invariant
 * culture, and the display form, which uses standard .NET formats with the current culture. The
 * string converters split text into lines and values with ZalviRoParameters, convert each value by
 * data type, then rebuild the text with the same helpers. A value that fails to parse is kept
 * unchanged instead of raising an error. The DateTime overloads format a picked date into either
 * form.
 */
using System;
using System.Globalization;
using ZalviRo.RENRINO.Project;
using DVBLL;

namespace DVWEB
{
    public static class DWParam
    {
        /// <summary>
        /// Standard formats: "d" is the short date, "T" the long time and "G" the short date with
        /// long time, each following the culture used.
        /// </summary>
        private static string DisplayDateFormat = "d";
        private static string DisplayTimeFormat = "T";
        private static string DisplayTimestampFormat = "G";

        /// <summary>
        /// When DisplayInfo is false, only the first value of each line is converted and kept. When
        /// it is true, every value is kept.
        /// </summary>
        public static string DV2Display(string ToConvert, DVParamDataType Type, bool DisplayInfo)
        {
            string[] lines = ZalviRoParameters.SplitList(ToConvert);
            string[] res = new string[lines.Length];

            for (int i = 0; i < lines.Length; i++)
            {
                string[] values = ZalviRoParameters.SplitValues(lines[i]);
                int lenv = DisplayInfo ? values.Length : 1;
                string[] newvalues = new string[lenv];

                for (int j = 0; j < lenv; j++)
                {
                    try
                    {
                        if (Type == DVParamDataType.Date)
                        {
                            try
                            {
                                // The date format is tried first, then the timestamp format, so a
                                // stored timestamp still displays as just its date.
                                DateTime res1 = DateTime.ParseExact(values[j], DVParam.DateFormat, CultureInfo.InvariantCulture);
                                newvalues[j] = res1.ToString(DisplayDateFormat);
                            }
                            catch
                            {
                                DateTime res1 = DateTime.ParseExact(values[j], DVParam.TimestampFormat, CultureInfo.InvariantCulture);
                                newvalues[j] = res1.ToString(DisplayDateFormat);
                            }
                        }
                        else if (Type == DVParamDataType.Time)
                        {
                            DateTime res1 = DateTime.ParseExact(values[j], DVParam.TimeFormat, CultureInfo.InvariantCulture);
                            newvalues[j] = res1.ToString(DisplayTimeFormat);
                        }
                        else if (Type == DVParamDataType.Timestamp)
                        {
                            DateTime res1 = DateTime.ParseExact(values[j], DVParam.TimestampFormat, CultureInfo.InvariantCulture);
                            newvalues[j] = res1.ToString(DisplayTimestampFormat);
                        }
                        else if (Type == DVParamDataType.Integer)
                        {
                            long res1 = long.Parse(values[j], CultureInfo.InvariantCulture);
                            newvalues[j] = res1.ToString(CultureInfo.CurrentCulture);
                        }
                        else if (Type == DVParamDataType.Double)
                        {
                            string tostring = values[j];
                            // Support to comma decimal separator
                            if (tostring.IndexOf(',') != -1 && tostring.IndexOf('.') == -1)
                                tostring = tostring.Replace(',', '.');
                            double res1 = double.Parse(tostring, CultureInfo.InvariantCulture);
                            // The current culture sets the separator, so 3.5 shows as "3,5" in
                            // cultures that use a decimal comma.
                            newvalues[j] = res1.ToString(CultureInfo.CurrentCulture);
                        }
                        else
                        {
                            newvalues[j] = values[j];
                        }
                    }
                    catch
                    {
                        // Malformed stored data is still shown, as its raw text.
                        newvalues[j] = values[j];
                    }
                }
                res[i] = ZalviRoParameters.BuildValues(newvalues);
            }
            return ZalviRoParameters.BuildList(res);
        }
        public static bool IsDisplaySpecial(string ToCheck)
        {
            return ZalviRoDateTimeParameter.IsDisplaySpecial(ToCheck);
        }

        public static bool IsDisplayValid(string ToCheck, DVParamDataType Type)
        {
            return true;
        }

        /// <summary>
        /// The inverse of DV2Display for typed text. Each value is parsed with the display format
        /// in the current culture and written in the stored format with the invariant culture.
        /// Every value on every line is kept.
        /// </summary>
        public static string Display2DV(string ToConvert, DVParamDataType Type)
        {
            string[] lines = ZalviRoParameters.SplitList(ToConvert);
            string[] res = new string[lines.Length];

            for (int i = 0; i < lines.Length; i++)
            {
                string[] values = ZalviRoParameters.SplitValues(lines[i]);
                string[] newvalues = new string[values.Length];

                for (int j = 0; j < values.Length; j++)
                {
                    try
                    {
                        if (Type == DVParamDataType.Date)
                        {
                            // ParseExact needs the current culture's exact short-date pattern.
                            // Other layouts fall to the catch and are kept as typed.
                            DateTime res1 = DateTime.ParseExact(values[j], DisplayDateFormat, CultureInfo.CurrentCulture);
                            newvalues[j] = res1.ToString(DVParam.DateFormat, CultureInfo.InvariantCulture);
                        }
                        else if (Type == DVParamDataType.Time)
                        {
                            DateTime res1 = DateTime.ParseExact(values[j], DisplayTimeFormat, CultureInfo.CurrentCulture);
                            newvalues[j] = res1.ToString(DVParam.TimeFormat, CultureInfo.InvariantCulture);
                        }
                        else if (Type == DVParamDataType.Timestamp)
                        {
                            try
                            {
                                DateTime res1 = DateTime.ParseExact(values[j], DisplayTimestampFormat, CultureInfo.CurrentCulture);
                                newvalues[j] = res1.ToString(DVParam.TimestampFormat, CultureInfo.InvariantCulture);
                            }
                            catch
                            {
                                // A timestamp typed as a date alone is also accepted and is stored
                                // as midnight of that day.
                                DateTime res1 = DateTime.ParseExact(values[j], DisplayDateFormat, CultureInfo.CurrentCulture);
                                newvalues[j] = res1.ToString(DVParam.TimestampFormat, CultureInfo.InvariantCulture);
                            }
                        }
                        else if (Type == DVParamDataType.Integer)
                        {
                            long res1 = long.Parse(values[j], CultureInfo.CurrentCulture);
                            newvalues[j] = res1.ToString(CultureInfo.InvariantCulture);
                        }
                        else if (Type == DVParamDataType.Double)
                        {
                            // No comma swap happens here. The current culture's separators decide
                            // how the number is read.
                            double res1 = double.Parse(values[j], CultureInfo.CurrentCulture);
                            newvalues[j] = res1.ToString(CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            newvalues[j] = values[j];
                        }
                    }
                    catch
                    {
                        newvalues[j] = values[j];
                    }
                }
                res[i] = ZalviRoParameters.BuildValues(newvalues);
            }
            return ZalviRoParameters.BuildList(res);
        }

        /// <summary>
        /// Timestamp and every type other than Date and Time use the full timestamp format.
        /// </summary>
        public static string Display2DV(DateTime ToConvert, DVParamDataType Type)
        {
            string res;
            if (Type == DVParamDataType.Date)
            {
                res = ToConvert.ToString(DVParam.DateFormat, CultureInfo.InvariantCulture);
            }
            else if (Type == DVParamDataType.Time)
            {
                res = ToConvert.ToString(DVParam.TimeFormat, CultureInfo.InvariantCulture);
            }
            else if (Type == DVParamDataType.Timestamp)
            {
                res = ToConvert.ToString(DVParam.TimestampFormat, CultureInfo.InvariantCulture);
            }
            else
            {
                res = ToConvert.ToString(DVParam.TimestampFormat, CultureInfo.InvariantCulture);
            }            
            return res;
        }

        /// <summary>
        /// Picks the format the same way as the overload above, but produces the display form in
        /// the current culture.
        /// </summary>
        public static string Date2Display(DateTime ToConvert, DVParamDataType Type)
        {
            string res;
            if (Type == DVParamDataType.Date)
            {
                res = ToConvert.ToString(DisplayDateFormat, CultureInfo.CurrentCulture);
            }
            else if (Type == DVParamDataType.Time)
            {
                res = ToConvert.ToString(DisplayTimeFormat, CultureInfo.CurrentCulture);
            }
            else if (Type == DVParamDataType.Timestamp)
            {
                res = ToConvert.ToString(DisplayTimestampFormat, CultureInfo.CurrentCulture);
            }
            else
            {
                res = ToConvert.ToString(DisplayTimestampFormat, CultureInfo.CurrentCulture);
            }
            return res;
        }
    }
}
