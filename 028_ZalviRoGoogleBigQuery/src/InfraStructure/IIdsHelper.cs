/*
 * Flags for reserved-word entries, and a contract for checking identifiers against a dictionary of
 * known reserved words.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.Google.BigQuery.InfraStructure
{
    [Flags]
    public enum ReservedWordFlags
    {
        Default = 0,
        NotAReservedWord = 0b_0000_0001,
        CaseSensitive = 0b_0000_0010
    }

    public interface IIdsHelper
    {
        IDictionary<string, ReservedWordFlags> ReservedWords { get; }
        bool IsAKnownReservedWord(string id);
    }
}
