/*
 * Keeps a registry of type descriptions keyed by Type, with side indexes by short name and by full
 * name. AddOrFind creates each description once and Lookup only reads, so a type must be added
 * before Lookup can find it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZalviRo.dordelix.Misc;

namespace ZalviRo.Data.Objects {
	public class TypesInfosHolder {
		Dictionary<Type, TypeAndSubTypes> mapType2TypeAndSubType = new Dictionary<Type, TypeAndSubTypes>();
		Dictionary<string, Type> mapTypeName2Type = new Dictionary<string, Type>();
		Dictionary<string, Type> mapTypeFullName2Type = new Dictionary<string, Type>();

		/// <summary>
		/// A null or unregistered type gives null rather than an exception.
		/// </summary>
		public TypeAndSubTypes Lookup(Type objType) {
			if(null == objType) {
				return null;
			}
			if(mapType2TypeAndSubType.ContainsKey(objType)) {
				return mapType2TypeAndSubType[objType];
		}
			else {
				return null;
		}
		}

		public TypeAndSubTypes AddOrFind(System.Type objType) {
			TypeAndSubTypes toRet = this.Lookup(objType);
			if(toRet == null) {
				toRet = new TypeAndSubTypes(objType);

				mapType2TypeAndSubType[objType] = toRet;
				// When two distinct types share a short Name, this index keeps only the one added
				// later, while the Type-keyed map keeps both.
				mapTypeName2Type[objType.Name] = objType;
				mapTypeFullName2Type[objType.FullName] = objType;

	}
			return toRet;
		}

		public Dictionary<Type, TypeAndSubTypes> MapType2TypeAndSubType {
			get {
				return mapType2TypeAndSubType;
			}
		}

		public Dictionary<string, Type> MapTypeName2Type {
			get {
				return mapTypeName2Type;
			}
		}

		public Dictionary<string, Type> MapTypeFullName2Type {
			get {
				return mapTypeFullName2Type;
			}
		}
	}
}
