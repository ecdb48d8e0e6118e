// Stand-in for the OData v3 library Microsoft.Data.Edm 5.x (not served): the EDM model types the code
// builds ($metadata, entity types, sets, navigation) are the served Microsoft.OData.Edm 7.x types under
// their v3 names; the v3 members that 7.x renamed or dropped are forwarded below.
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
