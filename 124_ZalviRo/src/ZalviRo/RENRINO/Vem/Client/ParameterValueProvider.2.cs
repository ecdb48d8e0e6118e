using System.Collections.Generic;

namespace ZalviRo.RENRINO.Vem.Client
{
    /// <summary>
    /// Supplies report parameter values from a fixed dictionary; a name with no entry yields null,
    /// which the export treats as "leave the parameter unchanged".
    /// </summary>
    public class ParameterValueProvider : IParameterValueProvider
    {
        /// <summary>
        /// Gets or sets the map parameter to value dictionary.
        /// </summary>
        /// <value>The map param to value.</value>
        public IDictionary<string, string> MapParamToValue { get; private set; }

        public ParameterValueProvider(IDictionary<string, string> mapParamToValue)
        {
            // A null map becomes an empty dictionary so GetValue never has to check for null.
            MapParamToValue = mapParamToValue ?? new Dictionary<string, string>();
        }

        public ParameterValueProvider()
            : this(new Dictionary<string, string>())
        { }
        /// <summary>
        /// Gets the value corresponding to a parameter name.
        /// </summary>
        /// <param name="paramName">Name of the param.</param>
        /// <returns></returns>
        public string GetValue(string paramName)
        {
            string retVal;
            // Lookup follows the dictionary's own comparer, so case sensitivity depends on the
            // dictionary passed in.
            if (!MapParamToValue.TryGetValue(paramName, out retVal))
            {
                return null;
            }
            return retVal;
        }
    }
}
