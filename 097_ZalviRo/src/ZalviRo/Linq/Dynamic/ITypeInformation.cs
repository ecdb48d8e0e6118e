/*
 * Describes a type together with its field-to-name map, its IQueryable form, and a way to turn
 * rows into a sequence.
 */
using System;

namespace ZalviRo.Linq.Dynamic
{
    public interface ITypeInformation : IDisposable
    {
        System.Collections.Generic.IDictionary<IFieldDefinition, string> MapFieldDefinitionToCSharpFieldName { get; }



        Type Type { get; }

        Type QueryableType { get; }

        System.Collections.IEnumerable AsEnumerable(System.Collections.Generic.IEnumerable<object[]> data);

    }
}
