namespace ZalviRo.Sap.Client.Data.Ddi.IDdi
{
    /// <summary>
    /// Gives a connection of its own, opened from the driver's configuration with the given user on
    /// first use (the session lookup runs on it beside the driver's connection).
    /// </summary>
    public class R3connectionProvider : IR3connectionProvider
    {
        private string configurationName;
        private Config config;
        private string user;
        private string pass;
        private R3connection conn;

        public R3connectionProvider(string configurationName, Config config, string user, string pass)
        {
            this.configurationName = configurationName;
            this.config = config;
            this.user = user;
            this.pass = pass;
        }

        public R3connection GetR3connection()
        {
            if (null == conn)
            {
                conn = config.CreateR3ConnectionFromConfig(user, pass);
            }
            return conn;
        }
    }
}
