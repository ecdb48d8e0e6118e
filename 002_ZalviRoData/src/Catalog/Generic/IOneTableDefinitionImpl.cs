/*
 * A concrete table definition that adds nothing to its base. Its parameterless constructor lets
 * generic code create it through new().
 */
namespace ZalviRo.Data.Catalog.Generic
{
    using System;
    using System.Collections.Generic;

    public class IOneTableDefinitionImpl : IOneTableDefinitionImplBase
    {
        public IOneTableDefinitionImpl() : base()
        {
        }

        public IOneTableDefinitionImpl(Enum type, String path, String comment, IDictionary<object, object> extra)
            : base(type, path, comment, extra)
        {
        }
    }
}
