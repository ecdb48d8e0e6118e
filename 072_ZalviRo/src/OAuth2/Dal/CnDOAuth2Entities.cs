/*
 * Stores and looks up OAuth2 clients, redirect URIs, access tokens and refresh tokens through an
 * Entity Framework context, and builds the SQL Server connection that context uses. Tokens are
 * never kept as given: each is reduced to a SHA-512 hash before it is saved or searched for.
 * GetContext is the usual entry point. It picks a connection string, adds SQL credentials from
 * appSettings when a user id is configured, opens the connection and records whether the server is
 * Azure. CreateTransactionScope later reads that Azure flag. The static constructor prepares
 * shared state before any of this runs: the lock object, a read-only empty password and the
 * default connection string.
 */
namespace ZalviRo.OAuth2.Dal
{
    using System;
    using System.Configuration;
    using System.Data;
    using System.Data.Common;
    using System.Data.Entity;
    using System.Data.Entity.Core.EntityClient;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Infrastructure.Interception;
    using System.Data.Entity.Validation;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Security;
    using ZalviRo.Core;
    using ZalviRo.Core.Objects;
    using ZalviRo.Core.Security.Principal;
    using ZalviRo.Core.Strings;
    using ZalviRo.Core.Transactions;
    using ZalviRo.Data.SqlServer;
    using ZalviRo.EntityFramework.SqlServer;
    using ZalviRo.OAuth2.Common.Strings;
    using ZalviRo.OAuth2.Dto;

    public partial class CnDOAuth2Entities : DbContext
    {
        /// <summary>
        /// Template for every built connection string. BuildConnectionString and
        /// GetSqlConnectionStringBuilderFromConnectionString parse it and replace only the data
        /// source, initial catalog and, in the first case, integrated security. The model metadata
        /// and other provider keywords are kept as written here.
        /// </summary>
        private const string InitialConnectionString = @"metadata=res://*/CnDOAuth2Entities.csdl|res://*/CnDOAuth2Entities.ssdl|res://*/CnDOAuth2Entities.msl;provider=System.Data.SqlClient;provider connection string=""data source=.\SQLEXPRESS;initial catalog=CnDOAuth2;integrated security=True;multipleactiveresultsets=True;App=CnDOAuth2 EF""";

        private static string _defaultConnectionString;

        /// <summary>
        /// Guards DefaultConnectionString and the construction of contexts in GetContext. It is
        /// assigned in the static constructor before SetDefaultConnectionString runs, because that
        /// setter locks on it.
        /// </summary>
        private static readonly object _lockObj;

        /// <summary>
        /// Shared read-only empty password, returned by GetPassword when no password is configured.
        /// SqlCredential only accepts a read-only SecureString, so one frozen instance can be
        /// handed out repeatedly.
        /// </summary>
        private static SecureString _emptySecureString;

        /// <summary>
        /// Set only when impersonation parameters are passed to the constructor; it is released in
        /// Dispose or when construction fails.
        /// </summary>
        private IImpersonatedUser _impersonatedUser;

        /// <summary>
        /// Fallback data source used when appSettings has no db:instanceName; the static
        /// constructor sets it to empty.
        /// </summary>
        public static string DefaultInstanceName;
        public const string DefaultCatalog = "CnDOAuth2";

        /// <summary>
        /// appSettings keys read by the Get* methods below; db:userId decides between SQL
        /// authentication and integrated security.
        /// </summary>
        public const string InstanceNameKey = "db:instanceName";
        public const string CatalogKey = "db:catalog";
        public const string UserIdKey = "db:userId";
        public const string PasswordKey = "db:password";
        public const string ClearPasswordKey = "db:clearPassword";

        /// <summary>
        /// Uses the named config entry and, unlike the other constructor, leaves the command
        /// timeout and impersonation untouched.
        /// </summary>
        public CnDOAuth2Entities()
            : base("name=CnDOAuth2Entities")
        {
        }

        /// <summary>
        /// The model is built from the entity classes and the mapping in CnDOAuth2Entities.Model.cs.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            MapTables(modelBuilder);
        }

