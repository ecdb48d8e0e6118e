/*
 * Wraps a WSDL Service together with the proxy assembly built for it. The constructor resolves the
 * proxy class by the service name, or else takes the first SoapHttpClientProtocol subclass in the
 * assembly, then loads a name-to-OneMethodInfoXO map. The service object and the per-method
 * IUpdateDataColumnImpl are created on first request and cached. Url reads and writes the proxy's
 * Url property by reflection on the cached service object, so GetServiceObj must have run first.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Web.Services.Description;
using System.Reflection;
using System.Web.Services.Protocols;
using ZalviRo.dordelix.Misc;
using ZalviRo.Web.Services.Client.Schema;
using ZalviRo.Web.Services.Client.Data.DataColumnExtendedProperties;
using System.Xml.Schema;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Linq;
using ZalviRo.Data;
using ZalviRo.Data.DataColumnExtendedProperties;

#endregion

namespace ZalviRo.Web.Services.Client
{
	[ComVisible(true)]
	[GuidAttribute("75362EAC-75A2-46c1-8CB1-8301B03C328C")]
	public class OneServiceDescription : IOneServiceDescription
	{

		#region Data members

        private MethodsInfo	mis;
        private Service service;
        private Assembly assembly;
        private System.Type serviceType;
        private string protocolName;

        private object serviceObj;
        private string serviceName;
        private string urlInvoke;
        private MapNameSpace2SimpleTypeList mapNameSpace2SimpleTypeList;

		IGetDefaultArraySize iGetDefaultArraySize;

		/// <summary>
		/// Cache keyed by method name; GetIUpdateDataColumn fills it lazily, one implementation per
		/// name.
		/// </summary>
		Dictionary<string, IUpdateDataColumnImpl> mapOmiName2IUpdateDataColumnImpl = new Dictionary<string, IUpdateDataColumnImpl>();
		int timeout;

		#endregion

		#region Constructors

		public OneServiceDescription()
		{
			mis = new MethodsInfo(this);
		}


		public OneServiceDescription(string uri, Service service, Assembly assembly, bool bLoadMethodsInfo, string protocolName, IGetDefaultArraySize iGetDefaultArraySize)
		{
			mis = new MethodsInfo(this);

			this.iGetDefaultArraySize = iGetDefaultArraySize;

			this.service = service;
			this.assembly = assembly;

			updateServiceName();
			serviceType = assembly.GetType(serviceName);

			if (null==serviceType)
			{
				// Fallback for assemblies whose proxy class name differs from service.Name; the
				// order of GetTypes decides which subclass is picked when several exist.
				System.Type type = assembly.GetTypes().Where(data => data.IsClass && data.IsSubclassOf(typeof(SoapHttpClientProtocol))).FirstOrDefault();
				serviceType = type;
			}
			if (null==serviceType)
			{
				throw new Exception("Unable to get Web Service type");
			}

			this.protocolName = protocolName;

			this.mapNameSpace2SimpleTypeList = new MapNameSpace2SimpleTypeList(this.service.ServiceDescription);

			LoadMethodsInfo(bLoadMethodsInfo);
		}
        #endregion

        #region Helper method

		private void updateServiceName()
		{
			serviceName = service.Name;
        }


		/// <summary>
		/// Stores the Location of the first SoapAddressBinding found across all ports and stops
		/// there; if there is none, urlInvoke keeps its previous value.
		/// </summary>
		public void UpdateUrlInvoke()
		{
			if (this.service.Ports != null)
			{
				foreach (Port port in service.Ports)
				{
					if (port != null && port.Extensions != null)
					{
						foreach (object obj in port.Extensions)
						{
							if (obj is SoapAddressBinding)
							{
								SoapAddressBinding sab = (SoapAddressBinding)obj;
								this.urlInvoke = sab.Location;
								return;
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Rebuilds the method map from the proxy type's public methods, skipping any method that
		/// carries InvisiblePropertyAttribute.
		/// </summary>
		public void LoadMethodsInfo(bool bLoadMethodInfo)
		{
			MethodInfo mi;
			MethodAttributes miAttrib;

			mis.Clear();
			foreach (MethodInfo method in serviceType.GetMethods())
			{
				mi = method;
				miAttrib = mi.Attributes;

				// not to include these functions
				object[] objs = mi.GetCustomAttributes(true);

				bool isInvisible = false;
				foreach (object obj in objs)
				{
					if (obj is InvisiblePropertyAttribute)
					{
						isInvisible = true;
						break;
					}
				}
				if (isInvisible)
				{
					continue;
				}

				// Stops the whole scan, so methods that GetMethods returns after Discover are
				// never loaded.
				if (method.Name == "Discover")
				{
					break;
				}

				// Special-name methods such as property accessors are excluded. Since the map is
				// keyed by name, only the first overload seen is kept.
				if ((miAttrib & MethodAttributes.SpecialName) != MethodAttributes.SpecialName && !mis.ContainsKey(mi.Name))
				{
					OneMethodInfoXO omi = new OneMethodInfoXO(this, mi, bLoadMethodInfo);
					omi.DefaultArraySize = getOMIDefaultArraySize(omi);
					mis.Add(mi.Name, omi);
				}
			}
		}

		/// <summary>
		/// get documentation of method
		/// </summary>
		/// <param name="methodName">method name: for example, TransferProtocol</param>
		/// <returns>documentation of method: for example,
		/// 'End user may transfer PC or all protocols to the EHR server'</returns>
		public string GetMethodDocumentation(string methodName)
		{
			string ret = "";
			try
			{
				// Only the first port type is searched. Matching operations are joined with "; ",
				// so two operations documented "A" and "B" give "A; B". Any exception, such as a
				// service with no port types, returns whatever text has been built so far.
				var query = from ops in service.ServiceDescription.PortTypes[0].Operations.Cast<Operation>()
										where ops.Name == methodName
										select new { Documentation = ops.Documentation};

				foreach (var item in query)
				{
					if ("" != ret)
					{
						ret += "; ";
					}
					else
					{
						ret = "";
					}
					ret += item.Documentation;
				}
			}
			catch (Exception )
			{
			}

			return ret;
		}

		public IUpdateDataColumn GetIUpdateDataColumn(IOneMethodInfo omi)
		{

			if (!mapOmiName2IUpdateDataColumnImpl.ContainsKey(omi.Name))
			{
				IUpdateDataColumnImpl iUpdateDataColumnImpl = new IUpdateDataColumnImpl(this.mapNameSpace2SimpleTypeList, omi);

				mapOmiName2IUpdateDataColumnImpl[omi.Name] = iUpdateDataColumnImpl;

				return iUpdateDataColumnImpl;
			}
			else
			{
				return mapOmiName2IUpdateDataColumnImpl[omi.Name];
			}

		}

		/// <summary>
		/// With no provider every method gets an array size of 2.
		/// </summary>
		private int getOMIDefaultArraySize(OneMethodInfoXO omi)
		{
			if (iGetDefaultArraySize == null)
			{
				return 2;
			}
			
			return iGetDefaultArraySize.GetDefaultArraySize(omi);
		}

		#endregion

		#region Setter/getter

		public System.Web.Services.Description.Service Service
		{
			get { return this.service; }
		}

		public System.Type ServiceType
		{
			get { return this.serviceType; }
		}

		public System.Type GetServiceType(IGetServiceTypeAndObj iGetServiceTypeAndObj)
		{
			// The constructor has already set serviceType, so the provider is consulted only when
			// it is still null.
			if (null == serviceType)
			{
				if (iGetServiceTypeAndObj == null)
				{
					iGetServiceTypeAndObj = new IGetServiceTypeAndObjDefaultImpl(this);
				}

				serviceType = iGetServiceTypeAndObj.GetServiceType();
			}

			return serviceType;
		}

		public string ProtocolName
		{
			get { return this.protocolName; }
		}

		public object GetServiceObj(IGetServiceTypeAndObj iGetServiceTypeAndObj)
		{
			// The instance is created once; providers passed on later calls are ignored.
			if (null == serviceObj)
			{
				if (iGetServiceTypeAndObj == null)
				{
					iGetServiceTypeAndObj = new IGetServiceTypeAndObjDefaultImpl(this);
				}

				serviceObj = iGetServiceTypeAndObj.CreateServiceObjInstance();
			}

			return serviceObj;
		}

		/// <summary>
		/// Not cached: each call asks the given or default provider.
		/// </summary>
		public Assembly GetServiceAssembly(IGetServiceTypeAndObj iGetServiceTypeAndObj)
		{
			if (iGetServiceTypeAndObj == null)
			{
				iGetServiceTypeAndObj = new IGetServiceTypeAndObjDefaultImpl(this);
			}

			return iGetServiceTypeAndObj.Assembly;
		}

		public Assembly Assembly
		{
			get { return this.assembly; }
		}

		public MethodsInfo Mis
		{
			get { return this.mis; }
		}

		public string Name
		{
			get { return this.serviceName; }
		}

		public string Url
		{
			get
			{
				PropertyInfo[] propertyInfos;
				int		pos;

				propertyInfos = serviceType.GetProperties();
				pos = dordelix.Misc.Helper.FindPropertyByName(propertyInfos, "Url");
				return propertyInfos[pos].GetValue(this.serviceObj, null).ToString();
			}

			set
			{
				PropertyInfo[] propertyInfos;
				int		pos;

				propertyInfos = serviceType.GetProperties();
				pos = dordelix.Misc.Helper.FindPropertyByName(propertyInfos, "Url");
                propertyInfos[pos].SetValue(serviceObj, value, null);
			}
		}

		public string UrlInvoke
		{
			get { return this.urlInvoke; }
		}

		/// <summary>
		/// Copies the map's values into a new array in dictionary enumeration order.
		/// </summary>
		public IOneMethodInfo[] Methods
		{
			get
			{
				int	i = 0;

				Dictionary<string, OneMethodInfoXO> dict = Mis;
				IEnumerator<KeyValuePair<string, OneMethodInfoXO>> it = dict.GetEnumerator();
				IOneMethodInfo[] methods = new IOneMethodInfo[Mis.Count];

				while (it.MoveNext())
				{
					methods[i++] = it.Current.Value;
				}

				return methods;
			}
		}

		public int Timeout
		{
			get
			{
				return timeout;
			}

			set
			{
				timeout = value;
			}
		}
		#endregion

	}
}
