using System;

namespace ZalviRo.DVWeb.WebMenu.Client.Catalog
{
    /// <summary>
    /// Options that control what is returned by ColumnsBrowser, TablesBrowser.
    /// </summary>
    [Flags]
    public enum OptionsEnum : ulong
    {
        /// <summary>
        /// Flags type over ulong. Only the empty value is defined.
        /// </summary>
        Zero = 0
    }
}
