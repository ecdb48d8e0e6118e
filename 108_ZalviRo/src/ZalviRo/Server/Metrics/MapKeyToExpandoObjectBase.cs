/*
 * Turns a map of named counter groups into text in one of four forms: a performance-data line with
 * semicolon-separated thresholds, JSON, a multi-row SQL insert statement, or the row count from
 * running that insert. Every format method takes key/value pairs whose values are treated as
 * string-keyed counter dictionaries, and the instance overloads supply the stored map. Format
 * picks a method from a static table by Formatting value, falls back to ToNagiosFormat for values
 * not in the table, and runs the choice inside a SetResetCultureInfo scope. ToExecSqlFormat builds
 * its statement with ToSqlFormat and then executes it.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using ZalviRo.Core.Legacy;
using ZalviRo.dordelix.Globalization;
using ZalviRo.Data;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.Newtonsoft.Json;

namespace ZalviRo.Server.Metrics
{
    public class MapKeyToExpandoObjectBase
    {
        #region Properties
        /// <summary>
        /// Each value must be castable to IDictionary&lt;string, object&gt; of counter name to
        /// value, because ToNagiosFormat and ToSqlFormat cast it that way at runtime.
        /// </summary>
        public IDictionary<string, dynamic> MapKeyToValue { get; private set; }
        #endregion

        #region Constructors
        public MapKeyToExpandoObjectBase(IDictionary<string, object> mapKeyToValue)
        {
            // The given dictionary reference is stored as is, with no null check.
            MapKeyToValue = mapKeyToValue;
        }
        #endregion

        #region IToString
        public string Format(string formatStr, IList<KeyValuePair<string, object>> kvps = null)
        {
            Formatting format = Common.GetFormat(formatStr);
            return Format(format, kvps);
        }
        public string Format(Formatting format, IList<KeyValuePair<string, object>> kvps = null)
        {
            // With no pairs passed, a list snapshot of the stored map is used.
            kvps = kvps ?? MapKeyToValue.Select(x => new KeyValuePair<string, object>(x.Key, x.Value)).ToList();

            // The chosen conversion runs inside this scope, which is disposed on return or on an
            // exception.
            using (new SetResetCultureInfo())
            {
                string result;
                Func<IList<KeyValuePair<string, object>>, string> func;
                if (_mapFormatToFormatFunction.TryGetValue(format, out func))
                {
                    result = func(kvps);
                }
                else
                {
                    // Any Formatting value missing from the table produces the performance-data
                    // line.
                    result = ToNagiosFormat(kvps);
                }
                return result;
            }
        }

        /// <summary>
        /// Static and shared by all instances; the ExecSql entry writes to the database, so Format
        /// with that value has a side effect.
        /// </summary>
        private static Dictionary<Formatting, Func<IList<KeyValuePair<string, object>>, string>> _mapFormatToFormatFunction =
            new Dictionary<Formatting, Func<IList<KeyValuePair<string, object>>, string>>
            {
                { Formatting.None, kvps => ToNagiosFormat(kvps) },
                { Formatting.Json, kvps => ToJsonFormat(kvps) },
                { Formatting.Sql, kvps => ToSqlFormat(kvps) },
                { Formatting.ExecSql, kvps => ToExecSqlFormat(kvps) }
            };

        public static string ToNagiosFormat(IList<KeyValuePair<string, object>> kvps)
        {
            // Output always starts with this fixed status text and pipe; each group then adds a
            // space and its counters, each counter separated by a space.
            var sb = new StringBuilder("OK - some message |");
            foreach (var kvp in kvps)
            {
                sb.Append(" ");
				var key = kvp.Key;
                var dynamicKey = (dynamic)kvp.Value;
                // A group value that is not a string-keyed dictionary fails at runtime here.
                var counterDictionary = (IDictionary<string, object>) dynamicKey;
                var counterDictionaryKeys = counterDictionary.Keys.ToList();
                var isFirst = true;
                foreach (string commitedLog in counterDictionaryKeys)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                    }
                    else
                    {
                        sb.Append(" ");
                    }
                    // Labels join group and counter names and replace spaces: group "Disk C" with
                    // counter "free space" gives "Disk_C_free_space=".
                    sb.Append((key + "_" + commitedLog).Replace(" ", "_") + "=");
                    var value = counterDictionary[commitedLog];
                    // A null value writes nothing after the equals sign, and only Measure values
                    // get the threshold suffix below.
                    if (value is Measure)
                    {
                        sb.Append(((Measure)value).ToString(NagiosUnitsText.Instance));
                    }
                    else if (value != null)
                    {
                        sb.Append(value.ToString());
                    }
                    
                    if (value is Measure)
                    {
                        dynamic d = (Measure)value;
                        string warning;
                        string critical;
                        string minimum;
                        string maximum;
                        // Percentage measures default to 50, 95, 0 and 100 for unset warning,
                        // critical, minimum and maximum; other units leave unset fields empty. For
                        // example, a percentage measure with no thresholds ends in ";50;95;0;100".
                        if (((Measure)value).Unit == UnitType.Percentage)
                        {
                            warning = GetMeasureAsString(d.UnserializedWarningValue, "50");
                            critical = GetMeasureAsString(d.UnserializedCriticalValue, "95");
                            minimum = GetMeasureAsString(d.UnserializedMinimumValue, "0");
                            maximum = GetMeasureAsString(d.UnserializedMaximumValue, "100");
                        }
                        else
                        {
                            warning = GetMeasureAsString(d.UnserializedWarningValue, string.Empty);
                            critical = GetMeasureAsString(d.UnserializedCriticalValue, string.Empty);
                            minimum = GetMeasureAsString(d.UnserializedMinimumValue, string.Empty);
                            maximum = GetMeasureAsString(d.UnserializedMaximumValue, string.Empty);
                        }
                        sb.Append(";")
                          .Append(warning)
                          .Append(";")
                          .Append(critical)
                          .Append(";")
                          .Append(minimum)
                          .Append(";")
                          .Append(maximum);
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// A null threshold yields the default; otherwise its Data member is resolved at runtime
        /// and rendered as text.
        /// </summary>
        private static string GetMeasureAsString(dynamic measure, string defaultValue)
        {
            return measure == null ? defaultValue : (string) measure.Data.ToString();
        }

        public string ToNagiosFormat()
        {
            return ToNagiosFormat(MapKeyToValue.ToList());
        }
        public static string ToJsonFormat(IList<KeyValuePair<string, object>> kvps)
        {
            return kvps.ToJson(false);
        }
        public string ToJsonFormat()
        {
            // Serializes this instance itself, not the pair list that Format with Json serializes.
            return this.ToJson(true);
        }
        public static string ToSqlFormat(IList<KeyValuePair<string, object>> kvps)
        {
            // No groups give an empty string.
            if (!kvps.Any()) return string.Empty;
            string time = null;
            var builder = new StringBuilder();
            var isFirst = true;
            foreach (var kvp in kvps)
            {
                var key = kvp.Key;
                var dynamicKey = (dynamic)kvp.Value;
                var counterDictionary = (IDictionary<string, object>) dynamicKey;
                var counterDictionaryKeys = counterDictionary.Keys.ToList();
                var containsSomeData = false;
                foreach (string commitedLog in counterDictionaryKeys)
                {
                    var commitedValue = counterDictionary[commitedLog];
                    // A group is skipped entirely when all its counters are null or render as "0";
                    // one non-zero counter makes all of its counters, zeros included, into rows.
                    if (commitedValue != null && "0" != commitedValue.ToString())
                    {
                        containsSomeData = true;
                        break;
                    }
                }
                if (!containsSomeData)
                {
                    continue;
                }
                foreach (string commitedLog in counterDictionaryKeys)
                {
                    if (isFirst)
                    {
                        // The UTC timestamp is taken only once, at the first row, so every row in
                        // one statement shares it; its pattern is year, month, day, a space, then
                        // hours:minutes:seconds.milliseconds.
                        var t = DateTime.UtcNow;
                        time = string.Format(string.Format("{0:0000}{1:00}{2:00} {3:00}:{4:00}:{5:00}.{6:000}", t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second, t.Millisecond));
                        // When every group is skipped, the header is never written and the result
                        // is empty, which ToExecSqlFormat treats as nothing to run.
                        builder.Append("insert into netreport.dbo.zalviro_monitoring(Time, Counter, Value) values");
                        isFirst = false;
                    }
                    else
                    {
                        builder.Append(",");
                    }
                    builder.Append("(");
                    var value = counterDictionary[commitedLog];
                    builder.Append(time.QuoteString("'")).Append(",");
                    builder.Append((key + "_" + commitedLog).Replace(" ", "_").QuoteString("'")).Append(",");
                    // Null becomes SQL NULL; any other value is written as its text, without
                    // quotes.
                    builder.Append(value == null ? "NULL" : value.ToString()).Append(")");
                }
            }
            return builder.ToString();
        }
        public string ToSqlFormat()
        {
            return ToSqlFormat(MapKeyToValue.ToList());
        }
        public static string ToExecSqlFormat(IList<KeyValuePair<string, object>> kvps)
        {
            string sql = ToSqlFormat(kvps);
            int result;
            // An empty statement skips the database entirely and reports zero rows.
            if (string.IsNullOrWhiteSpace(sql))
            {
                result = 0;
            }
            else
            {
                // The connection cache is a COM object created from its class id.
                var connectionCache = (D7DCCSXLib.D7ConnectionCacheServerSX)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("70A418D1-EBD9-11D1-BFA9-400000000113")));
                D7DCCSXLib.IDdi connection = connectionCache.GetConnection(30000, "Local SQL Server", "", "");
                try
                {
                    result = connection.ExecDirect(sql);
                }
                finally
                {
                    // The connection is released even when ExecDirect throws.
                    Marshal.FinalReleaseComObject(connection);
                }
            }
            // Only counts above one take the plural: 0 gives "0 row inserted", 1 gives "1 row
            // inserted", 3 gives "3 rows inserted".
            return string.Format("{0} row{1} inserted", result, result > 1 ? "s" : string.Empty);
        }
        public string ToExecSqlFormat()
        {
            return ToExecSqlFormat(MapKeyToValue.ToList());
        }
        #endregion

    }
}
