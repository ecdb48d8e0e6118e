using System;
using System.Collections.Generic;

namespace ZalviRo.Google.BigQuery.InfraStructure
{
    /// <summary>
    /// The words of BigQuery's SQL that a column name must be bracketed for.
    /// </summary>
    public class IdsHelper : IIdsHelper
    {
        private static readonly string[] reservedWords =
        {
            "ALL", "AND", "AS", "ASC", "BETWEEN", "BY", "CASE", "CROSS", "DESC", "DISTINCT", "EACH", "ELSE", "END",
            "FALSE", "FLATTEN", "FROM", "FULL", "GROUP", "HAVING", "IF", "IGNORE", "IN", "INNER", "IS", "JOIN", "LEFT",
            "LIKE", "LIMIT", "NOT", "NULL", "ON", "OR", "ORDER", "OUTER", "RIGHT", "SELECT", "THEN", "TRUE", "WHEN",
            "WHERE", "WITHIN"
        };

        public IdsHelper()
        {
            ReservedWords = new Dictionary<string, ReservedWordFlags>(StringComparer.OrdinalIgnoreCase);
            foreach (var w in reservedWords) ReservedWords[w] = ReservedWordFlags.Default;
        }

        public IDictionary<string, ReservedWordFlags> ReservedWords { get; private set; }

        public bool IsAKnownReservedWord(string id)
        {
            ReservedWordFlags flags;
            if (id == null || !ReservedWords.TryGetValue(id, out flags)) return false;
            if ((flags & ReservedWordFlags.NotAReservedWord) != 0) return false;
            if ((flags & ReservedWordFlags.CaseSensitive) != 0)
            {
                foreach (var k in ReservedWords.Keys)
                    if (string.Equals(k, id, StringComparison.Ordinal)) return true;
                return false;
            }
            return true;
        }
    }
}
