/*
 * Builds and maintains a tree of nodes that mirror a web service method's root, parameters,
 * properties and array elements, each holding a value, its type information and the container
 * object the value belongs to. SetValue converts and stores a value, optionally writes it into the
 * container, then hands it to the children as their new container so each child re-reads its own
 * part. Nodes built without real types run in degraded mode: values are kept unconverted and
 * arrays grow by cloning template nodes. Serialize and parse flags, set through disposable scope
 * helpers, change how values are read, converted and written. Cloning deep-copies the subtree and
 * rewires parent links, and PropertyNodeUserData stores per-node data under keys optionally
 * prefixed by an owner type.
 */
using System;
using System.CodeDom;
using System.Data;
using System.Reflection;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ZalviRo.dordelix.Misc;
using ZalviRo.dordelix.Collections;
using ZalviRo.Web.Services.Client.Browsers;
using ZalviRo.Data;
using ZalviRo.Data.DataColumnExtendedProperties;
using System.Data.SqlTypes;
using ZalviRo;

namespace ZalviRo.Web.Services.Client
{
	[ComVisible(true)]
	[Guid("B7AEB696-AA86-4888-920A-5A67B519D571")]
	public class PropertyNode : ICloneable
	{
		/// <summary>
		/// Only the main parent's flag is consulted by isInSerializeMode, so setting it on an inner
		/// node has no effect while that node has a main parent.
		/// </summary>
		internal bool serializeMode;
		/// <summary>
		/// Unlike serializeMode, this flag is searched on this node and every ancestor, so setting
		/// it on one node covers its whole subtree.
		/// </summary>
		internal bool parseMode;
		/// <summary>
		/// Set only by SetValue's default branch and read-and-cleared by
		/// GetAndResetNeedValueUpdateAfterSerialization.
		/// </summary>
		internal bool needsValueUpdateAfterSerialization;
		private OneMethodInfo omi;
		private IOneServiceDescription sd;
		private NodeType nodeType;
		private string name;
		private PropertyInfo propertyInfo;
		private Type valueType;
		private TypeInformationXO typeInformation;
		private bool defined;
		private object value;
		private object container;
		private PropertyNodeXO parentNode;
		private PropertyNodeXO mainParentNode;
		private object tag;
		private ParameterDirectionEnum parameterDirection;
		private string pattern;
		private TreatStringAsEnum treatStringAs;
		private IDataColumnExtraInfo iDataColumnExtraInfo;
		/// <summary>
		/// When true, values are stored without type conversion, updateFromContainer does not read
		/// from the container, and arrays are resized by cloning template children instead of
		/// building a real array.
		/// </summary>
		private bool degradedMode = true;
		private bool canRead = true;
		private bool canWrite = true;
		/// <summary>
		/// -1 means the node is not an array element; BuildNameForPath appends the index only when
		/// it is 0 or more.
		/// </summary>
		private int indexInArray = -1;
		private List<PropertyNodeXO> children = new List<PropertyNodeXO>();
		private PropertyNodeUserData<string> stringUserData = new PropertyNodeUserData<string>();
		private PropertyNodeUserData<object> objectUserData = new PropertyNodeUserData<object>();
		/// <summary>
		/// These three stay -1 unless getParameterTypeExtraInformation finds limits for a parameter
		/// node.
		/// </summary>
		private int maxLength = -1;
		private int totalDigits = -1;
		private int fractionDigits = -1;

		/// <summary>
		/// default constructor, for serialization
		/// </summary>
		public PropertyNode()
		{
		    degradedMode=true;
		    myBP();
		}

		/// <summary>
		/// Creates the ROOT node of a method; omi must not be null because omi.Sd is read
		/// unconditionally. When the service description exists, the service object becomes the
		/// container.
		/// </summary>
		public PropertyNode(
			PropertyNodeXO parent,
			OneMethodInfo omi, 
			string name,
			bool degradedMode
			)
		{
			this.degradedMode = degradedMode;
			parentNode = parent;
			mainParentNode=getMainParent(parentNode);
			this.omi=omi;
			sd=omi.Sd;
			nodeType=NodeType.ROOT;
			if (null!=sd)
			{
				container = sd.GetServiceObj(omi.IGetServiceObj);
			}
			// has to be != null
			this.name = name;
			typeInformation=new TypeInformationXO();
			myBP();
		}

		/// <summary>
		/// Creates a typed node for a reflected property; propertyInfo and omi must not be null,
		/// and array elements start at slot 0 until IndexInArray is set.
		/// </summary>
		public PropertyNode(
			PropertyNodeXO parent,
			NodeType nodeType, 
			string name,
			PropertyInfo propertyInfo,
			OneMethodInfo omi,
			object container
			)
            {
			this.degradedMode = false;
			parentNode = parent;
			mainParentNode = getMainParent(parentNode);
			this.nodeType = nodeType;
			this.name=name;
			this.omi=omi;
			sd=omi.Sd;
			this.propertyInfo = propertyInfo;
			this.canRead = propertyInfo.CanRead;
			this.canWrite = propertyInfo.CanWrite;
			this.container = container; // might be null
			valueType = propertyInfo.PropertyType;
			if (NodeType.ArrayElement==nodeType)
			{
				indexInArray=0;
			}
			if (null!=valueType)
			{
				updateTypeInformation();
				getParameterTypeExtraInformation();
			}
			myBP();
		}

