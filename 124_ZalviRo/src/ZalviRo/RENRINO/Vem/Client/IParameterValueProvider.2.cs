/*
 * Supplies string values by parameter name; VemExportHlp hands one to VemExportData.
 */
namespace ZalviRo.RENRINO.Vem.Client
{
    public interface IParameterValueProvider
    {
        string GetValue(string paramName);
    }

}
