/*
 * Models one web-service method for a client UI: reflection data for the method plus nodes for the
 * proxy's properties, the parameters and the return value. LoadMethodInfo builds these node trees
 * once, with every tree in parse mode. ParseEnv carries the recursion depth and the set of types
 * already expanded, which stops self-referencing types from growing without end. InvokeMethod
 * copies leading header-parameter values onto the proxy object, calls the method with the
 * remaining values and writes ref/out results back into the parameter nodes. The rest exposes the
 * trees through IOneMethodInfo, serializes them to XML and clones the whole structure.
 */
namespace ZalviRo.Web.Services.Client
{
	using System;
	using System.Text;
	using System.Data;
	using System.Reflection;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.ComponentModel;
	using System.IO;
	using System.Xml.Serialization;
	using System.Web.Services;
	using System.Web.Services.Protocols;
	using ZalviRo.Web.Services.Protocols;

	using ZalviRo.Data.Objects;
	using Data;
	using ZalviRo.Web.Services.Client.Invoke;
	
	using ZalviRo.dordelix.IO;
	using System.Runtime.InteropServices;
	using ZalviRo.dordelix.Collections;
	using ZalviRo.dordelix.Misc;
	using System.Net;


	/// <summary>
	/// Exposed to COM under a fixed GUID. Most tree-related members assume LoadMethodInfo has run,
	/// and the IOneMethodInfo members call it first.
	/// </summary>
	[Guid("4C83998E-3340-4c5f-9BCB-D5C295238819"), ComVisible(true)]
	public class OneMethodInfo : IOneMethodInfo, ICloneable
	{
	
        /// <summary>
        /// State passed down one recursive parse. Level is the current nesting depth, checked by
        /// ParseEnvIncrementDecrementLevel. AlreadyParsedObjects records types whose children were
        /// already built, so a later object of the same type gets a node but is not expanded again.
        /// </summary>
        public class ParseEnv : ICloneable
        {
            public ParseEnv(OneMethodInfo omi)
            {
                Level = 0;
                OMI = omi;
                AlreadyParsedObjects = new NonWritableObjectDictionary();                
            }
            public int Level;


            public OneMethodInfo OMI { get; set; }

            public NonWritableObjectDictionary AlreadyParsedObjects;

            /// <summary>
            /// Copies the depth and clones the type dictionary, so the copy starts with the same
            /// recorded types as this instance at the moment of the call.
            /// </summary>
            public Object Clone()
            {
                ParseEnv peclone = new ParseEnv(OMI)
                {
                    Level = this.Level,
                    AlreadyParsedObjects = (NonWritableObjectDictionary)this.AlreadyParsedObjects.Clone()
                };

                return peclone;

            }
        }

        /// <summary>
        /// Depth guard used in using blocks, so Dispose decrements Level even when the parse inside
        /// throws. parseWebParamType and parseWebParamProps each add one level. A chain of nested
        /// objects therefore costs two levels per object, and about fifty nested objects reach the
        /// limit of 100.
        /// </summary>
        public class ParseEnvIncrementDecrementLevel : IDisposable
        {
            private ParseEnv pe;

            public ParseEnvIncrementDecrementLevel(ParseEnv pe)
            {
                this.pe = pe;
                pe.Level++;
                // The check runs after the increment: entering depth 101 throws.
                if (pe.Level > 100)
                {
                    throw new Exception("stack overflow");
                }
            }

            public virtual void Dispose()
            {
                pe.Level--;
            }
        }



        /// <summary>
        /// Switches serialize mode on for every node tree this instance owns: the properties root,
        /// each parameter root, the return-value root and each template. It switches the mode off
        /// again on Dispose. The xml getter wraps the XmlSerializer call in it.
        /// </summary>
        public class SetResetSerializationModeFlag : IDisposable
		{
			OneMethodInfo omi;
			public SetResetSerializationModeFlag(OneMethodInfo omi)
			{
				this.omi = omi;
				setSerializeMode(omi , true);
			}

			public virtual void Dispose()
			{
				setSerializeMode(omi , false);
			}

			private void setSerializeMode(OneMethodInfo omi, bool b)
			{
				omi.PropertiesRootNode.SetSerializeMode(b);

				foreach (OneParameterContainer parameterContainer in omi.Parameters)
				{
					parameterContainer.ParameterRootNode.SetSerializeMode(b);
				}
				omi.ReturnValueRootNode.SetSerializeMode(b);

				foreach (KeyValuePair<string, PropertyNodeXO> pnXO in omi.MapTypeName2PropertyNodeTemplate)
				{
					pnXO.Value.SetSerializeMode(b);
				}

			}

		}

		/// <summary>
		/// Same pattern as SetResetSerializationModeFlag, for parse mode; LoadMethodInfo wraps both
		/// of its build passes in it.
		/// </summary>
		public class SetResetParseModeFlag : IDisposable
		{
			OneMethodInfo omi;
			public SetResetParseModeFlag(OneMethodInfo omi)
			{
				this.omi = omi;
				setParseMode(omi , true);
			}

			public virtual void Dispose()
			{
				setParseMode(omi , false);
			}

			private void setParseMode(OneMethodInfo omi, bool b)
			{
				omi.PropertiesRootNode.SetParseMode(b);

				foreach (OneParameterContainer parameterContainer in omi.Parameters)
				{
					// A slot can still be null if parseParameters stopped partway through filling
					// the array, and Dispose then runs over the half-filled array.
					if (null != parameterContainer)
					{
						parameterContainer.ParameterRootNode.SetParseMode(b);
					}
				}
				omi.ReturnValueRootNode.SetParseMode(b);
				foreach (KeyValuePair<string, PropertyNodeXO> propertyNodeXO in omi.MapTypeName2PropertyNodeTemplate)
				{
					propertyNodeXO.Value.SetParseMode(true);
				}
			}

		}


		private IOneServiceDescription sd;
		private MethodInfo  mi;

