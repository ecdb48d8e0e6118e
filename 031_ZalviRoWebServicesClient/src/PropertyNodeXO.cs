/*
 * Wraps the PropertyNode tree in a COM-visible class that exposes each node through IPropertyNode
 * and ICloneable. Most explicit interface members simply forward to the inherited ones, and the
 * constructors pass straight to the base. The interface view adds two things of its own:
 * conversion of the children to an interface-typed array, and an XML serialization of the node.
 */
using System;
using System.Linq;
using ZalviRo.Web.Services;
using System.Xml;
using System.IO;
using ZalviRo.dordelix.IO;
using System.Runtime.InteropServices;

namespace ZalviRo.Web.Services.Client {
	[ComVisible(true),
	Guid("A6F923D1-7F0A-4bbb-85F3-67B51E8BC7AF")]

	public class PropertyNodeXO : PropertyNode, IPropertyNode, ICloneable {
		public PropertyNodeXO() {
		}
		public PropertyNodeXO(PropertyNodeXO parent, OneMethodInfo omi, string name, bool degradedMode) :
			base(parent, omi, name, degradedMode) {
		}
		public PropertyNodeXO(PropertyNodeXO parent, NodeType nodeType, string name, System.Reflection.PropertyInfo propertyInfo,
												OneMethodInfo omi, object container) :
			base(parent, nodeType, name, propertyInfo, omi, container) {
		}
		public PropertyNodeXO(PropertyNodeXO parent, NodeType nodeType, string name, Type type,  OneMethodInfo omi, object container) : 
			base(parent, nodeType, name, type, omi, container) {
		}
		public PropertyNodeXO(PropertyNodeXO parent, NodeType nodeType, string name, TypeInformationXO typeInformation, OneMethodInfo omi) : 
			base(parent, nodeType, name, typeInformation, omi) {
		}

		/// <summary>
		/// Creates an empty node and lets the base copyMembersTo fill it, so the copy holds
		/// whatever that method copies.
		/// </summary>
		public object Clone() {
			PropertyNodeXO pnc = new PropertyNodeXO();
			copyMembersTo(pnc);
			return pnc;
		}

		IPropertyNode[] IPropertyNode.Children {
			get {
				// Builds a fresh interface-typed array on each read, so writing into it does not
				// change the node's children.
				PropertyNodeXO[] pnxoA = this.Children.ToArray();
				Int32 END = pnxoA.Count();
				IPropertyNode[] pnA = new IPropertyNode[END];
				for (Int32 ix = 0; ix < END; ix++) pnA[ix] = pnxoA[ix];
				return pnA;
			}
		}

		string IPropertyNode.Name {
			get {
				return this.Name;
			}
		}

		object IPropertyNode.Value {
			get {
				return this.Value;
			}
			set {
				this.Value = value;
			}
		}

		ITypeInformation IPropertyNode.TypeInformation {
			get {
				return this.TypeInformation;
			}
		}

		String IPropertyNode.xml {
			get {
				String sres = null;
				// The serialization-mode flag stays set only inside the using block, while
				// XmlSerializer walks the node. The stream is rewound before being read back as
				// text.
				using (new PropertyNode.SetResetSerializationModeFlag(this)) {
					System.Xml.Serialization.XmlSerializer s = new System.Xml.Serialization.XmlSerializer(typeof(PropertyNodeXO));
					MemoryStream mem = new MemoryStream();
					TextWriter fs = new StreamWriter(mem);
					s.Serialize(fs, this);
					mem.Seek(0, SeekOrigin.Begin);
					sres = Streams.GetStringFromStream(mem);
					fs.Close();
				}
				return sres;
			}
		}

		void IPropertyNode.ResizeArray(Int32 newSize) {
			this.ResizeArray(newSize);
		}
		void IPropertyNode.CreateNewValue() {
			this.CreateNewValue();
		}
		object ICloneable.Clone() {
			return this.Clone();
		}
	}
}
