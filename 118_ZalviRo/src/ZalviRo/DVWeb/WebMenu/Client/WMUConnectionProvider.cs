/*
 * Wraps an IWMUConnectionProvider so that each GetCnx call asks it for the connection again. The
 * wrapped provider decides whether to reload.
 */
using VelreRixexLib;
using D7WMUX1Lib;

namespace ZalviRo.DVWeb.WebMenu.Client
{
    public class WMUConnectionProvider
    {
        IWMUConnectionProvider cnxProvider;

        private IWMUConnection cnx { get { return cnxProvider.GetWMUConnection() ; } }

        public IWMUConnectionProvider CnxProvider { get { return cnxProvider; } }

        public WMUConnectionProvider(IWMUConnectionProvider cnxProvider)
        {
            this.cnxProvider = cnxProvider;
        }

        public IWMUConnection GetCnx()
        {
            return cnx;
        }
        
    }
}
