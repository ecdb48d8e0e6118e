/*
 * Streams rows from an XML document whose root holds a serialized FieldInfo[] element followed by
 * a rows element of row elements, each row a list of cell elements. The constructors chain down to
 * the XmlReader one, which reads the field list at once and leaves the reader at the rows element.
 * AsEnumerable then reads forward from there, so a second enumeration does not start over. Streams
 * opened here are registered in the nested ObjectsToDispose and released after the reader when
 * Dispose runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using IReader = ZalviRo.RENRINO.Output.IReader;

namespace ZalviRo.MS.OData.Data.Serialization
{
    public class RowsProviderFromSerializedXml : IRowsProvider, IDisposable
    {
        private Metadata.IFieldInfo[] _fields;
        private XmlReader _reader;

        public RowsProviderFromSerializedXml(XmlReader reader)
        {
            _reader = reader;
            // Must run before AsEnumerable, which takes the reader's current depth as the depth of
            // the row container.
            ReadFields();
        }

        public static RowsProviderFromSerializedXml CreateFromGzipFile(string gzipXmlFilePath)
        {
            var fs = new FileStream(gzipXmlFilePath, FileMode.Open, FileAccess.Read);
            var gzipr = new GZipStream(fs, CompressionMode.Decompress);
            // The private constructor records both streams so that Dispose releases them.
            return new RowsProviderFromSerializedXml(fs, gzipr);
        }

        /// <summary>
        /// /!\ Internal use, to not open the file twice.
        /// </summary>
        /// <param name="inStream"></param>
        /// <param name="tinyStream"></param>
        private RowsProviderFromSerializedXml(Stream inStream, GZipStream tinyStream) : this(tinyStream, false)
        {
            // Each insert goes to the front of the list, so the gzip stream is disposed before the
            // file stream beneath it.
            _objectsToDispose.InsertObject(inStream);
            _objectsToDispose.InsertObject(tinyStream);
        }

        /// <summary>
        /// Opens the file and hands ownership of the stream to this instance.
        /// </summary>
        public RowsProviderFromSerializedXml(string xmlFilePath) : this(new FileStream(xmlFilePath, FileMode.Open, FileAccess.Read), true) { }

        /// <summary>
        /// Only takes the xmlReader ownership.
        /// </summary>
        public RowsProviderFromSerializedXml(Stream xmlStream, bool takeStreamOwnerShip = false)
        : this(XmlReader.Create(xmlStream))
        {
            // Without ownership, the caller keeps the stream open; the XmlReader created here is
            // disposed in any case.
            if (takeStreamOwnerShip)
                _objectsToDispose.InsertObject(xmlStream);
        }

        private void ReadFields()
        {
            _reader.MoveToContent(); // skip the xml declaration (processing instruction)

            // An empty root leaves Fields null.
            if (_reader.IsEmptyElement == false)
            {
                if (_reader.Read())
                {
                    _reader.MoveToContent();

                    if (_reader.IsEmptyElement == false)
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(Metadata.FieldInfo[]));

                        // Deserializing consumes the whole field-list element, so the next
                        // MoveToContent lands on the rows element.
                        _fields = (Metadata.FieldInfo[])serializer.Deserialize(_reader);
                        _reader.MoveToContent();
                    }
                }
            }
        }

        public Metadata.IFieldInfo[] Fields { get { return _fields; } }

        private bool _disposed;

        /// <summary>
        /// Field initializers run before any constructor body, so the chained constructors can
        /// insert into this list.
        /// </summary>
        private ObjectsToDispose _objectsToDispose = new ObjectsToDispose();
        
        public IEnumerable<string[]> AsEnumerable()
        {
            var rowDepth = _reader.Depth;

            while (_reader.Read())
            {
                var nodeType = _reader.MoveToContent();

                // Stops at the container's end tag, at a node back at the container's depth, or at
                // an empty element, so an empty row element also ends the enumeration.
                if (nodeType == XmlNodeType.EndElement || _reader.Depth == rowDepth || _reader.IsEmptyElement)
                    break;

                var cellDepth = _reader.Depth;

                var strings = new List<string>();

                while (_reader.Read())
                {
                    _reader.MoveToContent();

                    if (_reader.Depth == cellDepth)
                        break;

                    string value;

                    // An empty cell element gives null; any other cell gives its text content,
                    // which is an empty string for a start and end tag with no text.
                    if (_reader.IsEmptyElement)
                        value = null;
                    else
                        value = _reader.ReadString();

                    strings.Add(value);
                }

                yield return strings.ToArray();
            }
        }


        public virtual void Dispose()
        {
            if (!_disposed)
            {
                if (_reader != null)
                {
                    // The reader is released first, then the registered streams.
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

        /// <summary>
        /// Dispose those object when this disposes, handles disposition order.
        /// </summary>
        private class ObjectsToDispose : IDisposable
        {
            List<IDisposable> _objectsToDispose = new List<IDisposable>();

            /// <summary>
            /// Will always insert at position 0.
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="obj"></param>
            /// <returns></returns>
            public T InsertObject<T>(T obj)
            {
                var dispObj = obj as IDisposable;
                if (dispObj != null)
                    _objectsToDispose.Insert(0, dispObj); // always first
                return obj;
            }

            private bool _disposed = false;
            public void Dispose()
            {
                if (!_disposed)
                {
                    foreach (var objDisp in _objectsToDispose)
                    {
                        objDisp.Dispose();
                    }

                    _disposed = true;
                }
            }
        }
    }
}
