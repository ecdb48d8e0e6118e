using System.IO;

namespace ZalviRo.DataFormat.Converters
{
  /// <summary>
  /// All data format converters should implements this interface
  /// </summary>
  interface IDataFormatConverter
  {
    /// <summary>
    /// Support 
    /// </summary>
    /// <returns>true is type is a supported input</returns>
    bool CanConvertFrom(DataFormatType type);

    /// <summary>
    /// Converts the given text, which is in the source format type, into this converter's target
    /// format.
    /// </summary>
    string Convert(string data, DataFormatType type);

    string Convert(TextReader textReader, DataFormatType type);

    void WriteTo( Stream output, string data, DataFormatType type);

    /// <summary>
    /// Writes the converted text to output; implementations here close the output stream when done.
    /// </summary>
    void WriteTo(Stream output, TextReader textReader, DataFormatType type);
  }
}