        public virtual DbSet<Client> Clients { get; set; }
        public virtual DbSet<GrantType> GrantTypes { get; set; }
        public virtual DbSet<OAuth2GrantTypes> OAuth2GrantTypes { get; set; }
        public virtual DbSet<RedirectUri> RedirectUris { get; set; }
        public virtual DbSet<AccessToken> AccessTokens { get; set; }
        public virtual DbSet<RefreshToken> RefreshTokens { get; set; }
        public virtual DbSet<OAuth2ResponseTypes> OAuth2ResponseTypes { get; set; }
        public virtual DbSet<ResponseType> ResponseTypes { get; set; }

        /// <summary>
        /// Returns null without saving anything when no client has the given client string.
        /// Otherwise it saves a row holding the token's hash, not the token, and returns the saved
        /// row mapped to a DTO. A null scope is stored as an empty string.
        /// </summary>
        public AccessTokenDto StoreAccessToken(string clientId, SecureString accessToken, DateTime expirationTimeUTC, string userId, int authMode, string scope = "", bool removeExpiredTokens = true, SecureString password = null)
        {
            // Expired tokens of all clients are purged first, so each store call also does the
            // cleanup unless the caller turns it off.
            if (removeExpiredTokens)
            {
                RemoveExpiredAccessTokens();
            }

            var client = Clients.Where(data => data.Client1 == clientId).FirstOrDefault();
            if (client == null)
            {
                return null;
            }

            var hash = accessToken.ToSHA512Bytes();

            var newAccessToken = new AccessToken()
            {
                Client_ID = client.Client_ID,
                AccessToken1 = hash,
                ExpirationTimeUTC = expirationTimeUTC,
                UserId = userId,
                AuthMode = authMode,
                Scope = scope ?? string.Empty,
            };
            // The password is encrypted before it is attached; without one the column is left
            // unset.
            if (password != null)
            {
                newAccessToken.Password = new EncryptDecryptPassword().Encrypt(password);
            }
            var addedAccessToken = AccessTokens.Add(newAccessToken);
            // SaveChanges is called here so the returned DTO carries the database-generated key of
            // the new row.
            SaveChanges();

            var finalAccessToken = DalAutoMapper.Mapper.Map<AccessTokenDto>(addedAccessToken);
            return finalAccessToken;
        }

        /// <summary>
        /// Hashes the presented token the same way StoreAccessToken did, so a match means the byte
        /// arrays are equal. Returns null when nothing matches.
        /// </summary>
        public AccessTokenDto GetAccessToken(SecureString accessToken)
        {
            var hash = accessToken.ToSHA512Bytes();

            var entity = AccessTokens.Where(data => data.AccessToken1 == hash).FirstOrDefault();
            return entity == null ? null : DalAutoMapper.Mapper.Map<AccessTokenDto>(entity);
        }

        /// <summary>
        /// Returns null for an unknown id. The new expiration is only set on the tracked entity; it
        /// reaches the database when SaveChanges is next called on this context.
        /// </summary>
        public AccessTokenDto UpdateAccessTokenExpirationTimeByID(long id, DateTime expirationTimeUTC)
        {
            var entity = AccessTokens.Where(data => data.AccessToken_ID == id).FirstOrDefault();
            if (entity == null)
            {
                return null;
            }

            entity.ExpirationTimeUTC = expirationTimeUTC;

            var finalEntity = DalAutoMapper.Mapper.Map<AccessTokenDto>(entity);
            return finalEntity;
        }

        /// <summary>
        /// Collects the ids of rows whose expiration is before the current UTC time. They are then
        /// removed through RemoveByIds by table and key-column name rather than through change
        /// tracking.
        /// </summary>
        private void RemoveExpiredAccessTokens()
        {
            var utcNow = DateTime.UtcNow;
            var expiredEntitiesIds = AccessTokens.Where(data => data.ExpirationTimeUTC < utcNow).Select(data => data.AccessToken_ID).ToList();
            this.RemoveByIds("AccessTokens", "AccessToken_ID", expiredEntitiesIds, 1000);
        }

        /// <summary>
        /// True only when GetContext found a SqlConnection reporting the Azure engine edition;
        /// CreateTransactionScope branches on it.
        /// </summary>
        public bool Azure { get; private set; }

        public static int ConnectTimeout
        {
            get
            {
                return 30;
            }
        }

        /// <summary>
        /// Applied in seconds as the ObjectContext command timeout by the parameterised
        /// constructor.
        /// </summary>
        public static int LongCommandTimeout
        {
            get
            {
                return 300;
            }
        }

