/*
 * Resolves a type from its name, for XML serialization lookups.
 */
using System;

namespace ZalviRo.Core.Xml.Serialization
{
    public interface ITypeFinder
    { 
        Type GetType(string typeName); 
    }
}
