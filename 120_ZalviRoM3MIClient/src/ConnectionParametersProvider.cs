/*
 * Holds the parameters object given at construction and returns that same instance on every call,
 * so every caller shares it.
 */
namespace ZalviRo.M3.MI.Client
{
    public class ConnectionParametersProvider : IConnectionParametersProvider
    {
        private IConnectionParameters _parameters;

        public ConnectionParametersProvider(IConnectionParameters parameters)
        {
            _parameters = parameters;
        }

        public IConnectionParameters GetConnectionParameters()
        {
            return _parameters;
        }
    }
}
