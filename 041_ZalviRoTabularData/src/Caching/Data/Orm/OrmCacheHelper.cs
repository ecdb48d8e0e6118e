/*
 * Describes one cacheable entity request to the ORM cache: its time to live, its scope, where to
 * read fresh rows, and a key that identifies it. The key is text built from the provider Guid,
 * entity path, field names, scope (plus the user for User scope), parameter values and relevant
 * configuration. That text is then hashed with SHA-1. GetDataReader fetches rows through the
 * stored rows provider provider each time it is called.
 */
using ZalviRo.TabularData.Config;
using ZalviRo.TabularData.Data;
using ZalviRo.TabularData.Metadata;
using ZalviRo.TabularData.OrmCache;
using System;
using System.Security.Cryptography;
using System.Text;

namespace ZalviRo.TabularData.Caching.Data.Orm
{
    public class OrmCacheHelper : IOrmCacheHelper
    {
        private Guid _providerGuid;
        private IConfiguration _config;
        private IEntity _entity;
        private IParametersEntityValues _parametersValues;
        private IRowsProviderProvider _rowsProviderProvider;

        public OrmCacheHelper(Guid providerGuid, IConfiguration config, IEntity entity, IParametersEntityValues parametersValues, IRowsProviderProvider rowsProviderProvider, int ttlInMinutes, Scope scope)
        {
            _providerGuid = providerGuid;
            _config = config;
            _entity = entity;
            _parametersValues = parametersValues;
            _rowsProviderProvider = rowsProviderProvider;
            TTLInMinutes = ttlInMinutes;
            Scope = scope;
        }

        public string SourcePath => _entity.Path;

        public System.Data.IDataReader GetDataReader()
        {
            // Each call asks for a new rows provider, so nothing is kept between calls.
            IRowsProvider rowsProvider = _rowsProviderProvider.GetRowsProvider(_entity, _parametersValues);
            System.Data.Common.DbDataReader reader = rowsProvider.AsDbDataReader(true);
            return reader;
        }

        public int TTLInMinutes { get; private set; }

        public Scope Scope { get; private set; }

        public byte[] GetUniqueIdentifier(string user, Scope? scope = null)
        {
            string s = ToString(user, scope);
            byte[] hash = SHA1(s);
            return hash;
        }

        /// <summary>
        /// Two helpers give the same string only when every component matches; for example,
        /// changing only the field order or one relevant configuration value yields a different
        /// key. Throws when the provider Guid is empty, or when the effective scope is User and
        /// user is null.
        /// </summary>
        public virtual string ToString(string user, Scope? scope = null)
        {
            if (_providerGuid == Guid.Empty)
                throw new Exception("The data provider Guid has not been defined. Therefore a unique string cannot be generated.");

            // A null argument falls back to the scope given at construction.
            if (scope == null)
                scope = Scope;

            StringBuilder sb = new StringBuilder(_providerGuid.ToString());
            sb.Append(Environment.NewLine);
            sb.Append(_entity.Path);
            sb.Append(Environment.NewLine);

            foreach (var field in _entity.Fields)
            {
                sb.Append(field.Name);
                sb.Append(Environment.NewLine);
            }

            sb.Append(Environment.NewLine);
            sb.Append(scope.ToString());
            if (scope == Scope.User)
            {
                if (user == null)
                    throw new ArgumentNullException("user");
                sb.Append(":");
                sb.Append(user);
            }

            sb.Append(Environment.NewLine);
            sb.Append(_parametersValues.ToString());
            sb.Append(Environment.NewLine);
            sb.Append(_config.ToString(relevantParametersOnly: true));

            var s = sb.ToString();
            return s;
        }

        /// <summary>
        /// Hashes the UTF-16 little-endian bytes of the string, so the result is always 20 bytes.
        /// </summary>
        private static byte[] SHA1(string s)
        {
            using (SHA1Managed sha1 = new SHA1Managed())
            {
                var encoding = new UnicodeEncoding();
                byte[] data = encoding.GetBytes(s);
                byte[] hash = sha1.ComputeHash(data);
                return hash;
            }
        }
    }
}
