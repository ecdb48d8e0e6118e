/*
 * Produces JSON text from JSON, XML or .resx input, either returned as a string or written to a
 * stream. Each public entry point first checks CanConvertFrom, then branches on the input type.
 * JSON passes through unchanged. XML is parsed into an XDocument, and ToJToken rebuilds its root
 * element recursively from the type attribute on each element. Resx is read into a flat JObject of
 * name/value strings. The XML path expects the typed element layout that XmlConverter produces,
 * with an Object-typed root, and uses JsonXmlUtils for array item names, name unescaping and the
 * undefined value.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalviRo.DataFormat.Converters
{
  public class JsonConverter : IDataFormatConverter
  {
    /// <summary>
    /// Json, Xml and Resx are accepted; any other DataFormatType makes the public methods throw
    /// NotSupportedException before any work is done.
    /// </summary>
    public bool CanConvertFrom( DataFormatType type )
    {
      switch( type )
      {
      case DataFormatType.Xml:
      case DataFormatType.Json:
      case DataFormatType.Resx:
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
        return data;
      case DataFormatType.Xml:
        return Convert( XDocument.Parse( data ) );
      case DataFormatType.Resx:
        // ReadResx takes a TextReader, so the string is wrapped in a StringReader that is disposed
        // once the JObject is built.
        using( StringReader stringReader = new StringReader( data ) )
          return Convert( ReadResx( stringReader ) );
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
        return textReader.ReadToEnd();
      case DataFormatType.Xml:
        return Convert( XDocument.Load( textReader ) );
      case DataFormatType.Resx:
        return Convert( ReadResx( textReader ) );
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
        // Disposing the StreamWriter flushes the text and also closes output, so the caller cannot
        // write to that stream afterward.
        using( TextWriter textWriter = new StreamWriter( output ) )
          textWriter.Write( data );
        return;
      case DataFormatType.Xml:
        WriteTo( output, XDocument.Parse( data ) );
        return;
      case DataFormatType.Resx:
        using( StringReader stringReader = new StringReader( data ) )
          WriteTo( output, ReadResx( stringReader ) );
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
        using( TextWriter textWriter = new StreamWriter( output ) )
          textWriter.Write( textReader.ReadToEnd() );
        return;
      case DataFormatType.Xml:
        WriteTo( output, XDocument.Load( textReader ) );
        return;
      case DataFormatType.Resx:
        WriteTo( output, ReadResx( textReader ) );
        return;
      default:
        throw NotSupported( type );
      }
    }


    #region private

    private string Convert( XDocument xDoc )
    {
      // The cast requires the root element to carry type="Object"; a root typed as an array or
      // value throws InvalidCastException.
      var jToken = ( JObject ) ToJToken( xDoc.Root );
      return jToken.ToString( Formatting.None );
    }

    private string Convert( JObject jToken )
    {
      return jToken.ToString( Formatting.None );
    }

    private void WriteTo( Stream output, XDocument xDoc )
    {
      var jToken = ( JObject ) ToJToken( xDoc.Root );
      using( TextWriter textWriter = new StreamWriter( output ) )
      using( JsonWriter jsonWriter = new JsonTextWriter( textWriter ) )
      {
        jToken.WriteTo( jsonWriter );
      }
    }

    private void WriteTo( Stream output, JObject jToken )
    {
      using( TextWriter textWriter = new StreamWriter( output ) )
      using( JsonWriter jsonWriter = new JsonTextWriter( textWriter ) )
      {
        jToken.WriteTo( jsonWriter );
      }
    }

    private JToken ToJToken( XElement xElt )
    {
      // Every element needs a type attribute naming a JTokenType; an element without one, or whose
      // type matches no case, ends at the exception below.
      var typeAttribute = xElt.Attribute( "type" );
      if( typeAttribute != null )
      {
        // Parsing ignores case, so "integer" and "Integer" both map to JTokenType.Integer; an
        // unknown name makes Enum.Parse throw ArgumentException.
        var type = ( JTokenType ) Enum.Parse( typeof( JTokenType ), typeAttribute.Value, true );
        switch( type )
        {
        case JTokenType.Integer:
        case JTokenType.Float:
        case JTokenType.Boolean:
          // The element text is parsed as JSON, so "5" becomes an integer, "1.5" a float and
          // "true" a boolean.
          return JToken.Parse( xElt.Value );
        case JTokenType.Date:
          // Quoting makes the text a JSON string literal, so the parser sees a string it can read
          // as a date.
          return JToken.Parse( "\"" + xElt.Value + "\"" );
        case JTokenType.String:
          return new JValue( xElt.Value );
        case JTokenType.Undefined:
          return JsonXmlUtils.Undefined;
        case JTokenType.Null:
          return new JValue( ( object ) null );
        case JTokenType.Array:
          JArray jArr = new JArray();
          // Only children named by ArrayElementName are taken; other child elements are skipped.
          foreach( XElement elt in xElt.Elements( JsonXmlUtils.ArrayElementName ) )
          {
            jArr.Add( ToJToken( elt ) );
          }
          return jArr;
        case JTokenType.Object:
          JObject jObj = new JObject();
          foreach( XElement elt in xElt.Elements() )
          {
            // One leading underscore is stripped, undoing Escape: element _1st becomes property
            // 1st, and __x becomes _x. JObject.Add throws on a repeated name.
            jObj.Add( JsonXmlUtils.Unescape( elt.Name.ToString() ), ToJToken( elt ) );
          }
          return jObj;
        case JTokenType.Constructor:
          // The constructor name comes from the name attribute; every child element, whatever its
          // name, becomes an argument.
          JConstructor jCtor = new JConstructor( xElt.Attribute( "name" ).Value );
          foreach( XElement elt in xElt.Elements() )
          {
            jCtor.Add( ToJToken( elt ) );
          }
          return jCtor;
        case JTokenType.None:
        case JTokenType.Property:
        case JTokenType.Comment:
        case JTokenType.Raw:
        case JTokenType.Bytes:
        case JTokenType.Guid:
        case JTokenType.Uri:
        case JTokenType.TimeSpan:
          throw UnsupportedDataType( type );
        }
      }

      throw new Exception( "XML Deserialiazation Error: Can't find type" );
    }

    private JObject ReadResx( TextReader textReader )
    {
      XDocument resx = XDocument.Load( textReader );
      JObject jObj = new JObject();
      foreach( XElement data in resx.Root.Elements( "data" ) )
      {
        XElement value = data.Element( "value" );
        // Each data element becomes a string property keyed by its name attribute; a missing value
        // element gives an empty string, and a repeated name makes JObject.Add throw.
        jObj.Add( data.Attribute( "name" ).Value, new JValue( value != null ? value.Value : string.Empty ) );
      }

      return jObj;
    }

    private Exception NotSupported( DataFormatType type )
    {
      return new NotSupportedException(
        string.Format( "Data Format Json to {0} convertion not supported.", type ) );
    }

    private Exception UnsupportedDataType( JTokenType type )
    {
      return new Exception(
        string.Format( "Data Format Json to Xml convertion unsupported data type {0}.", type ) );
    }

    #endregion // !private
  }
}
