/*
 * Classifies SQL text as probably read-only or not with regular expressions rather than a parser.
 * Comments are removed and quoted text emptied. A leading WITH block is cut off where a writing
 * keyword follows a closing parenthesis. The rest must start with SELECT, WITH, BEGIN or START,
 * contain no SELECT ... INTO, and have no writing or admin keyword at a line start or after a
 * semicolon. Each CTE body is then checked recursively, and the instance methods wrap the static
 * ones for COM clients.
 */
using ZalviRo.Data.Sql;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace ZalviRo.Data.Sql
{
    [ComVisible(true)]
    [Guid("27B466EC-3C5D-48C5-93E3-548C00539EC7")]
    public class CheckStmtIsReadOnly : ICheckStmtIsReadOnly
    {
        public bool IsProbablyReadOnly(string sql)
        {
            return StaticIsProbablyReadOnly(sql);
        }

        public bool IsProbablyReadWriteOrUnsupported(string sql)
        {
            return StaticIsProbablyReadWriteOrUnsupported(sql);
        }

        /// <summary>
        /// The lists become arrays for COM callers; cteNames[i] names the body at index i, and the
        /// bodies are the cleaned text.
        /// </summary>
        public string[] ExtractCTEs(string sql, out string[] cteNames)
        {
            List<string> names;
            var ret = StaticExtractCTEs(sql, out names);
            cteNames = names.ToArray();

            return ret.ToArray();
        }

        public string GetAfterCTE(string sql)
        {
            return StaticGetAfterCte(sql);
        }

        #region Privates

        /// <summary>
        /// Balancing groups match a CTE body up to its own closing parenthesis: d is pushed on each
        /// ( and popped on each ), and (?(d)(?!)) fails if any are left. Example: a AS (SELECT (1)
        /// x) gives name a and body SELECT (1) x.
        /// </summary>
        static readonly string _extractCtesPattern = @"(\w+)\s+AS\s*\((?<body>(?:[^()]|\((?<d>)|\)(?<-d>))*)(?(d)(?!))\)";

        /// <summary>
        /// Multiline makes ^ match at every line start. So SELECT 1 with DELETE FROM t on the next
        /// line matches, as does a keyword after a semicolon.
        /// </summary>
        static readonly Regex _dangerousSqlPattern = new Regex(@"(?:^|;)\s*(?:(?:WITH\s+\w+\s+AS\s*\([^)]*\)\s*)?,)?\s*(?:evaluate|execute|sp_executesql|EXEC|EXECUTE|CREATE|CALL|INSERT|UPDATE|MERGE|REPLACE|UPSERT|ALTER|DROP|TRUNCATE|DELETE(?:\s+FROM\s+)?|INSERT\s+(?:INTO\s+)?|UPDATE\s+(?:\w+\s+)?|MERGE\s+|EXEC(?:UTE)?\s+|BACKUP\s+|RESTORE\s+|BULK\s+INSERT\s+|DBCC\s+\w+|RECONFIGURE|SHUTDOWN|DENY\s+|GRANT\s+|REVOKE\s+|ENABLE\s+(?:TRIGGER|INDEX)|DISABLE\s+(?:TRIGGER|INDEX)|KILL\s+\d+|CHECKPOINT|UPDATE\s+STATISTICS)\b",
            RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        /// <summary>
        /// Only these first keywords pass; text starting with anything else, even a parenthesis as
        /// in (SELECT 1), counts as read-write or unsupported.
        /// </summary>
        static readonly Regex StartsWithSelectOrWith =
                new Regex(@"^\s*(?<keyword>BEGIN|START|SELECT|WITH)\b",
                    RegexOptions.IgnoreCase | RegexOptions.Compiled);

        // matches a SELECT ... INTO (SQL Server syntax)
        static readonly Regex SelectInto = new Regex(
            @"^\s*SELECT\b.*?\bINTO\b",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

        static readonly Regex SelectIntoPrecise =
            new Regex(@"^\s*SELECT\s+.+\s+INTO\s+.+",
                RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Prints the verdict for one two-CTE sample query to the console.
        /// </summary>
        public static void Test()
        {
            foreach (var s in new[]
            {
                "with cte as(SELECT (cast(DATE as DATE)) D FROM DataSetReport.demo.Sales) ,\r\ncte1 as(SELECT (salname D FROM DataSetReport.demo.Salesman) \r\nselect * from cte, cte1"

            })
            {
                Console.WriteLine();
                Console.WriteLine(s);
                Console.WriteLine(StaticIsProbablyReadWriteOrUnsupported(s));
            }
        }





        /// <summary>
        /// Literals are emptied first, so parentheses inside quoted text cannot unbalance a body.
        /// </summary>
        public static List<string> StaticExtractCTEs(string sql, out List<string> names)
        {
            sql = RemoveStringLiteralsAndQuotes(sql);
            var ret = new List<string>();
            names = new List<string>();
            foreach (Match mCte in Regex.Matches(sql, _extractCtesPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                var cteName = mCte.Groups[1].Value;
                // Group 2 is the named body group, because .NET numbers named groups after the
                // single unnamed group.
                var cteSql = mCte.Groups[2].Value.Trim();

                names.Add(cteName);
                ret.Add(cteSql);
            }

            return ret;
        }


        /// <summary>
        /// Empty or whitespace-only input counts as read-only, since the check below returns false
        /// for it.
        /// </summary>
        public static bool StaticIsProbablyReadOnly(string sql)
        {
            return !StaticIsProbablyReadWriteOrUnsupported(sql);
        }

        public static bool StaticIsProbablyReadWriteOrUnsupported(string sql)
        {
            if (string.IsNullOrWhiteSpace(sql))
                return false;

            var cleaned = RemoveStringLiteralsAndQuotes(sql);

            cleaned = StaticGetAfterCte(cleaned);

            if (!StartsWithSelectOrWith.IsMatch(cleaned))
                return true;

            if (SelectInto.IsMatch(cleaned) || SelectIntoPrecise.IsMatch(cleaned))
                return true;

            var dangerous = _dangerousSqlPattern.IsMatch(cleaned);
            if (dangerous)
                return dangerous;

            // Example: WITH c AS (DELETE FROM t) SELECT * FROM c passes every check above, but its
            // body DELETE FROM t fails the first-keyword test in the recursive call.
            List<string> names;
            var sqls = StaticExtractCTEs(cleaned, out names);
            foreach (var s in sqls)
            {
                dangerous = StaticIsProbablyReadWriteOrUnsupported(s);
                if (dangerous)
                    return dangerous;
            }

            return false;
        }

        /// <summary>
        /// Comments and quoted text are found in one left-to-right pass, so quotes inside comments
        /// and comment markers inside quotes are not confused. Comments are removed, then
        /// '...', "..." and [...] are emptied. Example: "SELECT 'DROP x' -- DELETE" becomes "SELECT
        /// '' ".
        /// </summary>
        private static string RemoveStringLiteralsAndQuotes(string sql)
        {
            // Doubled quotes still blank out fully: 'it''s' is two matches, each emptied, giving
            // ''''.
            return Regex.Replace(
                    Regex.Replace(
                        Regex.Replace(
                            Regex.Replace(
                                sql,
                                @"'[^']*'|""[^""]*""|\[[^\]]*\]|/\*.*?\*/|--[^\r\n]*",
                                m => m.Value.StartsWith("/*", StringComparison.Ordinal) || m.Value.StartsWith("--", StringComparison.Ordinal) ? "" : m.Value,
                                RegexOptions.Singleline),
                            @"'[^']*'", "''"),
                        "\"[^\"]*\"", "\"\""),
                    @"\[[^\]]*\]", "[]");
        }

        private static string StaticGetAfterCte(string cleaned)
        {
            // FindLastCteEnd returns the position just past the first matching ), or -1 when there
            // is none.
            if (cleaned.TrimStart().StartsWith("WITH", StringComparison.OrdinalIgnoreCase))
            {
                int cteEnd = FindLastCteEnd(cleaned);
                if (cteEnd > 0)
                    cleaned = cleaned.Substring(cteEnd);
            }
            return cleaned;
        }

        private static int FindLastCteEnd(string sql)
        {
            // Example: in WITH c AS (SELECT 1) DELETE FROM t the ) is at index 19, so 20 is
            // returned and DELETE FROM t fails the first-keyword test. With no whitespace after
            // the ), nothing is cut.
            var match = Regex.Match(sql,
        @"\)\s+(?=" +
        // execution keywords
        @"evaluate\b|sp_execute\b|sp_executesql\b|EXEC\b|EXECUTE\b|" +
        // DDL / DML
        @"CREATE\b|CALL\b|INSERT\b|UPDATE\b|MERGE\b|REPLACE\b|UPSERT\b|ALTER\b|DROP\b|TRUNCATE\b|" +
        @"DELETE\b)",
        RegexOptions.IgnoreCase);

            if (match.Success)
                return match.Index + 1;

            return -1;
        }

        #endregion
    }
}
