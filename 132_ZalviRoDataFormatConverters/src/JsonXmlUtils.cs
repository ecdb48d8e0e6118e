using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace ZalviRo.DataFormat.Converters
{
  class JsonXmlUtils
  {
    /// <summary>
    /// Name of the xml elements containing arrays items
    /// </summary>
    public static string ArrayElementName { get { return "item"; } }

    /// <summary>
    /// Undefined Json value
    /// </summary>
    public static JToken Undefined { get { return _values["undef"]; } }


    /// <summary>
    /// Escape name
    /// </summary>
    public static string Escape( string name )
    {
      // Element names cannot start with a digit, so "1st" becomes "_1st". Names already starting
      // with "_" also get a prefix, so "_a" becomes "__a" and Unescape gives back "_a".
      if( _startWithNumber.IsMatch( name ) )
        return "_" + name;
      return name;
    }

    /// <summary>
    /// Unescape name
    /// </summary>
    public static string Unescape( string name )
    {
      // This strips exactly one leading underscore, reversing Escape. A key that started with "_"
      // only round-trips because Escape prefixed it.
      if( name.StartsWith( "_" ) )
        return name.Substring( 1 );
      return name;
    }

    /// <summary>
    /// Parsed once so that every caller shares the same undefined token.
    /// </summary>
    private static JObject _values = JObject.Parse( "{\"undef\":undefined}" );
    private static Regex _startWithNumber = new Regex( "^[\\d_]" );
  }
}
