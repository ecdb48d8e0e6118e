/*
 * Pairs a member name with a System.Type and serves as one entry of TypeAndSubTypes.SubTypes.
 */
namespace ZalviRo.Data.Objects {
	public class PropertyNameAndType {
		public string Name { get; set; }
		public System.Type Type { get; set; }

		public PropertyNameAndType(string name, System.Type type) {
			Name = name;
			Type = type;
		}
	}
}
