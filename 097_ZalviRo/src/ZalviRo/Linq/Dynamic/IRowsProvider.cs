using System.Collections.Generic;

namespace ZalviRo.Linq.Dynamic
{
    /// <summary>
    /// this is used by extension-method-based things to get the data from an instance of this class.
    /// </summary>
    internal interface IRowsProvider
    {
        /// <summary>
        /// Yields each row as an array of raw values for extension-method-based queries.
        /// </summary>
        IEnumerable<object[]> AsEnumerable();
    }
}
