namespace DVBLL.Web.Protocol.Http
{
    /// <summary>
    /// What the site hands the business layer in the session (key "IDVWEBPropertiesForCustomAuthentication"): the
    /// login kept in the site's cookies.
    /// </summary>
    public interface IDVWEBPropertiesForCustomAuthentication
    {
        string DWCookie_UID { get; }
        string DWCookie_PWD { get; }
    }
}
