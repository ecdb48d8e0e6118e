using ZalviRo.TabularData.Provider;

namespace ZalviRo.TabularData.Metadata
{
    /// <summary>
    /// Cacheable Entity = mutable.
    /// Entity that can be modified after instantiation.
    /// </summary>
    internal interface ICacheableEntity : IEntity
    {
        /// <summary>
        /// Lets the provider be set after the entity has been created.
        /// </summary>
        void SetProvider(IProvider provider);
    }
}
