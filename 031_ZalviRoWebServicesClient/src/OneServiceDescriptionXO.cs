/*
 * Re-exposes the base class's Url, Name and Methods through explicit IOneServiceDescription
 * members, each forwarding to the public base member. Url therefore still goes through reflection
 * on the cached service object, and Methods still returns a new array on every call.
 */
#region Using directives

using System.Web.Services.Description;
using System.Reflection;
using System.Web.Services.Protocols;
using System.Runtime.InteropServices;

#endregion
namespace ZalviRo.Web.Services.Client
{
	[ComVisible(true)]
	[GuidAttribute("86B9CF81-34B4-49f4-9A42-02242C05986A")]
	public class OneServiceDescriptionXO : OneServiceDescription, IOneServiceDescription
	{
		public OneServiceDescriptionXO(string uri, Service service, Assembly assembly, bool bLoadMethodsInfo, string protocolName, IGetDefaultArraySize iGetDefaultArraySize)
			: base(uri, service, assembly, bLoadMethodsInfo, protocolName, iGetDefaultArraySize)
		{ }

		#region IOneServiceDescription Members

		string IOneServiceDescription.Url
		{
			get
			{
				return this.Url;
			}
			set
			{
				this.Url = value;
			}
		}

		string IOneServiceDescription.Name
		{
			get { return this.Name; }
		}

		IOneMethodInfo[] IOneServiceDescription.Methods
		{
			get { return this.Methods; }
		}

        #endregion
    }
}