		/// <summary>
		/// Creates a typed node from a bare Type with no PropertyInfo, so updateContainer can only
		/// write into an array container, never through a property setter.
		/// </summary>
		public PropertyNode(
			PropertyNodeXO parent,
			NodeType nodeType, 
			string name,
			Type type,
			OneMethodInfo omi,
			object container  // might be null
			)
		{
			this.degradedMode = false;
			parentNode = parent;
			mainParentNode = getMainParent(parentNode);
			this.nodeType = nodeType;
			this.name=name;
			this.omi=omi;
			if (null != omi)
			{
			    sd=omi.Sd;
			}
			this.propertyInfo = null;
			this.container = container;
			valueType = type;
			if (NodeType.ArrayElement==nodeType)
			{
				indexInArray=0;
			}
			if (null!=valueType)
			{
				updateTypeInformation();
				getParameterTypeExtraInformation();
			}
			myBP();
		}

		/// <summary>
		/// Creates a degraded node that knows its type only through typeInformation; valueType
		/// stays null until the TypeInformation setter resolves it, and no container is attached.
		/// </summary>
		public PropertyNode(
			PropertyNodeXO parent,
			NodeType nodeType, 
			string name,
			TypeInformationXO typeInformation,
			OneMethodInfo omi
			)
		{
			this.degradedMode = true;
			parentNode = parent;
			mainParentNode = getMainParent(parentNode);
			this.nodeType = nodeType;
			this.name=name;
			this.omi=omi;
			if (null != omi)
			{
				sd=omi.Sd;
			}
			this.propertyInfo = null;
			this.container = null;
			valueType = null;
			if (NodeType.ArrayElement==nodeType)
			{
				indexInArray=0;
			}
			this.typeInformation = typeInformation;
			myBP();
		}

		/// <summary>
		/// Walks parentNode links up to the top; a node without a parent is its own main parent,
		/// and null input gives null.
		/// </summary>
		public static PropertyNodeXO getMainParent(PropertyNodeXO node)
		{
			if (node == null) {
				return null;
			}
			while (true) {
				var parentNodeXO = node.parentNode;
				if (parentNodeXO == null) {
					return node;
				} else {
					node = parentNodeXO;
				}
			}
		}
		
		/// <summary>
		/// updates the container from the values stored in us
		/// </summary>
		/// <returns></returns>
		private bool updateContainer()
		{
			return updateContainer(false);
		}

		/// <summary>
		/// Writes this node's value into its container: an array element converts Value to the
		/// array's element type and stores it at indexInArray; a property node calls the setter
		/// only when it is writable and the node has a parent. Setter failures are rethrown unless
		/// the node is in parse mode or ignoreUpdateError is set. Returns false only when a
		/// container exists but the node is neither an array element nor backed by a property.
		/// </summary>
		private bool updateContainer(bool ignoreUpdateError)
		{
			if (null != container)
			{
				if (NodeType.ArrayElement==nodeType)
				{
					Array array=(Array)container;
					object o=ZalviRo.dordelix.Misc.Converter.ChangeObjectType(array.GetType().GetElementType(),Value);
					array.SetValue(o,indexInArray);
					return true;
				}
				else if (null != propertyInfo)
				{
					if (propertyInfo.CanWrite)
					{
						if (null != parentNode)
						{
							try {
								if (parentNode.value != null) {
									ZalviRo.dordelix.Misc.Helper.IsTypeWritable(parentNode.value.GetType());
								}
								// Goes through the Value getter, so in serialize mode the
								// container receives the string form or null.
								propertyInfo.SetValue(container, this.Value, null);
							} catch (System.Exception) {
								if (!isInParseMode() && !ignoreUpdateError) {
									throw;
								}
							}
						}
						return true;
					}
					return true;
				}
			}
			else // container==null, no need to update it
			{				
				return true;
			}
			return false;
		}

		/// <summary>
		/// updates the values stored in us from the container
		/// </summary>
		/// <returns></returns>
		private bool updateFromContainer()
		{
			// A null container and degraded mode both take the else branch and report success
			// without reading anything.
			if (null != container && false == this.degradedMode)
			{
				if (NodeType.ArrayElement == nodeType)
				{
					Array array = (Array)container;
					object o = array.GetValue(indexInArray);
					// Passing false keeps the read value from being written straight back, while
					// SetValue still cascades it into the children.
					SetValue(o, false);
					return true;
				}
				else if (null != propertyInfo)
				{
					if (propertyInfo.CanRead)
					{
						object value = propertyInfo.GetValue(container, null);
						SetValue(value, false);
						return true;
					}
				}
			}
			else // container==null, no need to update it
			{				
				return true;
			}
			// Reached for a property that cannot be read or a non-array node with no PropertyInfo.
			return false;
		}

		/// <summary>
		/// With updateContainer true the node pushes its own value into the new container; with
		/// false it replaces its value from it.
		/// </summary>
		private bool setNewContainer(object newContainer, bool updateContainer)
		{
			container = newContainer;
			if (updateContainer) {
				return this.updateContainer();
			}
			return updateFromContainer();
		}

		/// <summary>
		/// Makes this node's value the container of every child and lets each child re-read its
		/// part, so a change ripples down the whole subtree.
		/// </summary>
		private bool updateChildren()
		{
			foreach (PropertyNodeXO child in children)
			{
				child.setNewContainer(value, false);
			}
			return true;
		}

