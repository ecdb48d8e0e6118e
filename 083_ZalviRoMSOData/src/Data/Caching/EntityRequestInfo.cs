/*
 * Defines an empty request context; CachingBehavior creates one whenever null is passed.
 */
namespace ZalviRo.MS.OData.Data.Caching
{
    public class EntityRequestInfo
    {
        public EntityRequestInfo()
        {

        }
    }
}
