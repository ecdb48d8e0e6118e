namespace DVWEB
{
    public partial class Global
    {
        /// <summary>The report runs started by the portal's users, by user and query string (DWAsyncProcess).</summary>
        public static DWAsyncProcessCache AsyncProcessCache = new DWAsyncProcessCache(3600, 600);

        private static readonly ISessionsCache KnownSessions = new FakeSessionsCache();

        /// <summary>The sessions the site knows (Menu_QueryHandlerFactory: a new one gets the handler with a writable session).</summary>
        public ISessionsCache GetKnownSessionsMap()
        {
            return KnownSessions;
        }
    }
}