		/// <summary>
		/// Opposite direction to updateChildren: each child writes its current value into the given
		/// container, used when a fresh array replaces the old one.
		/// </summary>
		private bool updateChildrenContainerAndUpdateContainer(object container)
		{
			foreach (PropertyNodeXO child in children)
			{
				child.setNewContainer(container, true);
			}
			return true;
		}

		private void updateTypeInformation()
		{
			typeInformation = new TypeInformationXO(valueType);
		}

		/// <summary>
		/// Runs only for readable-type nodes inside a Parameter subtree. It builds a throwaway
		/// DataTable and DataColumn, lets the service's IUpdateDataColumn decorate the column, then
		/// copies max length, digit counts, pattern and string treatment from it.
		/// </summary>
		private void getParameterTypeExtraInformation()
		{
			if (ZalviRo.dordelix.Misc.Helper.IsTypeReadable(valueType) &&
				IsOrIsChildOfThisKindOfNodeType(NodeType.Parameter))
			{
				IUpdateDataColumn iUpdateDataColumn = omi.Sd.GetIUpdateDataColumn(omi);
				if (null != iUpdateDataColumn) {
					DataColumn dataColumn = null;
					if (null != parentNode) {
						DataTable dataTable = new DataTable(parentNode.name);
						Type underlyingType = ZalviRo.dordelix.Misc.Helper.GetUnderlyingType(valueType);
						dataColumn = new DataColumn(name, underlyingType);
						iUpdateDataColumn.UpdateDataColumn(dataTable, dataColumn, valueType, this);
					} else {
						DataTable dataTable = new DataTable(name);
						Type underlyingType = ZalviRo.dordelix.Misc.Helper.GetUnderlyingType(valueType);
						dataColumn =
							new DataColumn(ZalviRo.Data.Helper.ReadableTypeColumnName_In_UpdateColumnsFromObject,
								underlyingType);
						iUpdateDataColumn.UpdateDataColumn(dataTable, dataColumn, valueType, null);
					}
					// Copied only when positive, so a column with no length limit leaves maxLength
					// at -1.
					if (dataColumn.MaxLength > 0) {
						this.maxLength = dataColumn.MaxLength;
					}
					iDataColumnExtraInfo = IUpdateDataColumnDefaultImpl.GetExtraInfo(dataColumn);
					if (null != iDataColumnExtraInfo) {
						this.totalDigits = iDataColumnExtraInfo.TotalDigits;
						this.fractionDigits = iDataColumnExtraInfo.FractionDigits;
						this.pattern = (string)iDataColumnExtraInfo
							[ZalviRo.Web.Services.Client.Data.DataColumnExtendedProperties.IUpdateDataColumnImpl.PatternKey];
						this.treatStringAs = (ZalviRo.Data.DataColumnExtendedProperties.TreatStringAsEnum)
							iDataColumnExtraInfo.TreatStringAs;
					}
				}
			}
		}

		private bool isInSerializeMode()
		{
			bool ret=false;
			if (null != mainParentNode)
			{
				ret = mainParentNode.serializeMode;
			}
			else
			{
				ret = serializeMode;
			}
			return ret;
		}

		/// <summary>
		/// Returns true as soon as this node or any ancestor has parseMode set.
		/// </summary>
		private bool isInParseMode()
		{
			PropertyNode theNode=this;
			bool ret=false;
			while (!ret && null!=theNode)
			{
				ret = theNode.parseMode;
				theNode = theNode.parentNode;
			}
			return ret;
		}

		/// <summary>
		/// Treats a string assigned to a node of non-writable type as JSON: deserializes it into
		/// valueType, rebuilds the children from the new object, then lets each child read its
		/// value. Returns false, so the caller stores the value as given, when serializing, when
		/// valueType is unknown, or when the value is not such a string.
		/// </summary>
		private bool manageJSONString(object value)
		{
			if (isInSerializeMode())
			{
				return false;
			}
			if (null == valueType)
			{
				return false;
			}
			bool ret = false;
			try
			{
				if (
					null != value && typeof(string) == value.GetType() // it should't be anything else
					&& (ZalviRo.dordelix.Misc.Helper.IsTypeWritable(valueType)==false)
					)
				{
					object newvalue=Helper.GetValueFromJson((string)value, valueType);
					OneMethodInfo.ParseEnv parseIt=new OneMethodInfo.ParseEnv(omi);
					// Children are cleared before parsing so parseWebParamType rebuilds them from
					// the new object rather than adding to the old ones.
					children.Clear();
					this.value = newvalue;
					OneMethodInfo.parseWebParamType(parseIt,(PropertyNodeXO)this,newvalue);
					foreach (PropertyNodeXO pn in children) {
						pn.updateFromContainer();
					}
					ret = true;
				}
			}
			catch (Exception)
			{
				// In degraded mode a failed parse is swallowed and false returned, so the raw
				// string is stored instead.
				if (!degradedMode)
				{
					throw;
				}
			}
			return ret;
		}

		/// <summary>
		/// if you are changing one of the values managed by us and it needs to be stored into the container -> 
		/// you are able to call this function to update the container. This is not necessary if you are just
		/// changing a value stored in our own this.value
		/// </summary>
		public void UpdateContainer()
		{
			updateContainer();
		}

