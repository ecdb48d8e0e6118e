using System.Collections.Generic;

namespace ZalviRo.TabularData.Data
{
    /// <summary>
    /// Entity parameter values as a list of 'parameter-name' = 'parameter-value'. 
    /// </summary>
    public interface IParametersEntityValues : System.ICloneable
    {
        /// <summary>
        /// The dictionary of 'Name' = 'Values' paris.
        /// </summary>
        IDictionary<string, object> Values { get; }

        /// <summary>
        /// A byte identifier for this set of parameter values.
        /// </summary>
        byte[] GetUniqueIdentifier();

        /// <summary>
        /// Included in cache keys, so equal values must produce the same text.
        /// </summary>
        string ToString();
    }
}
