/*
 * Renders a set of parameter names with their current values as text, one name=value pair per
 * line, for use as the parameters part of a pending-execution key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.RENRINO.Vem.Client;

namespace BelmeZa.ODataRequestHandler.Actions.InfraStructure
{
    public class EntityParametersValues : IEntityParametersValues
    {
        private IList<string> _parameterNames;
        private IParameterValueProvider _parameterValuesProvider;

        public EntityParametersValues(IList<string> parameterNames, IParameterValueProvider parameterValuesProvider)
        {
            _parameterNames = parameterNames;
            _parameterValuesProvider = parameterValuesProvider;
        }

        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            foreach (string name in _parameterNames)
            {
                result.Append(name);
                result.Append("=");
                string value = _parameterValuesProvider.GetValue(name);
                // Blank and whitespace-only values both print as <undefined>. For example, names
                // Year and Region with Year 2020 and Region empty give Year=2020, a newline,
                // Region=<undefined>, and a newline.
                if (string.IsNullOrWhiteSpace(value))
                {
                    result.Append("<undefined>");
                }
                else
                {
                    result.Append(value);
                }
                result.Append(Environment.NewLine);
            }
            return result.ToString();
        }
    }
}
