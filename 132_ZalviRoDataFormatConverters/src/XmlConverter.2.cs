/*
 * Produces XML text from JSON or XML input, returned as a string or written to a stream. Each
 * public entry point checks CanConvertFrom and branches on the input type. XML passes through
 * unchanged. JSON is loaded as a JObject and turned into an element tree under a root named
 * document. The recursive ToXElement overloads record each token's JTokenType in a type attribute
 * and escape property names through JsonXmlUtils, so JsonConverter can rebuild the same JSON from
 * the result.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalviRo.DataFormat.Converters
{
  public class XmlConverter : IDataFormatConverter
  {
    /// <summary>
    /// Only Xml and Json are accepted; Resx or any other type makes the public methods throw
    /// NotSupportedException.
    /// </summary>
    public bool CanConvertFrom( DataFormatType type )
    {
      switch( type )
      {
      case DataFormatType.Xml:
      case DataFormatType.Json:
        return true;
      default:
        return false;
      }
    }

    public string Convert( string data, DataFormatType type )
    {
      if( !CanConvertFrom( type ) )
        throw NotSupported( type );

      switch( type )
      {
      case DataFormatType.Json:
        // JObject.Parse needs a top-level JSON object; an array or bare value at the top throws
        // JsonReaderException.
        return Convert( JObject.Parse( data ) );
      case DataFormatType.Xml:
        return data;
      default:
        throw NotSupported( type );
      }
    }

    public string Convert( TextReader textReader, DataFormatType type )
    {
      if( !CanConvertFrom( type ) )
        throw NotSupported( type );

      switch( type )
      {
      case DataFormatType.Json:
        // Disposing the JsonTextReader also closes textReader.
        using( JsonReader jsonReader = new JsonTextReader( textReader ) )
          return Convert( JObject.Load( jsonReader ) );
      case DataFormatType.Xml:
        return textReader.ReadToEnd();
      default:
        throw NotSupported( type );
      }
    }

    public void WriteTo( Stream output, string data, DataFormatType type )
    {
      if( !CanConvertFrom( type ) )
        throw NotSupported( type );

      switch( type )
      {
      case DataFormatType.Json:
        WriteTo( output, JObject.Parse( data ) );
        return;
      case DataFormatType.Xml:
        // Disposing the StreamWriter flushes the text and closes output.
        using( TextWriter textWriter = new StreamWriter( output ) )
          textWriter.Write( data );
        return;
      default:
        throw NotSupported( type );
      }
    }

    public void WriteTo( Stream output, TextReader textReader, DataFormatType type )
    {
      if( !CanConvertFrom( type ) )
        throw NotSupported( type );

      switch( type )
      {
      case DataFormatType.Json:
        using( JsonReader jsonReader = new JsonTextReader( textReader ) )
          WriteTo( output, JObject.Load( jsonReader ) );
        return;
      case DataFormatType.Xml:
        using( TextWriter textWriter = new StreamWriter( output ) )
          textWriter.Write( textReader.ReadToEnd() );
        return;
      default:
        throw NotSupported( type );
      }
    }

    #region private

    private string Convert( JObject jObj )
    {
      XElement xDoc = ToXElement("document", jObj);
      // XElement.ToString returns indented XML without an XML declaration.
      return xDoc.ToString();
    }

    private void WriteTo( Stream output, JObject jObj )
    {
      XElement xDoc = ToXElement("document", jObj);
      XmlWriterSettings xmlSettings = new XmlWriterSettings();
      xmlSettings.Encoding = System.Text.Encoding.UTF8;
      xmlSettings.Indent = true;
      // CloseOutput keeps its default of false, so output stays open after this writer is
      // disposed, unlike the StreamWriter paths, which close it.
      using( XmlWriter writer = XmlWriter.Create( output, xmlSettings ) )
        xDoc.WriteTo( writer );
    }

    /// <summary>
    /// Dispatches on the runtime token class; a token of any other class, such as a bare JProperty,
    /// throws.
    /// </summary>
    private XElement ToXElement( string name, JToken jTok )
    {
      if( jTok is JValue )
      {
        return ToXElement( name, jTok as JValue );
      }
      if( jTok is JArray )
      {
        return ToXElement( name, jTok as JArray );
      }
      if( jTok is JObject )
      {
        return ToXElement( name, jTok as JObject );
      }
      if( jTok is JConstructor )
      {
        return ToXElement( name, jTok as JConstructor );
      }

      throw UnsupportedToken( jTok.GetType() );
    }

    private XElement ToXElement( string name, JObject jObj )
    {
      XElement xElt = new XElement( name );
      xElt.Add( new XAttribute( "type", jObj.Type ) );
      foreach( var prop in jObj.Properties() )
      {
        xElt.Add( ToXElement( JsonXmlUtils.Escape( prop.Name ), jObj[prop.Name] ) );
      }

      return xElt;
    }

    private XElement ToXElement( string name, JArray jArr )
    {
      XElement xElt = new XElement( name );
      xElt.Add( new XAttribute( "type", jArr.Type ) );
      foreach( JToken token in jArr.Children() )
      {
        // Each array entry becomes a child named by ArrayElementName, so the property name appears
        // only on the array element itself.
        xElt.Add( ToXElement( JsonXmlUtils.ArrayElementName, token ) );
      }

      return xElt;
    }

    private XElement ToXElement( string name, JValue jVal )
    {
      // A null value gives an empty element with type="Null"; any other value becomes the
      // element's text.
      XElement xElt = new XElement( name, jVal.Value );
      xElt.Add( new XAttribute( "type", jVal.Type ) );
      return xElt;
    }

    private XElement ToXElement( string name, JConstructor jCtor )
    {
      XElement xElt = new XElement( name );
      xElt.Add( new XAttribute( "type", jCtor.Type ) );
      xElt.Add( new XAttribute( "name", jCtor.Name ) );
      foreach( JToken token in jCtor.Children() )
      {
        // Arguments are written as arg children after the name attribute, which JsonConverter
        // reads back to rebuild the constructor.
        xElt.Add( ToXElement( "arg", token ) );
      }

      return xElt;
    }

    private Exception NotSupported( DataFormatType type )
    {
      return new NotSupportedException(
        string.Format( "Data Format Xml to {0} convertion not supported.", type ) );
    }

    private Exception UnsupportedToken( Type type )
    {
      return new Exception(
        string.Format( "Data Format Xml to Json convertion unsupported token {0}", type) );
    }

    #endregion // !private
  }
}
