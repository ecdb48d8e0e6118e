// Stand-in for the payload writer of the OData v3 library Microsoft.Data.OData 5.x (not served): the
// members the code calls to write a feed of entries. The served Microsoft.OData.Core 7.x no longer
// writes Atom, so the feed is written here as an OData v3 Atom feed (the format the code asks for).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.OData.Edm;
using System.Text;
using System.Xml;

namespace Microsoft.Data.OData
{
    public enum ODataVersion { V1, V2, V3 }

    public interface IODataResponseMessage
    {
        IEnumerable<KeyValuePair<string, string>> Headers { get; }
        int StatusCode { get; set; }
        string GetHeader(string headerName);
        void SetHeader(string headerName, string headerValue);
        Stream GetStream();
    }

    public class ODataMessageWriterSettings
    {
        public ODataVersion Version { get; set; } = ODataVersion.V3;
        public bool DisableMessageStreamDisposal { get; set; }
        public Uri BaseUri { get; set; }
        public void EnableWcfDataServicesServerBehavior(bool isIeee754Compatible) { }
    }

    public abstract class ODataItem
    {
        readonly Dictionary<Type, object> _annotations = new Dictionary<Type, object>();
        public void SetAnnotation<T>(T annotation) where T : class { _annotations[typeof(T)] = annotation; }
        public T GetAnnotation<T>() where T : class { object o; return _annotations.TryGetValue(typeof(T), out o) ? (T)o : null; }
    }

    public sealed class ODataFeed : ODataItem
    {
        public string Id { get; set; }
    }

    public sealed class ODataEntry : ODataItem
    {
        public string TypeName { get; set; }
        public IEnumerable<ODataProperty> Properties { get; set; }
    }

    public sealed class ODataProperty
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public sealed class ODataMessageWriter : IDisposable
    {
        readonly IODataResponseMessage _message;
        readonly ODataMessageWriterSettings _settings;
        readonly IEdmModel _model;

        public ODataMessageWriter(IODataResponseMessage message, ODataMessageWriterSettings settings, IEdmModel model)
        {
            _message = message;
            _settings = settings ?? new ODataMessageWriterSettings();
            _model = model;
        }

        public ODataWriter CreateODataFeedWriter(IEdmEntitySet entitySet, IEdmEntityType entityType)
        {
            _message.SetHeader("Content-Type", "application/atom+xml;type=feed;charset=utf-8");
            _message.SetHeader("DataServiceVersion", _settings.Version == ODataVersion.V1 ? "1.0;" : _settings.Version == ODataVersion.V2 ? "2.0;" : "3.0;");
            var stream = _message.GetStream();
            if (_settings.DisableMessageStreamDisposal)
                stream = new KeepOpenStream(stream);
            return new AtomFeedWriter(stream, _settings.BaseUri, entitySet, entityType ?? entitySet?.EntityType());
        }

        public void Dispose() { }

        /// <summary>Lets the writer close its stream while the caller's stream stays open.</summary>
        class KeepOpenStream : Stream
        {
            readonly Stream _s;
            public KeepOpenStream(Stream s) { _s = s; }
            public override bool CanRead => false;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() => _s.Flush();
            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => _s.Write(buffer, offset, count);
            protected override void Dispose(bool disposing) { if (disposing) _s.Flush(); }
        }
    }

    public abstract class ODataWriter
    {
        public abstract void WriteStart(ODataFeed feed);
        public abstract void WriteStart(ODataEntry entry);
        public abstract void WriteEnd();
        public abstract void Flush();
    }

    internal sealed class AtomFeedWriter : ODataWriter
    {
        const string AtomNs = "http://www.w3.org/2005/Atom";
        const string DataNs = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        const string MetadataNs = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

        readonly XmlWriter _writer;
        readonly Uri _baseUri;
        readonly IEdmEntitySet _entitySet;
        readonly IEdmEntityType _entityType;
        readonly Stack<ODataItem> _open = new Stack<ODataItem>();
        readonly string _updated = XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc);