		private string methodName;
		private string methodReturnTypeFullName;
		private string methodDocumentation;
		/// <summary>
		/// Set only after LoadMethodInfo finishes both passes. An exception leaves it false, so the
		/// next call rebuilds everything.
		/// </summary>
		private bool methodInfoLoaded;

		
		private PropertyNodeXO propertiesRootNode;
		/// <summary>
		/// Header-member entries come first, then the reflected method parameters in declaration
		/// order. InvokeMethod and the header-counting loop depend on this order.
		/// </summary>
		private OneParameterContainer[]  parameters;
		private PropertyNodeXO returnValueRootNode;

		/// <summary>
		/// Passed to every sd call that resolves the service type, object or assembly. It is set
		/// only by SetIGetServiceObj and is copied by CopyMembersTo.
		/// </summary>
		private IGetServiceTypeAndObj iGetServiceAndObj;

		/// <summary>
		/// Element count used when constructing a return value through Helper.InvokeConstructor,
		/// and when parseWebParamProps resizes array nodes after expansion.
		/// </summary>
		private int defaultArraySize = 2;
		public int DefaultArraySize
		{
			get{ return this.defaultArraySize;}
			set{ this.defaultArraySize = value; }
		}

		/// <summary>
		/// Both maps are cleared and refilled at the end of LoadMethodInfo from the finished trees.
		/// CopyMembersTo merges them into a clone.
		/// </summary>
		MapTypeName2TypeInformation mapTypeName2TypeInformation = new MapTypeName2TypeInformation();
        MapTypeName2PropertyNodeTemplate mapTypeName2PropertyNodeTemplate = new MapTypeName2PropertyNodeTemplate();

		public IGetServiceTypeAndObj IGetServiceObj
		{
			get{ return this.iGetServiceAndObj;}

		}

		/// <summary>
		/// Null for an instance made by the parameterless constructor until CopyMembersTo supplies
		/// mi.
		/// </summary>
		public System.Type ReturnType
		{
			get
			{ 
				if (null == this.mi )
				{
					return null;
				}
				else
				{
					return this.mi.ReturnType; 
				}
			}
		}

		public string Name
		{
			get{ return this.methodName; }
			set
			{ 
				this.methodName = value; 
			}
		}

		public string ReturnTypeFullName
		{
			get{ return this.methodReturnTypeFullName; }
			set
			{ 
				this.methodReturnTypeFullName = value;
			}
		}

		public string Documentation
		{
			get{ return this.methodDocumentation; }
			set{ this.methodDocumentation = value; }
		}

		public bool MethodInfoLoaded
		{
			get{ return this.methodInfoLoaded; }
			set{ this.methodInfoLoaded = value; }
		}

		public OneParameterContainer[] Parameters
		{
			get{ return this.parameters; }
			set{ this.parameters = value; }
		}

		public PropertyNodeXO PropertiesRootNode
		{
			get{ return this.propertiesRootNode; }
			set{ this.propertiesRootNode = value; }
		}

        public PropertyNodeXO ReturnValueRootNode
		{
			get{ return this.returnValueRootNode; }
			set{ this.returnValueRootNode = value; }
		}

		public MapTypeName2TypeInformation MapTypeName2TypeInformation
		{
			get{ return this.mapTypeName2TypeInformation; }
            set { this.mapTypeName2TypeInformation = value; }
		}

		public MapTypeName2PropertyNodeTemplate MapTypeName2PropertyNodeTemplate
		{
			get{ return this.mapTypeName2PropertyNodeTemplate; }
			set{ this.mapTypeName2PropertyNodeTemplate = value; }
		}

		public IOneServiceDescription Sd {
			get
			{
				return sd;
			}
		}

		public MethodInfo Mi {
			get
			{
				return mi;
			}
		}

		public Assembly Assembly
		{
			get
			{
				return this.sd.GetServiceAssembly(this.iGetServiceAndObj);
			}
		}

		/// <summary>
		/// Used by Clone; every field stays at its default until CopyMembersTo fills it.
		/// </summary>
		public OneMethodInfo()
		{
		}

		/// <summary>
		/// Reads the name, the return-type name and the documentation at once. The node trees are
		/// not built until LoadMethodInfo runs.
		/// </summary>
		public OneMethodInfo(IOneServiceDescription sd, MethodInfo mi, bool bLoadMethodInfo)
		{
			this.sd = sd;
			this.mi = mi;
			updateMethodInfos();
		}

		/// <summary>
		/// mi must be non-null. Documentation is looked up by method name only when a service
		/// description is present.
		/// </summary>
		private void updateMethodInfos()
		{
			this.methodName = this.mi.Name;
			this.methodReturnTypeFullName = this.Mi.ReturnType.FullName;
			if (null != this.sd)
			{
				this.methodDocumentation = this.sd.GetMethodDocumentation(this.methodName);
			}

		}

