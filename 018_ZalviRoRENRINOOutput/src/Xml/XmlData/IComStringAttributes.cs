/*
 * Declares a dual COM interface for a collection of string values keyed by string, accessed
 * through SetAt, GetAt or the indexer, with removal, clearing and key listing.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.RENRINO.Output.Xml.XmlData
{
    [ComVisible(true), Guid("BDAC27A8-D841-43AF-AF15-DFDFC838D00A"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IComStringAttributes
    {
        void SetAt(string key, string data);
        string GetAt(string key);
        void Remove(string key);
        void Clear();
        string this[string key] { get; set; }
        string[] Keys { get; }
    }
}
