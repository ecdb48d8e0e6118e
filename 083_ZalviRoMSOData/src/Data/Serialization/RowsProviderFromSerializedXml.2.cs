/*
 * Reads rows back from XML laid out as a serialized FieldInfo array followed by a container of row
 * elements, each of whose child elements holds one value; this is the layout
 * XmlSerializableFromRowsProvider writes. The constructor reads the field list at once and leaves
 * the reader at the rows container. AsEnumerable then streams rows forward from there, so the rows
 * can be enumerated only once. Streams this class opens or is handed ownership of are disposed
 * along with the reader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;
using ZalviRo.MS.OData.Metadata;
using Microsoft.Data.Edm.Library;
using System.Xml.Serialization;

namespace ZalviRo.MS.OData.Data.Serialization
{
    public class RowsProviderFromSerializedXml : IRowsProvider, IDisposable
    {
        private IFieldInfo[] _fields;
        private XmlReader _reader;

        /// <summary>
        /// Inserting at index 0 makes disposal run in reverse order of registration, so for the
        /// gzip pair the GZipStream is disposed before the FileStream beneath it.
        /// </summary>
        class ObjectsToDispose : IDisposable
        {
            List<IDisposable> _objectsToDispose = new List<IDisposable>();

            public T InsertObject<T>(T obj)
            {
                var d = obj as IDisposable;
                if (d != null)
                {
                    _objectsToDispose.Insert(0, d);
                }
                return obj;
            }

            bool _disposed;

            /// <summary>
            /// Any later call does nothing.
            /// </summary>
            public void Dispose()
            {
                if (!_disposed)
                {
                    foreach (var obj in _objectsToDispose)
                    {
                        obj.Dispose();
                    }
                    _disposed = true;
                }
            }
        }

        ObjectsToDispose _objectsToDispose = new ObjectsToDispose();

        public RowsProviderFromSerializedXml(XmlReader reader)
        {
            _reader = reader;
            ReadFields();
        }

        /// <summary>
        /// The file is decompressed as it is read, and both streams are disposed with the provider.
        /// </summary>
        public static RowsProviderFromSerializedXml CreateFromGzipFile(string gzipXmlFilePath)
        {
            FileStream inStream = new FileStream(gzipXmlFilePath, FileMode.Open, FileAccess.Read);
            GZipStream tinyStream = new GZipStream(inStream, System.IO.Compression.CompressionMode.Decompress);

            return new RowsProviderFromSerializedXml(inStream, tinyStream);
        }

        private RowsProviderFromSerializedXml(Stream inStream, GZipStream tinyStream) : this(tinyStream)
        {
            _objectsToDispose.InsertObject(inStream);
            _objectsToDispose.InsertObject(tinyStream);
        }

        /// <summary>
        /// Opens the file with ownership, so Dispose closes it.
        /// </summary>
        public RowsProviderFromSerializedXml(string xmlFilePath) : this(new FileStream(
                    xmlFilePath, FileMode.Open, FileAccess.Read), takeStreamOwnerShip: true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RowsProviderFromSerializedXml"/> class.
        /// </summary>
        public RowsProviderFromSerializedXml(Stream xmlStream,
            bool takeStreamOwnerShip = false) : this(XmlReader.Create(xmlStream))
        {
            if (takeStreamOwnerShip)
            {
                _objectsToDispose.InsertObject(xmlStream);
            }

        }

        /// <summary>
        /// Moves from the root element into its first child and deserializes the FieldInfo array
        /// there. An empty root or an empty first child leaves _fields null.
        /// </summary>
        private void ReadFields()
        {
            _reader.MoveToContent();
            if (_reader.IsEmptyElement)
                return;
            if (!_reader.Read())
                return;
            _reader.MoveToContent();
            if (_reader.IsEmptyElement)
                return;

            XmlSerializer fieldsSerializer = new XmlSerializer(typeof(FieldInfo[]));
            _fields = (FieldInfo[])fieldsSerializer.Deserialize(_reader);
            _reader.MoveToContent();
        }

        public IFieldInfo[] Fields
        {
            get
            {
                return _fields;
            }
        }

        /// <summary>
        /// Each row element becomes one string array with an entry per child in document order; an
        /// empty child gives null and any other child gives its text. Enumeration stops at the
        /// container's end tag, at an empty row element, or at the end of input.
        /// </summary>
        public IEnumerable<string[]> AsEnumerable()
        {
            int nodeDepth = _reader.Depth;
            while (_reader.Read())
            {
                var nodeType = _reader.MoveToContent();
                if (nodeType == XmlNodeType.EndElement ||
                    _reader.Depth == nodeDepth)
                    break;
                if (_reader.IsEmptyElement)
                    break;
                var rowDepth = _reader.Depth;
                List<string> lst = new List<string>();
                while (_reader.Read())
                {
                    nodeType = _reader.MoveToContent();
                    if (_reader.Depth == rowDepth)
                        break;
                    string value;
                    if (_reader.IsEmptyElement)
                        value = null;
                    else
                        value = _reader.ReadString();
                    lst.Add(value);
                }
                yield return lst.ToArray();
            }
            yield break;
        }

        /// <summary>
        /// Disposes the reader first, then the owned streams; a repeated call does nothing.
        /// </summary>
        public virtual void Dispose()
        {
            if (!_disposed)
            {
                if (_reader != null)
                {
                    _reader.Dispose();
                    _reader = null;
                }
                if (_objectsToDispose != null)
                {
                    _objectsToDispose.Dispose();
                    _objectsToDispose = null;
                }
                _disposed = true;
            }
        }
               
        bool _disposed;

    }
}