		/// <summary>
		/// sets the value and if necessary calls UpdateContainer()
		/// </summary>
		/// <param name="value"></param>
		/// <param name="updateContainer"></param>
		public void SetValue(object value, bool updateContainer)
		{
			if (null == value)
			{
				defined=false;
				if (updateContainer)
				{
					this.updateContainer();
				}
				updateChildren();
			}
			else
			{
				switch (this.nodeType)
				{
					case NodeType.Element:
					case NodeType.ServWritableProp:
					case NodeType.ServWritableParameterProp:
					case NodeType.ReturnValue:
						// Untyped or degraded nodes keep the value as given; typed nodes convert
						// it, and a failed conversion is rethrown except in parse mode, where the
						// previous value stays.
						if ( (null==valueType) ||
							(true == this.degradedMode) )
						{
							this.value = value;
						}
						else
						{
							try {
								this.value = ZalviRo.dordelix.Misc.Converter.ChangeObjectType(valueType, value);
							}
							catch (System.Exception) {
								if (!isInParseMode())
								{
									throw;
								}
							}
						}
						defined=true;
						if (updateContainer)
						{
							this.updateContainer();
						}
						updateChildren();
						break;
					case NodeType.Array:
					case NodeType.Container:
					case NodeType.ServHierarchyProp:
					case NodeType.ServHierarchyParameterProp:
						// Container-like nodes first try the JSON string path; otherwise the
						// object is stored unconverted.
						if (!manageJSONString(value))
						{
							this.value = value;
						}
						defined=true;
						if (updateContainer)
						{
							this.updateContainer();
						}
						updateChildren();
						break;
					case NodeType.ArrayElement:
						this.value = value;
						defined=true;
						// The array slot is written directly, and children are refreshed only when
						// the container really is an array.
						if (null != container && container.GetType().IsArray)
						{
							Array array = (Array)container;
							object o = ZalviRo.dordelix.Misc.Converter.ChangeObjectType(array.GetType().GetElementType(), value);
							array.SetValue(o, indexInArray);
							updateChildren();
						}
						break;
					// Parameter nodes neither write to a container nor refresh their children
					// here.
					case NodeType.Parameter:
						if (!manageJSONString(value))
						{
							if ( (null==valueType) ||
								(true == this.degradedMode) )
							{
								this.value = value;
							}
							else
							{
								this.value = ZalviRo.dordelix.Misc.Converter.ChangeObjectType(valueType, value);
							}
						}
						defined=true;
						break;
					// Any other node kind stores the value unconverted and flags that it needs a
					// value update after serialization.
					default :
						this.value = value;
						defined = true;
						needsValueUpdateAfterSerialization = true;
						break;
				}
			}
		}

		public bool HasChildren()
		{
			return (children.Count != 0);
		}

		public string GetValueAsStringForDebug()
		{
			return Helper.GetValueAsStringForDebug(value);
		}

		/// <summary>
		/// lookups this array and returns back the size of the same
		/// </summary>
		/// <returns>size of the array</returns>
		public int GetArraySize()
		{
			if (!IsArray)
			{
				throw new NotSupportedException(NotSupportedExceptionType.CantGetSizeOnNonArray);
			}
			return children.Count;
		}

		public void ResizeArray(int newSize)
		{
			ResizeArray(newSize,true);
		}

		/// <summary>
		/// resizes the array
		/// if newSize < getArraySize() -> children will be deleted
		/// if newSize > getArraySize() -> children will be created
		/// 
		/// if createNewValues== true -> new values for child nodes will be initialized with constructors...
		/// </summary>
		/// <param name="newSize"></param>
		/// <param name="createNewValues"></param>
		public void ResizeArray(int newSize, bool createNewValues)
		{
			ResizeArray(newSize,createNewValues,null);
		}

		/// <summary>
		/// resizes the array
		/// if newSize < getArraySize() -> children will be deleted
		/// if newSize > getArraySize() -> children will be created
		/// 
		/// if createNewValues== true -> new values for child nodes will be initialized with constructors...
		/// </summary>
		/// <param name="newSize"></param>
		/// <param name="createNewValues"></param>
		public void ResizeArray(int newSize, bool createNewValues, Dictionary<int,object> indexesToCreate)
		{
			ResizeArray(null, newSize, createNewValues, indexesToCreate, true);
		}