        public AtomFeedWriter(Stream stream, Uri baseUri, IEdmEntitySet entitySet, IEdmEntityType entityType)
        {
            _writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), CloseOutput = true });
            _baseUri = baseUri;
            _entitySet = entitySet;
            _entityType = entityType;
        }

        public override void WriteStart(ODataFeed feed)
        {
            _writer.WriteStartDocument();
            _writer.WriteStartElement("feed", AtomNs);
            if (_baseUri != null)
                _writer.WriteAttributeString("xml", "base", null, _baseUri.AbsoluteUri.EndsWith("/") ? _baseUri.AbsoluteUri : _baseUri.AbsoluteUri + "/");
            _writer.WriteAttributeString("xmlns", "d", null, DataNs);
            _writer.WriteAttributeString("xmlns", "m", null, MetadataNs);
            _writer.WriteElementString("id", AtomNs, feed.Id);
            var title = feed.GetAnnotation<Atom.AtomFeedMetadata>()?.Title ?? _entitySet?.Name;
            _writer.WriteStartElement("title", AtomNs);
            _writer.WriteAttributeString("type", "text");
            _writer.WriteString(title);
            _writer.WriteEndElement();
            _writer.WriteElementString("updated", AtomNs, _updated);
            _writer.WriteStartElement("link", AtomNs);
            _writer.WriteAttributeString("rel", "self");
            _writer.WriteAttributeString("title", title);
            _writer.WriteAttributeString("href", _entitySet?.Name ?? title);
            _writer.WriteEndElement();
            _open.Push(feed);
        }

        public override void WriteStart(ODataEntry entry)
        {
            _writer.WriteStartElement("entry", AtomNs);
            _writer.WriteElementString("id", AtomNs, "");
            _writer.WriteStartElement("category", AtomNs);
            _writer.WriteAttributeString("term", entry.TypeName);
            _writer.WriteAttributeString("scheme", "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme");
            _writer.WriteEndElement();
            _writer.WriteStartElement("title", AtomNs); _writer.WriteEndElement();
            _writer.WriteElementString("updated", AtomNs, _updated);
            _writer.WriteStartElement("author", AtomNs); _writer.WriteElementString("name", AtomNs, ""); _writer.WriteEndElement();
            _writer.WriteStartElement("content", AtomNs);
            _writer.WriteAttributeString("type", "application/xml");
            _writer.WriteStartElement("m", "properties", MetadataNs);
            foreach (var p in entry.Properties ?? Enumerable.Empty<ODataProperty>())
                WriteProperty(p);
            _writer.WriteEndElement();
            _writer.WriteEndElement();
            _open.Push(entry);
        }

        void WriteProperty(ODataProperty p)
        {
            _writer.WriteStartElement("d", p.Name, DataNs);
            var type = _entityType?.FindProperty(p.Name)?.Type;
            if (type != null && !(type.IsPrimitive() && type.AsPrimitive().PrimitiveKind() == EdmPrimitiveTypeKind.String))
                _writer.WriteAttributeString("m", "type", MetadataNs, type.FullName());
            if (p.Value == null || p.Value is DBNull)
                _writer.WriteAttributeString("m", "null", MetadataNs, "true");
            else
                _writer.WriteString(ToText(p.Value));
            _writer.WriteEndElement();
        }

        static string ToText(object value)
        {
            switch (value)
            {
                case DateTime d: return XmlConvert.ToString(d, XmlDateTimeSerializationMode.RoundtripKind);
                case DateTimeOffset d: return XmlConvert.ToString(d);
                case bool b: return b ? "true" : "false";
                case double d: return XmlConvert.ToString(d);
                case float f: return XmlConvert.ToString(f);
                case decimal m: return XmlConvert.ToString(m);
                case byte[] bytes: return Convert.ToBase64String(bytes);
                case IFormattable f: return f.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        public override void WriteEnd()
        {
            var item = _open.Pop();
            _writer.WriteEndElement();
            if (item is ODataFeed)
            {
                _writer.WriteEndDocument();
                _writer.Close();
            }
        }

        public override void Flush() => _writer.Flush();
    }
}

namespace Microsoft.Data.OData.Atom
{
    public sealed class AtomFeedMetadata
    {
        public string Title { get; set; }
    }
}
