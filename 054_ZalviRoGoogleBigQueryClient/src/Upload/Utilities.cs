/*
 * Guesses a name and SqlDbType for each column of a tab-separated file whose first line is a
 * header, and optionally fills a DataTable with the rows it reads. Columns covered by
 * providedFieldTypes get their type set up front. The remaining columns are scored cell by cell,
 * each cell voting for or against boolean, integer, float and date-time. Each column then takes
 * the type GetMostDetectedType reports. Reading stops at end of file, after maxRowsToScan data
 * rows, or right after the header when every column already has a provided type.
 */
using ZalviRo.dordelix.Strings;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace ZalviRo.Google.BigQuery.Client.Upload
{
    public static class Utilities
    {
        public static INameAndSqlDbTypeList GuessHeadersForCSVFile(string pathToFile, IList<SqlDbType> providedFieldTypes, int maxRowsToScan = 100,
            DataTable dt = null)
        {
            SqlDbType[] providedFieldTypesA;
            if (providedFieldTypes == null)
            {
                providedFieldTypesA = new SqlDbType[0];
            }
            else
            {
                providedFieldTypesA = providedFieldTypes.ToArray();
            }
            List<MapType2Count> map = new List<MapType2Count>();

            int rows = 0;
            bool finished = false;
            int guessed = 0;
            using (var fs = new FileStream(pathToFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var sr = new StreamReader(fs))
            {
                // rows is tested before it is incremented, so with the default 100 the loop runs
                // 101 times: the header plus up to 100 data rows.
                while (!finished && !sr.EndOfStream && rows++ < maxRowsToScan + 1)
                {
                    string line = sr.ReadLine();
                    if (line != null)
                    {
                        // Splits on tabs only, with no quote handling.
                        string[] parts = line.Split('\t');
                        int i = 0;
                        if (1 == rows)
                        {
                            // The header creates one tally per column, named by its text, and a
                            // matching DataTable column when dt is given.
                            foreach (string s in parts)
                            {
                                MapType2Count m = new MapType2Count(s);
                                map.Add(m);

                                if (dt != null)
                                {
                                    dt.Columns.Add(new DataColumn(s));
                                }

                                // Provided types apply by position. Float, Real and SmallMoney
                                // count as float; the other numeric types, Decimal included, count
                                // as integer; the date and time types count as date-time;
                                // everything else counts as string.
                                if (i < providedFieldTypesA.Length)
                                {
                                    var providedType = providedFieldTypesA[i];
                                    bool isText = (SqlDbType.VarChar == providedType || SqlDbType.NVarChar == providedType || SqlDbType.Char == providedType || SqlDbType.NChar == providedType);
                                    bool isInteger = (SqlDbType.BigInt == providedType || SqlDbType.Decimal == providedType || SqlDbType.Int == providedType
                                        || SqlDbType.Real == providedType || SqlDbType.SmallInt == providedType || SqlDbType.SmallMoney == providedType
                                        || SqlDbType.TinyInt == providedType || SqlDbType.Float == providedType);
                                    bool isFloat = (SqlDbType.Float == providedType || SqlDbType.Real == providedType || SqlDbType.SmallMoney == providedType);
                                    bool isDateTime = (SqlDbType.DateTime == providedType || SqlDbType.Date == providedType
                                        || SqlDbType.Time == providedType || SqlDbType.DateTime2 == providedType || SqlDbType.SmallDateTime == providedType);

                                    if (isFloat)
                                    {
                                        m.IncSetFloat(null);
                                    }
                                    else if (isInteger)
                                    {
                                        m.IncSetInteger(null);
                                    }
                                    else if (isDateTime)
                                    {
                                        m.IncSetDateTime(null);
                                    }
                                    else // isText
                                    {
                                        m.IncSetString(null);
                                    }
                                    guessed++;
                                }

                                i++;
                            }
                            // When every header column had a provided type, nothing is left to
                            // score and no data rows are read. Two provided types and three
                            // columns give guessed 2 and i 3, so scanning goes on and only the
                            // third column is scored.
                            if (guessed == i)
                            {
                                finished = true;
                            }
                        }
                        else
                        {
                            object[] objParts = null;
                            if (dt != null)
                            {
                                objParts = new object[map.Count];
                            }
                            foreach (string s in parts)
                            {
                                // Cells beyond the header's column count are ignored, and a short
                                // row leaves its missing DataTable cells null.
                                if (i >= map.Count)
                                {
                                    break;
                                }

                                if (objParts != null)
                                {
                                    objParts[i] = s;
                                }

                                MapType2Count m = map[i];
                                // Empty cells cast no vote. Only columns from index guessed
                                // onward are scored.
                                if (i >= guessed && string.Empty != s)
                                {
                                    // Each non-empty cell is tested against all four kinds,
                                    // calling the IncSet method with null on a pass and with -1 on
                                    // a failure. A case-insensitive true or false is the only
                                    // boolean match.
                                    if ("true" == s.ToLower() || "false" == s.ToLower())
                                    {
                                        m.IncSetBoolean(null);
                                    }
                                    else
                                    {
                                        m.IncSetBoolean(-1);
                                    }

                                    // integer success
                                    long val;
                                    // long.TryParse and double.TryParse use the current culture
                                    // here, so separators follow the machine's settings.
                                    if (long.TryParse(s, out val))
                                    {
                                        m.IncSetInteger(null);
                                    }
                                    else
                                    {
                                        m.IncSetInteger(-1);
                                    }

                                    // floating point success 
                                    double dVal;
                                    if (double.TryParse(s, out dVal))
                                    {
                                        m.IncSetFloat(null);
                                    }
                                    else
                                    {
                                        m.IncSetFloat(-1);
                                    }

                                    // The date-time test is a shape match against the pattern
                                    // through Like, not a parse.
                                    if (s.Like("????-??-?? ??:??:??", '*', '?'))
                                    {
                                        m.IncSetDateTime(null);
                                    }
                                    else
                                    {
                                        m.IncSetDateTime(-1);
                                    }
                                }
                                i++;
                            }
                            if (dt != null)
                            {
                                dt.Rows.Add(objParts);
                            }
                        }
                    }
                    else
                    {
                        finished = true;   // should never happen
                    }
                }
            }

            // Columns come back in header order, named from the header text.
            var retVal = new NameAndSqlDbTypeList();
            foreach (var m in map)
            {
                retVal.Add(new NameAndSqlDbType() { Name = m.FieldName, Type = m.GetMostDetectedType() });
            }
            foreach (var nameAndType in retVal)
            {
                if (nameAndType == null)
                {
                    retVal = null;
                    break;
                }
            }

            return retVal;
        }
    }
}
