using System;
using System.Linq;
using System.Collections.Specialized;

namespace ZalviRo.RENRINO.Vem.Client
{
    /// <summary>
    /// Looks up parameters in an extra collection first, then in a query string.
    /// </summary>
    public class ParameterValueProviderWithNameValueCollection : IParameterValueProvider
    {
        private NameValueCollection _queryString;
        private NameValueCollection _extraParameters;

        public ParameterValueProviderWithNameValueCollection(NameValueCollection queryString, NameValueCollection extraParameters)
        {
            _queryString = queryString;
            // A null extra collection becomes empty so GetValue can query it without a check; the
            // query string is kept as given.
            if (extraParameters == null)
            {
                _extraParameters = new NameValueCollection();
            }
            else
            {
                _extraParameters = extraParameters;
            }
        }

        /// <summary>
        /// Gets the value corresponding to a parameter name using the extra parameters and
        /// the query string (in that order). This means that if a parameter is present in 
        /// both collections, the value from the extra parameters takes precedence.
        /// </summary>
        /// <param name="paramName">Name of the param.</param>
        /// <returns></returns>
        public string GetValue(string paramName)
        {
            // The key match ignores case; the indexer on a NameValueCollection is case-insensitive
            // by default, so both steps agree unless a custom comparer was used.
            if (_extraParameters.AllKeys.Contains(paramName, StringComparer.InvariantCultureIgnoreCase))
            {
                // A key present with several values returns them joined by commas, which is how
                // NameValueCollection combines them.
                return _extraParameters[paramName];
            }
            return _queryString[paramName];
        }
    }
}
