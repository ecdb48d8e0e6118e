// Stand-in for the CachedData COM type library (absent): the cache interface a concentrator's entry
// may hold. The snap-in calls none of its members.
namespace Interop.CachedData
{
    public interface ICacheData
    {
    }
}
