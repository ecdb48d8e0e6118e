/*
 * Shows the filter-to-text path end to end. It describes a two-field entity, builds an EDM model
 * from it, parses an OData filter against that model, maps the EDM entity to a CLR type and runs
 * DynamicLinqGeneratorBrowser over the parsed filter. The returned string is the Where expression
 * text, not query results.
 */
using ZalviRo.MS.OData.Metadata;
using Microsoft.Data.Edm.Library.Expressions;
using System;
using System.Linq.Dynamic;
using System.Linq.Expressions;

namespace ZalviRo.MS.OData.Filter
{
    using ZalviRo.MS.OData.Common;
    using ZalviRo.MS.OData.Filter.Browse;
    using Microsoft.Data.Edm.Library;
    using Microsoft.Data.Edm.Library.Expressions;
    using Microsoft.Data.OData.Query;
    using Microsoft.Data.OData.Query.SemanticAst;
    using System;
    using System.Collections.Generic;
    using System.Linq.Dynamic;
    using System.Linq.Expressions;

    class SampleUsage
    {
        /// <summary>
        /// Declares no members; only its type name reaches the generated text, as the target of
        /// Where.
        /// </summary>
        public class CUSTomer
        {
            public CUSTomer()
            {

            }
        }

        public static string UseDynamicLinqGeneratorBrowser()
        {            
            
            var fieldInfos = new List<IFieldInfo>();
            fieldInfos.Add(new FieldInfo() { Name = "Name", DdiType = DDIXLib.DDI_DataTypes.TYP_VARCHAR, Nullable = true });
            fieldInfos.Add(new FieldInfo() { Name = "Field2", DdiType = DDIXLib.DDI_DataTypes.TYP_INTEGER, Nullable = true });

            var entityName = "customer";
            var entityTypeInfo = new EntityTypeInfo(entityName, fieldInfos);

            var model = Model.FromEntitiesTypeInfo("my.name.space", new[] { entityTypeInfo });
            var edmModel = model.EdmModel;
            var edmEntityType = model[entityTypeInfo];

            // The embedded double quote exercises literal escaping; the string constant comes out
            // as "AC""ME".
            var filter = ODataUriParser.ParseFilter("Name eq 'AC\"ME' or Field2 eq 3", edmModel, edmEntityType);

            var mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName = Common.DynamicLinq.Helpers.CreateMapEntityFullNameToTypeAndMapFieldNameToCSFieldName();

            var typeAndMapFieldNameToCSFieldName = new Common.DynamicLinq.TypeAndMapFieldNameToCSFieldName();
            typeAndMapFieldNameToCSFieldName.Type = typeof(CUSTomer);
            // Maps the EDM field Name to NAMe on the CLR side, though the browser reads only Type
            // from this entry.
            typeAndMapFieldNameToCSFieldName.MapFieldNameToCSharpFieldName["Name"] = "NAMe";
            
            // Keyed by the parsed entity's namespace and name; the browser takes its entity name
            // from the first map entry.
            mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName[new EntityNameSpaceAndName() { NameSpace = edmEntityType.Namespace, Name = edmEntityType.Name }] = typeAndMapFieldNameToCSFieldName;

            var browser = new DynamicLinqGeneratorBrowser(mapEntityNameAndNameSpaceToTypeAndMapFieldNameToCSFieldName);
            var source = browser.BrowseFilter(filter);

            return source;
        }
    }
}
