/*
 * Holds one entry returned by IMetadataReader.LstPrograms as four string properties.
 */
namespace ZalviRo.M3.MI.Client
{
  public interface IProgram
  {
    string MINM { get; set; }
    string MIDS { get; set; }
    string VERS { get; set; }
    string CHID { get; set; }
  }
}
