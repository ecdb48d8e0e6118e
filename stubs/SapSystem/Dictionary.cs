// Stand-in SAP system (see SapSystem.cs): the dictionary function modules a client browses the
// system with, answered from the data file: RFC_FUNCTION_SEARCH (its function modules),
// RFC_GET_FUNCTION_INTERFACE (their parameters), RPY_TABLE_READ (a table's fields) and
// RSAQ_REMOTE_QUERY_CALL_CATALOG (the ABAP queries of user groups).
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ERPConnect;

namespace SapStandIn
{
    public partial class SapSystem
    {
        static readonly string[] rpyFields = { "TABLNAME", "FIELDNAME", "DTELNAME", "CHECKTABLE", "KEYFLAG", "POSITION", "REFTABLE", "REFFIELD",
            "INCLNAME", "NOTNULL", "DOMANAME", "PARAMID", "LOGFLAG", "HEADLEN", "SCRLEN_S", "SCRLEN_M", "SCRLEN_L", "DDTEXT", "REPTEXT",
            "SCRTEXT_S", "SCRTEXT_M", "SCRTEXT_L", "DATATYPE", "LENGTH", "OUTPUTLEN", "DECIMALS", "LOWERCASE", "SIGNFLAG", "LANGFLAG",
            "VALUETAB", "CONVEXIT", "INTTYPE", "INTLENGTH", "VALUEEXIST", "ADMINFIELD" };

        /// <summary>The interface of a dictionary function module; false for any other name.</summary>
        private bool dictionaryInterface(RFCFunction f)
        {
            switch (f.Name)
            {
                case "RFC_FUNCTION_SEARCH":
                    f.Imports.Add(scalar("FUNCNAME", RFCTYPE.TYPE_CHAR, 30));
                    f.Imports.Add(scalar("GROUPNAME", RFCTYPE.TYPE_CHAR, 26));
                    f.Imports.Add(scalar("LANGUAGE", RFCTYPE.TYPE_CHAR, 1));
                    f.Tables.Add(table("FUNCTIONS", ("FUNCNAME", 30), ("GROUPNAME", 26), ("APPL", 1), ("HOST", 8), ("STEXT", 74)));
                    return true;
                case "RFC_GET_FUNCTION_INTERFACE":
                    f.Imports.Add(scalar("FUNCNAME", RFCTYPE.TYPE_CHAR, 30));
                    f.Imports.Add(scalar("LANGUAGE", RFCTYPE.TYPE_CHAR, 1));
                    f.Imports.Add(scalar("NONE_UNICODE_LENGTH", RFCTYPE.TYPE_CHAR, 1));
                    f.Tables.Add(table("PARAMS", ("PARAMCLASS", 1), ("PARAMETER", 30), ("TABNAME", 30), ("FIELDNAME", 30), ("EXID", 1),
                        ("POSITION", 10), ("OFFSET", 10), ("INTLENGTH", 10), ("DECIMALS", 10), ("DEFAULT", 21), ("PARAMTEXT", 79), ("OPTIONAL", 1)));
                    return true;
                case "RPY_TABLE_READ":
                    f.Imports.Add(scalar("TABLE_NAME", RFCTYPE.TYPE_CHAR, 30));
                    f.Imports.Add(scalar("LANGUAGE", RFCTYPE.TYPE_CHAR, 1));
                    f.Imports.Add(scalar("ACTIVATION_TYPE_I", RFCTYPE.TYPE_CHAR, 1));
                    f.Tables.Add(table("TABL_FIELDS", rpyFields.Select(n => (n, 60)).ToArray()));
                    return true;
                case "RSAQ_REMOTE_QUERY_CALL_CATALOG":
                    f.Imports.Add(scalar("WORKSPACE", RFCTYPE.TYPE_CHAR, 1));
                    f.Imports.Add(scalar("GENERIC_USERGROUP", RFCTYPE.TYPE_CHAR, 12));
                    f.Imports.Add(scalar("GENERIC_QUERYNAME", RFCTYPE.TYPE_CHAR, 14));
                    f.Imports.Add(scalar("LANGUAGE", RFCTYPE.TYPE_CHAR, 1));
                    f.Tables.Add(table("QUERYCATALOG", ("NUM", 12), ("QUERY", 14), ("QTEXT", 60)));
                    return true;
            }
            return false;
        }