		/// <summary>
		/// Builds the trees in two passes. The first pass parses the proxy's properties and
		/// collects those named by SoapHeaderAttribute on the method. The second pass turns those
		/// properties into leading parameters, parses the real parameters and the return value, and
		/// then rebuilds both maps. A second call does nothing until the loaded flag is cleared.
		/// </summary>
		public void LoadMethodInfo()
		{

			if (this.methodInfoLoaded)
			{
				return;
			}

			// A fresh root on every build, so a reload discards the previous property tree.
			this.propertiesRootNode = new PropertyNodeXO(null, this, "Properties", false);

			System.Reflection.ParameterInfo[] parameterInfos = mi.GetParameters();
			// An empty array rather than null: the parse-mode flag below enumerates Parameters in
			// its constructor and Dispose, and a null array would throw there.
			this.parameters = new OneParameterContainer[0];

            // Created before the first using block for the same reason, because the flag calls
            // SetParseMode on the return-value root.
            this.returnValueRootNode = new PropertyNodeXO(null, this, "ReturnValue", false);

			// Collects the property nodes that act as SOAP header parameters, in the order the
			// method's attributes are returned.
			System.Collections.Generic.List<PropertyNodeXO> parametersProperties = new System.Collections.Generic.List<PropertyNodeXO>();

			using (new SetResetParseModeFlag(this))
			{
                ParseEnv pe = new ParseEnv(this);
                this.parseProperties(pe, propertiesRootNode);
				
				// false limits the search to attributes declared on the method itself.
				object[] customAttributes = mi.GetCustomAttributes(false);
				foreach (object attr in customAttributes)
				{
					if (attr != null)
					{
						if(attr is System.Web.Services.Protocols.SoapHeaderAttribute)
						{
							System.Web.Services.Protocols.SoapHeaderAttribute shAttr = (System.Web.Services.Protocols.SoapHeaderAttribute)attr;
							// The member with this name never becomes a parameter. For the others,
							// only the first property child with the matching name is taken; a
							// name with no matching property is ignored.
							if (shAttr.MemberName != "CustomSoapUnknownHeaders")
							{
								var query1 =
								from PropertyNodeXO prop in this.propertiesRootNode.Children
								where prop.Name == shAttr.MemberName
								select prop;

								if (query1.Count() > 0)
								{
									PropertyNodeXO prop = query1.First();
									parametersProperties.Add(prop);
								}
							}
						}
					}
				}
			}

			// The flag's Dispose reads Parameters again at the end of the block. It therefore
			// switches off the parameter roots created inside the block, even though they did not
			// exist when the block began.
			using (new SetResetParseModeFlag(this))
			{
				// Example: two header members and three method parameters give five slots, with
				// headers at 0–1 and parameters at 2–4.
				this.parameters = new OneParameterContainer[parameterInfos.Length + parametersProperties.Count()];
				this.parseParameters(parametersProperties);
                ParseEnv pe = new ParseEnv(this);
                // A null obj makes parseReturnValue construct a sample instance of the return
                // type.
                parseReturnValue(pe, this.returnValueRootNode, mi.ReturnType, null);

                // Both maps are filled by browsing the finished trees, so they must come after the
                // parameters and the return value exist.
                this.updateMapTypeName2TypeInformation();
                this.updateMapTypeName2PropertyNodeTemplate();
           }

			this.methodInfoLoaded = true;
		}


		/// <summary>
		/// true clears the loaded flag to force a full rebuild; false is the same as the
		/// parameterless overload.
		/// </summary>
		public void LoadMethodInfo(bool reload)
		{
			if (reload)
			{
				this.methodInfoLoaded = false;
			}
			this.LoadMethodInfo();
		}


		private void updateMapTypeName2TypeInformation()
		{
			this.mapTypeName2TypeInformation.Clear();
			ZalviRo.Web.Services.Client.Browsers.OMIPropertiesAndParametersBrowserFillMapTypeName2TypeInfo browserMapTypeName2TypeInfo = new ZalviRo.Web.Services.Client.Browsers.OMIPropertiesAndParametersBrowserFillMapTypeName2TypeInfo();
			browserMapTypeName2TypeInfo.BrowseNodes(this, this.mapTypeName2TypeInformation);
		}

		private void updateMapTypeName2PropertyNodeTemplate()
		{
			this.mapTypeName2PropertyNodeTemplate.Clear();
			ZalviRo.Web.Services.Client.Browsers.OMIPropertiesAndParametersBrowserFillMapTypeName2PropertyNodeTemplate browserMapTypeName2PropertyNodeTemplate = new ZalviRo.Web.Services.Client.Browsers.OMIPropertiesAndParametersBrowserFillMapTypeName2PropertyNodeTemplate();
			browserMapTypeName2PropertyNodeTemplate.BrowseNodes(this, this.mapTypeName2PropertyNodeTemplate);
		}


		/// <summary>
		/// Matches the attribute type exactly, so a subclass of InvisiblePropertyAttribute is not
		/// detected here. The IsDefined check in parseProperties does accept derived attribute
		/// types.
		/// </summary>
		private static bool HasInvisiblePropertyAttribute(PropertyInfo pi)
		{
			object[] customAttributes = pi.GetCustomAttributes(false);
			foreach (object attr in customAttributes)
			{
				if (attr.GetType() == typeof(InvisiblePropertyAttribute))
				{
					return true;
				}
			}
			return false;
		}

		
		/// <summary>
		/// Adds one return-value node under parentNode. When no instance is passed, one is built
		/// with defaultArraySize as the array length. If construction still yields null, no node is
		/// added. Values of non-writable types are then expanded into child nodes.
		/// </summary>
		private void parseReturnValue(ParseEnv pe, PropertyNodeXO parentNode, Type objType, object obj)
		{
			using (new ParseEnvIncrementDecrementLevel(pe))
			{
				if (null == obj)
				{
					obj = Helper.InvokeConstructor(objType, this.defaultArraySize);
				}
				if (null != obj)
				{
					PropertyNodeXO returnValueNode = new PropertyNodeXO(parentNode, NodeType.ReturnValue, "zzzzzzzzzzzzzvalue", objType, this, null);
					returnValueNode.Value = obj;

					parentNode.Children.Add(returnValueNode);

					if (!ZalviRo.dordelix.Misc.Helper.IsTypeWritable(objType))
					{
						parseWebParamType(pe, returnValueNode, obj);
					}
				}
			}
		}

		#region parseProperties


		/// <summary>
		/// Resolves the proxy type and the proxy object through the service description, then walks
		/// them. This wrapper and the static overload each add a depth level.
		/// </summary>
		private void parseProperties(ParseEnv pe, PropertyNodeXO parentNode)
		{
			using (new ParseEnvIncrementDecrementLevel(pe))
			{
				parseProperties(pe, parentNode, this.sd.GetServiceType(this.iGetServiceAndObj), this.sd.GetServiceObj(this.iGetServiceAndObj));
			}
		}
        
