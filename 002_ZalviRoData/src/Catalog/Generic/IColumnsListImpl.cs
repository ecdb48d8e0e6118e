/*
 * A plain List of column definitions that also satisfies IColumnsList, so adding, removing,
 * counting and indexing all come from List<IOneColumnDefinition>.
 */
namespace ZalviRo.Data.Catalog.Generic
{
    using System;
    using System.Collections.Generic;

    public class IColumnsListImpl : List<IOneColumnDefinition>, IColumnsList
    {
        #region IColumnsList Members

        #region IOneObjectDefinition Members
        public IDictionary<Object, Object> Extra
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }
        #endregion

        #endregion
    }
}
