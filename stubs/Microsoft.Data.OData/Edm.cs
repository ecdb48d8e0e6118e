// Stand-in for the OData v3 library Microsoft.Data.Edm 5.x (not served): the EDM model types the code
// builds ($metadata, entity types, sets, navigation) are the served Microsoft.OData.Edm 7.x types under
// their v3 names; the v3 members that 7.x renamed or dropped are forwarded below.
global using IEdmModel = Microsoft.OData.Edm.IEdmModel;
global using IEdmType = Microsoft.OData.Edm.IEdmType;
global using IEdmEntityType = Microsoft.OData.Edm.IEdmEntityType;
global using IEdmStructuredType = Microsoft.OData.Edm.IEdmStructuredType;
global using IEdmTypeReference = Microsoft.OData.Edm.IEdmTypeReference;
global using IEdmPrimitiveTypeReference = Microsoft.OData.Edm.IEdmPrimitiveTypeReference;
global using IEdmStringTypeReference = Microsoft.OData.Edm.IEdmStringTypeReference;
global using IEdmTemporalTypeReference = Microsoft.OData.Edm.IEdmTemporalTypeReference;
global using IEdmProperty = Microsoft.OData.Edm.IEdmProperty;
global using IEdmStructuralProperty = Microsoft.OData.Edm.IEdmStructuralProperty;
global using IEdmNavigationProperty = Microsoft.OData.Edm.IEdmNavigationProperty;
global using IEdmEntityContainer = Microsoft.OData.Edm.IEdmEntityContainer;
global using IEdmEntitySet = Microsoft.OData.Edm.IEdmEntitySet;
global using IEdmSchemaElement = Microsoft.OData.Edm.IEdmSchemaElement;
global using EdmSchemaElementKind = Microsoft.OData.Edm.EdmSchemaElementKind;
global using EdmMultiplicity = Microsoft.OData.Edm.EdmMultiplicity;
global using EdmPrimitiveTypeKind = Microsoft.OData.Edm.EdmPrimitiveTypeKind;
global using EdmTypeKind = Microsoft.OData.Edm.EdmTypeKind;
global using EdmTypeSemantics = Microsoft.OData.Edm.EdmTypeSemantics;
global using EdmModel = Microsoft.OData.Edm.EdmModel;
global using EdmEntityType = Microsoft.OData.Edm.EdmEntityType;
global using EdmEntityContainer = Microsoft.OData.Edm.EdmEntityContainer;
global using EdmEntitySet = Microsoft.OData.Edm.EdmEntitySet;
global using EdmStructuralProperty = Microsoft.OData.Edm.EdmStructuralProperty;
global using EdmNavigationProperty = Microsoft.OData.Edm.EdmNavigationProperty;
global using EdmNavigationPropertyInfo = Microsoft.OData.Edm.EdmNavigationPropertyInfo;
global using EdmCoreModel = Microsoft.OData.Edm.EdmCoreModel;
global using EdmError = Microsoft.OData.Edm.Validation.EdmError;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Microsoft.Data.Edm
{
    /// <summary>The v3 extension methods the code calls, on the 7.x model.</summary>
    public static class ExtensionMethods
    {
        public static IEnumerable<IEdmEntitySet> EntitySets(this IEdmEntityContainer container) => global::Microsoft.OData.Edm.ExtensionMethods.EntitySets(container);
        public static IEnumerable<IEdmStructuralProperty> StructuralProperties(this IEdmStructuredType type) => global::Microsoft.OData.Edm.ExtensionMethods.StructuralProperties(type);
        public static IEnumerable<IEdmProperty> Properties(this IEdmStructuredType type) => global::Microsoft.OData.Edm.ExtensionMethods.Properties(type);
        public static IEdmSchemaElement FindDeclaredType(this IEdmModel model, string qualifiedName) => model.FindDeclaredType(qualifiedName);
        public static bool IsDouble(this IEdmTypeReference type) => global::Microsoft.OData.Edm.EdmTypeSemantics.IsDouble(type);
        public static bool IsPrimitive(this IEdmTypeReference type) => global::Microsoft.OData.Edm.EdmTypeSemantics.IsPrimitive(type);
        public static IEdmPrimitiveTypeReference AsPrimitive(this IEdmTypeReference type) => global::Microsoft.OData.Edm.EdmTypeSemantics.AsPrimitive(type);
        public static EdmPrimitiveTypeKind PrimitiveKind(this IEdmPrimitiveTypeReference type) => global::Microsoft.OData.Edm.EdmTypeSemantics.PrimitiveKind(type);
    }
}

namespace Microsoft.Data.Edm.Library
{
    /// <summary>v3 members of EdmCoreModel that 7.x dropped: a v3 DateTime is an Edm.DateTimeOffset in 7.x.</summary>
    public static class EdmCoreModelExtensions
    {
        public static global::Microsoft.OData.Edm.IEdmTemporalTypeReference GetDateTime(this EdmCoreModel model, bool isNullable)
            => model.GetDateTimeOffset(isNullable);
    }
}

namespace Microsoft.Data.Edm.Library.Expressions { internal static class NamespaceHolder { } }
namespace Microsoft.Data.Edm.Library.Values { internal static class NamespaceHolder { } }
namespace Microsoft.Data.Edm.Validation { internal static class NamespaceHolder { } }

namespace Microsoft.Data.Edm.Csdl
{
    public enum EdmxTarget { EntityFramework, OData }

    /// <summary>v3 version annotations of a model; 7.x keeps only the EDMX version (always 4.0 on output).</summary>
    public static class SerializationExtensionMethods
    {
        public static void SetEdmxVersion(this IEdmModel model, Version version) { global::Microsoft.OData.Edm.Csdl.SerializationExtensionMethods.SetEdmxVersion(model, global::Microsoft.OData.Edm.EdmConstants.EdmVersion4); }
        public static void SetDataServiceVersion(this IEdmModel model, Version version) { }
        public static void SetMaxDataServiceVersion(this IEdmModel model, Version version) { }
    }

    /// <summary>Writes the model's $metadata (EDMX) through the served CsdlWriter.</summary>
    public static class EdmxWriter
    {
        public static bool TryWriteEdmx(IEdmModel model, XmlWriter writer, EdmxTarget target, out IEnumerable<EdmError> errors)
        {
            return global::Microsoft.OData.Edm.Csdl.CsdlWriter.TryWriteCsdl(model, writer,
                target == EdmxTarget.OData ? global::Microsoft.OData.Edm.Csdl.CsdlTarget.OData : global::Microsoft.OData.Edm.Csdl.CsdlTarget.EntityFramework, out errors);
        }
    }
}