		/// <summary>
		/// resizes the array
		/// if newSize < getArraySize() -> children will be deleted
		/// if newSize > getArraySize() -> children will be created
		/// 
		/// if createNewValues== true -> new values for child nodes will be initialized with constructors...
		/// </summary>
		/// <param name="newSize"></param>
		/// <param name="createNewValues"></param>
		public void ResizeArray(OneMethodInfo.ParseEnv pe, int newSize, bool createNewValues, Dictionary<int,object> indexesToCreate, bool keepGeneratedChildrenValues)
		{
			if (!IsArray)
			{
				throw new NotSupportedException(NotSupportedExceptionType.CantResizeNonArray);
			}
			if ( (null==valueType) ||
				( true == this.degradedMode) )
			{
				DegradedModeResizeArray(newSize,createNewValues);
				return;
			}
			Array oldArray=(Array)value;
			int oldArraySize=oldArray.GetLength(0);
			Type elementType=valueType.GetElementType();
			Array newArray=Array.CreateInstance(elementType,newSize);
			for (int i=0;i<newSize;++i)
			{
				object o=null;
				if (i < oldArraySize)
				{
					o=oldArray.GetValue(i);
				}
				else if (createNewValues || indexesToCreate != null) {
					bool doCreate = createNewValues;
					if (!doCreate) {
						doCreate = indexesToCreate.ContainsKey(i);
					}
					if (doCreate) {
						o=Helper.InvokeConstructor(elementType, omi.DefaultArraySize);	
					}
				}
				newArray.SetValue(o,i);
			}
			if (newSize < children.Count)
			{
				children.RemoveRange(newSize, children.Count - newSize);
			}
			// The Value setter stores the new array and writes it into this node's own container.
			this.Value=newArray;
			if (newSize < oldArraySize)
			{
				updateChildren();
			}
			else
			{
				updateChildrenContainerAndUpdateContainer(newArray);

				// Child nodes are added for every slot from the old length up, including slots
				// left null.
				if (createNewValues || indexesToCreate != null) {
					for (int i=oldArraySize;i<newSize;++i)
					{
						PropertyNodeXO rpn = new PropertyNodeXO((PropertyNodeXO)this, 
							NodeType.ArrayElement,
							elementType.Name, // name
							elementType,  // type
							omi,  // omi
							newArray // container
							);
						rpn.IndexInArray=i;
						children.Add(rpn);
						// Only complex element types get property child nodes, parsed in parse
						// mode so conversion and setter errors inside the new subtree are
						// tolerated.
						if (!ZalviRo.dordelix.Misc.Helper.IsTypeWritable(elementType))
						{
							object o=newArray.GetValue(i);
							rpn.Value = o;
							if (null == pe) {
								pe = new OneMethodInfo.ParseEnv(omi);
							}
							if (null != o) {
								using (new PropertyNode.SetResetParseModeFlag(rpn))
								{
									pe.AlreadyParsedObjects.Add(elementType);
									pe.AlreadyParsedObjects.Add(this.valueType);
									OneMethodInfo.parseWebParamProps(pe,rpn,o);
									// Clearing child values and then pushing them writes nulls
									// over the properties set by the element's constructor.
									if (!keepGeneratedChildrenValues) {
										foreach (PropertyNodeXO child in rpn.Children) {
											child.Value = null;
										}
									}
									foreach (PropertyNodeXO child in rpn.Children) {
										child.UpdateContainer();
									}
								}
							}
						}
					}
				}
			}

		}

		/// <summary>
		/// Degraded nodes store the type's full name as their value; typed arrays get an array
		/// sized to the current child count, into which the children first write their values;
		/// other types get a freshly constructed instance.
		/// </summary>
		public void CreateNewValue()
		{
			if (this.degradedMode)
			{
				Value=this.ValueTypeFullName;
			}
			else if (IsArray)
			{
				Type elementType = valueType.GetElementType();
				if (elementType.IsArray)
				{
					throw new NotSupportedException(NotSupportedExceptionType.MultiDimArrays);
				}
				// The new size follows the existing child count, so every child keeps a slot. For
				// example, a default of 5 with 3 children gives 3, and with no children it gives
				// 0.
				int newSize=omi.DefaultArraySize;
				if (children.Count != newSize)
				{
					newSize=children.Count;
				}
				Array newArray = Array.CreateInstance(elementType, newSize);
				this.value=newArray;
				foreach (PropertyNodeXO child in children)
				{
					child.setNewContainer(newArray,true);
				}
				this.value=newArray;
				ResizeArray(newSize);
			}
			else
			{
				this.value = Helper.InvokeConstructor(valueType, omi.DefaultArraySize);
				this.defined = true;
			}
		}

		/// <summary>
		/// Appends the array index when set, e.g. name "Item" with index 2 gives "Item[2]".
		/// </summary>
		public string BuildNameForPath()
		{
			string path = name;
			if (indexInArray >= 0)
			{
				path += "[" + indexInArray.ToString() + "]";
			}
			return path;
		}

		/// <summary>
		/// Joins names from the top down with dots, omitting a ROOT parent; e.g. parameter "order"
		/// with element child "Items" at index 0 gives "order.Items[0]".
		/// </summary>
		public string BuildFullPath()
		{
			string path = "";
			if (null != parentNode)
			{
				if (NodeType.ROOT != parentNode.NodeType)
				{
					path = parentNode.BuildFullPath();
				}
			}
			if ("" != path)
			{
				path += ".";
			}
			path += BuildNameForPath();

			return path;
		}

		/// <summary>
		/// Matches against the path name including the index, so array elements are found as
		/// "Item[1]"; returns the first match or -1.
		/// </summary>
		public int FindChildIndexByName(string name)
		{
			for (int i=0;i<children.Count;++i)
			{
				if (children[i].BuildNameForPath() == name)
				{
					return i;
				}
			}
			return -1;
		}

		public PropertyNodeXO FindChildByName(string name)
		{
			int i = FindChildIndexByName(name);
			if (i >= 0)
			{
				return children[i];
			}
			return null;
		}

		/// <summary>
		/// Throws when no child matches; the replacement's parent links are left as they are.
		/// </summary>
		public void ReplaceChildByName(string name, PropertyNodeXO node)
		{
			int i = FindChildIndexByName(name);
			if (i < 0)
			{
				throw new Exception("child not found");
			}
			else
			{
				children[i] = node;
			}
		}