		/// <summary>
		/// Turns each public property of objType into a node. Properties marked invisible and
		/// properties declared exactly as Object are skipped. Writable types become
		/// ServWritableProp leaves holding a value. Other non-interface types become
		/// ServHierarchyProp nodes with a newly created value that is expanded recursively.
		/// Non-writable interface-typed properties get no node at all.
		/// </summary>
		private static void parseProperties(ParseEnv pe, PropertyNodeXO parentNode, Type objType, object obj)
		{
			using (new ParseEnvIncrementDecrementLevel(pe))
			{
				PropertyInfo[] properties = objType.GetProperties();
				foreach (PropertyInfo pi in properties)
				{
					if (false == pi.IsDefined(typeof(ZalviRo.Web.Services.Client.InvisiblePropertyAttribute), false))
					{
						if (pi.PropertyType != typeof(Object))
						{
							if (ZalviRo.dordelix.Misc.Helper.IsTypeWritable(pi.PropertyType))
							{
								PropertyNodeXO pn = new PropertyNodeXO(parentNode, NodeType.ServWritableProp, pi.Name, pi, parentNode.OMI, parentNode.Container);
								parentNode.Children.Add(pn);

								// Example: a property Foo with DefaultValue 5 gets 5 and the live
								// value is never read. Url with a DefaultValue and a non-null obj
								// falls through and reads the live value instead. When obj is
								// null, even Url takes its default.
								DefaultValueAttribute dva = Attribute.GetCustomAttribute(pi, typeof(DefaultValueAttribute), false) as DefaultValueAttribute;
								if (null != dva )
								{
									if (!(("SoapVersion" == pi.Name ||  "Url" == pi.Name || "Timeout" == pi.Name) && obj != null))
									{
										pn.Value = dva.Value;
										continue;			// any url over interface IGetServiceTypeAndObj should not be overwritten by default value from constructor
									}
								}
								// When no object is available, the leaf value is left null.
								object piValue = null;
								if (null != obj)
								{
									piValue = pi.GetValue(obj, null);
								}
								pn.Value = piValue;
							}
							else
							{
								if (false == pi.PropertyType.IsInterface)
								{
									PropertyNodeXO pn = new PropertyNodeXO(parentNode, NodeType.ServHierarchyProp, pi.Name, pi, parentNode.OMI, parentNode.Container);
									parentNode.Children.Add(pn);
									// The live value on obj is not read for hierarchical
									// properties; the node gets a newly created value, which is
									// then parsed.
									pn.CreateNewValue();
									Object objInPropertyNode = pn.Value;
									if (null != objInPropertyNode)
									{
										parseWebParamType(pe, pn, objInPropertyNode);
									}
								}
							}
						}
					}
				}
			}
		}

        #endregion parseProperties

        
		#region parseWebParamType
		
		/// <summary>
		/// Builds child nodes for obj under parentNode. For an array, the first element node is
		/// built and expanded, and each later element node is a clone of that first one, so all
		/// elements share its shape. Any other object is expanded through parseWebParamProps only
		/// the first time its runtime type is seen in this environment.
		/// </summary>
		public static void parseWebParamType(ParseEnv pe, PropertyNodeXO parentNode, Object obj)
		{
			// parseWebParamType is only called when obj is not of a Value Type
			using (new ParseEnvIncrementDecrementLevel(pe))
			{
				PropertyInfo pi = parentNode.PropertyInfo;

                Type objTypeOfValue = obj.GetType();

				if (null != pi)
				{
					if (HasInvisiblePropertyAttribute(pi))
					{
						return;
					}
				}

				if (objTypeOfValue.IsArray)
				{
					Type arrayElementType = objTypeOfValue.GetElementType();
					Array a = (Array)obj;

                    PropertyNodeXO hierarchArrayElementNode = null;
					// Example: a length-3 array builds the node for index 0 here and clones it for
					// 1 and 2. A length-0 array adds no nodes, but its element type is still
					// recorded below.
					for (int i = 0; i< a.GetLength(0); ++i)
					{
						PropertyNodeXO arrayElementNode = null;


						if (null == hierarchArrayElementNode)
						{

							{	// create the node for the hierarchical array elements
								arrayElementNode = new PropertyNodeXO(parentNode, NodeType.ArrayElement, arrayElementType.Name, arrayElementType, parentNode.OMI, obj);
								hierarchArrayElementNode = arrayElementNode;
                                arrayElementNode.IndexInArray = i;
								parentNode.Children.Add(arrayElementNode);
								Object arrayElementNodeValueInArray = a.GetValue(i);
								if (null == arrayElementNodeValueInArray)
								{
									arrayElementNode.CreateNewValue();
								}
								else
								{
									arrayElementNode.Value = arrayElementNodeValueInArray;
								}
								Object arrayElementNodeValue = arrayElementNode.Value;
								arrayElementNode.Value = arrayElementNodeValue;
								// Writes the chosen value back into the array, so the array slot
								// and the node hold the same object even when the slot was empty
								// before.
								a.SetValue(arrayElementNodeValue, i);

								if (!ZalviRo.dordelix.Misc.Helper.IsTypeWritable(arrayElementType))
								{
									// The type is tested and recorded in one call. If an earlier
									// object of this element type was already expanded, the first
									// element node keeps no children.
									if (!pe.AlreadyParsedObjects.HasOrAdd(arrayElementType))
									{
										parseWebParamProps(pe, arrayElementNode, arrayElementNodeValue);
									}
								}
							}
						}				
						else
						{	// clone from first hierarchical array element node for the rest of the array
							// Later elements copy the first element's subtree instead of
							// reflecting over the type again.
							arrayElementNode = (PropertyNodeXO)hierarchArrayElementNode.Clone();
							Browsers.PropertyNodeBrowserUpdateNodeParents browserUpdateNodeParents = new Browsers.PropertyNodeBrowserUpdateNodeParents();

							Browsers.PropertyNodeBrowserUpdateNodeParents.ParentAndMainParentHolder parentAndMainParent = new Browsers.PropertyNodeBrowserUpdateNodeParents.ParentAndMainParentHolder();
							parentAndMainParent.MainParentNode = hierarchArrayElementNode.GetMainParentNode();
							parentAndMainParent.ParentNode = hierarchArrayElementNode.GetParentNode();
							// Applies the first element's parent and main parent to the cloned
							// subtree before it is attached under parentNode.
							browserUpdateNodeParents.BrowseNode(arrayElementNode, parentAndMainParent);
                            arrayElementNode.IndexInArray = i;
							parentNode.Children.Add(arrayElementNode);
							Object arrayElementNodeValueInArray = a.GetValue(i);
							if (null == arrayElementNodeValueInArray)
							{
								arrayElementNode.CreateNewValue();
							}
							else
							{
								arrayElementNode.Value = arrayElementNodeValueInArray;
							}
							Object arrayElementNodeValue = arrayElementNode.Value;
							arrayElementNode.Value = arrayElementNodeValue;
							a.SetValue(arrayElementNodeValue, i);
						}
					}
					// Recorded even for empty arrays. A later array property of the same element
					// type in this environment is then sized to zero in parseWebParamProps.
					pe.AlreadyParsedObjects.Add(arrayElementType);
					return;
				}
				else
				{

					if (! pe.AlreadyParsedObjects.HasOrAdd(objTypeOfValue))
					{
						parseWebParamProps(pe, parentNode, obj);
					}
					return;
				}
			}
		}
		
