/*
 * Shows end to end how a filter string becomes generator output. It describes one entity with a
 * text field and an integer field, builds the EDM model from it, and parses an OData $filter
 * against that entity. It then records which C# type and member names stand for the entity and
 * hands the parsed clause to DynamicLinqGeneratorBrowser, whose string is returned.
 */
using System;
using System.Collections.Generic;
using ZalviRo.MS.OData.Metadata;
using DDIXLib;
using Microsoft.Data.Edm.Library;
using Microsoft.Data.OData.Query;
using Microsoft.Data.OData.Query.SemanticAst;
using ZalviRo.MS.OData.Filter.Browse;
using Microsoft.Data.Edm;
using ZalviRo.MS.OData.Common;
using ZalviRo.MS.OData.Common.DynamicLinq;

namespace ZalviRo.MS.OData.Filter
{
    internal class SampleUsage
    {
        public class CUSTomer {}
        public static string UseDynamicLinqGeneratorBrowser()
        {
            List<IFieldInfo> fis = new List<IFieldInfo>();
            fis.Add(new FieldInfo{Name="Name", DdiType=DDI_DataTypes.TYP_VARCHAR, Nullable=true});
            fis.Add(new FieldInfo{Name = "Field2", DdiType = DDI_DataTypes.TYP_INTEGER, Nullable = true});

            EntityTypeInfo eti = new EntityTypeInfo("customer", fis);
            Model model = Model.FromEntitiesTypeInfo("my.name.space", new EntityTypeInfo[] { eti });

            EdmModel edmModel = model.EdmModel;
            EdmEntityType edmEntityType = model[eti];


            // The verbatim string doubles the quote, so the literal actually parsed is 'AC"ME'.
            FilterClause fc = ODataUriParser.ParseFilter(@"Name eq 'AC""ME' or Field2 eq 3", edmModel, edmEntityType);


            var map = Helpers.CreateMapEntityFullNameToTypeAndMapFieldNameToCSFieldName();
            var kpair = new TypeAndMapFieldNameToCSFieldName { Type = typeof(CUSTomer) };
            kpair.MapFieldNameToCSharpFieldName["Name"] = "NAMe";
            // The key is built from the entity type the filter was parsed against; only Name is
            // given a different C# member name.
            map[new EntityNameSpaceAndName{ NameSpace = edmEntityType.Namespace, Name = edmEntityType.Name }] = kpair;

            DynamicLinqGeneratorBrowser gen = new DynamicLinqGeneratorBrowser(map);

            string result = gen.BrowseFilter(fc);
            return result;
        }
    }
}
