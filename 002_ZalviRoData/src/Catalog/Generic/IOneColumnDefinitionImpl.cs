/*
 * A concrete column definition with no behaviour of its own. Its public parameterless constructor
 * lets it satisfy the new() constraint used by the generic creators and browsers.
 */
namespace ZalviRo.Data.Catalog.Generic
{
    using System.Collections.Generic;
    using System.Data;

    public  class IOneColumnDefinitionImpl : IOneColumnDefinitionImplBase
    {
        public IOneColumnDefinitionImpl()
            : base()
        {
        }

        public IOneColumnDefinitionImpl(IOneTableDefinition table, ColumnTypeEnum type, SqlDbType dataType, int len, int dec, string path, string comment, IDictionary<object, object> extra)
            : base(table, type, dataType, len, dec, path, comment, extra)
        {
        }
    }
}
