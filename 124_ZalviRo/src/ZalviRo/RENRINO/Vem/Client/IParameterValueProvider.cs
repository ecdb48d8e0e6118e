/*
 * Defines one lookup that maps a parameter name to a string value.
 */
namespace ZalviRo.RENRINO.Vem.Client
{
    public interface IParameterValueProvider
    {
        string GetValue(string paramName);
    }
}
