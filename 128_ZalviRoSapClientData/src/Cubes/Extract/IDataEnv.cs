namespace ZalviRo.Sap.Client.Data.Cubes.Extract
{
    /// <summary>
    /// Interface for cube extract Execution Parameter (cube reads take nothing from the environment yet)
    /// </summary>
    public interface IDataEnv
    {
    }
}
