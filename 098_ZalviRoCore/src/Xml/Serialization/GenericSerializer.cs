/*
 * Wraps a value so XmlSerializer can handle it polymorphically. WriteXml records the runtime type
 * name in a "type" attribute and serializes the value with a serializer for that type. ReadXml
 * resolves that name back to a Type through an ITypeFinder before it deserializes the single child
 * element. Implicit conversions let the wrapper and the wrapped value stand in for each other.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ZalviRo.Core.Xml.Serialization {
    //one easy way to wrap any serializable object in a generic serializer
    //        GenericSerializer<T>
    public class GenericSerializer<T> : IXmlSerializable {

        /// <summary>
        /// A shared default finder with no assemblies, so it resolves names only through
        /// Type.GetType.
        /// </summary>
        static private ITypeFinder _defaultTypeFinder = new TypeFinder();

        private ITypeFinder _typeFinder;
        private T _data;

        // two nice-to-have time savers
        public static implicit operator GenericSerializer<T>( T p) {
            // Null converts to a null wrapper, and a null wrapper converts back to default(T).
            if( p != null)
                return new GenericSerializer<T>( p);
            return null;
        }
        public static implicit operator T( GenericSerializer<T> p) {
            if( null != p)
                return p.Parameters;
            return default(T);
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor for IXmlSerializable types.
        /// </summary>
        public GenericSerializer() {;}

        public GenericSerializer( T parameters) : this( parameters, null) {;}
        public GenericSerializer( T parameters, ITypeFinder typeFinder) {
            _data = parameters;
            _typeFinder = typeFinder;
        }

        public T Parameters { get { return _data; } }

        // 'interface' methods
        // schema and read/write are implemented below
        public System.Xml.Schema.XmlSchema GetSchema() {
            return null;
        }
        public void ReadXml( System.Xml.XmlReader reader) {

 			string typeString = reader.GetAttribute( "type");

            // The attribute must be read before ReadStartElement moves past the wrapper element.
            Type type = (_typeFinder ?? _defaultTypeFinder).GetType( typeString);

            reader.ReadStartElement();    // read start element

            XmlSerializer serializer = new XmlSerializer( type);
            T data = (T)serializer.Deserialize( reader);
            _data = data;

            reader.ReadEndElement();    // read end element
        }

        public void WriteXml( System.Xml.XmlWriter writer) {
            // The runtime type's full name, not T's, is written so that derived types round-trip.
            writer.WriteAttributeString( "type", _data.GetType().ToString());

            XmlSerializer serializer = new XmlSerializer( _data.GetType());
            serializer.Serialize( writer, _data);
        }
    }
}
