namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Caching
{
    /// <summary>
    /// caching policy for one method (OneMethodCachingPolicy); callers use the class itself
    /// </summary>
    public interface IOneMethodCachingPolicy
    {
    }
}