		/// <summary>
		/// Sets serializeMode on the given node for a using block; pass the main parent for it to
		/// affect the whole tree. Dispose sets the flag to false rather than restoring its earlier
		/// value, so nested scopes end it early.
		/// </summary>
		public class SetResetSerializationModeFlag: IDisposable
		{
			PropertyNode node;
			public SetResetSerializationModeFlag(PropertyNode node)
			{
				this.node=node;
				setSerializeMode(node,true);
			}

			public virtual void Dispose()
			{
				setSerializeMode(node,false);
			}

			private void setSerializeMode(PropertyNode node, bool b)
			{
				node.SetSerializeMode(b);
			}
		}


		public void SetSerializeMode(bool b)
		{
			serializeMode = b;
		}

		/// <summary>
		/// Same pattern for parseMode; because the flag is searched up the chain, it covers the
		/// node and all its descendants, and Dispose likewise resets to false.
		/// </summary>
		public class SetResetParseModeFlag: IDisposable
		{
			PropertyNode node;
			public SetResetParseModeFlag(PropertyNode node)
			{
				this.node=node;
				setParseMode(node,true);
			}

			public virtual void Dispose()
			{
				setParseMode(node,false);
			}

			private void setParseMode(PropertyNode node, bool b)
			{
				node.SetParseMode(b);
			}
		}

		public void SetParseMode(bool b)
		{
			parseMode = b;
		}

		/// <summary>
		/// Read-and-clear: a second call returns false until SetValue's default branch sets the
		/// flag again.
		/// </summary>
		public bool GetAndResetNeedValueUpdateAfterSerialization()
		{
			bool b=needsValueUpdateAfterSerialization;
			needsValueUpdateAfterSerialization = false;
			return b;
		}
		public object Getvalue()
		{
			return value;
		}
		public void SetContainer(object newContainer)
		{
			container = newContainer;
		}
		public void SetParentNode(PropertyNodeXO parentNode)
		{
			this.parentNode=parentNode;
		}

		public void SetMainParentNode(PropertyNodeXO mainParentNode)
		{
			this.mainParentNode=mainParentNode;
		}

		public PropertyNodeXO GetParentNode()
		{
			return parentNode;
		}

		public PropertyNodeXO GetMainParentNode()
		{
			return mainParentNode;
		}

		public bool IsOrIsChildOfThisKindOfNodeType(NodeType nodeType)
		{
			return IsOrIsChildOfThisKindOfNodeType(new NodeType [] { nodeType });
		}

		/// <summary>
		/// Checks this node's own kind first, then recurses through each ancestor until a match or
		/// the top.
		/// </summary>
		public bool IsOrIsChildOfThisKindOfNodeType(NodeType [] listNodeType)
		{
			if (listNodeType.Contains(nodeType))
			{
				return true;
			}
			// well, we need to look up for it 
			PropertyNodeXO parent=this.GetParentNode();
			if (parent==null)
			{
				return false;
			}
			return parent.IsOrIsChildOfThisKindOfNodeType(listNodeType);
		}

		public bool IsInDegradedMode()
		{
			return this.degradedMode;
		}

		//
		// for XmlSerializer, some more mappings...
		//
		public bool IsArray
		{
			get { return typeInformation.IsArray;  }
		}

		/// <summary>
		/// Order 10100 places children after every scalar member and before the user-data
		/// dictionaries.
		/// </summary>
		[XmlElement(Order = 10100)]
		public List<PropertyNodeXO> Children
		{
			get { return children; }
		}

		public object Container
		{
			get { return container; }
		}
		public PropertyInfo PropertyInfo
		{
			get { return propertyInfo; }
		}
		public bool IsTypeWritable
		{
			get { return typeInformation.IsWritable; }
		}

		public string FullPath
		{
			get { return BuildFullPath(); }
		}

		public Type ValueType
		{
			get { return valueType; }
		}

		public string ValueTypeName
		{
			get { return typeInformation.Name; }
		}

		public string ValueTypeFullName
		{
			get { return typeInformation.FullName; }
		}

		public string[] KnownValues
		{
			get { return typeInformation.KnownValues; }
		}


		public OneMethodInfo OMI
		{
			get { return omi; }
		}

		[XmlElement(Order = 10000)]
		public string Name
		{
			get { return name; }
			set { this.name = value;}
		}

		[XmlElement(Order = 10010)]
		public NodeType NodeType
		{
			get { return nodeType; }
			set {nodeType=value;}
		}

		[XmlElement(Order = 10020)]
		public TypeInformationXO TypeInformation
		{
			// On deserialization the type is rebuilt from its full name when not already known; an
			// enum whose type cannot be loaded falls back to string.
			set
			{
				typeInformation = value;
				if (null == valueType)
				{
					valueType = Type.GetType(ValueTypeFullName, false);
					if (null == valueType && typeInformation.IsEnum) {
						valueType = typeof(string);
					}
				}
			}
			get { return typeInformation; }
		}

		[XmlElement(Order = 10022)]
		public bool CanRead
		{
			get { return canRead; }
			set {canRead=value;}
		}

		[XmlElement(Order = 10024)]
		public bool CanWrite
		{
			get { return canWrite; }
			set {canWrite=value;}
		}

		[XmlElement(Order = 10030)]
		public int IndexInArray
		{
			get { return indexInArray; }
			set {indexInArray=value;}
		}

