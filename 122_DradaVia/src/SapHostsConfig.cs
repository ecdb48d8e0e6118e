/*
 * String-keyed serializable dictionary of per-host settings; its keys also key SapHostsServers.
 */
using ZalviRo.dordelix;
using System.Xml.Serialization;
using ZalviRo.Core.Collections.Generic;

namespace DradaVia
{
    public class SapHostsConfig : SerializableDictionary<string, OneSapHostConfig>
    {

        public SapHostsConfig()
        {
        }

    }
}
