/*
 * Declares a lookup that resolves a type from its name string.
 */
using System;

namespace ZalviRo.Core.Xml.Serialization
{
    public interface ITypeFinder
    {
        Type GetType(string typeName);
    }
}
