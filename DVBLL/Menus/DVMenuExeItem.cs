using System;
using System.Collections.Generic;
using System.Linq;

namespace DVBLL
{
    /// <summary>The kind of item of the engine's menus (the engine's own numbering).</summary>
    public enum D7VEMMenuItemType
    {
        Unknown,
        Query,
        Report,
        Cube,
        CrystalReport
    }

    /// <summary>The output formats a cube offers in Excel.</summary>
    [Serializable]
    public class DVXLSMCubFormat
    {
        public bool Roambi { get; set; }
    }

    /// <summary>
    /// A menu item the report engine runs (query, report, cube...): its parameters and the output
    /// formats it offers.
    /// </summary>
    [Serializable]
    public class DVMenuExeItem : DVMenuItem
    {
        public DVMenuExeItem()
        {
            Params = new List<DVParam>();
            Formats = new string[0];
            BaseConfigFormats = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            XLSMCubFormat = new DVXLSMCubFormat();
            InitialFiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Topics = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public List<DVParam> Params { get; private set; }
        public bool PDF { get; set; }
        public bool HTML { get; set; }
        public bool OWCCub { get; set; }
        public bool XLSMCub { get; set; }
        public DVXLSMCubFormat XLSMCubFormat { get; set; }
        /// <summary>The other output formats (DVOutputFormatInfo names) the item offers.</summary>
        public string[] Formats { get; set; }
        /// <summary>Format name to output file extension, as the engine's configuration maps them.</summary>
        public Dictionary<string, string> BaseConfigFormats { get; private set; }
        /// <summary>Format name to the destination the item keeps for it: its file ("[file]sheet") or table, and its topic ("cell[mode]").</summary>
        public Dictionary<string, string> InitialFiles { get; private set; }
        public Dictionary<string, string> Topics { get; private set; }
        public string FileName { get; set; }
        public string QueryName { get; set; }
        public D7VEMMenuItemType D7VEMItemType { get; set; }

        public DVMenuExeItem Clone()
        {
            DVMenuExeItem clone = (DVMenuExeItem)MemberwiseClone();
            clone.Params = Params.Select(p => p.Clone()).ToList();
            clone.Formats = (string[])Formats.Clone();
            clone.BaseConfigFormats = new Dictionary<string, string>(BaseConfigFormats, StringComparer.OrdinalIgnoreCase);
            return clone;
        }

        /// <summary>
        /// For each parameter: its name, the query-string key it travels under (DVQS.GetParamKey) and
        /// its value.
        /// </summary>
        public void BuildParamsNamesValuesForURL(out string[] paramsNames, out string[] paramsValues, out string[] paramsValuesWoConv)
        {
            paramsNames = Params.Select(p => p.ParamName).ToArray();
            paramsValues = Params.Select(p => DVQS.GetParamKey(p.ParamName)).ToArray();
            paramsValuesWoConv = Params.Select(p => p.Value ?? string.Empty).ToArray();
        }

        /// <summary>True when the parameter under that key holds its default value, so the link need not carry it.</summary>
        public bool IsParamValueDefaultValue(string paramKey, string value)
        {
            return Params.Any(p => DVQS.GetParamKey(p.ParamName) == paramKey && p.DefaultValue == value);
        }

        /// <summary>The name of the item's output file: its query (or text), without the characters a file name can't hold.</summary>
        public string BuildOutFilename()
        {
            return System.Text.RegularExpressions.Regex.Replace(QueryName ?? Text ?? "output", "[\\\\/:\\*\\?\"<>\\|]", "_");
        }

        /// <summary>
        /// Asks the report engine for the parameters of the item's query (its project FileName, QueryName): name and
        /// value, the value also the default. Kept parameters stay unless forceReload.
        /// </summary>
        public void BuildParamsList(string subscriberID, DVUser dvUser, string pwd, int timeout, bool forceReload, bool withValues)
        {
            if (Params.Count > 0 && !forceReload)
                return;
            Params.Clear();
            d7vnrtEXLib.IZalviRoProject project = new d7vnrtEXLib.CnDvnrtEXO().GetProject();
            project.Open2(FileName);
            try
            {
                foreach (d7vnrtEXLib.IZalviRoPrjItemQueryBase query in project.Queries)
                    if (query.Name == QueryName)
                        foreach (d7vnrtEXLib.IZalviRoParameter p in query[0])
                        {
                            string value = withValues && p.Value != null ? Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture) : null;
                            Params.Add(new DVParam { ParamName = p.Name, Title = p.Name, DataType = ToDataType(p.Type), Value = value, ValueToUse = value, DefaultValue = value, Visible = true, Edit = true });
                        }
            }
            finally
            {
                project.Close();
            }
        }

