/*
 * Dictionary from conversation ID to TID, where each operation locks on the instance so calls from
 * several threads do not interleave.
 */
using System;
using System.Collections.Generic;
namespace ZalviRo.Sap.Client.Data.system;

internal class MapConversationId2TID
{
    private Dictionary<string, int> map = new();

    public int this[string key]
    {
        get
        {
            lock (this)
            {
                // A missing key throws KeyNotFoundException. TryGetValue is the lookup that does
                // not throw.
                return map[key];
            }
        }
        set
        {
            lock (this)
            {
                map[key] = value;
            }
        }
    }

    public void Remove(string key)
    {
        lock (this)
        {
            map.Remove(key);
        }
    }

    public bool TryGetValue(string key, out int data)
    {
        lock (this)
        {
            return map.TryGetValue(key, out data);
        }
    }
}
