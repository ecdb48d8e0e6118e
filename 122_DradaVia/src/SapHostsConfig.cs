using ZalviRo.ggotools;
using System.Xml.Serialization;
using ZalviRo.ggotools.Collections;

namespace DradaVia
{
    /// <summary>
    /// Host settings keyed by a free name; the dictionary type lets the XML serializer store them.
    /// </summary>
    public class SapHostsConfig : SerializableDictionary<string, OneSapHostConfig>
    {

        public SapHostsConfig()
        {
        }

    }
}