        private static string DefaultConnectionString
        {
            get
            {
                lock(_lockObj)
                {
                    return _defaultConnectionString;
                }
            }
            set
            {
                lock(_lockObj)
                {
                    _defaultConnectionString = value;
                }
            }
        }

        /// <summary>
        /// Order matters here. The lock object must exist before SetDefaultConnectionString, and
        /// the empty SecureString must exist before any GetPassword call. A failure in the try
        /// block is only passed to ExceptionBase.GetMessage and does not stop type initialization,
        /// so DefaultConnectionString then keeps the initial template.
        /// </summary>
        static CnDOAuth2Entities()
        {
            _defaultConnectionString = InitialConnectionString;

            _lockObj = new object();

            DefaultInstanceName = string.Empty;
            // Registers a global command interceptor with logging off; it applies to every
            // DbContext in the AppDomain.
            DbInterception.Add(new Interceptor() { DoLog = false });
            // Registers the schema initializer, naming a SQL script, that Entity Framework runs
            // for this context type.
            Database.SetInitializer(new ZalviRo.Driver.WCF.SchemaInitializer<CnDOAuth2Entities>("CnDOAuth2.sql"));

            try
            {
                // Made read-only at once so it can be passed to SqlCredential.
                _emptySecureString = string.Empty.ToSecureString(false);
                _emptySecureString.MakeReadOnly();

                var instanceName = GetInstanceName();
                var catalog = GetCatalog();
                var UserId = GetUserId();
                SetDefaultConnectionString(instanceName, catalog);
            }
            catch (Exception ex)
            {
                ExceptionBase.GetMessage(true, ex, 5);
            }
        }

