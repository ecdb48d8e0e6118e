/*
 * Supplies an IMetadataReader, which implements IDisposable, through GetMetadataReader.
 */
namespace ZalviRo.M3.MI.Client
{
  public interface IMetadataReaderProvider
  {
    IMetadataReader GetMetadataReader();
  }
}