		[XmlElement(Order = 10040)]
		public object Value
		{
			set
			{
				SetValue(value,true);
			}
			get
			{
				// While serializing, only writable (simple) typed values are emitted, as strings;
				// complex values give null so their content travels through Children. This check
				// comes before defined, so an undefined node with a stored object still yields its
				// string.
				if (isInSerializeMode())
				{
					if (null == value)
					{
						return null;
					}
					else if (null == valueType)
					{
						return null;
					}
					else if (false == ZalviRo.dordelix.Misc.Helper.IsTypeWritable(valueType))
					{
						return null;
					}
					else
					{
						return value.ToString();
					}
				}
				if (defined)
				{
					if (isInSerializeMode())
					{
						if (TypeInformation.IsEnum) {
							return value.ToString();
						}
					}
					return value;
				}
				else
				{
					return null;
				}
			}
		}

		[XmlElement(Order = 10050)]
		public string ValueAsString
		{
			// Acts only while the field is null: the raw string is stored first, so if the
			// conversion in SetValue fails and is swallowed, the string remains as the value.
			set
			{
				if (null == this.value)
				{
					this.value=value;
					try
					{
						SetValue(value,true);
					}
					catch (Exception)
					{}
				}
			}
			get
			{
				if ((null == value) || (false == defined))
				{
					return null;
				}
				return value.ToString();
			}
		}

		[XmlElement(Order = 10060)]
		public ParameterDirectionEnum ParameterDirection
		{
			get { return parameterDirection;  }
			set { parameterDirection = value;  }
		}

		[XmlElement(Order = 10070)]
		public int MaxLength
		{
			get { return maxLength; }
			set { maxLength = value; }
		}

		[XmlElement(Order = 10075)]
		public int TotalDigits
		{
			get { return totalDigits; }
			set { totalDigits = value; }
		}

		[XmlElement(Order = 10080)]
		public int FractionDigits
		{
			get { return fractionDigits; }
			set { fractionDigits = value; }
		}

		[XmlElement(Order = 10085)]
		public string Pattern
		{
			get { return pattern; }
			set { pattern = value; }
		}

		[XmlElement(Order = 10090)]
		public TreatStringAsEnum TreatStringAs
		{
			get { return treatStringAs; }
			set { treatStringAs = value; }
		}

		public IDataColumnExtraInfo IDataColumnExtraInfo
		{
			get { return iDataColumnExtraInfo; }
		}

		[XmlElement(Order = 10200)]
		public PropertyNodeUserData<string> StringUserData
		{
			get { return stringUserData; }
			set { stringUserData = value; }
		}

		[XmlElement(Order = 10210)]
		public PropertyNodeUserData<object> ObjectUserData
		{
			get { return objectUserData; }
			set { objectUserData = value; }
		}

		[XmlIgnore]
		public object Tag
		{
			get {return tag;}
			set {tag=value;}
		}

		public void SetOMI(OneMethodInfoXO omi)
		{
			this.omi = omi;
		}

		public void SetOMI(OneMethodInfo omi)
		{
			this.omi = omi;
		}

		public void DegradedModeResizeArray(int newSize)
		{
			DegradedModeResizeArray(newSize,true);
		}

		/// <summary>
		/// Degraded arrays have no array object; the children are the elements. Growing clones the
		/// template node registered for the element type's full name, rewires its parent and main
		/// parent to this node, assigns this method info, then renames it and marks it as an
		/// ArrayElement at the next index.
		/// </summary>
		public void DegradedModeResizeArray(int newSize, bool createNewValues)
		{
			int oldArraySize=children.Count;
			if (newSize < oldArraySize)
			{
				children.RemoveRange(newSize,oldArraySize-newSize);
			}
			else
			{
				string elementTypeFullName=this.TypeInformation.ElementInformation.FullName;
				PropertyNodeXO pn=omi.MapTypeName2PropertyNodeTemplate[elementTypeFullName];
				for (int i=oldArraySize;i<newSize;++i)
				{
					PropertyNodeXO newNode=(PropertyNodeXO)((ICloneable)pn).Clone();
					PropertyNodeBrowserUpdateNodeParents pnBrowserUP=
					new PropertyNodeBrowserUpdateNodeParents();
					PropertyNodeBrowserUpdateNodeParents.ParentAndMainParentHolder holder=new PropertyNodeBrowserUpdateNodeParents.ParentAndMainParentHolder();
					holder.MainParentNode=mainParentNode;
					holder.ParentNode=(PropertyNodeXO)this;
					pnBrowserUP.BrowseNode(newNode,holder);
					PropertyNodeBrowserUpdateNodeOMI pnBrowserUOMI=
					new PropertyNodeBrowserUpdateNodeOMI();
					pnBrowserUOMI.BrowseNode(newNode,this.omi);
					// update
					newNode.Name = this.TypeInformation.ElementInformation.Name;
					newNode.NodeType=NodeType.ArrayElement;
					newNode.IndexInArray=i;
					// Without new values the clone's value is cleared through the Value setter,
					// which also touches its container and children.
					if (!createNewValues)
					{
						newNode.Value = null;
					}
					this.children.Add(newNode);
				}
			}
		}



