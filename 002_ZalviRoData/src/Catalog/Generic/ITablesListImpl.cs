/*
 * A List of table definitions usable wherever an ITablesList is expected; Count and enumeration
 * come from List.
 */
namespace ZalviRo.Data.Catalog.Generic
{
    using System;
    using System.Collections.Generic;

    public class ITablesListImpl : List<IOneTableDefinition>, ITablesList
    {

        #region ITablesList Members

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
