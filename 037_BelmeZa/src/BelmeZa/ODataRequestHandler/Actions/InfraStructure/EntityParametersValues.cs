/*
 * Renders an entity's parameter names with their current values as text, one name=value line per
 * parameter, in list order.
 */
using ZalviRo.RENRINO.Vem.Client;
using ZalviRo.MS.OData.Data.Caching;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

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
			StringBuilder sb = new StringBuilder();
			foreach (var parameterName in _parameterNames)
			{
				sb.Append(parameterName);
				sb.Append("=");
				var parameterValue = _parameterValuesProvider.GetValue(parameterName);
                // Null, empty or whitespace values print as <undefined>. For example, names a and
                // b with values "1" and "" give a=1 and b=<undefined>, each followed by a newline,
                // and an empty name list gives an empty string.
                if (String.IsNullOrWhiteSpace(parameterValue))
                    sb.Append("<undefined>");
                else
                    sb.Append(parameterValue);
				sb.Append(Environment.NewLine);
			}
			return sb.ToString();
		}
	}
}
