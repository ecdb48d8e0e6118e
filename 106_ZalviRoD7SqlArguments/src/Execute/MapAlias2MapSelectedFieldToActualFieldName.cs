/*
 * Per-alias field-name maps. GetMapSelectedFieldToActualFieldName creates an empty map for an
 * unseen alias and otherwise returns the stored one, so callers can fill it in place.
 */
using System.Collections.Generic;

namespace ZalviRo.D7Sql.Arguments.Execute
	{
	public class MapAlias2MapSelectedFieldToActualFieldName : Dictionary<string, MapSelectedFieldToActualFieldName>
		{
		public MapSelectedFieldToActualFieldName GetMapSelectedFieldToActualFieldName (string alias)
			{
			if (this.ContainsKey(alias) == false)
				{
				this[alias] = new MapSelectedFieldToActualFieldName();
				}
			return this[alias];
			}
		}
	}