        /// <summary>
        /// Sets a 300-second command timeout and, when parameters are given, starts impersonation
        /// for the life of the context.
        /// </summary>
        public CnDOAuth2Entities(string connectionString = "name=CnDOAuth2Entities", ImpersonateUserParameters impersonateUserParameters = null)
            : base(connectionString)
        {
            ((IObjectContextAdapter)this).ObjectContext.CommandTimeout = LongCommandTimeout;

            try
            {
                if (impersonateUserParameters != null)
                {
                    var impersonateUser = new ImpersonateUser();
                    _impersonatedUser = impersonateUser.ImpersonateEx(impersonateUserParameters);
                }
            }
            catch (Exception)
            {
                // Releases any impersonation already set up before rethrowing, so a failed
                // construction leaves no impersonated identity behind.
                _impersonatedUser = _impersonatedUser.DisposeIfDisposable();
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The base context and its connection are disposed before impersonation is undone.
            base.Dispose(disposing);
            if (disposing)
            {
                _impersonatedUser = _impersonatedUser.DisposeIfDisposable();
            }
        }

        /// <summary>
        /// Connection choice: an explicit string wins. With no string, a CnDOAuth2Entities entry in
        /// the config file wins next. Only with neither is a string built from appSettings. For
        /// example, with no config entry, db:instanceName=srv and no db:catalog, the result targets
        /// data source srv and catalog CnDOAuth2.
        /// </summary>
        public static CnDOAuth2Entities GetContext(string connectionString = null, ImpersonateUserParameters impersonateUserParameters = null)
        {
            if (connectionString == null && ConfigurationManager.ConnectionStrings["CnDOAuth2Entities"] != null)
            {
                // The configured entry names its own provider (e.g. SQLite).
                connectionString = "name=CnDOAuth2Entities";
            }
            else if (connectionString == null)
            {
                var instanceName = GetInstanceName();
                var catalog = GetCatalog();
                connectionString = BuildConnectionString(instanceName, catalog);
            }

            CnDOAuth2Entities context;

            lock (_lockObj)
            {
                context = new CnDOAuth2Entities(connectionString, impersonateUserParameters);
            }

            // Credentials are attached only for SQL Server connections with a configured user id.
            // BuildConnectionString turns integrated security off in that same case, which
            // SqlCredential requires.
            var userId = GetUserId();
            var sqlConnection = context.Database.Connection as SqlConnection;
            if (!string.IsNullOrWhiteSpace(userId) && sqlConnection != null)
            {
                var sqlCredential = new SqlCredential(userId, GetPassword());
                sqlConnection.Credential = sqlCredential;
            }

            // The connection is opened here so GetEngineEdition below can query the server and the
            // caller receives a ready context.
            if (context.Database.Connection.State != System.Data.ConnectionState.Open)
            {
                context.Database.Connection.Open();
            }

            // The engine edition is checked only when the connection is a SqlConnection, since
            // GetEngineEdition casts to it.
            context.Azure = sqlConnection != null && context.GetEngineEdition() == EngineEdition.Azure;
            return context;
        }

        /// <summary>
        /// Builds a string from the given instance and catalog and stores it in
        /// DefaultConnectionString under the lock.
        /// </summary>
        public static void SetDefaultConnectionString(string instanceName, string catalog = DefaultCatalog)
        {
            DefaultConnectionString = BuildConnectionString(instanceName, catalog);
        }

        /// <summary>
        /// A configured value, even an empty one, takes priority over the default; only a missing
        /// key falls back.
        /// </summary>
        public static string GetInstanceName()
        {
            return ConfigurationManager.AppSettings[InstanceNameKey] ?? DefaultInstanceName;
        }

        public static string GetCatalog()
        {
            return ConfigurationManager.AppSettings[CatalogKey] ?? DefaultCatalog;
        }

        public static string GetUserId()
        {
            return ConfigurationManager.AppSettings[UserIdKey] ?? string.Empty;
        }

        /// <summary>
        /// Reads db:password first and falls back to db:clearPassword only when db:password is
        /// absent. A blank value yields the shared read-only empty SecureString. A clear password
        /// becomes a new read-only SecureString, as SqlCredential requires.
        /// </summary>
        public static SecureString GetPassword()
        {
            string password = null;
            try
            {
                var isClearPassword = false;
                password = ConfigurationManager.AppSettings[PasswordKey];
                if (password == null)
                {
                    password = ConfigurationManager.AppSettings[ClearPasswordKey];
                    isClearPassword = true;
                }

                SecureString result;
                // Whitespace-only values count as no password.
                if (string.IsNullOrWhiteSpace(password))
                {
                    result = _emptySecureString;
                }
                else if (isClearPassword)
                {
                    result = password.ToSecureString(false);
                    result.MakeReadOnly();
                }
                else
                {
                    result = null;
                }

                return result;
            }
            finally
            {
                if (password != null)
                {
                    password.Wipe();
                }
            }
        }

        public EngineEdition GetEngineEdition()
        {
            var result = (this.Database.Connection as SqlConnection).GetEngineEdition();
            return result;
        }

        /// <summary>
        /// Azure contexts get a FakeTransactionScope and all others a RealTransactionScope. The
        /// Azure flag is set only by GetContext, so a context built directly is never treated as
        /// Azure.
        /// </summary>
        public ITransactionScope CreateTransactionScope()
        {
            ITransactionScope result;

            if (Azure)
            {
                result = new FakeTransactionScope();
            }
            else
            {
                result = new RealTransactionScope();
            }

            return result;
        }

        private static SqlConnectionStringBuilder GetSqlConnectionStringBuilderFromEntityConnectionStringBuilder(EntityConnectionStringBuilder ecsb)
        {
            var result = new SqlConnectionStringBuilder(ecsb.ProviderConnectionString);
            return result;
        }

        /// <summary>
        /// Returns null when no user id is configured, meaning integrated security; otherwise it
        /// pairs the user id with GetPassword.
        /// </summary>
        public static SqlCredential BuildSqlCredential()
        {
            SqlCredential result;

            var userId = GetUserId();
            if (!string.IsNullOrWhiteSpace(userId))
            {
                var password = GetPassword();
                result = new SqlCredential(userId, password);
            }
            else
            {
                result = null;
            }

            return result;
        }

        public static bool UsingSqlServerAuthentication()
        {
            return !string.IsNullOrWhiteSpace(GetUserId());
        }

        /// <summary>
        /// Null arguments fall back to appSettings, while empty strings are used as given. Unlike
        /// BuildConnectionString, it leaves integrated security as the template has it.
        /// </summary>
        public static SqlConnectionStringBuilder GetSqlConnectionStringBuilderFromConnectionString(string instanceName = null, string catalog = null)
        {
            if (instanceName == null)
            {
                instanceName = GetInstanceName();
            }

            if (catalog == null)
            {
                catalog = GetCatalog();
            }

            // Parsing the Entity Framework string exposes the inner provider string, which is
            // edited as a SqlConnectionStringBuilder.
            var ecsb = new EntityConnectionStringBuilder(InitialConnectionString);
            var sqlcsb = GetSqlConnectionStringBuilderFromEntityConnectionStringBuilder(ecsb);
            sqlcsb.DataSource = instanceName;
            sqlcsb.InitialCatalog = catalog;
            return sqlcsb;
        }

        /// <summary>
        /// Example: with instance srv, catalog Cat and db:userId set, the inner string gets data
        /// source=srv, initial catalog=Cat and integrated security=False. The other keywords keep
        /// their template values.
        /// </summary>
        public static string BuildConnectionString(string instanceName, string catalog)
        {
            var ecsb = new EntityConnectionStringBuilder(InitialConnectionString);
            var sqlcsb = GetSqlConnectionStringBuilderFromEntityConnectionStringBuilder(ecsb);

            sqlcsb.DataSource = instanceName;
            sqlcsb.InitialCatalog = catalog;
            sqlcsb.IntegratedSecurity = !UsingSqlServerAuthentication();

            // The edited provider string is written back into the Entity Framework string so the
            // metadata part is preserved.
            ecsb.ProviderConnectionString = sqlcsb.ToString();
            var result = ecsb.ToString();
            return result;
        }

        /// <summary>
        /// Looks a client up by its client string; returns null when none matches.
        /// </summary>
        public ClientDto GetClient(string client)
        {
            var entity = Clients.Where(data => data.Client1 == client).FirstOrDefault();
            return entity == null ? null : DalAutoMapper.Mapper.Map<ClientDto>(entity);
        }

        /// <summary>
        /// Matches on both the client key and the exact URI string, so a URI registered for another
        /// client is not found.
        /// </summary>
        public RedirectUriDto GetRedirectUri(int clientId, string redirectUri)
        {
            var entity = RedirectUris.Where(data => data.Client_ID == clientId && data.RedirectUri1 == redirectUri).FirstOrDefault();
            return entity == null ? null : DalAutoMapper.Mapper.Map<RedirectUriDto>(entity);
        }

        /// <summary>
        /// Works like StoreAccessToken on the refresh-token table: the expired-token purge is
        /// optional, an unknown client returns null, the token is stored as a SHA-512 hash and the
        /// password is encrypted.
        /// </summary>
        public RefreshTokenDto StoreRefreshToken(string clientId, SecureString RefreshToken, DateTime expirationTimeUTC, string userId, int authMode, string scope = "", bool removeExpiredTokens = true, SecureString password = null)
        {
            if (removeExpiredTokens)
            {
                RemoveExpiredRefreshTokens();
            }

            var client = Clients.Where(data => data.Client1 == clientId).FirstOrDefault();
            if (client == null)
            {
                return null;
            }

            var hash = RefreshToken.ToSHA512Bytes();

            var newRefreshToken = new RefreshToken()
            {
                Client_ID = client.Client_ID,
                RefreshToken1 = hash,
                ExpirationTimeUTC = expirationTimeUTC,
                UserId = userId,
                AuthMode = authMode,
                Scope = scope ?? string.Empty,
            };
            if (password != null)
            {
                newRefreshToken.Password = new EncryptDecryptPassword().Encrypt(password);
            }
            var addedRefreshToken = RefreshTokens.Add(newRefreshToken);
            SaveChanges();

            var finalRefreshToken = DalAutoMapper.Mapper.Map<RefreshTokenDto>(addedRefreshToken);
            return finalRefreshToken;
        }

        /// <summary>
        /// Hashes the presented refresh token and compares it with the stored hashes; returns null
        /// when none matches.
        /// </summary>
        public RefreshTokenDto GetRefreshToken(SecureString RefreshToken)
        {
            var hash = RefreshToken.ToSHA512Bytes();

            var entity = RefreshTokens.Where(data => data.RefreshToken1 == hash).FirstOrDefault();
            return entity == null ? null : DalAutoMapper.Mapper.Map<RefreshTokenDto>(entity);
        }

        /// <summary>
        /// Selects the ids of refresh tokens expired before the current UTC time and passes them
        /// with the table and key-column names to RemoveByIds.
        /// </summary>
        private void RemoveExpiredRefreshTokens()
        {
            var utcNow = DateTime.UtcNow;
            var expiredEntitiesIds = RefreshTokens.Where(data => data.ExpirationTimeUTC < utcNow).Select(data => data.RefreshToken_ID);
            this.RemoveByIds("RefreshTokens", "RefreshToken_ID", expiredEntitiesIds, 1000);
        }
    }
}
