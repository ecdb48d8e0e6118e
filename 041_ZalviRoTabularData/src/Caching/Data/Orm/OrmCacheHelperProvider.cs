/*
 * Factory that binds one provider Guid and one configuration to every cache helper it creates. As
 * a result, all helpers from the same factory share those parts of their keys.
 */
using ZalviRo.TabularData.Config;
using ZalviRo.TabularData.Data;
using ZalviRo.TabularData.Metadata;
using ZalviRo.TabularData.OrmCache;
using System;

namespace ZalviRo.TabularData.Caching.Data.Orm
{
    public class OrmCacheHelperProvider : IOrmCacheHelperProvider
    {
        private Guid _providerGuid;
        private IConfiguration _config;

        public OrmCacheHelperProvider(Guid providerGuid, IConfiguration config)
        {
            _providerGuid = providerGuid;
            _config = config;
        }

        /// <summary>
        /// A new helper is created on every call and none are kept.
        /// </summary>
        public IOrmCacheHelper GetCacheHelper(IEntity entity, IParametersEntityValues parametersValues, IRowsProviderProvider rowsProviderProvider, int ttlInMinutes, Scope scope)
        {
            IOrmCacheHelper cacheHelper = new OrmCacheHelper(_providerGuid, _config, entity, parametersValues, rowsProviderProvider, ttlInMinutes, scope);
            return cacheHelper;
        }
    }
}
