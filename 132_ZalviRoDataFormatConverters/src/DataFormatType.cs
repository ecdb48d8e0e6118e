/*
 * Names the three text formats the converters read: XML, JSON and ResX.
 */
namespace ZalviRo.DataFormat.Converters
{
  public enum DataFormatType
  {
    Xml,
    Json,
    Resx
  }
}