		/// <summary>
		/// Deep copy used by Clone. Readable values are shared by reference; any other value is
		/// replaced by a freshly created one, which then becomes the container the cloned children
		/// write into. Parent links are cleared on the target, and each cloned child is rewired to
		/// the target.
		/// </summary>
		protected void copyMembersTo(PropertyNodeXO target)
		{
			target.serializeMode = this.serializeMode;
			target.needsValueUpdateAfterSerialization = this.needsValueUpdateAfterSerialization;

			target.degradedMode = this.degradedMode;
			target.omi = this.omi;
			target.sd = this.sd;
			target.nodeType = this.nodeType;
			target.name = this.name;
			target.propertyInfo = this.propertyInfo;
			target.valueType = this.valueType;
			target.typeInformation = (TypeInformationXO)this.typeInformation.Clone();
			target.defined = this.defined;

			object containerForChildren=null;
			if (null != this.value)
			{
				if (ZalviRo.dordelix.Misc.Helper.IsTypeReadable(value.GetType()))
				{
					target.value = this.value;
				}
				else
				{
					target.CreateNewValue();
					containerForChildren = target.Getvalue();
				}
			}
			
			// The ROOT node named "Properties" keeps its children writing into the original
			// container instead of a new value.
			if (this.NodeType == NodeType.ROOT && this.name == "Properties") {
				containerForChildren = this.container;
			}
			target.container = this.container;
			target.indexInArray = this.indexInArray;

			target.parentNode = null;
			target.mainParentNode = null;

			// A typed array is resized to the source's child count so the cloned children have
			// slots to write into.
			if (target.IsArray && !degradedMode && null != target.value)
			{
				target.ResizeArray(this.GetArraySize());
				containerForChildren = target.Getvalue();
			}

			List<PropertyNodeXO> newChildren=new List<PropertyNodeXO>();
			foreach (PropertyNodeXO child in this.children)
			{
				ICloneable c=child;
				PropertyNodeXO newChild=(PropertyNodeXO)c.Clone();
				PropertyNodeBrowserUpdateNodeParents pnBrowserUP=
					new PropertyNodeBrowserUpdateNodeParents();
				PropertyNodeBrowserUpdateNodeParents.ParentAndMainParentHolder holder=new PropertyNodeBrowserUpdateNodeParents.ParentAndMainParentHolder();
				holder.MainParentNode=getMainParent(target);
				holder.ParentNode=target;
				pnBrowserUP.BrowseNode(newChild,holder);
				
				newChild.SetContainer(containerForChildren);
				// Errors are ignored so one failing setter does not abort the copy of the
				// remaining children.
				newChild.updateContainer(true);
				newChildren.Add(newChild);
			}
			target.children = newChildren;

			target.parameterDirection = this.parameterDirection;
			target.maxLength = this.maxLength;
			target.totalDigits = this.totalDigits;
			target.fractionDigits = this.fractionDigits;
			target.pattern = this.pattern;
			target.treatStringAs = this.TreatStringAs;
			target.iDataColumnExtraInfo = this.iDataColumnExtraInfo;
			myBP();
		}

		/// <summary>
		/// The clone comes back with no parent or main parent; the caller has to attach it.
		/// </summary>
		object ICloneable.Clone()
		{
			PropertyNodeXO target=new PropertyNodeXO();
			copyMembersTo(target);
			return target;
		}

		/// <summary>
		/// Does nothing; called at the end of each constructor and of copyMembersTo.
		/// </summary>
		private void myBP()
		{
		}
	}

	/// <summary>
	/// Dictionary whose keys can be namespaced by an owner type's full name, e.g. owner type "A.B"
	/// and key "x" give "A.B.x"; a null owner or type uses the key unchanged.
	/// </summary>
	public class PropertyNodeUserData<T> : ZalviRo.Core.Collections.Generic.SerializableDictionary<string, T>
	{

		/// <summary>
		/// Returns defaultValue instead of throwing when the key is absent.
		/// </summary>
		public T GetValue(string key, T defaultValue)
		{
			if (!this.ContainsKey(key))
			{
				return defaultValue;
			}
			return this[key];
		}

		public T GetValue(Type tOwner, string key, T defaultValue)
		{
			if (null != tOwner)
			{
				key = tOwner.FullName + "." + key;
			}
			return GetValue(key, defaultValue);
		}

		public T GetValue(object owner, string key, T defaultValue)
		{
			Type tOwner=null;
			if (null != owner)
		    {
				tOwner=owner.GetType();
			}
			return GetValue(tOwner, key, defaultValue);
		}

		/// <summary>
		/// Adds or overwrites the entry, so a duplicate key replaces the earlier value.
		/// </summary>
		public void SetValue(string key, T value)
		{
				this[key] = value;
		}

		public void SetValue(Type tOwner, string key, T value)
		{
			if (null != tOwner)
			    {
				key = tOwner.FullName + "." + key;
			}
			SetValue(key, value);
		}

		public void SetValue(object owner, string key, T value)
		{
			Type tOwner=null;
			if (null != owner)
		    {
				tOwner=owner.GetType();
			}
			SetValue(tOwner, key, value);
		}

		public bool ContainsKey(Type tOwner, string key)
		{
			if (null != tOwner)
			{
				key = tOwner.FullName + "." + key;
			}
			return base.ContainsKey(key);
		}

		public bool ContainsKey(object owner, string key)
		{
			Type tOwner=null;
			if (null != owner)
		    {
				tOwner=owner.GetType();
			}
			return ContainsKey(tOwner, key);
		}
	}
}
