/*
 * Decides from a path's text whether it names a query argument, meaning a field reached through a
 * segment called parameters, or names the parameters table itself. The path browsers use
 * IsArgumentTable to drop such tables from FROM lists.
 */
using ZalviRo.D7Sql.Arguments.Paths;
using ZalviRo.SqlCells;
using ZalviRo.SqlCells.Wrapper;
using System;
using System.Text.RegularExpressions;

namespace ZalviRo.D7Sql.Arguments
{
    // -----------------------------------
    // --- Class IArgumentsHelperImpl
    // -----------------------------------

    public class IArgumentsHelperImpl : IArgumentsHelper
    {
        /// <summary>
        /// Group 2 captures everything after the last .parameters. segment, and parameters may be
        /// wrapped in double quotes. Only lowercase parameters that follows a dot matches.
        /// </summary>
        private static Regex regexForIsArgument = new Regex(
            @".*[\.][\""]?([p][a][r][a][m][e][t][e][r][s])[\""]?\.(.*)"
            );

        private static Regex regexForIsArgumentTable = new Regex(
            @".*[\.][\""]?([p][a][r][a][m][e][t][e][r][s])[\""]?$"
            );


        public bool IsArgument(string path)
        {
            if (path == null)
                return false;
            path = path.Trim();
            Match m = regexForIsArgument.Match(path);
            int nbGroup = m.Groups.Count;
            if (nbGroup > 0 && m.Groups[0].Captures.Count > 0)
            {
                // The field after "parameters." must not be a compound name
                if (nbGroup > 2 && m.Groups[2].Captures.Count > 0)
                {
                    // For t."parameters".amount the remainder amount splits into one part, so the
                    // method returns true. For t.parameters.a.b the remainder a.b splits into two
                    // parts, so it returns false.
                    string[] splits = Data.Helper.SplitPath(m.Groups[2].Captures[0].ToString(), '.', '"');
                    if (splits.Length > 1)
                        return false; // Compound field
                }
                return true; // Correct
            }

            return false;
        }

        public bool IsArgumentTable(string path)
        {
            if (path == null)
                return false;
            // Surrounding whitespace is ignored, and the path must end with a parameters segment,
            // as in schema."parameters".
            path = path.Trim();

            Match m = regexForIsArgumentTable.Match(path);
            int nbGroup = m.Groups.Count;
            return (nbGroup > 0 && m.Groups[0].Captures.Count > 0);
        }
    }
}
