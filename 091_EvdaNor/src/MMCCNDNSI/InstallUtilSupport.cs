using System.ServiceProcess;
using System.Management;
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
using System.ComponentModel;
using System.Configuration.Install;
using System.Xml.XPath;
using EvdaNor;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace MMCCNDNSI
{
    /// <summary>
    /// Registers the snap-in with the MMC when run through installutil.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class InstallUtilSupport : SnapInInstaller
    {
        /// <summary>
        /// Initializes a new instance of the <b>InstallUtilSupport</b> class.
        /// </summary>
        public InstallUtilSupport() {}
    }

}
