/*
 * Supplies a writable IConnectionParameters through GetConnectionParameters.
 */
namespace ZalviRo.M3.MI.Client
{
  public interface IConnectionParametersProvider
  {
    IConnectionParameters GetConnectionParameters();
  }
}
