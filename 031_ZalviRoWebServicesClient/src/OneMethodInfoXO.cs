/*
 * Concrete, COM-visible OneMethodInfo that the XML factory deserializes into and that
 * OneServiceDescription creates for each loaded method; cloning fills a fresh instance through the
 * base CopyMembersTo.
 */
#region Using directives

using System;
using System.Reflection;
using ZalviRo.dordelix.Misc;
using System.Runtime.InteropServices;

#endregion
namespace ZalviRo.Web.Services.Client
{
	[ComVisible(true)]
	[GuidAttribute("A768751E-6F28-407a-BFAB-17F61467A2DF")]
	public class OneMethodInfoXO : OneMethodInfo, IOneMethodInfo, ICloneable
	{
		/// <summary>
		/// XmlSerializer needs this public parameterless constructor to build instances.
		/// </summary>
		public OneMethodInfoXO(): base()
		{
		}


		public OneMethodInfoXO(IOneServiceDescription sd, MethodInfo mi, bool bLoadMethodInfo)
			: base(sd, mi, bLoadMethodInfo)
		{
		}

		#region ICloneable Members

		object ICloneable.Clone()
		{
			OneMethodInfo ret = new OneMethodInfoXO();
			CopyMembersTo(ret);

			return ret;
		}

		#endregion
    }
}
