/*
 * Exposes the inherited XML factory through the IOneMethodInfoFactory interface; the explicit
 * member forwards to CreateFromXML and returns its OneMethodInfoXO typed as IOneMethodInfo.
 */
#region Using directives

using ZalviRo.dordelix.Misc;
using System.Runtime.InteropServices;

#endregion
namespace ZalviRo.Web.Services.Client
{
	[ComVisible(true)]
	[GuidAttribute("0EEFC792-0D57-4eb8-9DB4-EA6B23594A2D")]
	public class OneMethodInfoFactoryXO : OneMethodInfoFactory, IOneMethodInfoFactory
	{

        #region IOneMethodInfoFactory Members

        IOneMethodInfo IOneMethodInfoFactory.CreateFromXML(string xml)
        {
            return CreateFromXML(xml);
        }

        #endregion
    }
}
