// Stand-in for the report engine's COM server (coclass CnDvnrtEXO of d7vnrtEXLib), which is the
// product's absent native engine. It reads a project from the plain XML file format described in
// stubs/d7vnrtEXLib/README.md (queries with their SQL over a SQLite database, their parameters and
// columns; reports, cubes and pivots by name; metadata) and runs a query's SQL for its rows.
// Rendering, printing and export are the engine's own and are not rebuilt: those members throw.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace d7vnrtEXLib
{
    /// <summary>The engine object (coclass CLSID of CnDvnrtEXO): each GetProject gives a new, empty project.</summary>
    [Guid("B839B03F-EADB-4911-B9F9-588C1BB5E387")]
    public class CnDvnrtEX : CnDvnrtEXO
    {
        public IZalviRoProject GetProject()
        {
            return new ZalviRoProjectX();
        }
    }

    /// <summary>A project read from the stand-in's XML file format.</summary>
    public class ZalviRoProjectX : IZalviRoProject
    {
        private XDocument _doc;
        private string _path;
        private readonly Dictionary<object, object> _options = new Dictionary<object, object>();

        /// <summary>The login last given for each alias (alias, user, password, NT user).</summary>
        public Dictionary<string, string[]> Logins { get; } = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Folder that a relative database path in the project is taken from.</summary>
        internal string BaseDirectory => _path == null ? System.Environment.CurrentDirectory : Path.GetDirectoryName(Path.GetFullPath(_path));

        internal XElement Root
        {
            get
            {
                if (_doc == null)
                    throw new InvalidOperationException("No project is open.");
                return _doc.Root;
            }
        }

        /// <summary>The project's database file (attribute database of the root element).</summary>
        internal string DatabasePath
        {
            get
            {
                string db = (string)Root.Attribute("database");
                if (string.IsNullOrEmpty(db))
                    throw new InvalidDataException("The project names no database.");
                return Path.Combine(BaseDirectory, db);
            }
        }

        public string Name => _path;

        public string NameOut => _path == null ? null : Path.GetFileNameWithoutExtension(_path);

        public void Open(string pszFileName)
        {
            Load(XDocument.Load(pszFileName), pszFileName);
        }

        /// <summary>Opens from a file path (string) or from the file's bytes (byte[]).</summary>
        public void Open2(object Variant)
        {
            if (Variant is byte[] data)
            {
                using (var stream = new MemoryStream(data))
                    Load(XDocument.Load(stream), null);
            }
            else
            {
                Open((string)Variant);
            }
        }

        private void Load(XDocument doc, string path)
        {
            if (doc.Root == null || doc.Root.Name.LocalName != "project")
                throw new InvalidDataException("Not a project file: the root element must be <project>.");
            _doc = doc;
            _path = path;
        }

        public void Close()
        {
            _doc = null;
        }

        /// <summary>Writes the project (with its metadata) to FileName, or to the file it came from when null.</summary>
        public void SaveAs(string FileName)
        {
            string target = FileName ?? _path;
            if (target == null)
                throw new InvalidOperationException("The project has no file name to save to.");
            Root.Document.Save(target);
            _path = target;
        }

        public void SetLogin(string pszAlias, string pszUserId, string pszPswd)
        {
            SetLoginEx(pszAlias, pszUserId, pszPswd, null);
        }

        /// <summary>Keeps the login per alias; SQLite asks for none, so it is not checked.</summary>
        public void SetLoginEx(string pszAlias, string pszUserId, string pszPswd, string pszNTUserId)
        {
            Logins[pszAlias ?? string.Empty] = new[] { pszAlias, pszUserId, pszPswd, pszNTUserId };
        }

        public object GetSetOption(tagZalviRoProjectGetSetOptions option, object infoData, object extra)
        {
            object previous;
            _options.TryGetValue(option, out previous);
            _options[option] = new[] { infoData, extra };
            return previous;
        }

        public ZalviRoQueryItemsXO Queries => new ZalviRoQueryItemsX(this);

        public ZalviRoReportItemsXO Reports => new ZalviRoNamedItemsX(Root.Elements("report").Select(e => (object)new ZalviRoPrjItemX((string)e.Attribute("name"))));

        public ZalviRoCubeItemsXO Cubes => new ZalviRoNamedItemsX(Root.Elements("cube").Select(e => (object)new ZalviRoPrjItemX((string)e.Attribute("name"))));

        public ZalviRoPivotItemsXO Pivots => new ZalviRoNamedItemsX(Root.Elements("pivot").Select(e => (object)new ZalviRoPrjItemX((string)e.Attribute("name"))));

        /// <summary>Project-level parameters: the &lt;parameter&gt; elements directly under &lt;project&gt;.</summary>
        public ZalviRoParametersXO Parameters => new ZalviRoParametersX(Root.Elements("parameter"));

        public ZalviRoMetaDataXO GetMetaData()
        {
            return new ZalviRoMetaDataX(Root);
        }

        public string RunCommand(string pszAlias, string pszCommand)
        {
            throw new NotSupportedException("The engine stand-in runs no commands.");
        }

        public ZalviRoPrintInfosXO PrintInfos => throw new NotSupportedException("The engine stand-in does not print.");

        public ZalviRoExportHtmlInfosXO ExportHtmlInfos => throw new NotSupportedException("The engine stand-in does not export.");

        public ZalviRoExportOutputInfosXO ExportOutputInfos => throw new NotSupportedException("The engine stand-in does not export.");

        public void d7Print(object pProjectItem, ZalviRoPrintInfosXO pPrintInfos)
        {
            throw new NotSupportedException("The engine stand-in does not print.");
        }

        public void Export(object pProjectItem, object pExportInfos)
        {
            throw new NotSupportedException("The engine stand-in does not export.");
        }
    }

    /// <summary>The project's metadata: &lt;meta name="..."&gt;value&lt;/meta&gt; elements under &lt;metadata&gt;.</summary>
    public class ZalviRoMetaDataX : ZalviRoMetaDataXO
    {
        private readonly XElement _root;

        internal ZalviRoMetaDataX(XElement root)
        {
            _root = root;
        }

        private XElement Find(string name)
        {
            return _root.Element("metadata")?.Elements("meta").FirstOrDefault(e => (string)e.Attribute("name") == name);
        }

        /// <summary>An unknown name gives an empty string.</summary>
        public string Get(string Name)
        {
            return Find(Name)?.Value ?? string.Empty;
        }

        public void Set(string Name, string Value)
        {
            XElement meta = Find(Name);
            if (meta == null)
            {
                XElement metadata = _root.Element("metadata");
                if (metadata == null)
                    _root.AddFirst(metadata = new XElement("metadata"));
                metadata.Add(meta = new XElement("meta", new XAttribute("name", Name)));
            }
            meta.Value = Value ?? string.Empty;
        }
    }

    /// <summary>A report, cube or pivot: known by its name only.</summary>
    public class ZalviRoPrjItemX : IZalviRoPrjItemReport, IZalviRoPrjItemCubeBase, IZalviRoPrjItemPivot
    {
        internal ZalviRoPrjItemX(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class ZalviRoNamedItemsX : ZalviRoReportItemsXO, ZalviRoCubeItemsXO, ZalviRoPivotItemsXO
    {
        private readonly List<object> _items;

        internal ZalviRoNamedItemsX(IEnumerable<object> items)
        {
            _items = items.ToList();
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }
}
