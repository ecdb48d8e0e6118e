/*
 * Holds request parameter names and their values, and renders them as text whose content does not
 * depend on insertion order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalviRo.MS.OData.Data.Caching
{
    public class EntityParametersValues : IEntityParametersValues
    {
        public IDictionary<string, string> MapParamToValue { get; private set; }

        public EntityParametersValues(IDictionary<string, string> mapParamToValue)
        {
            // A null map becomes an empty one, so ToString never has to check for null.
            this.MapParamToValue = mapParamToValue ?? new Dictionary<string, string>();
        }

        public override string ToString()
        {
            // Sorting by key makes the text independent of dictionary order: for example, b=2 and
            // a=1 give the line "a=1" and then "b=2", each followed by a newline.
            var sortedExpressions = this.MapParamToValue.OrderBy(data => data.Key);

            StringBuilder stringBuilder = new StringBuilder();
            foreach (var kvp in sortedExpressions)
            {
                stringBuilder.Append(kvp.Key);
                stringBuilder.Append("=");
                stringBuilder.Append(kvp.Value);
                stringBuilder.Append(Environment.NewLine);
            }

            return stringBuilder.ToString();
        }
    }
}
