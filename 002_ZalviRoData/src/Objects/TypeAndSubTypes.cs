/*
 * Couples a type with the list of its named member types. GetElementType asks Helper for the
 * element type, and callers treat a null result as not a collection.
 */
using System;

using ZalviRo.dordelix.Misc;

namespace ZalviRo.Data.Objects {
	public class TypeAndSubTypes {
		public System.Type Type { get; set; }
		public PropertyNameAndTypeList SubTypes { get; set; }

		public TypeAndSubTypes(System.Type t) {
			Type = t;
			SubTypes = new PropertyNameAndTypeList();
		}

		public System.Type GetElementType() {
			return ZalviRo.dordelix.Misc.Helper.GetElementType(Type);
		}
	}
}
