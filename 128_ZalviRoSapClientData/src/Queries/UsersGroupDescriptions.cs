/*
 * Loads a lookup from user group key to description text by reading the NUM and TEXT fields of
 * table AQGTB through ReadTable on the current connection. Rows are filtered on SPRSL, using
 * either the given language or the session language when none is set. The three-argument
 * constructor loads only when autoLoad is true, and the one-argument constructor always loads with
 * no language. GetDescription then answers from the filled dictionary.
 */
namespace ZalviRo.Sap.Client.Data.Queries
{
    using ERPConnect.Utils;
    using ZalviRo.dordelix.Globalization;
    using ZalviRo.dordelix.Misc;
    using System.Collections.Generic;

    public class UsersGroupDescriptions: Dictionary<string, string>
    {
        /// <summary>
        /// These names serve both as the fields requested from the table and as the column names
        /// read back from each result row.
        /// </summary>
        public const string USERSGROUPColumnString = "NUM";
        public const string COMMENTColumnString = "TEXT";

        private R3connectionProvider r3ConnectionProvider;
        private R3connection cnx => r3ConnectionProvider.GetCnx();
        /// <summary>
        /// A null value makes the query filter on sy-langu instead of a literal language code.
        /// </summary>
        private string language;


        private void load()
        {
            updateInfoAreaComments(language);
        }

        public UsersGroupDescriptions(IR3connectionProvider cnxProvider, string language, bool autoLoad)
        {
            this.r3ConnectionProvider = new R3connectionProvider(cnxProvider);
            this.language = language;
            if (autoLoad)
            {
                load();
            }
        }

        public UsersGroupDescriptions(IR3connectionProvider cnxProvider)
        {
            this.r3ConnectionProvider = new R3connectionProvider(cnxProvider);
            this.language = null;
            load();
        }

        /// <summary>
        /// An unknown key yields string.Empty rather than null, so callers can show the result
        /// directly.
        /// </summary>
        public string GetDescription(string infoArea)
        {
            if (!this.TryGetValue(infoArea, out var description))
            {
                description = string.Empty;
            }
            return description;
        }

        private string txtshOrtxtlg(string sh, string lg)
        {
            lg = ((string)ZalviRo.dordelix.Misc.Converter.DefaultIfNull(lg, string.Empty));
            return lg;
        }

        /// <summary>
        /// Select AQGTB where sprsl = language, or sprsl = sy-langu when no language is set.
        /// </summary>
        private void updateInfoAreaComments(string language)
        {
            // The dictionary is emptied first, so a reload replaces earlier entries instead of
            // merging with them.
            Clear();
            // Any exception from the read is swallowed, so a failed query leaves the dictionary
            // empty or holding only the rows added before the failure.
            try
            {
                var reader = new ReadTable(cnx);
                reader.AddField(USERSGROUPColumnString);
                reader.AddField(COMMENTColumnString);

                // The field, not the method parameter, picks the filter; load passes the same
                // value, so the two agree.
                if (this.language == null)
                {
                    reader.AddCriteria("SPRSL = sy-langu");
                }
                else
                {
                    // Doubling single quotes keeps the value inside one quoted literal, so "D"
                    // becomes SPRSL = 'D' and O'X becomes SPRSL = 'O''X'.
                    reader.AddCriteria("SPRSL = '" + this.language.Replace("'", "''") + "'");
                }
                reader.TableName = "AQGTB";
                reader.Run();

                foreach (System.Data.DataRow dataLine in reader.Result.Rows)
                {
                    // Assigning through the indexer means a repeated NUM keeps the text of its
                    // last row instead of throwing on a duplicate key.
                    this[dataLine[USERSGROUPColumnString].ToString()] = dataLine[COMMENTColumnString].ToString();
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
