/*
 * Holds a type, a map from field definitions to names, and a method that turns object-array rows
 * into a typed sequence. The constructor works out the IQueryable form of the type once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ZalviRo.Linq.Dynamic
{
    internal class TypeInformation : ITypeInformation
    {
        public TypeInformation(IDictionary<IFieldDefinition, string> mapFieldDefinitionToCSharpFieldName, Type type, MethodInfo asEnumerable)
        {
            MapFieldDefinitionToCSharpFieldName = mapFieldDefinitionToCSharpFieldName;
            Type = type;
            // For example, a Type of Foo gives IQueryable<Foo>.
            QueryableType = typeof(IQueryable<>).MakeGenericType(Type);
            _asEnumerable = asEnumerable;
        }

        public IDictionary<IFieldDefinition, string> MapFieldDefinitionToCSharpFieldName { get; private set; }
        public Type Type { get; private set; }
        public Type QueryableType { get; private set; }

        public IEnumerable AsEnumerable(IEnumerable<object[]> data)
        {
            // Calls the stored method with a null target and the rows as its only argument. A
            // result that is not IEnumerable comes back as null.
            return _asEnumerable.Invoke(null, new object[] { data }) as IEnumerable;
        }

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        private MethodInfo _asEnumerable;
    }
}
