namespace DVBLL.Web.Protocol.Http
{
    /// <summary>
    /// The portal's ZalviRoAuthentication section (DVWEBSiteConfig's b and c modes): the OData site's section, 034's
    /// settings with the web-login data source and the HA1 cache tracing.
    /// </summary>
    public class ZalviRoCustomAuthenticationSection : BelmeZa.Web.Protocol.Http.CnDODataCustomAuthenticationSection
    {
    }
}
