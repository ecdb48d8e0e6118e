using System;

namespace ZalviRo.MS.OData.Metadata
{
    /// <summary>
    /// Flags: modes combine by bitwise OR; Zero requests none of them.
    /// </summary>
    [Flags]
    public enum ColumnsUpdateMode
    {
        Zero = 0x0,
        AlwaysUpdateColumns = 0x1, // at the moment needed by both nullable (trust p.q.) and isKey options
        UpdateColumnsIfModified = 0x2,
        UpdateColumnsIfModifiedOptionIgnoreNullableAndKeys = 0x4,
        // the names 060 and 095 use
        Undefined = Zero,
        ForeceUpdate = AlwaysUpdateColumns,
        UpdateType = UpdateColumnsIfModified,
        UpdateExistingWithReset = UpdateColumnsIfModified,
        IgnoreNullabilityAndKeyIndex = UpdateColumnsIfModifiedOptionIgnoreNullableAndKeys
    }
}
