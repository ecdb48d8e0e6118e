/*
 * Lists the active ODS objects of one info area, each with a readable caption. ODSBrowser reads
 * RSDODSO and drops duplicate rows. It adds a COMMENT column as the second column and fills it
 * with a description plus an "(ODS)" tag, then returns the rows sorted by object name.
 * Descriptions come from two ODSDescriptions dictionaries, one loaded for "E" and one for a
 * preferred or logon language. Both dictionaries are filled from RSDODSOT under keys of "$" plus
 * the object name. Lookup tries the preferred set first, then the English set, then falls back to
 * the key itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace ZalviRo.Sap.Client.Data.InfoAreas
{
    public class ODSBrowser
    {
        public const string ODSOBJECTColumnString = "ODSOBJECT";
        public const string COMMENTColumnString = "COMMENT";

        R3connectionProvider r3ConnectionProvider;
        R3connection cnx
        {
            get { return r3ConnectionProvider.GetCnx(); }
        }

        ODSDescriptions odsDescriptionsEnglish;
        public ODSDescriptions OdsDescriptionsEnglish
        {
            get { return odsDescriptionsEnglish; }
        }

        ODSDescriptions odsDescriptions;
        public ODSDescriptions OdsDescriptions
        {
            get { return odsDescriptions; }
        }

        public ODSBrowser(IR3connectionProvider cnxProvider)
        {
            r3ConnectionProvider = new R3connectionProvider(cnxProvider);

            // The English set is loaded at construction and is the fallback for every lookup.
            odsDescriptionsEnglish = new ODSDescriptions(cnxProvider, "E", true);
            // This constructor loads with a null language, so the load filters on sy-langu.
            odsDescriptions = new ODSDescriptions(cnxProvider);
        }

        public ODSBrowser(IR3connectionProvider cnxProvider, string preferredLanguage)
        {
            r3ConnectionProvider = new R3connectionProvider(cnxProvider);

            odsDescriptionsEnglish = new ODSDescriptions(cnxProvider, "E", true);

            // If the trimmed value is empty or "E", odsDescriptions stays null, and lookups then
            // use only the English set.
            preferredLanguage = ZalviRo.dordelix.Misc.Converter.EmptyStringIfNull(preferredLanguage).Trim();
            if (preferredLanguage == null)
            {
                odsDescriptions = new ODSDescriptions(cnxProvider, null, true);
            }
            else if (String.Empty != preferredLanguage && "E" != preferredLanguage)
            {
                odsDescriptions = new ODSDescriptions(cnxProvider, preferredLanguage, true);
            }
        }

        /// <summary>
        /// A null infoArea is read as empty, and apostrophes are doubled so the value stays inside
        /// its quotes.
        /// </summary>
        public DataTable GetODSs(string infoArea)
        {
            // read all entries
            DataTable tblPreDistinct = ZalviRo.Sap.Client.Data.Tables.Helpers.ReadTable(
                                                                    cnx,
                                                                    "RSDODSO",
                                                                    new string[] { ODSOBJECTColumnString },
                                                                    new string[] { "OBJVERS = 'A'", " AND INFOAREA = '" + (infoArea ?? String.Empty).Replace("'", "''") + "'" });
            // eliminate duplicates
            DataTable table = tblPreDistinct.Clone();
            // Rows are compared on all selected columns, and only ODSOBJECT is selected, so each
            // object appears once.
            foreach (DataRow row in tblPreDistinct.Rows.Cast<DataRow>().Select(data => data).Distinct(DataRowComparer.Default))
            {
                table.ImportRow(row);
            }

            DataColumn commentColumn = table.Columns.Add(COMMENTColumnString, typeof(string));
            // The new column is moved to position 1, directly after ODSOBJECT.
            commentColumn.SetOrdinal(1);
            foreach (DataRow row in table.Rows)
            {
                // When no text exists, the "$"-prefixed key itself comes back, so object Z1
                // without a description shows as "$Z1 (ODS)".
                string description = ODSDescriptions.GetDescription("$" + row[ODSOBJECTColumnString].ToString(), odsDescriptions, odsDescriptionsEnglish);
                if (String.Empty != description)
                {
                    description += " (ODS)";
                }
                else
                {
                    description += "(ODS)";
                }

                row[commentColumn] = description;
                row[commentColumn] = description;
            }

            // A null filter keeps every row, sorted by ODSOBJECT; the rows are then moved into a
            // new table in that order.
            DataRow[] filter = table.Select(null, ODSOBJECTColumnString);
            DataTable tableOfQueriesWithHashTag = table.Clone();
            foreach (DataRow row in filter)
            {
                tableOfQueriesWithHashTag.ImportRow(row);
                table.Rows.Remove(row);
            }


            return tableOfQueriesWithHashTag;
        }
    }

    public class ODSDescriptions : Dictionary<string, string>
    {
        R3connectionProvider r3ConnectionProvider;
        R3connection cnx
        {
            get { return r3ConnectionProvider.GetCnx(); }
        }

        /// <summary>
        /// Null means the logon language (sy-langu) is used when loading.
        /// </summary>
        string language;

        void load()
        {
            updateODSComments(language);
        }

        /// <summary>
        /// With autoLoad false nothing is loaded: load is private and only the constructors call
        /// it.
        /// </summary>
        public ODSDescriptions(IR3connectionProvider cnxProvider, string language, bool autoLoad)
        {
            r3ConnectionProvider = new R3connectionProvider(cnxProvider);

            this.language = language;

            if (autoLoad)
            {
                load();
            }
        }

        public ODSDescriptions(IR3connectionProvider cnxProvider)
        {
            r3ConnectionProvider = new R3connectionProvider(cnxProvider);

            this.language = null;

            load();
        }

        /// <summary>
        /// A missing key gives an empty string, which the static overload treats as "not found".
        /// </summary>
        public string GetDescription(string odsName)
        {
            string description;
            if (!TryGetValue(odsName, out description))
            {
                description = String.Empty;
            }

            return description;
        }

        /// <summary>
        /// Lookup order: the preferred set when it is not null, then the English set, then the key
        /// itself. odsDescriptionsEnglish is read whenever the first lookup comes back empty, so it
        /// must be set.
        /// </summary>
        public static string GetDescription(string odsName, ODSDescriptions odsDescriptions, ODSDescriptions odsDescriptionsEnglish)
        {
            string name = String.Empty;
            if (odsDescriptions != null)
            {
                name = odsDescriptions.GetDescription(odsName);
            }

            if (String.Empty == name)
            {
                name = odsDescriptionsEnglish.GetDescription(odsName);
            }

            if (String.Empty == name)
            {
                name = odsName;
            }
            return name;
        }

        /// <summary>
        /// The result is the long text, with null turned into an empty string. An empty long text
        /// gives an empty description, which the lookup treats as missing.
        /// </summary>
        string txtshOrtxtlg(string sh, string lg)
        {
            lg = ZalviRo.dordelix.Misc.Converter.DefaultIfNull(lg, String.Empty).ToString();
            return lg;
        }

        void updateODSComments(string language)
        {
            // Clearing first means each load replaces the earlier contents instead of merging with
            // them.
            Clear();

            ERPConnect.Utils.ReadTable RT;

            RT = new ERPConnect.Utils.ReadTable(cnx);
            RT.AddField("ODSOBJECT");
            RT.AddField("OBJVERS");
            RT.AddField("TXTSH");
            RT.AddField("TXTLG");
            // Only the active version is read. The field this.language, not the parameter, chooses
            // between sy-langu and a quoted language code with doubled apostrophes.
            RT.AddCriteria("OBJVERS IN ('A')");
            if(this.language==null)
                RT.AddCriteria("AND LANGU = sy-langu");
            else
                RT.AddCriteria("AND LANGU = '" + this.language.Replace("'", "''") + "'");
            RT.TableName = "RSDODSOT";
            RT.Run();

            foreach (DataRow row in RT.Result.Rows)
            {
                // Keys carry the same "$" prefix that callers use, and a later row for the same
                // object overwrites an earlier one.
                this["$" + row["ODSOBJECT"].ToString()] = txtshOrtxtlg(row["TXTSH"].ToString(), row["TXTLG"].ToString());
            }
        }
    }
}
