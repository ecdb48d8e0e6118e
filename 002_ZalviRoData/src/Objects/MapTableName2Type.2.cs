/*
 * Resolves a dotted path to the type at its end by walking the path one member at a time through
 * TypesInfosHolder, and caches the type of every prefix it passes.
 */
using System.Collections.Generic;

namespace ZalviRo.Data.Objects {
	public class MapTableName2Type : Dictionary<string, System.Type> {
		/// <summary>
		/// The first segment must already be in the map, because curType starts as null,
		/// Lookup(null) returns null and GetElementType would then throw.
		/// </summary>
		public void ParsePathAndUpdateMap(string path, TypesInfosHolder typesInfosHolder) {
			// we need to retrieve the type of the last column in the path
			string curName = "";
			string[] parts = Helper.SplitPath(path, '.', '"');

			System.Type curType = null;

			foreach(string _curName in parts) {
				string curName2 = curName = ObjectToDataSet.BuildName(curName, Helper.RemoveDelimiterIfNeeded(_curName, '"'));

				if(this.ContainsKey(curName)) {
					curType = this[curName];
					if(!this.ContainsKey(curName2)) {
						this[curName2] = curType;
					}
				}
				else {
					// A collection type is swapped for its element type before the member lookup,
					// so a path can pass through a list into the members of its items.
					TypeAndSubTypes typeAndSubTypes = typesInfosHolder.Lookup(curType);

					System.Type elementType = typeAndSubTypes.GetElementType();
					if(null != elementType) {
						typeAndSubTypes = typesInfosHolder.Lookup(elementType);

						curType = typeAndSubTypes.SubTypes.MapPropName2Type[_curName];
						this[curName2] = curType;
					}
					else {
						curType = typeAndSubTypes.SubTypes.MapPropName2Type[_curName];
						this[curName2] = curType;
					}
				}
			}
		}
	}
}