		/// <summary>
		/// Adds one node per public property of obj's runtime type. Writable types become Element
		/// nodes; other types become Array or Container nodes. Containers and arrays get newly
		/// created values, which are expanded when their property type has not been seen in this
		/// environment. Settable Element nodes take the object's current value or a new one.
		/// Read-only Element nodes get a node but no value.
		/// </summary>
		public static void parseWebParamProps(ParseEnv pe, PropertyNodeXO parentNode, Object obj)
		{
			using (new ParseEnvIncrementDecrementLevel(pe))
			{
				Type typeofValue = obj.GetType();


				PropertyInfo[] propertyInfos = typeofValue.GetProperties();
				foreach (PropertyInfo pi in propertyInfos)
				{
					if (pi.PropertyType != typeof(Object))
					{

						string propInfoToString = pi.ToString();
						string propInfoTypeToString = pi.PropertyType.ToString();

						// Compares reflection text. For example, a property ParentNode of type
						// XmlNode prints as "System.Xml.XmlNode ParentNode". This drops XML DOM
						// back-references and attribute collections, which would otherwise be
						// expanded as containers.
						if ("System.Xml.XmlNode ParentNode" == propInfoToString || "System.Xml.XmlElement Element" == propInfoToString || "System.Object SyncRoot" == propInfoToString
							|| "System.Xml.XmlAttributeCollection" == propInfoTypeToString || "System.Xml.XmlElement" == propInfoTypeToString || "System.Xml.XmlAttribute[]" == propInfoTypeToString)
						{
							continue;
						}


						if (null != pi)
						{
							if (HasInvisiblePropertyAttribute(pi))
							{
								continue;
							}
						}

                        NodeType nodeType = NodeType.Element;
						if (false == ZalviRo.dordelix.Misc.Helper.IsTypeWritable(pi.PropertyType))
						{
							if (pi.PropertyType.IsArray)
							{
								nodeType = NodeType.Array;
							}
							else
							{
								nodeType = NodeType.Container;
							}
						}
						PropertyNodeXO newNode = new PropertyNodeXO(parentNode, nodeType, pi.Name, pi, pe.OMI, obj);

                        parentNode.Children.Add(newNode);

						if (nodeType == NodeType.Container || nodeType == NodeType.Array)
						{
							Object newValue = null;
							if (nodeType == NodeType.Array)
							{
								Type elementType = pi.PropertyType.GetElementType();

								// Jagged arrays such as int[][] are rejected here.
								if (elementType.IsArray)
								{
									throw new NotSupportedException(NotSupportedExceptionType.MultiDimArrays);
								}
								else
								{
									{
                                        newNode.CreateNewValue();

										// An element type not yet seen gets an array of one
										// element, so parseWebParamType can build and expand a
										// first element node. An already seen element type gets an
										// empty array.
										if (! pe.AlreadyParsedObjects.Has(elementType))
										{
											newNode.ResizeArray(1, false);
										}
										else
										{
											newNode.ResizeArray(0);
										}

                                        newValue = (System.Array)newNode.Value;
									}
								}
							}
							else
							{
                                newNode.CreateNewValue();
                                newValue = newNode.Value;
							}


							if (null != newValue)
							{
								{
									if (!pe.AlreadyParsedObjects.Has(pi.PropertyType))
									{
										// The snapshot is taken before expansion. The later resize
										// therefore works with the recorded types as they stood
										// before this array's elements were added.
										ParseEnv ape = (ParseEnv)pe.Clone();
										parseWebParamType(pe, newNode, newValue);

										if (nodeType == NodeType.Array)
										{
											// Example: with DefaultArraySize 2, the array first
											// expanded with one element is grown to two here.
											newNode.ResizeArray(ape, pe.OMI.DefaultArraySize, true, null, true);
										}
										// Recording the declared property type stops a later
										// property of the same type from being expanded again in
										// this environment.
										pe.AlreadyParsedObjects.Add(pi.PropertyType);
									}
								}
							}
						}
						else if (pi.CanWrite)
						{
							Object piValue = null;
							try
							{
								// A getter that throws is treated like one that returns null, and
								// a new value is created instead.
								piValue = pi.GetValue(obj, null);
							}
							catch (Exception )
							{
							}

							if (null != piValue)
							{
								newNode.Value = piValue;
							}
							else
							{
								newNode.CreateNewValue();
							}
						}
				    }
				}
			}
		}
		
		#endregion parseWebParamType

		#region parseParameters
		
		/// <summary>
		/// Fills the parameters array in two runs, using one index k across both. Header properties
		/// come first: they are retagged as parameter kinds, and each container gets the existing
		/// property node as its root, so the property tree and the parameter list share that node.
		/// Then each reflected parameter gets its own container, which is parsed and given its
		/// direction.
		/// </summary>
		private void parseParameters(System.Collections.Generic.List<PropertyNodeXO> parametersProperties)
		{
			System.Reflection.ParameterInfo[] parameterInfos = mi.GetParameters();

			int k = 0;
			foreach (PropertyNodeXO propertyNode in parametersProperties)
			{
				switch(propertyNode.NodeType)
				{
					case NodeType.ServWritableProp:
						propertyNode.NodeType = NodeType.ServWritableParameterProp;
						break;

					case NodeType.ServHierarchyProp:
						propertyNode.NodeType = NodeType.ServHierarchyParameterProp;
						break;
					default:
						break;

				}
				OneParameterContainer paramContainer = new OneParameterContainer(this, propertyNode.ValueType, propertyNode.Name);
				paramContainer.CreateNewValue();
				paramContainer.ParameterRootNode = propertyNode;
				this.parameters[k] = paramContainer;
				++k;
			}

			foreach (System.Reflection.ParameterInfo parameterInfo in parameterInfos)
			{
				System.Type paramType = parameterInfo.ParameterType;
				// get element type, if paramType is byref 
				if (paramType.IsByRef)
				{
					// Example: a ref int parameter reports type Int32&, which is unwrapped to
					// Int32 so the container holds a plain value.
					paramType = paramType.GetElementType();
				}
				OneParameterContainer paramContainer = new OneParameterContainer(this, paramType, parameterInfo.Name);
				paramContainer.CreateNewValue();
				paramContainer.SetParseMode(true);
				this.parameters[k] = paramContainer;
				parseParam(paramContainer);
				// Runs after parsing, so the direction is set on the finished node tree.
				paramContainer.UpdateParameterDirection(parameterInfo);
				paramContainer.SetParseMode(false);
				++k;
			}
		}

