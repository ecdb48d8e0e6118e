/*
 * Exposes a loaded file's path, its XML document and a table definitions cache.
 */
using System.Xml;
using ZalviRo.Data.Catalog.Generic;

namespace ZalviRo.DVWeb.WebMenu.Client
{
    public interface IWMUConnection
    {
        string FilePath { get; }
        XmlDocument XmlDoc { get; }
        ITablesDefinitionCache DefinitionsCache { get;  }
    }
}
