/*
 * Exposes the rows that XmlDataReader.GetRows reads from an XML data file as an IRowsProvider. The
 * field list is fixed at construction, and the file is read only when the rows are enumerated.
 */
using ZalviRo.RENRINO.Output.Xml.XmlData;
using ZalviRo.MS.OData.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelmeZa.OData.Data
{
    public class XmlDataRowsProvider : ZalviRo.MS.OData.Data.IRowsProvider, IDisposable
    {
        public XmlDataRowsProvider(string filePath, IList<ZalviRo.MS.OData.Metadata.IFieldInfo> fields)
        {
            _filePath = filePath;
            // ToArray takes a snapshot, so later changes to the passed list do not alter Fields.
            _fields = fields.ToArray();
        }

        public ZalviRo.MS.OData.Metadata.IFieldInfo[] Fields
        {
            get { return _fields; }
        }

        public IEnumerable<string[]> AsEnumerable()
        {
            // Deferred: the file is opened each time the sequence is enumerated, not when the
            // provider is built.
            foreach (var data in XmlDataReader.GetRows(_filePath))
            {
                yield return data;
            }
        }

        public virtual void Dispose()
        {
            if (!_disposed)
            {
                // Only the flag is set here; no resource is released.
                _disposed = true;
            }
        }

        private string _filePath;
        private ZalviRo.MS.OData.Metadata.IFieldInfo[] _fields;
        private bool _disposed;
    }
}