		/// <summary>
		/// Only values of non-writable types are expanded. Each parameter uses a new ParseEnv, so a
		/// type expanded under one parameter is expanded again under another, and the depth starts
		/// at zero each time.
		/// </summary>
		private void parseParam(OneParameterContainer paramContainer)
		{
			if (null != paramContainer)
			{
				if (false == ZalviRo.dordelix.Misc.Helper.IsTypeWritable(paramContainer.ValueType))
				{
					if (null != paramContainer.GetValue())
					{
						parseWebParamType(new ParseEnv(this), paramContainer.ParameterRootNode, paramContainer.GetValue());
					}
				}
			}
		}

		#endregion parseParameters


		public object InvokeMethod(IUpdateUnknownSoapHeaders iUpdateUnknownSoapHeaders, System.Net.ICredentials iCredentials)
		{
			return this.InvokeMethod(iUpdateUnknownSoapHeaders, this.parameters, iCredentials);
		}

		/// <summary>
		/// Gets the header updater and the credentials from the helper, then invokes with the
		/// parameter set the caller supplies, which may be one from CreateNewParameters.
		/// </summary>
		public object InvokeMethod(OneParameterContainer[] parameters, IInvokeHelpers iInvokeHelpers)
		{
			IUpdateUnknownSoapHeaders iUpdateUnknownSoapHeaders = iInvokeHelpers.GetIUpdateUnknownSoapHeaders(this, parameters);
			System.Net.ICredentials iCredentials = iInvokeHelpers.GetCredentials(this);
			return this.InvokeMethod(iUpdateUnknownSoapHeaders, parameters, iCredentials);
		}

		/// <summary>
		/// Requires a service description, a proxy object and a MethodInfo. The proxy type must
		/// expose an IUpdateSoapHeaders property and an UpdateSoapHeaders method, because
		/// GetProperty and GetMethod return null otherwise and the next call throws. The proxy must
		/// also be a SoapHttpClientProtocol for the cast below.
		/// </summary>
		public object InvokeMethod(IUpdateUnknownSoapHeaders iUpdateUnknownSoapHeaders, OneParameterContainer[] parameters, System.Net.ICredentials iCredentials)
		{
            if (null == this.sd)
            {
				throw new InvokeException(InvokeExceptionType.ServiceDescriptionIsNull);
            }
			Object serviceObject = sd.GetServiceObj(this.iGetServiceAndObj);
			if (null == serviceObject)
			{
				throw new InvokeException(InvokeExceptionType.ServiceObjectIsNull);
            }
			if (null == this.mi)
			{
				throw new InvokeException(InvokeExceptionType.MethodInfoIsNull);
			}

			/* tell the service that the IUpdateSoapHeaders-Object that needs to be set, if we receive new Soap Headers*/
			PropertyInfo[] pis = serviceObject.GetType().GetProperties();
			int pos = ZalviRo.dordelix.Misc.Helper.FindPropertyByName(pis, "IUpdateSoapHeaders");
			PropertyInfo pi = serviceObject.GetType().GetProperty("IUpdateSoapHeaders");
			pi.SetValue(serviceObject, iUpdateUnknownSoapHeaders, null);
			
			/* tell the service the custom soap headers */
			MethodInfo mio = serviceObject.GetType().GetMethod("UpdateSoapHeaders");
			mio.Invoke(sd.GetServiceObj(this.iGetServiceAndObj), new object[0]);
            
            /* set Header Parameter Values */
            int lastheaderinvokeparameternumber = -1;
            // Header parameters are only recognized as a leading run: the loop stops at the first
            // parameter whose root node is not a header kind.
            bool stillHavingHeaderParameters = true;

            // set values of header parameters
            for (int n = 0; n < parameters.Length && stillHavingHeaderParameters; ++n)
            {
                PropertyNodeXO parameterRootNode = parameters[n].ParameterRootNode;
                switch (parameterRootNode.NodeType)
                {
                    case NodeType.ServWritableParameterProp:
                    case NodeType.ServHierarchyParameterProp:
                        lastheaderinvokeparameternumber = n;
                        parameterRootNode.PropertyInfo.SetValue(serviceObject, parameterRootNode.Value, null);
                        break;
                    default:
                        stillHavingHeaderParameters = false;
                        break;

                }
            }
            
