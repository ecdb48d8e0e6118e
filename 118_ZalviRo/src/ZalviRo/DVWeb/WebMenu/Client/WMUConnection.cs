/*
 * Converts a file into an XmlDocument through a COM converter object and keeps it together with a
 * table definitions cache. The constructor loads the file at once. Each read of XmlDoc or
 * DefinitionsCache calls LoadWMU again, which reloads only when the file's UTC last write time
 * differs from the stored one.
 */
using System;
using System.IO;
using System.Xml;
using VelreRixexLib;
using D7WMUX1Lib;
using ZalviRo.Data.Catalog;
using ZalviRo.Data.Catalog.Generic;
using VelreRix;

namespace ZalviRo.DVWeb.WebMenu.Client
{
    public class WMUConnection : IWMUConnection
    {
        private string _filePath;
        private XmlDocument _xmlDoc;
        private DateTime _fileLastWriteTimeUtc;
        private ITablesDefinitionCache _definitionsCache;
        
        private VelreRixexLib.IVelreRix _velrerix = null;

        #region Public propertiies

        public WMUConnection(string filePath)
        {
            _filePath = filePath;
            LoadWMU();
        }

        private void LoadWMU()
        {
            D7WMUX1Lib.Iwmu2xmlXO _wmu2xml = new D7WMUX1Lib.wmu2xmlXOClass();

            DateTime dt = File.GetLastWriteTimeUtc(Environment.ExpandEnvironmentVariables(_filePath));
            // The stored time starts as default(DateTime), so the first call loads the file.
            if (dt != _fileLastWriteTimeUtc)
            {
                _wmu2xml.loadWMU(_filePath);
                _xmlDoc = new XmlDocument();
                _xmlDoc.LoadXml(_wmu2xml.xml);

                _fileLastWriteTimeUtc = dt;

                // A fresh cache is created on every reload, so definitions gathered for an earlier
                // state of the file are dropped.
                _definitionsCache = new ITablesDefinitionCacheImpl();
            }
        }

        public ITablesDefinitionCache DefinitionsCache
        {
            get
            {
                this.LoadWMU();
                return _definitionsCache;
            }
        }

        public XmlDocument XmlDoc
        {
            get
            {
                LoadWMU();
                return _xmlDoc;
            }
        }

        public string FilePath
        {
            get
            {
                return _filePath;
            }
        }

        # endregion Public propertiies

    }
}
