/*
 * Builds a CSV description of one database table: the table is chosen from the _DBSecureTable
 * value, and its columns' names, data types and maximum lengths are read from
 * information_schema.columns. Column names are rewritten to letters, digits and underscores before
 * CsvHelper writes them into a memory stream. The stream is then rewound and read back as the
 * returned string. Init() runs before the database context is opened.
 */
using System;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using ZalviRo.RENRINO;
using System.ServiceModel;
using ZalviRo.Configuration;
using ZalviRo.Driver.WCF.MenuBuilder;
using ZalviRo.Driver.WCF.OAuth2;
using ZalviRo.Driver.WCF.Secure;
using ZalviRo.Security.Cryptography;
using CsvHelper;

namespace ZalviRo.Driver.WCF
{
    public partial class UserManagementService : IZalviRoLogManager, ILastExports, IOAuth2Module, IFileManager, IMenuBuilderManager, IHomePage, IRSSFeeds, ISecure, IRights, IDDIs, IMenus, IProperties, ICompanies, IGroups, IUsers, IUsersGroups
    {
        /// <summary>
        /// Affiche la définition d'une table CSV.
        /// </summary>
        public string GetCSVTableDesc(_DBSecureTable tableType)
        {
            Init();
            string res = string.Empty;
            using (CnDBAIEntities context = new CnDBAIEntities())
            {
                // The reader and writer share one memory stream, so text the writer puts in can be
                // read back after the stream is rewound.
                using (MemoryStream csvMemStream = new MemoryStream())
                using (StreamReader csvReader = new StreamReader(csvMemStream))
                using (StreamWriter csvWriter = new StreamWriter(csvMemStream))
                using (var csvHelper = new CsvWriter(csvWriter))
                {
                    // The aliases colName, colType and maxLen must match the property names of
                    // ColInfosEntity so SqlQuery can map each row. In information_schema,
                    // character_maximum_length is null for non-character types.
                    string SQLQuery = "SELECT column_name AS colName, data_type AS colType, character_maximum_length AS maxLen FROM information_schema.columns WHERE table_name = '{TABLENAME}'";
                    // Each case swaps the placeholder for a fixed table name, some of which
                    // contain spaces. A tableType that matches no case leaves the literal
                    // {TABLENAME} in the query, so that query matches no real table name.
                    switch (tableType)
                    {
                        case _DBSecureTable.DataDomainPath:
                            SQLQuery = SQLQuery.Replace("{TABLENAME}", "Data Domain Paths");
                            break;
                        case _DBSecureTable.DDI:
                            SQLQuery = SQLQuery.Replace("{TABLENAME}", "DDI");
                            break;
                        case _DBSecureTable.Passwords:
                            SQLQuery = SQLQuery.Replace("{TABLENAME}", "Passwords");
                            break;
                        case _DBSecureTable.UserDomainLinks:
                            SQLQuery = SQLQuery.Replace("{TABLENAME}", "User Domain Links");
                            break;
                        case _DBSecureTable.UserDomains:
                            SQLQuery = SQLQuery.Replace("{TABLENAME}", "User Domains");
                            break;
                        case _DBSecureTable.Users:
                            SQLQuery = SQLQuery.Replace("{TABLENAME}", "Users");
                            break;
                        case _DBSecureTable.Menus:
                            SQLQuery = SQLQuery.Replace("{TABLENAME}", "Menus");
                            break;
                        case _DBSecureTable.MenuLinks:
                            SQLQuery = SQLQuery.Replace("{TABLENAME}", "Menu Links");
                            break;
                        case _DBSecureTable.ModelParam:
                            SQLQuery = SQLQuery.Replace("{TABLENAME}", "ModParam");
                            break;
                        case _DBSecureTable.ModelParamUserValues:
                            SQLQuery = SQLQuery.Replace("{TABLENAME}", "ModParamUserValue");
                            break;
                        case _DBSecureTable.ModelParamGroupValues:
                            SQLQuery = SQLQuery.Replace("{TABLENAME}", "ModParamValue");
                            break;
                        case _DBSecureTable.Rights:
                            SQLQuery = SQLQuery.Replace("{TABLENAME}", "Rights");
                            break;
                        case _DBSecureTable.RightUserValues:
                            SQLQuery = SQLQuery.Replace("{TABLENAME}", "UserRights");
                            break;
                        case _DBSecureTable.RightGroupValues:
                            SQLQuery = SQLQuery.Replace("{TABLENAME}", "UserDomainRights");
                            break;
                    }

                    // ToList loads all rows at once, so the loop below edits objects already in
                    // memory.
                    var results = context.Database.SqlQuery<ColInfosEntity>(SQLQuery).ToList();
                    foreach (ColInfosEntity colInf in results)
                    {
                        // Every character outside A-Z, a-z, 0-9 and underscore becomes an
                        // underscore. For example, "Menu Id" becomes "Menu_Id" and "Date-Début"
                        // becomes "Date_D_but".
                        colInf.colName = System.Text.RegularExpressions.Regex.Replace(colInf.colName, @"[^0-9A-Za-z_]", "_");
                    }

                    csvHelper.WriteRecords(results);

                    // The StreamWriter buffers text, so it is flushed to push everything CsvHelper
                    // wrote into the memory stream before reading.
                    csvWriter.Flush();

                    // Writing left the position at the end of the stream; reading without
                    // rewinding would return an empty string.
                    csvMemStream.Position = 0;
                    res = csvReader.ReadToEnd();
                }
            }
            return res;
        }
    }
}
