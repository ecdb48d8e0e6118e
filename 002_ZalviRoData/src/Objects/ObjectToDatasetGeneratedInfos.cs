/*
 * Holds the name, the type and the type maps of a root object or DataSet, and answers which child
 * tables lie below a path. GetTables strips delimiters and then takes one of three routes: it
 * returns the root entry, lists every reference table of a DataSet root, or resolves the path's
 * type and lists that type's members as child paths. Each child path it lists is also recorded in
 * MapTableName2Type, so a later call on that child can resolve it.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.Data.Objects {
	public class ObjectToDatasetGeneratedInfos {
		public MapTableName2Type MapTableName2Type { get; set; }
		public TypesInfosHolder TypesInfosHolder { get; set; }
		public MapType2ReferenceDataTable MapType2ReferenceDataTable { get; set; }
		public MapTableName2ReferenceDataTable MapTableName2ReferenceDataTable { get; set; }
		public string RootName { get; set; }
		public System.Type RootType { get; set; }

		public List<OneTableAndOneComment> GetTables(string path) {
			path = Helper.RemoveDelimitersFromPath(path, '.', '"').Trim();
			List<OneTableAndOneComment> toRet = new List<OneTableAndOneComment>();
			if("" == path) {
				toRet.Add(new OneTableAndOneComment() { Name = this.RootName, Comments = "Root" });
			}
			else if(typeof(System.Data.DataSet) == this.RootType) {
				if(Helper.RemoveDelimiterIfNeeded(path, '"') == this.RootName) {
				foreach(System.Collections.Generic.KeyValuePair<string, System.Data.DataTable> kvp in this.MapTableName2ReferenceDataTable) {
					string name = kvp.Value.TableName;
					toRet.Add(new OneTableAndOneComment() { Name = name });
				}
				}
			}
			else {
				this.MapTableName2Type.ParsePathAndUpdateMap(path, this.TypesInfosHolder);

				System.Type type = null;
				type = this.MapTableName2Type[path];

				TypeAndSubTypes typeAndSubTypes = this.TypesInfosHolder.Lookup(type);

				Type elementType = typeAndSubTypes.GetElementType();
				// For a collection, the members listed are those of its element type.
				if(null != elementType) {
					typeAndSubTypes = this.TypesInfosHolder.Lookup(elementType);
				}

				if(typeAndSubTypes == null) {
					return toRet;
				}
				foreach(PropertyNameAndType tsi in typeAndSubTypes.SubTypes.ToList()) {
					typeAndSubTypes = this.TypesInfosHolder.Lookup(tsi.Type);

					elementType = typeAndSubTypes.GetElementType();
					if(null != elementType) {
						typeAndSubTypes = this.TypesInfosHolder.Lookup(elementType);
						}

					string name = ObjectToDataSet.BuildName(path, tsi.Name);

					if(!this.MapTableName2Type.ContainsKey(name)) {
						this.MapTableName2Type[name] = tsi.Type;
					}

					toRet.Add(new OneTableAndOneComment() { Name = name, Comments = tsi.Type.ToString() });
				}
			}

			return toRet;
		}

		public class OneTableAndOneComment {
			public string Name { get; set; }
			public string Comments { get; set; }
		}
	}
}
