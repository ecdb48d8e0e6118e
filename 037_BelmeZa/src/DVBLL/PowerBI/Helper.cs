using System;
using System.Linq;
using ZalviRo.Configuration.Common;
using ZalviRo.Core.Win32;
using ZalviRo.Secure.ProdData.Model;

namespace DVBLL.PowerBI
{
    public partial class Helper
    {
        public const string DdiForPowerBIReportsBaseKey = "Custom Power BI Datasource";
        public const string DdiForPowerBIReportsDefaultDSN = "Default Power BI";

        /// <summary>
        /// A per-user model parameter takes precedence. Without one, the value comes from the
        /// aliases ini file, defaulting to DdiForPowerBIReportsDefaultDSN.
        /// </summary>
        public static string GetDataSourceToUseForPowerBIReportsSupport(string userName)
        {
            string ret = GetDataSourceToUseForPowerBIReportsSupportFromProperties(userName);
            if (ret == null)
                ret = GetDefaultDataSourceToUseForPowerBIReportsSupport();
            return ret;

        }
        private static string GetDefaultDataSourceToUseForPowerBIReportsSupport()
        {

            ISettingProperty setting = new Settings();
            string aliaseFilename = setting.GetProperty("zalviro.data.ddi.aliases.ini");

       
            ZalviRo.Configuration.Common.Ini ini = new ZalviRo.Configuration.Common.Ini();


            // The default is returned when the "Web" section lacks the key.
            return ini.GetProfileString("Web", DdiForPowerBIReportsBaseKey, DdiForPowerBIReportsDefaultDSN, aliaseFilename);
        }
        private static string GetDataSourceToUseForPowerBIReportsSupportFromProperties(string userName)
        {
            IModelParametersProvider provider = new ModelParametersProvider();
            IModelParameters parameters = provider.GetModelParameters(userName, "#");

            IModelParameter parameter = parameters.GetParameters().Where(data => data.Name == DdiForPowerBIReportsBaseKey).FirstOrDefault();

            if (parameter == null)
                return null;

            /*
             * Older versions may have left rows for the custom data source that must not be used.
             * The values are therefore searched from the last one backwards, ignoring null and empty values.
            */
            string[] values = Enumerable.Reverse(parameter.GetValues()).ToArray();
            if (values.Length > 0)
            {
                // Skips null values, the literal '' and values that are blank once unquoted. The
                // match is returned unquoted.
                string value = values.Where(data => data != null && ("''" != data) && !string.IsNullOrWhiteSpace(RemoveDelimiter(data, singleQuote))).FirstOrDefault();
                return value == null ? null : RemoveDelimiter(value, singleQuote);
            }
            else
            {
                return null;
            }
        }


        private static char[] singleQuote = new char[] { '\'' };

        /// <summary>
        /// Trims the value, then strips one pair of enclosing delimiters and collapses doubled
        /// delimiters. For example, "'it''s'" becomes "it's", "''" becomes empty, and "'a" is
        /// returned unchanged.
        /// </summary>
        private static string RemoveDelimiter(string identifier, char[] delimiters)
        {
            string data = identifier.Trim();

            // if has less than two character it is sure than it does not start and end with an identifier so
            // return it as it is.
            if (data.Length < 2)
                return data;

            // if no delimiters return the trimmed data as it is
            if (delimiters.Count() == 0)
                return data;
            string delimiter1 = delimiters[0].ToString();
            string delimiter2 = delimiter1;

            // With two different delimiters, only the closing one is un-doubled.
            if (delimiters.Count() > 1)
                delimiter2 = delimiters[1].ToString();


            if (data[0].ToString() != delimiter1 || data[data.Length - 1].ToString() != delimiter2)
                return data;

            // there must be at least a character with a quotation identifier at the begining and another at the end.
            // If there are only two character then the value is an empty string.
            if (data.Length == 2)
                return string.Empty;

            // there are more than 2 characters: at a minimum there are three; the two identifiers and an element.
            if (delimiters.Count() == 2 && delimiter1 != delimiter2) // so we have at least the two identifiers and an element; they don t match
                data = data.Replace(delimiter2 + delimiter2, delimiter2);
            else
                data = data.Replace(delimiter1 + delimiter1, delimiter1);
            // Un-doubling runs before the outer pair is removed, so the substring drops the first
            // and last characters of the already-collapsed text.
            data = data.Substring(1, data.Length - 2);
    

            return data;

        }

    }

}