			// Set input parameters
			object[] args = new object[parameters.Length - (lastheaderinvokeparameternumber + 1)];
			for (int i = lastheaderinvokeparameternumber + 1; i < parameters.Length; ++i)
			{
				args[i - (lastheaderinvokeparameternumber + 1)] = parameters[i].ParameterRootNode.Value;
			}
			if (mi != null && null != serviceObject)
			{
				System.Web.Services.Protocols.SoapHttpClientProtocol shcp = (System.Web.Services.Protocols.SoapHttpClientProtocol)serviceObject;
                if (null != iCredentials)
                {
                    if (iCredentials is BasicAuthenticationNetworkCredential)
                    {
                        BasicAuthenticationNetworkCredential nc = iCredentials as BasicAuthenticationNetworkCredential;

                        ZalviRo.Web.Services.Protocols.SoapHttpClientProtocol soapHttpClientProtocol = shcp as ZalviRo.Web.Services.Protocols.SoapHttpClientProtocol;
                        if (null != soapHttpClientProtocol)
                        {
                            // The Authorization header is only set when the client is the ZalviRo
                            // protocol subclass. Encoding.Default is the system ANSI code page, so
                            // non-ASCII names depend on the machine. For user "u" with password
                            // "p", the header is "Basic dTpw".
                            string auth = "Basic " + Convert.ToBase64String(Encoding.Default.GetBytes(nc.UserName + ":" + nc.Password));
                            soapHttpClientProtocol.SetHttpHeader("Authorization", auth);
                        }
                    }
                    // Credentials are assigned whenever they are non-null; the Basic header above
                    // is added only for the two conditions checked before it.
                    shcp.Credentials = iCredentials;
                }
				
				shcp.PreAuthenticate = true; 

				// MethodInfo.Invoke writes ref and out results back into args, and the loop below
				// copies every slot into the matching parameter root node. Plain inputs are copied
				// back unchanged.
				object returnValue = this.mi.Invoke(sd.GetServiceObj(this.iGetServiceAndObj), args);
				// read values of ref output parameters
				for (int i = 0; i < args.Count(); ++i)
				{
					parameters[i + lastheaderinvokeparameternumber + 1].ParameterRootNode.Value = args[i];
				}
				return returnValue;
			}
            else
            {
                return null;
            }
        }
		
		
		/// <summary>
		/// Returns the first matching index, or -1 when none matches. Header parameters count
		/// toward the index.
		/// </summary>
		public int FindParameterRootNodeIndexByName(string name)
		{
			for (int p = 0; p < parameters.Count(); ++p)
			{
                if (parameters[p].ParameterRootNode.Name == name)
                {
                    return p;
                }
			}
			return -1;
		}
        /// <summary>
        /// The index is not checked, so a value outside the array throws IndexOutOfRangeException.
        /// </summary>
        public void SetParameterRootNode(int index, PropertyNodeXO node)
        {
            parameters[index].ParameterRootNode = node;
        }


		/// <summary>
		/// Returns the first parameter root with the given name, or null.
		/// </summary>
		public PropertyNodeXO GetParameterRootNodeByName(string name)
		{
			foreach(OneParameterContainer oneParam in parameters)
			{
				if (oneParam.ParameterRootNode.Name == name)
				{
					return oneParam.ParameterRootNode;
				}
			}
			return null;
		}

		/// <summary>
		/// Clones each container, then runs two browsers over the clone's root node to clear node
		/// values and containers. The result has the same shape and order as Parameters, with
		/// values reset, for passing to InvokeMethod.
		/// </summary>
		public OneParameterContainer[] CreateNewParameters()
		{
			int n = this.parameters.Count();
			OneParameterContainer[] newParams = new OneParameterContainer[n];
			for (int i = 0; i < n; ++i)
			{
				ICloneable icl = parameters[i];
				newParams[i] = (OneParameterContainer) icl.Clone();
				Browsers.PropertyNodeBrowserClearNodeValue browserPropertyNodeCVal = new Browsers.PropertyNodeBrowserClearNodeValue();
				browserPropertyNodeCVal.BrowseNode(newParams[i].ParameterRootNode, null);
				Browsers.PropertyNodeBrowserClearNodeContainer browserPropertyNodeContainerClear = new Browsers.PropertyNodeBrowserClearNodeContainer();
				browserPropertyNodeContainerClear.BrowseNode(newParams[i].ParameterRootNode, null);
			}
			return newParams;
		}

		/// <summary>
		/// Same order as Parameters, headers first; a new list each call holding the existing root
		/// nodes.
		/// </summary>
		public List<PropertyNodeXO> GetParametersRootNodes()
		{
			List<PropertyNodeXO> retValList = new List<PropertyNodeXO>();
			foreach(OneParameterContainer paramContainer in this.parameters)
			{
				retValList.Add(paramContainer.ParameterRootNode);
			}
			return retValList;
		}


		/// <summary>
		/// Generates the dataset description for the method's return type via
		/// Helper.GetUnderlyingType, under the method's name, with no data passed to
		/// GenerateDataSet.
		/// </summary>
		public ObjectToDatasetGeneratedInfos CreateReturnValueInfos()
		{
			Type type = ZalviRo.dordelix.Misc.Helper.GetUnderlyingType(this.ReturnType);
			ObjectToDataSet objectToDataSetOTDS = new ObjectToDataSet(
				this.sd.GetIUpdateDataColumn(this),
				this.Name, 
				type);
			objectToDataSetOTDS.GenerateDataSet(null);
			return objectToDataSetOTDS.GetGeneratedInfos();
		}

		/// <summary>
		/// One entry per parameter, keyed and named by ParamName. Two parameters with the same name
		/// leave only the later entry.
		/// </summary>
		public Dictionary<string, ObjectToDatasetGeneratedInfos> CreateParametersInfosMap()
		{
			Dictionary<string, ObjectToDatasetGeneratedInfos> retValDict = new Dictionary<string, ObjectToDatasetGeneratedInfos>();
			foreach(OneParameterContainer paramContainer in this.parameters)
			{
				String nname = ZalviRo.Data.ObjectToDataSet.BuildName(this.Name, "<output>");
				nname = paramContainer.ParamName;
				Type type = ZalviRo.dordelix.Misc.Helper.GetUnderlyingType(paramContainer.ParameterRootNode.ValueType);
				ObjectToDataSet objectToDataSetOTDS = new ObjectToDataSet(
					this.sd.GetIUpdateDataColumn(this),
					nname, 
					type);
				objectToDataSetOTDS.GenerateDataSet(null);
				ObjectToDatasetGeneratedInfos oneInfo = objectToDataSetOTDS.GetGeneratedInfos();
				retValDict[paramContainer.ParamName] = oneInfo;			
			}
			return retValDict;
		}

		public void SetIGetServiceObj(IGetServiceTypeAndObj obj)
		{
			this.iGetServiceAndObj = obj;
		}