        private static DVParamDataType ToDataType(d7vnrtEXLib.tagZalviRoDataTypeEnum type)
        {
            switch (type)
            {
                case d7vnrtEXLib.tagZalviRoDataTypeEnum.vsLong: return DVParamDataType.tInteger;
                case d7vnrtEXLib.tagZalviRoDataTypeEnum.vsDouble: return DVParamDataType.tDouble;
                case d7vnrtEXLib.tagZalviRoDataTypeEnum.vsDate: return DVParamDataType.tDate;
                case d7vnrtEXLib.tagZalviRoDataTypeEnum.vsTime: return DVParamDataType.tTime;
                case d7vnrtEXLib.tagZalviRoDataTypeEnum.vsTimeStamp: return DVParamDataType.tTimestamp;
                default: return DVParamDataType.tText;
            }
        }

        /// <summary>
        /// Asks the report engine for the list of values of parameter iParam of the item's query: the engine gives the
        /// parameter's value, a list of entries. Answers the error text, empty when the list was filled.
        /// </summary>
        public string BuildParamListValues(string subscriberID, DVUser dvUser, string pwd, int iParam)
        {
            DVParam param = Params[iParam];
            d7vnrtEXLib.IZalviRoProject project = new d7vnrtEXLib.CnDvnrtEXO().GetProject();
            try
            {
                project.Open2(FileName);
                try
                {
                    foreach (d7vnrtEXLib.IZalviRoPrjItemQueryBase query in project.Queries)
                        if (query.Name == QueryName)
                            foreach (d7vnrtEXLib.IZalviRoParameter p in query[0])
                                if (p.Name == param.ParamName)
                                {
                                    string list = Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
                                    param.ListValues = ZalviRo.RENRINO.Project.ZalviRoParameters.SplitList(list).Where(v => v.Length > 0).ToList();
                                    return string.Empty;
                                }
                }
                finally
                {
                    project.Close();
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return "The query " + QueryName + " has no parameter " + param.ParamName;
        }

        /// <summary>
        /// The default values of the parameters after the named one, recomputed once its value changed: the engine
        /// gives no formula defaults here, so each keeps its default value.
        /// </summary>
        public string[] RecalcDefaultValueParams(string subscriberID, DVUser dvUser, string pwd, string paramName)
        {
            int i = Params.FindIndex(p => p.ParamName == paramName);
            return Params.Skip(i + 1).Select(p => p.DefaultValue).ToArray();
        }
    }

    [Serializable] public class DVMenuQueryItem : DVMenuExeItem { }
    [Serializable] public class DVMenuReportItem : DVMenuExeItem { }
    [Serializable] public class DVMenuPivotItem : DVMenuExeItem { }
    [Serializable] public class DVMenuCubeItem : DVMenuExeItem { }
    [Serializable] public class DVMenuReportBookItem : DVMenuExeItem { }
    [Serializable] public class DVMenuCubeOlapItem : DVMenuExeItem { }
    /// <summary>A query or report published as a file (FileName, under the publication folder when relative).</summary>
    [Serializable] public class DVMenuStaticItem : DVMenuExeItem { }
    [Serializable] public class DVMenuStaticQueryItem : DVMenuStaticItem { }
    [Serializable] public class DVMenuStaticReportItem : DVMenuStaticItem { }
    [Serializable] public class DVMenuStaticCubeItem : DVMenuExeItem { }
    /// <summary>A link to a file of the server (its path may hold %variables%).</summary>
    [Serializable] public class DVMenuLinkFileItem : DVMenuItem
    {
        public string FilePath { get; set; }
    }

    /// <summary>
    /// A dashboard of the engine's EBIS server: the engine makes its launch file. The engine is absent, so
    /// the run answers its error text (the caller sends it as the request's error).
    /// </summary>
    [Serializable] public class DVMenuEBISItem : DVMenuItem
    {
        public string Run(string tempFolder, string scheme, string host, string port, string menuAlias, string user, string pwd, DVSecurity.AuthMode authMode,
            string[] groups, string options, string subscriberID, ref string cookieId, ref string d7CookieID)
        {
            return "the EBIS dashboards need the report engine, which is not installed";
        }
    }

    /// <summary>A workspace of the engine's web vision client: the engine makes its launch file (absent here, as for EBIS).</summary>
    [Serializable] public class DVMenuDSVItem : DVMenuItem
    {
        public string GetVVVTempFile(string userHostAddress, string tempFolder, string url, string menuAlias, string user, string pwd, DVSecurity.AuthMode authMode,
            string subscriberID, ref string cookieId, ref string d7CookieID)
        {
            return "the web vision workspaces need the report engine, which is not installed";
        }
    }
}
