/*
 * Two ways to answer parameter-name lookups with strings: one reads a dictionary and returns null
 * for absent names; the other checks an extra collection first, matching its keys
 * case-insensitively, then falls back to a query-string collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace ZalviRo.RENRINO.Vem.Client
{
    public class ParameterValueProvider : IParameterValueProvider
    {
        public ParameterValueProvider(IDictionary<string, string> mapParamToValue)
        {
            // A null map is replaced with an empty dictionary, so GetValue on it returns null for
            // every name instead of failing.
            MapParamToValue = mapParamToValue ?? new Dictionary<string, string>();
        }

        public ParameterValueProvider()
            : this(new Dictionary<string, string>())
        { }

        public IDictionary<string, string> MapParamToValue { get; private set; }

        public string GetValue(string paramName)
        {
            string value;
            // Missing names give null rather than throwing, so a caller that skips null values
            // leaves the parameter unchanged.
            if (!MapParamToValue.TryGetValue(paramName, out value))
            {
                return null;
            }
            else
            {
                return value;
            }
        }
    }

    public class ParameterValueProviderWithNameValueCollection : IParameterValueProvider
    {
        private NameValueCollection _queryString;
        private NameValueCollection _extraParameters;

        public ParameterValueProviderWithNameValueCollection(NameValueCollection queryString, NameValueCollection extraParameters)
        {
            this._queryString = queryString; 
            if (extraParameters == null)
            {
                this._extraParameters = new NameValueCollection();
            }
            else
            {
                this._extraParameters = extraParameters;
            }
        }

        public string GetValue(string paramName)
        {
            // Extra parameters override the query string: with extra Topic=A and query Topic=B,
            // the key check matches regardless of case and A is returned; only names absent from
            // the extra collection reach the query string.
            if (_extraParameters.AllKeys.Contains(paramName, StringComparer.InvariantCultureIgnoreCase))
            {
                return _extraParameters[paramName];
            }
            else
            {
                return _queryString[paramName];
            }
        }
    }
}