		/// <summary>
		/// Builds the tree on first use, then returns a new array each call holding the existing
		/// property nodes.
		/// </summary>
		IPropertyNode[] IOneMethodInfo.Properties
		{
			get
			{
				LoadMethodInfo();
				PropertyNodeXO[] propertyNodes = this.PropertiesRootNode.Children.ToArray();
				int numberOfProps = propertyNodes.Count();
				IPropertyNode[] retProps = new IPropertyNode[numberOfProps];
				for(int n=0; n < numberOfProps; ++n)
				{
					retProps[n] = propertyNodes[n];
				}
				return retProps;
			}
		}

		/// <summary>
		/// Builds the tree on first use, then returns the root node of each parameter, headers
		/// included, in Parameters order.
		/// </summary>
		IPropertyNode[] IOneMethodInfo.Parameters
		{
			get
			{
				LoadMethodInfo();
				OneParameterContainer[] parameterNodes = this.Parameters;
				int numberOfParameter = parameterNodes.Count();
				IPropertyNode[] retParams = new IPropertyNode[numberOfParameter];
				for(int n=0; n < numberOfParameter; ++n)
				{
					retParams[n] = parameterNodes[n].ParameterRootNode;
				}
				return retParams;
			}
		}

		/// <summary>
		/// Orders the nodes by the Index part of each key. SortedList throws ArgumentException if
		/// two keys compare equal, meaning two nodes share an Index.
		/// </summary>
		INodePathAndPropertyNodeContainer[] IOneMethodInfo.GetPropertiesAndParametersAsFlatArray()
		{
			Dictionary<MapIndexAndPath2NodeKey, PropertyNodeXO> map = Helper.CreateMapIndexAndPath2NodeFromMethodPropertiesAndParameters(this);
			SortedList<MapIndexAndPath2NodeKey, PropertyNodeXO> sl = new SortedList<MapIndexAndPath2NodeKey, PropertyNodeXO>(map, new MyComparer());
			INodePathAndPropertyNodeContainer[] retValFlatArray = new INodePathAndPropertyNodeContainer[sl.Count];

 			int i = 0;
 			foreach(KeyValuePair<MapIndexAndPath2NodeKey, PropertyNodeXO> kvp in sl)
 			{
 				retValFlatArray[i++] = new NodePathAndPropertyNodeContainerXO(kvp.Key.Path, kvp.Value);
 			}
 			return retValFlatArray;
		}
		
		/// <summary>
		/// Compares by Index only; Path takes no part in the ordering.
		/// </summary>
		private class MyComparer : System.Collections.Generic.IComparer<MapIndexAndPath2NodeKey>
		{
			public int Compare(MapIndexAndPath2NodeKey x, MapIndexAndPath2NodeKey y)
			{
				return x.Index - y.Index;
			}
		}

		/// <summary>
		/// Builds the tree if needed, then serializes with every tree in serialize mode. The stream
		/// is rewound to the start so the text written by the serializer can be read back. The
		/// writer is closed only after reading.
		/// </summary>
		string IOneMethodInfo.xml
		{
			get
			{
				LoadMethodInfo();
				String retXml;
				using (new SetResetSerializationModeFlag(this))
				{
					XmlSerializer xmlSerializerOneMethodInfoXO = new XmlSerializer(typeof(OneMethodInfoXO));
					MemoryStream mstream = new MemoryStream();
					TextWriter tw = new StreamWriter(mstream);
					xmlSerializerOneMethodInfoXO.Serialize(tw, this);
					mstream.Seek(0, SeekOrigin.Begin);
					retXml = ZalviRo.dordelix.IO.Streams.GetStringFromStream(mstream);
					tw.Close();
				}
				return retXml;
			}
		}

		OneMethodInfoXO IOneMethodInfo.GetOneMethodInfoXO()
		{
			return (OneMethodInfoXO)this;
		}

        
		OneServiceDescription IOneMethodInfo.ServiceDescription
		{
			get
			{
				return (OneServiceDescription)this.sd;
			}
		}

		/// <summary>
		/// Deep-clones the properties tree and each parameter container. The return-value root is
		/// assigned by reference, so the source and the target share that tree. Two browsers are
		/// then run with the target over its trees. The maps are merged into the target's own maps,
		/// and the provider and array size are copied.
		/// </summary>
		protected void CopyMembersTo(OneMethodInfo target)
		{
            target.sd = this.sd;
            target.mi = this.mi;

            target.methodName = this.methodName;
            target.methodReturnTypeFullName = this.methodReturnTypeFullName;
            target.methodDocumentation = this.methodDocumentation;
            target.methodInfoLoaded = this.MethodInfoLoaded;
            ICloneable icl = this.propertiesRootNode;
            target.propertiesRootNode = (PropertyNodeXO)icl.Clone();

            target.returnValueRootNode = this.returnValueRootNode;
			target.parameters = new OneParameterContainer[this.Parameters.Count()];
            for (int n = 0; n < this.parameters.Count(); ++n)
            {
				icl = this.parameters[n];
                target.parameters[n] = (OneParameterContainer) icl.Clone();
            }

			Browsers.OMIPropertiesAndParametersBrowserUpdateNodeOMI browserOMIPUOMI = new Browsers.OMIPropertiesAndParametersBrowserUpdateNodeOMI();
			browserOMIPUOMI.BrowseNodes(target, target);

			Browsers.PropertyNodeBrowserUpdateNodeOMI pnBrowser = new Browsers.PropertyNodeBrowserUpdateNodeOMI();
			pnBrowser.BrowseNode(target.ReturnValueRootNode, target);

			target.mapTypeName2TypeInformation.Merge(this.mapTypeName2TypeInformation);
			target.mapTypeName2PropertyNodeTemplate.Merge(this.mapTypeName2PropertyNodeTemplate);

			target.SetIGetServiceObj(this.IGetServiceObj);

			target.DefaultArraySize = this.DefaultArraySize;
		}


		#region ICloneable-Members

		/// <summary>
		/// The new instance gets all of its state from CopyMembersTo.
		/// </summary>
		object ICloneable.Clone()
		{
			OneMethodInfo newOmi = new OneMethodInfo();
			this.CopyMembersTo(newOmi);
			return newOmi;
		}

		#endregion
	}
}
