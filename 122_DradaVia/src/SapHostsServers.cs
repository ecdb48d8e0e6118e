/*
 * Host servers keyed the same as their SapHostsConfig entries.
 */
using System.Collections.Generic;


namespace DradaVia
{
    class SapHostsServers : Dictionary<string, OneSapHostServer>
    {
        public SapHostsServers()
        {
        }

    }
}
