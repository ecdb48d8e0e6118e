using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using UCLASSI;
using UCCONF;
using UCAGENT;
using UCBACKUP;
using SDMMMCA;
using SDMCRYPTOLib;
using CAPICOM;
using System.Configuration.Install;
using System.Xml.XPath;
using EvdaNor;
using System.Security.Cryptography.X509Certificates;

using System.Web;
using UserAuth;


namespace EvdaNor
{
    public class AgentInfo
    {
        private string _mvarXSLHierarchy;
        private string _mvarXMLConf;
        private string _mvarID;
        private bool _mvarmodified;
        private string _mvarName;

        public string XMLConf { get { return _mvarXMLConf; } set { _mvarXMLConf = value; } }
        public string XSLHierarchy { get { return _mvarXSLHierarchy; } set { _mvarXSLHierarchy = value; } }
        public string ID { get { return _mvarID; } set { _mvarID = value; } }
        public bool modified { get { return _mvarmodified; } set { _mvarmodified = value; } }
        public string Name { get { return _mvarName; } set { _mvarName = value; } }

    }
}
