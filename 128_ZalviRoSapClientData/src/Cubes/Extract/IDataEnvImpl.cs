/*
 * Concrete IDataEnv with only a parameterless constructor and no members of its own.
 */
namespace ZalviRo.Sap.Client.Data.Cubes.Extract
{
  public class IDataEnvImpl : IDataEnv
  {
    public IDataEnvImpl()
      : base() 
    { 
    }
  }
}
