namespace EvdaNor
{
    public partial class ConcentratorInfo
    {
        /// <summary>
        /// Connects the server's client with the stored address, port and shared secret, once: an
        /// open connection (Connection 0) is reused. Returns the status, 0 when connected, and
        /// keeps it in LastConnectionStatus for GetBlablaForConnectionStatus.
        /// </summary>
        public int ConnectUsingInternalValues()
        {
            if (Connection != 0)
            {
                Connection = XMLConfClient.Connect(IP, Port, SS);
            }
            LastConnectionStatus = Connection;
            ConnectionStatus = GetBlablaForConnectionStatus();
            return Connection;
        }

        /// <summary>
        /// Text of the last connection status: -1 before any attempt, 0 connected, otherwise the
        /// client's reason.
        /// </summary>
        public string GetBlablaForConnectionStatus()
        {
            switch (LastConnectionStatus)
            {
                case -1:
                    return "Not connected";
                case 0:
                    return "Connected";
                default:
                    return "Connection failed (" + LastConnectionStatus + "): " + XMLConfClient.LastError;
            }
        }
    }
}