        /// <summary>Runs a dictionary function module on the data file; false for any other name.</summary>
        private bool dictionaryCall(RFCFunction f)
        {
            switch (f.Name)
            {
                case "RFC_FUNCTION_SEARCH":
                    foreach (XElement d in data.Elements("function").Where(d => like((string)d.Attribute("name"), text(f, "FUNCNAME"))))
                    {
                        RFCStructure s = f.Tables["FUNCTIONS"].AddRow();
                        s["FUNCNAME"] = (string)d.Attribute("name");
                        s["STEXT"] = (string)d.Attribute("x") ?? string.Empty;
                    }
                    return true;
                case "RFC_GET_FUNCTION_INTERFACE":
                {
                    XElement d = data.Elements("function").FirstOrDefault(e => (string)e.Attribute("name") == text(f, "FUNCNAME"))
                        ?? throw new ERPException("Function module " + text(f, "FUNCNAME") + " not found (FU_NOT_FOUND)");
                    int position = 0;
                    foreach (XElement p in d.Elements())
                    {
                        string paramClass = p.Name == "import" ? "I" : p.Name == "export" ? "E" : p.Name == "table" ? "T" : null;
                        if (paramClass == null) continue;
                        RFCStructure s = f.Tables["PARAMS"].AddRow();
                        s["PARAMCLASS"] = paramClass;
                        s["PARAMETER"] = (string)p.Attribute("n");
                        s["TABNAME"] = (string)p.Attribute("source") ?? string.Empty;
                        s["EXID"] = paramClass == "T" ? "h" : (string)p.Attribute("t") ?? "C";
                        s["POSITION"] = (++position).ToString();
                        s["INTLENGTH"] = ((int?)p.Attribute("l") ?? 0).ToString();
                        s["DECIMALS"] = "0";
                        s["PARAMTEXT"] = (string)p.Attribute("x") ?? string.Empty;
                        s["OPTIONAL"] = paramClass == "I" ? "X" : string.Empty;
                    }
                    return true;
                }
                case "RPY_TABLE_READ":
                {
                    XElement t = dataTable(text(f, "TABLE_NAME"));
                    int position = 0;
                    foreach (XElement c in t.Elements("field"))
                    {
                        RFCStructure s = f.Tables["TABL_FIELDS"].AddRow();
                        foreach (string n in rpyFields) s[n] = string.Empty;
                        s["TABLNAME"] = (string)t.Attribute("name");
                        s["FIELDNAME"] = (string)c.Attribute("n");
                        s["POSITION"] = (++position).ToString();
                        s["DDTEXT"] = s["REPTEXT"] = s["SCRTEXT_L"] = (string)c.Attribute("x") ?? string.Empty;
                        s["INTTYPE"] = (string)c.Attribute("type") ?? "C";
                        s["LENGTH"] = s["INTLENGTH"] = s["OUTPUTLEN"] = ((int?)c.Attribute("l") ?? 0).ToString();
                        s["DECIMALS"] = ((int?)c.Attribute("d") ?? 0).ToString();
                    }
                    return true;
                }
                case "RSAQ_REMOTE_QUERY_CALL_CATALOG":
                {
                    string area = text(f, "WORKSPACE") == "G" ? "GlobalArea" : "StandardArea";
                    string group = text(f, "GENERIC_USERGROUP"), name = text(f, "GENERIC_QUERYNAME");
                    foreach (XElement q in data.Elements("query").Where(q => ((string)q.Attribute("area") ?? "StandardArea") == area
                        && like((string)q.Attribute("group") ?? string.Empty, group) && like((string)q.Attribute("n"), name)))
                    {
                        RFCStructure s = f.Tables["QUERYCATALOG"].AddRow();
                        s["NUM"] = (string)q.Attribute("group") ?? string.Empty;
                        s["QUERY"] = (string)q.Attribute("n");
                        s["QTEXT"] = (string)q.Attribute("x") ?? string.Empty;
                    }
                    return true;
                }
            }
            return false;
        }

        static string text(RFCFunction f, string import)
        {
            return SapXml.ToText(f.Imports[import].ParamValue).Trim();
        }

        /// <summary>SAP's generic names: * stands for any text, + for one character; blank matches all.</summary>
        static bool like(string value, string mask)
        {
            if (string.IsNullOrEmpty(mask)) return true;
            string pattern = "^" + Regex.Escape(mask).Replace("\\*", ".*").Replace("\\+", ".") + "$";
            return Regex.IsMatch(value ?? string.Empty, pattern, RegexOptions.IgnoreCase);
        }
    }
}
