/*
 * An MMC snap-in that keeps a list of configuration servers, stored in the registry, and mirrors
 * each server and its agents as scope nodes. For each server it fetches a hierarchy and each
 * agent's XML configuration, turns them through XSL into one XML tree (m_GeneralTreeXML), and
 * after every change rebuilds that XML and diffs old against new to add or remove scope nodes.
 * HTML result pages call back through the events of _MMCSnapInHTMLLinkXO. When a page passes an
 * empty server or agent key, the keys of the current scope node are used. Agent edits stay in
 * local copies until they are pushed to a server or saved on shutdown. The login has to come
 * first, because it supplies the key that the registry secrets are decrypted with.
 */
using System;
using System.IO;
using System.Drawing;
using System.Xml;
using System.Xml.Xsl;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using View = Microsoft.ManagementConsole.View;

namespace MMCCNDNSI
{
    /// <summary>
    /// Implements SnapIn for each specialied snapin. Events
    /// for each of the nodes in the tree are handled here.
    /// </summary>
    [SnapInSettings("{BA21423B-F4E4-4b81-9BD1-E0A5D5C8AEB6}",
        DisplayName = "AlreTia QUAVEVIO SnapIn",
        Description = "Click and Decice Network Security Intelligence MMC")]
    [SnapInAbout("EVDANOR")]

    public class CNDNSIMMC : SnapIn
    {
        /// <summary>
        /// Where a new scope node goes relative to another. AddScopeItem adds it under the relative
        /// node only when the value is not siParent and a relative node is given. Otherwise it adds
        /// it under the parent, so siFirst, siNext and siPrevious all take the same branch there.
        /// </summary>
        public enum SnapInNodeRelationshipConstants
        {
            siFirst,
            siNext,
            siParent,
            siPrevious
        }

        /// <summary>
        /// The scope node that empty server or agent keys from the pages resolve to. It is read
        /// through CurrentScopePaneItem.
        /// </summary>
        private EvdaNorNode _currentScopeItem;
        private View _currentview;

        /// <summary>
        /// EnsureLoggedOn shows the login dialog only while both flags are false. Once a login has
        /// succeeded, or failed with no retries left, the dialog never appears again in this
        /// session.
        /// </summary>
        private bool _bLogged = false;
        private bool _bLoginFailed = false;
        /// <summary>
        /// Counter behind GiveUniqueName. It rises by one for each scope node that AddScopeItem
        /// builds.
        /// </summary>
        private int m_inc = 0;
        /// <summary>
        /// Set from the login dialog. DoRegReadForConcentrators decrypts the registry SS values
        /// with it and doRegWriteForConcentrators encrypts them with it, so it must be set before
        /// either of them runs.
        /// </summary>
        private string m_CryptKey;
        /// <summary>
        /// Servers keyed by name. Every insertion here uses the server Name as the key. Lookups go
        /// by key, while BuildTree and the shutdown loops pass or compare Name, so the two must
        /// stay equal.
        /// </summary>
        public class TConcentrators : Dictionary<string, EvdaNor.ConcentratorInfo>
        {
            public EvdaNor.ConcentratorInfo Add(string XMLHierarchy,
                EvdaNor.ConcentratorInfo.TSubscribers Subscribers,
                string IP, int Port, string SS,
                string Name, int x, int y, string sKey)
            {
                EvdaNor.ConcentratorInfo aConcentrator = new EvdaNor.ConcentratorInfo();
                aConcentrator.XMLHierarchy = XMLHierarchy;
                // Callers pass null for a server whose agents are not loaded yet; it keeps the empty set.
                aConcentrator.Subscribers = Subscribers ?? aConcentrator.Subscribers;
                aConcentrator.IP = IP;
                aConcentrator.Port = Port;
                aConcentrator.SS = SS;
                aConcentrator.Name = Name;
                aConcentrator.x = x;
                aConcentrator.y = y;
                // sKey must not be null, since its Length is read first. A name that is already
                // present makes Dictionary.Add throw.
                if (sKey.Length == 0)
                {
                    base.Add("", aConcentrator);
                }
                else
                {
                    base.Add(sKey, aConcentrator);
                }
                return aConcentrator;
            }
        };

        /// <summary>
        /// Server settings read back from the galbezo/parameters XML that BuildXMLForULANode
        /// writes. The field defaults stand until ReadFromXmlString runs.
        /// </summary>
        private class XmlCSInfo
        {
            public int x;
            public int y;

            /// <summary>
            /// Name, IP, Port and SS are required. A missing parameter makes SelectSingleNode
            /// return null, so InnerText throws, and a non-numeric Port makes int.Parse throw. x
            /// and y are optional: without an x parameter, x stays 0.
            /// </summary>
            public void ReadFromXmlString(string xml)
            {
                XmlDocument xmlInfos = new XmlDocument();
                xmlInfos.LoadXml(xml);
                Name = xmlInfos.SelectSingleNode("/galbezo/parameters/parameter[@name='Name']").InnerText;
                IP = xmlInfos.SelectSingleNode("/galbezo/parameters/parameter[@name='IP']").InnerText;
                Port = int.Parse(xmlInfos.SelectSingleNode("/galbezo/parameters/parameter[@name='Port']").InnerText);
                SS = xmlInfos.SelectSingleNode("/galbezo/parameters/parameter[@name='SS']").InnerText;
                XmlNode posNode = xmlInfos.SelectSingleNode("/galbezo/parameters/parameter[@name='x']");
                if (posNode != null)
                {
                    x = int.Parse(posNode.InnerText);
                }
                posNode = xmlInfos.SelectSingleNode("/galbezo/parameters/parameter[@name='y']");
                if (posNode != null)
                {
                    y = int.Parse(posNode.InnerText);
                }
            }

            public string Name = "";
            public string IP = "";
            public int Port = 12343;
            public string SS = "";
            public string ConnectionStatus = "";
        }

        /// <summary>
        /// The whole tree as XML: a galbezo root, one top node, and one node per server under it.
        /// BuildTree replaces it. Callers copy its OuterXml first so that CompareAndUpdateMMCTree
        /// can compare old with new.
        /// </summary>
        private XmlDocument m_GeneralTreeXML;
        private TConcentrators _Concentrators = new TConcentrators();
        /// <summary>
        /// Loaded once from nrhierarchy.xsl in the install folder. BuildTreeForOneConcentrator
        /// applies it to each server's hierarchy to get the first nodes under that server's node.
        /// </summary>
        private XmlDocument m_TheXSLHierarchy;
        /// <summary>
        /// Filled from the registry at startup by DoRegReadConsoleEnvironment. Each keeps its
        /// default when its value is absent.
        /// </summary>
        private int m_HaveBackgroundImage;
        private string m_BackgroundImage;
        private int m_LastViewMode;
        private string m_NRURLBase;
        /// <summary>
        /// Provider name to URL base. ReplaceURLBaseIfNeeded swaps %name% for the provider's value,
        /// and the NRURLBASE entry is also the base for relative URLs.
        /// </summary>
        private EvdaNor.HTMLProviders m_HTMLProviders = new EvdaNor.HTMLProviders();
        private string m_Version;
        private const string SZ_MMC_GALBEZO_ROOT_NAME = "GalbeZo";

        private const string SZ_HTMLNODE = "HTMLNode";
        private const string SZ_STATICNODE = "Static Node";

        /// <summary>
        /// Values of the nodetype attribute. BuildTree marks the top node and each server node with
        /// these. LoadXMLFromConcentrator and ReloadXMLFromConcentrator compare against
        /// SZ_AGENTS_NODE to find where an agent's display name sits.
        /// </summary>
        public const string SZ_TOP_NODE = "top_node";
        public const string SZ_ULA_NODE = "ula_node";
        private const string SZ_AGENTS_NODE = "agents_node";
        private const string SZ_AGENT_NODE = "agent_node";
        private const string SZ_COMAGENT_NODE = "comagent_node";

        public const string SZ_BACKUP_MIGRATION_NODE = "backup_migration_node";
        public const string SZ_BACKUP_WIZARD_NODE = "backup_wizard_node";
        public const string SZ_BACKUP_MANUAL_NODE = "backup_manual_node";

        /// <summary>
        /// %NRURLBASE% is replaced with the NRURLBASE provider value when the node is added to the
        /// console.
        /// </summary>
        private const string SZ_XMLCS_NODE_ASSOCIATED_URL = "%NRURLBASE%nrxmlcs.html";
        private const string SZ_TOP_NODE_ASSOCIATED_URL = "%NRURLBASE%nrtop.html";
        private const string SZ_TOP_NODE_DISPLAY_NAME = "AlreTia";

        /// <summary>
        /// All of these live under HKEY_LOCAL_MACHINE. There is one subkey per server under
        /// Concentrators, named after the server, and one per HTML provider under Providers.
        /// </summary>
        private const string SZ_REG_GALBEZO_BASE_PATH = @"SOFTWARE\GalbeZo";
        private const string SZ_REG_GALBEZO_MMC_PATH = @"SOFTWARE\GalbeZo\MMC";
        private const string SZ_REG_GALBEZO_CONFIGS_PATH = @"SOFTWARE\GalbeZo\MMC\" + "Concentrators";
        private const string SZ_REG_GALBEZO_PROVIDERS_PATH = @"SOFTWARE\GalbeZo\MMC\" + "Providers";
        private const string SZ_REG_CONFIG_NAME_VALUE_NAME = "Name";
        private const string SZ_REG_IP_ADDRESS_VALUE_NAME = "IpAddress";
        private const string SZ_REG_IP_PORT_VALUE_NAME = "IpPort";
        private const string SZ_REG_SHARED_SECRET_VALUE_NAME = "SharedSecret";
        private const string SZ_REG_ITEM_X_VALUE_NAME = "x";
        private const string SZ_REG_ITEM_Y_VALUE_NAME = "y";
        private const string SZ_REG_HAVEBACKGROUNDIMAGE_VALUE_NAME = "HaveBackgroundImage";
        private const string SZ_REG_BACKGROUNDIMAGE_VALUE_NAME = "BackgroundImage";
        private const string SZ_REG_LASTVIEWMODE_VALUE_NAME = "LastViewMode";
        private const string SZ_REG_CRYPT_KEY_VALUE_NAME = "a";
        private const string SZ_REG_ENABLE_RENAMED_VALUE_NAME = "EnableImportRenaming";
        private const string SZ_REG_NR_URLBASE_VALUE_NAME = "NRURLBase";
        private const string SZ_REG_PROVIDER_URLBASE_VALUE_NAME = "URLBase";
        private const string SZ_REG_GALBEZO_GENERAL_PATH = @"SOFTWARE\GalbeZo\General";
        private const string SZ_REG_GALBEZO_PATH_VALUE_NAME = "Installation Path";
        private const string SZ_REG_GALBEZO_VERSION_VALUE_NAME = "version";

        /// <summary>
        /// Icon name or URI to its index in SmallImages, so that each image is added only once. The
        /// constructor fills it with the embedded images, and LoadIconFromURI adds downloaded ones.
        /// </summary>
        private Dictionary<string, int> IconUri2ImageIndex;
        public string _InstallPath;
        /// <summary>
        /// One-shot flag. When it is set, the next MMCSnapInHTMLLinkXO_UpdateLocalCopyOfXMLCE call
        /// clears it and returns without doing anything. NavigateWithoutUpdate sets it.
        /// </summary>
        private bool g_DoNotUpdate = false;

        /// <summary>
        /// _MMCSnapInHTMLLinkXO raises the page requests handled below, and _transferObj carries
        /// the selected server's and agent's XML to the pages. _WaitDlg is created by
        /// ShowWaitDialog and dropped by CloseWaitDialog.
        /// </summary>
        public Interop.MMCSnapInHTMLLink.MMCSnapInHTMLLinkXO _MMCSnapInHTMLLinkXO = null;
        public Interop.MmcTalkWithUrlView.IShare _transferObj = null;
        private Interop.NRMDlg.NRDlgX _WaitDlg = null;

        public EvdaNorNode CurrentScopePaneItem
        {
            get { return _currentScopeItem; }
            set { _currentScopeItem = value; }
        }
        public View CurrentView
        {
            get { return _currentview; }
            set { _currentview = value; }
        }

        /// <summary>
        /// Gets the snap-in ready before the console initializes it: the icons of the node types
        /// (keyed by the names GetIconFromSZType gives), the installation path (the snap-in's own
        /// folder when the product is not in the registry), the console settings and HTML
        /// providers of the registry (NRURLBASE defaults to the html folder of the installation),
        /// the XSL that turns a server's hierarchy into its first nodes, and the HTML link and
        /// transfer objects through which the pages of the views reach the snap-in.
        /// </summary>
        public CNDNSIMMC()
        {
            IconUri2ImageIndex = new Dictionary<string, int>();
            // Each image resource is added to SmallImages under its resource name. For example,
            // node type ula_node looks up mmc_ula_small here.
            foreach (System.Collections.DictionaryEntry icon in EvdaNor.Properties.Resources.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.InvariantCulture, true, true))
            {
                if (icon.Value is Image)
                    IconUri2ImageIndex[(string)icon.Key] = SmallImages.AddStrip((Image)icon.Value);
            }
            Microsoft.Win32.RegistryKey RegRoot = Microsoft.Win32.Registry.LocalMachine;
            if (EvdaNor.RegistryHelper.regDoes_Key_Exist(RegRoot, SZ_REG_GALBEZO_GENERAL_PATH))
            {
                _InstallPath = (string)EvdaNor.RegistryHelper.regQuery_A_Key(RegRoot, SZ_REG_GALBEZO_GENERAL_PATH, SZ_REG_GALBEZO_PATH_VALUE_NAME);
                m_Version = (string)EvdaNor.RegistryHelper.regQuery_A_Key(RegRoot, SZ_REG_GALBEZO_GENERAL_PATH, SZ_REG_GALBEZO_VERSION_VALUE_NAME);
            }
            // Covers both a missing registry key and an empty installation path value.
            if (string.IsNullOrEmpty(_InstallPath))
                _InstallPath = Path.GetDirectoryName(typeof(CNDNSIMMC).Assembly.Location);
            DoRegReadConsoleEnvironment();
            DoRegReadForHTMLProvider();
            EvdaNor.HTMLProvider nrUrlBase;
            // A registry value for NRURLBASE wins. Only a null value is replaced, with the html
            // subfolder of the install folder as a file URI ending in a separator so that relative
            // names resolve inside it.
            if (m_HTMLProviders.TryGetValue("NRURLBASE", out nrUrlBase) && nrUrlBase.Value == null)
                nrUrlBase.Value = new Uri(Path.Combine(_InstallPath, "html") + Path.DirectorySeparatorChar).ToString();
            // Needs the NRURLBASE entry that DoRegReadConsoleEnvironment adds; the indexer throws
            // when it is absent.
            m_NRURLBase = m_HTMLProviders["NRURLBASE"].Value;
            m_TheXSLHierarchy = new XmlDocument();
            // The stylesheet must exist in the install folder. Load throws otherwise, and the
            // snap-in object is not created.
            m_TheXSLHierarchy.Load(Path.Combine(_InstallPath, "nrhierarchy.xsl"));

            _transferObj = new Interop.MmcTalkWithUrlView.ShareClass();
            _MMCSnapInHTMLLinkXO = new Interop.MMCSnapInHTMLLink.MMCSnapInHTMLLinkXO();
            _MMCSnapInHTMLLinkXO.GetCurrentXPath += MMCSnapInHTMLLinkXO_GetCurrentXPath;
            _MMCSnapInHTMLLinkXO.GetLocalCopyOfXMLCE += MMCSnapInHTMLLinkXO_GetLocalCopyOfXMLCE;
            _MMCSnapInHTMLLinkXO.ControlOnXMLCE += MMCSnapInHTMLLinkXO_ControlOnXMLCE;
            _MMCSnapInHTMLLinkXO.ExecuteOnXMLCE += MMCSnapInHTMLLinkXO_ExecuteOnXMLCE;
            _MMCSnapInHTMLLinkXO.GetChildrenOfOneMMCPath += MMCSnapInHTMLLinkXO_GetChildrenOfOneMMCPath;
            _MMCSnapInHTMLLinkXO.GetCurrentInfos += MMCSnapInHTMLLinkXO_GetCurrentInfos;
            _MMCSnapInHTMLLinkXO.GetCurrentMMCPath += MMCSnapInHTMLLinkXO_GetCurrentMMCPath;
            _MMCSnapInHTMLLinkXO.GetRegisteredXMLCE += MMCSnapInHTMLLinkXO_GetRegisteredXMLCE;
            _MMCSnapInHTMLLinkXO.GetRegisteredXMLCS += MMCSnapInHTMLLinkXO_GetRegisteredXMLCS;
            _MMCSnapInHTMLLinkXO.GetStatusTextOfXMLCE += MMCSnapInHTMLLinkXO_GetStatusTextOfXMLCE;
            _MMCSnapInHTMLLinkXO.GetXSLHierarchyOfXMLCE += MMCSnapInHTMLLinkXO_GetXSLHierarchyOfXMLCE;
            _MMCSnapInHTMLLinkXO.Navigate += MMCSnapInHTMLLinkXO_Navigate;
            _MMCSnapInHTMLLinkXO.UpdateLocalCopyOfXMLCE += MMCSnapInHTMLLinkXO_UpdateLocalCopyOfXMLCE;
            _MMCSnapInHTMLLinkXO.UpdateXMLCE += MMCSnapInHTMLLinkXO_UpdateXMLCE;
            _MMCSnapInHTMLLinkXO.SetModifiedFlag += MMCSnapInHTMLLinkXO_SetModifiedFlag;
            _MMCSnapInHTMLLinkXO.UpdateXMLCSInfos += MMCSnapInHTMLLinkXO_UpdateXMLCSInfos;
            _MMCSnapInHTMLLinkXO.RestoreBackup += MMCSnapInHTMLLinkXO_RestoreBackup;
            _MMCSnapInHTMLLinkXO.CheckMonitoringCenterLicense += MMCSnapInHTMLLinkXO_CheckMonitoringCenterLicense;
            _MMCSnapInHTMLLinkXO.ShowWaitDialog += MMCSnapInHTMLLinkXO_ShowWaitDialog;
            _MMCSnapInHTMLLinkXO.CloseWaitDialog += MMCSnapInHTMLLinkXO_CloseWaitDialog;
            _MMCSnapInHTMLLinkXO.BackupCanBeRestored += MMCSnapInHTMLLinkXO_BackupCanBeRestored;
            // The ROT registration comes last, once every handler is attached. OnShutdown revokes
            // it.
            _MMCSnapInHTMLLinkXO.RegisterInROT();
        }

        /// <summary>
        /// Resolves a server. An empty KeyXMLCS falls back to the current node's server key and
        /// writes it back through ref, so the caller's later calls use the same key. A key of -1,
        /// an unknown key or no current node gives null. Example: KeyXMLCS "" with the current node
        /// on server A returns A's entry and sets KeyXMLCS to "A".
        /// </summary>
        EvdaNor.ConcentratorInfo GetXMLCS(ref string KeyXMLCS)
        {
            EvdaNor.ConcentratorInfo XMLCSR;
            string theConcentratorKeyXXX;

            if (KeyXMLCS == "")
            {
                if (CurrentScopePaneItem != null)
                {
                    theConcentratorKeyXXX = CurrentScopePaneItem.aConcentratorKey;
                    if (theConcentratorKeyXXX != "" && theConcentratorKeyXXX != "-1" && this._Concentrators.ContainsKey(theConcentratorKeyXXX))
                    {
                        KeyXMLCS = theConcentratorKeyXXX;
                        XMLCSR = _Concentrators[theConcentratorKeyXXX];
                        return XMLCSR;
                    }
                }
            }
            else
            {
                if (this._Concentrators.ContainsKey(KeyXMLCS))
                {
                    XMLCSR = _Concentrators[KeyXMLCS];
                    return XMLCSR;
                }
            }
            return null;

        }


        protected override void OnInitialize()
        {
            // BuildTree must run before AddNode, which reads the top node from m_GeneralTreeXML.
            // No servers are loaded at this point, so only the top node's attributes are applied.
            base.OnInitialize();
            BuildTree();
            XmlNode root = m_GeneralTreeXML.SelectSingleNode("/galbezo/node");
            base.RootNode = new EvdaNorNode();
            // A null parent makes AddNode fill in the existing root node instead of adding a
            // child.
            AddNode(root, null);
        }

        /// <summary>
        /// OK with m_Retry 0 marks the login as failed, and OK otherwise marks it as done. In both
        /// cases m_CryptKey is taken from the dialog. Cancel with m_Retry 0 also marks it failed;
        /// any cancel returns false. After a failure, later calls return false without showing the
        /// dialog.
        /// </summary>
        public bool EnsureLoggedOn()
        {
            if (!this._bLogged && !this._bLoginFailed)
            {
                EvdaNor.LoginDlg dlg = new EvdaNor.LoginDlg();
                dlg.FirstRun();
                if (this.Console.ShowDialog(dlg) == System.Windows.Forms.DialogResult.OK)
                {
                    if (dlg.m_Retry == 0)
                    {
                        this._bLoginFailed = true;
                    }
                    else
                    {
                        this._bLogged = true;
                    }
                    m_CryptKey = dlg.m_CryptKey;
                }
                else
                {
                    if (dlg.m_Retry == 0)
                    {
                        this._bLoginFailed = true;
                    }
                    return false;
                }
            }
            return this._bLogged;
        }

        /// <summary>
        /// Expanding the root reloads the server list from the registry. Expanding a server node
        /// fetches that server's agents. Both then rebuild the XML and diff it into the scope tree.
        /// Other node types do nothing.
        /// </summary>
        public void ScopeItems_Expand(ScopeNode aScopeItem)
        {
            if (!EnsureLoggedOn()) return;

            if (aScopeItem.Parent == null)
            {
                //Top Node Expanded
                DoRegReadForConcentrators();

                // The copy is taken before BuildTree replaces m_GeneralTreeXML, so the diff can
                // compare old with new.
                XmlDocument oldGeneralTree = new XmlDocument();
                oldGeneralTree.LoadXml(m_GeneralTreeXML.OuterXml);

                BuildTree();

                XmlNode oldGeneralTreeNode = oldGeneralTree.SelectSingleNode("galbezo");
                XmlNode newGeneralTreeNode = m_GeneralTreeXML.SelectSingleNode("galbezo");
                CompareAndUpdateMMCTree(oldGeneralTreeNode, newGeneralTreeNode, "");
                return;
            }

            if (aScopeItem == null) return;
            if (!(aScopeItem is EvdaNorNode)) return; // Shouldn't ever happen
            if (((EvdaNorNode)aScopeItem).aType != SZ_ULA_NODE) return;

            EvdaNorNode aULANode = (EvdaNorNode)aScopeItem;

            // Contacts the server. If the connection fails, a message is shown and the agent set
            // is left as it was, so the rebuild below finds nothing new for this server.
            LoadXMLFromConcentrator(aULANode.aConcentratorKey);

            XmlDocument oldGeneralTree2 = new XmlDocument();
            oldGeneralTree2.LoadXml(m_GeneralTreeXML.OuterXml);

            BuildTree();

            XmlNode oldGeneralTreeNode2 = oldGeneralTree2.SelectSingleNode("galbezo");
            XmlNode newGeneralTreeNode2 = m_GeneralTreeXML.SelectSingleNode("galbezo");
            CompareAndUpdateMMCTree(oldGeneralTreeNode2, newGeneralTreeNode2, "");
            return;
        }

        /// <summary>
        /// akey holds the small key/xpath/mmcpath XML that AddScopeItem writes, and this returns
        /// its xpath text. Any failure, such as the root node having no akey, leaves ret empty.
        /// </summary>
        public void MMCSnapInHTMLLinkXO_GetCurrentXPath(ref string ret)
        {
            ret = "";
            try
            {
                if (CurrentScopePaneItem != null)
                {
                    string keyofthenode = CurrentScopePaneItem.akey;
                    XmlDocument nodeinfos = new XmlDocument();
                    nodeinfos.LoadXml(keyofthenode);
                    ret = nodeinfos.SelectSingleNode("//xpath").InnerText;
                    nodeinfos = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the agent's stored XML without contacting the server. Empty keys are filled in
        /// from the current node by GetXMLCS and GetXMLCE. An unknown key makes the indexer throw,
        /// and the message goes to SetLastError with code 0.
        /// </summary>
        public void MMCSnapInHTMLLinkXO_GetLocalCopyOfXMLCE(string KeyXMLCS, string KeyXMLCE, ref string ret)
        {
            // Ensure Concentrator
            try
            {
                EvdaNor.ConcentratorInfo theConcentrator = GetXMLCS(ref KeyXMLCS);
                if (theConcentrator != null)
                {
                    // Ensure Client
                    GetXMLCE(KeyXMLCS, ref KeyXMLCE);
                }
                ret = this._Concentrators[KeyXMLCS].Subscribers[KeyXMLCE].XMLConf;
            }
            catch (System.Exception e)
            {
                _MMCSnapInHTMLLinkXO.SetLastError(e.Message, 0);
            }
        }

        /// <summary>
        /// Sends Action to the agent through the server's client after connecting. A failed
        /// connection reports the status text, with the status value as the error code. A missing
        /// server returns with ret untouched, and exceptions are ignored.
        /// </summary>
        void MMCSnapInHTMLLinkXO_ControlOnXMLCE(string KeyXMLCS, string KeyXMLCE, int Action, ref int ret)
        {
            // Ensure Concentrator
            try
            {
                EvdaNor.ConcentratorInfo theConcentrator = GetXMLCS(ref KeyXMLCS);
                if (theConcentrator == null) return;
                int ConnectStatus = theConcentrator.ConnectUsingInternalValues();
                if (ConnectStatus == 0)
                {
                    // Ensure Client
                    GetXMLCE(KeyXMLCS, ref KeyXMLCE);
                    ret = theConcentrator.XMLConfClient.ControlID(KeyXMLCE, Action);
                }
                else
                {
                    _MMCSnapInHTMLLinkXO.SetLastError(theConcentrator.GetBlablaForConnectionStatus(), ConnectStatus);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same flow as the control handler, but passes a command string and returns the agent's
        /// reply. Exceptions are reported with code 3.
        /// </summary>
        void MMCSnapInHTMLLinkXO_ExecuteOnXMLCE(string KeyXMLCS, string KeyXMLCE, string cmd, ref string ret)
        {
            // Ensure Concentrator
            try
            {
                EvdaNor.ConcentratorInfo theConcentrator = GetXMLCS(ref KeyXMLCS);
                if (theConcentrator == null) return;
                int ConnectStatus = theConcentrator.ConnectUsingInternalValues();
                if (ConnectStatus == 0)
                {
                    // Ensure Client
                    GetXMLCE(KeyXMLCS, ref KeyXMLCE);
                    ret = theConcentrator.XMLConfClient.ExecuteID(KeyXMLCE, cmd);
                }
                else
                {
                    _MMCSnapInHTMLLinkXO.SetLastError(theConcentrator.GetBlablaForConnectionStatus(), ConnectStatus);
                }
            }
            catch (System.Exception e)
            {
                _MMCSnapInHTMLLinkXO.SetLastError(e.Message, 3);
            }
        }

        /// <summary>
        /// Lists the direct children of mmcPath by scanning every node for that parent path. Each
        /// child's display name is the text after the last slash of its path: for a path ending in
        /// /Backups it is Backups.
        /// </summary>
        void MMCSnapInHTMLLinkXO_GetChildrenOfOneMMCPath(string mmcPath, ref string ret)
        {
            try
            {
                string result = "";
                result += "<nodes>";
                foreach (EvdaNorNode someNodes in ((EvdaNorNode)this.RootNode).getAllsNode())
                {
                    if (someNodes.aParentPath == mmcPath)
                    {
                        result += "<node>";
                        result += "<parameters>";
                        result += "<parameter name=\"mmcpath \">" + someNodes.aPath + "</parameter>";
                        result += "<parameter name=\"nodetype\">" + someNodes.aType + "</parameter>";
                        result += "<parameter name=\"key\">" + someNodes.akey + "</parameter>";
                        // Extract The diplayname from the path
                        string path = someNodes.aPath;
                        int index = path.LastIndexOf("/");
                        string diplayname = path.Substring(index + 1);
                        result += "<parameter name=\"displayname\">" + diplayname + "</parameter>";
                        result += "</parameters>";
                        result += "</node>";
                    }
                }
                result += "</nodes>";
                ret = result;
            }
            catch
            {
            }
        }

        void MMCSnapInHTMLLinkXO_GetCurrentInfos(ref string ret)
        {
            // ret keeps whatever the caller passed when there is no current node.
            if (CurrentScopePaneItem != null)
            {
                ret = CurrentScopePaneItem.akey;
            }
        }

        void MMCSnapInHTMLLinkXO_GetCurrentMMCPath(ref string ret)
        {
            ret = "";
            if (CurrentScopePaneItem != null)
            {
                ret = CurrentScopePaneItem.aPath;
            }
        }


        /// <summary>
        /// Resolves an agent of a server. The server comes from GetXMLCS with its own fallback. An
        /// empty KeyXMLCE takes the current node's agent key and writes it back, but only when that
        /// agent belongs to the resolved server. Returns null for -1, for unknown keys or for an
        /// unknown server.
        /// </summary>
        EvdaNor.AgentInfo GetXMLCE(string KeyXMLCS, ref string KeyXMLCE)
        {
            string theAgentKeyXXX;
            EvdaNor.ConcentratorInfo theConcentrator = GetXMLCS(ref KeyXMLCS);
            if (theConcentrator == null)
            {
                return null;
            }
            if (KeyXMLCE == "")
            {
                if (CurrentScopePaneItem != null)
                {
                    theAgentKeyXXX = CurrentScopePaneItem.aAgentKey;
                    if (theAgentKeyXXX != "" && theAgentKeyXXX != "-1" && theConcentrator.Subscribers.ContainsKey(theAgentKeyXXX))
                    {
                        KeyXMLCE = theAgentKeyXXX;
                        return theConcentrator.Subscribers[theAgentKeyXXX];
                    }
                }
            }
            else
            {
                if (theConcentrator.Subscribers.ContainsKey(KeyXMLCE))
                {
                    return theConcentrator.Subscribers[KeyXMLCE];
                }
            }
            return null;
        }

        void MMCSnapInHTMLLinkXO_GetRegisteredXMLCE(string KeyXMLCS, ref string ret)
        {
            // With ret empty on entry, this fills ret with the current node's agent key. The
            // AgentInfo result is discarded.
            GetXMLCE(KeyXMLCS, ref ret);
        }

        void MMCSnapInHTMLLinkXO_GetRegisteredXMLCS(ref string ret)
        {
            // With ret empty on entry, this fills ret with the current node's server key.
            GetXMLCS(ref ret);
        }

        /// <summary>
        /// Connects, then reads the text through the client's indexer, keyed by agent id. Failures
        /// other than the connection status are ignored.
        /// </summary>
        void MMCSnapInHTMLLinkXO_GetStatusTextOfXMLCE(string KeyXMLCS, string KeyXMLCE, ref string ret)
        {
            try
            {
                EvdaNor.ConcentratorInfo theConcentrator = GetXMLCS(ref KeyXMLCS);
                if (theConcentrator == null)
                {
                    return;
                }
                int ConnectStatus = theConcentrator.ConnectUsingInternalValues();
                if (ConnectStatus == 0)
                {
                    // Ensure Client
                    GetXMLCE(KeyXMLCS, ref KeyXMLCE);
                    ret = theConcentrator.XMLConfClient[KeyXMLCE];
                }
                else
                {
                    _MMCSnapInHTMLLinkXO.SetLastError(theConcentrator.GetBlablaForConnectionStatus(), ConnectStatus);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the agent's stored XSL hierarchy without contacting the server. ret is unchanged
        /// when the server is unknown.
        /// </summary>
        void MMCSnapInHTMLLinkXO_GetXSLHierarchyOfXMLCE(string KeyXMLCS, string KeyXMLCE, ref string ret)
        {
            // Ensure Concentrator
            try
            {
                EvdaNor.ConcentratorInfo theConcentrator = GetXMLCS(ref KeyXMLCS);
                if (theConcentrator != null)
                {
                    // Ensure Client
                    GetXMLCE(KeyXMLCS, ref KeyXMLCE);
                    ret = this._Concentrators[KeyXMLCS].Subscribers[KeyXMLCE].XSLHierarchy;
                }
            }
            catch (System.Exception e)
            {
                _MMCSnapInHTMLLinkXO.SetLastError(e.Message, 0);
            }
        }

        void Navigate(string mmcPath, string anchor, int bAbsolute)
        {
            try
            {
                // Relative
                string myMMCPath = mmcPath;
                // A relative path (bAbsolute 0) is appended to the parent path of the first node
                // carrying the current server and agent keys. For example, that node at
                // AlreTia/A/Agents/X and mmcPath Y give AlreTia/A/Agents/Y. With no agent on the
                // current node, the path is used as given.
                if (bAbsolute == 0 && CurrentScopePaneItem != null)
                {
                    string theConcentratorKeyXXXX =
                        CurrentScopePaneItem.aConcentratorKey;
                    string theAgentKeyXXXX =
                        CurrentScopePaneItem.aAgentKey;
                    if ((theConcentratorKeyXXXX != "" && theConcentratorKeyXXXX != "-1") &&
                        this._Concentrators.ContainsKey(theConcentratorKeyXXXX))
                    {
                        if ((theAgentKeyXXXX != "" && theAgentKeyXXXX != "-1") &&
                            this._Concentrators[theConcentratorKeyXXXX].Subscribers.ContainsKey(theAgentKeyXXXX))
                        {
                            // Path from Top to Parent of Agent
                            // plus relative path
                            myMMCPath = MMCPathFromTopToParentOfAgent(
                                theConcentratorKeyXXXX,
                                theAgentKeyXXXX)
                                + "/" + myMMCPath;
                        }
                    }
                }
                NavigateToNode(myMMCPath, anchor);
            }
            catch (System.Exception e)
            {
                _MMCSnapInHTMLLinkXO.SetLastError(e.Message, 0);
            }
        }

        void MMCSnapInHTMLLinkXO_Navigate(string mmcPath, string anchor, int bAbsolute)
        {
            try
            {
                // An empty path with one of these anchors is a command from the server page:
                // reload, apply the edited settings, or back up. Any other anchor goes on to
                // navigation with an empty path.
                if (mmcPath == "")
                {
                    switch (anchor)
                    {
                        case "xmlcs_reload":
                            OnUserReload_XmlCS();
                            return;
                        case "xmlcs_update":
                            OnUserChangeXMLCSSettings();
                            return;
                        case "xmlcs_backup":
                            OnUserBackupXMLCS();
                            return;
                        default:
                            break;
                    }
                }

                // When the target is already selected, selection first moves to the root node.
                // The later selection of the same path is then a real change of selection.
                if (CurrentScopePaneItem != null && CurrentScopePaneItem.aPath == mmcPath)
                {

                    this.CurrentView.SelectScopeNode(RootNode);
                }

                // Relative
                string myMMCPath = mmcPath;
                // Same relative-path rule as in Navigate: the path is appended to the parent path
                // of the node carrying the current agent.
                if (bAbsolute == 0 && CurrentScopePaneItem != null)
                {
                    string theConcentratorKeyXXXX =
                        CurrentScopePaneItem.aConcentratorKey;
                    string theAgentKeyXXXX =
                        CurrentScopePaneItem.aAgentKey;
                    if ((theConcentratorKeyXXXX != "" && theConcentratorKeyXXXX != "-1") &&
                        this._Concentrators.ContainsKey(theConcentratorKeyXXXX))
                    {
                        if ((theAgentKeyXXXX != "" && theAgentKeyXXXX != "-1") &&
                            this._Concentrators[theConcentratorKeyXXXX].Subscribers.ContainsKey(theAgentKeyXXXX))
                        {
                            // Path from Top to Parent of Agent
                            // plus relative path
                            myMMCPath = MMCPathFromTopToParentOfAgent(
                                theConcentratorKeyXXXX,
                                theAgentKeyXXXX);
                            myMMCPath += "/" + mmcPath;
                        }
                    }
                }
                NavigateToNode(myMMCPath, anchor);
            }
            catch (System.Exception e)
            {
                _MMCSnapInHTMLLinkXO.SetLastError(e.Message, 0);
            }
        }

        void MMCSnapInHTMLLinkXO_UpdateLocalCopyOfXMLCE(string KeyXMLCS, string KeyXMLCE, string XMLDataForUpdate)
        {
            // Consumes the flag set by NavigateWithoutUpdate, so exactly one update is skipped.
            if (g_DoNotUpdate)
            {
                g_DoNotUpdate = false;
                return;
            }
            // Ensure Concentrator
            try
            {
                // Replaces the agent's stored XML and rebuilds the tree, so nodes derived from
                // that XML appear or disappear at once. Nothing is sent to the server here. The
                // change reaches the server through MMCSnapInHTMLLinkXO_UpdateXMLCE, or at
                // shutdown if the agent is flagged as modified.
                EvdaNor.ConcentratorInfo theConcentrator = GetXMLCS(ref KeyXMLCS);
                if (theConcentrator == null)
                {
                    return;
                }
                XmlDocument oldGeneralTree = new XmlDocument();
                GetXMLCE(KeyXMLCS, ref KeyXMLCE);
                // Direct indexing: an unknown agent key throws, which is reported with code 0.
                this._Concentrators[KeyXMLCS].Subscribers[KeyXMLCE].XMLConf = XMLDataForUpdate;
                oldGeneralTree.LoadXml(m_GeneralTreeXML.OuterXml);
                BuildTree();
                XmlNode oldGeneralTreeNode = oldGeneralTree.SelectSingleNode("galbezo");
                XmlNode newGeneralTreeNode = m_GeneralTreeXML.SelectSingleNode("galbezo");
                CompareAndUpdateMMCTree(oldGeneralTreeNode, newGeneralTreeNode, "");
            }
            catch (System.Exception e)
            {
                _MMCSnapInHTMLLinkXO.SetLastError(e.Message, 0);
            }
        }

        void MMCSnapInHTMLLinkXO_UpdateXMLCE(string KeyXMLCS, string KeyXMLCE, string XMLDataForUpdate)
        {
            // Ensure Concentrator
            try
            {
                // Pushes the new XML for an agent to the server, then clears the agent's modified
                // flag and the star that SetModifiedFlag added. The stored local copy is not
                // changed here.
                ShowWaitDialog("nrapplyingbox.htm");
                EvdaNor.ConcentratorInfo theConcentrator = GetXMLCS(ref KeyXMLCS);
                if (theConcentrator == null)
                {
                    return;
                }
                int ConnectStatus = theConcentrator.ConnectUsingInternalValues();
                if (ConnectStatus == 0)
                {
                    // Ensure Client
                    GetXMLCE(KeyXMLCS, ref KeyXMLCE);
                    theConcentrator.XMLConfClient.PutXMLConfID(KeyXMLCE, XMLDataForUpdate);
                }
                else
                {
                    _MMCSnapInHTMLLinkXO.SetLastError(theConcentrator.GetBlablaForConnectionStatus(), ConnectStatus);
                    CloseWaitDialog();
                    return;
                }
                // Reset Modified Flag
                theConcentrator.Subscribers[KeyXMLCE].modified = false;
                foreach (EvdaNorNode aNode in ((EvdaNorNode)RootNode).getAllsNode())
                {
                    if (aNode.aConcentratorKey == KeyXMLCS &&
                        aNode.aAgentKey == KeyXMLCE)
                    {
                        // Only the first node with this server and agent pair loses its star,
                        // which is the same node SetModifiedFlag starred.
                        aNode.DisplayName = aNode.displayname;
                        break;
                    }
                }
                CloseWaitDialog();
            }
            catch (System.Exception e)
            {
                CloseWaitDialog();
                _MMCSnapInHTMLLinkXO.SetLastError(e.Message, 0);
            }
        }

        void MMCSnapInHTMLLinkXO_SetModifiedFlag(string KeyXMLCS, string KeyXMLCE)
        {
            try
            {
                // Appends * to the display name of the first node with this server and agent. It
                // then sets modified on the agent whose ID matches, within the server whose Name
                // equals KeyXMLCS. OnShutdown offers to save only agents that carry that flag.
                foreach (EvdaNorNode aNode in ((EvdaNorNode)RootNode).getAllsNode())
                {
                    if (aNode.aConcentratorKey == KeyXMLCS &&
                        aNode.aAgentKey == KeyXMLCE)
                    {
                        aNode.DisplayName = aNode.displayname + "*";
                        foreach (KeyValuePair<string, EvdaNor.ConcentratorInfo> aConcentrator in _Concentrators)
                        {
                            if (KeyXMLCS == aConcentrator.Value.Name)
                            {
                                foreach (KeyValuePair<string, EvdaNor.AgentInfo> anAgent in aConcentrator.Value.Subscribers)
                                {
                                    if (anAgent.Value.ID == KeyXMLCE)
                                    {
                                        anAgent.Value.modified = true;
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                        break;
                    }
                }
            }
            catch (System.Exception e)
            {
                _MMCSnapInHTMLLinkXO.SetLastError(e.Message, 0);
            }
        }

        /// <summary>
        /// Replaces a server with the settings in XMLInfos, fetches its agents again and rebuilds
        /// the tree.
        /// </summary>
        void MMCSnapInHTMLLinkXO_UpdateXMLCSInfos(string KeyXMLCS, string XMLInfos)
        {
            try
            {
                XmlDocument xmlinfoh = new XmlDocument();
                EvdaNor.ConcentratorInfo theConcentrator = GetXMLCS(ref KeyXMLCS);
                if (theConcentrator == null)
                {
                    return;
                }
                XmlCSInfo xmlcsinfo = new XmlCSInfo();
                xmlcsinfo.ReadFromXmlString(XMLInfos);
                // The old entry and its registry key are removed after the new info is parsed.
                // This lets a renamed server be re-added under its new name.
                this._Concentrators.Remove(KeyXMLCS);
                this.DoRegDeleteOneConcentrator(KeyXMLCS);
                string Name = xmlcsinfo.Name;
                string IP = xmlcsinfo.IP;
                int Port = xmlcsinfo.Port;
                string SS = xmlcsinfo.SS;
                // x and y are set to 50 and 100 here, not taken from XMLInfos. Subscribers starts
                // as the empty set from the constructor.
                this._Concentrators.Add(Name, new EvdaNor.ConcentratorInfo() { IP = IP, Port = Port, SS = SS, Name = Name, x = 50, y = 100 });
                LoadXMLFromConcentrator(Name);
                // m_GeneralTreeXML still shows the server under its old name, so when the name
                // changed the diff removes the old node and adds the new one.
                xmlinfoh.LoadXml(m_GeneralTreeXML.OuterXml);
                BuildTree();
                XmlNode xmlinfoht = xmlinfoh.SelectSingleNode("galbezo");
                XmlNode treenode = m_GeneralTreeXML.SelectSingleNode("galbezo");
                CompareAndUpdateMMCTree(xmlinfoht, treenode, "");
            }
            catch (System.Exception e)
            {
                _MMCSnapInHTMLLinkXO.SetLastError(e.Message, 0);
            }
        }

        void MMCSnapInHTMLLinkXO_RestoreBackup(string KeyXMLCS, string BackupName)
        {
            try
            {
                // Exceptions from RestoreBackup reach the page through SetLastError with code 0.
                RestoreBackup(KeyXMLCS, BackupName);
            }
            catch (System.Exception e)
            {
                _MMCSnapInHTMLLinkXO.SetLastError(e.Message, 0);
            }
        }

        void MMCSnapInHTMLLinkXO_CheckMonitoringCenterLicense(string Key, out bool ret)
        {
            // True only when the server answers the license query as
            // CheckMCLicenseForOneConcentrator expects. Any failure gives false.
            ret = CheckMCLicenseForOneConcentrator(Key);
        }

        void MMCSnapInHTMLLinkXO_ShowWaitDialog(string page)
        {
            ShowWaitDialog(page);
        }

        void MMCSnapInHTMLLinkXO_CloseWaitDialog()
        {
            CloseWaitDialog();
        }

        void MMCSnapInHTMLLinkXO_BackupCanBeRestored(string CSkey, string BackupName, out bool ret)
        {
            ret = BackupCanBeRestoredEx(CSkey, BackupName);
        }

        /// <summary>
        /// Returns the whole text of the file, or an empty string after showing the error.
        /// </summary>
        string Read_Files(string afile)
        {
            StreamReader reader;
            try
            {
                reader = File.OpenText(afile);
                return reader.ReadToEnd();
            }
            catch (Exception e)
            {
                DisplayError("Read_Files", e);
            }
            return "";
        }

        /// <summary>
        /// Takes the path of the first node carrying both keys and drops its last segment:
        /// AlreTia/A/Agents/X gives AlreTia/A/Agents. No match, or a path with no slash after its
        /// first character, gives an empty string.
        /// </summary>
        string MMCPathFromTopToParentOfAgent(string aConcentrator, string aAgent)
        {
            try
            {
                // Concentrator Node
                string path = "";

                // Agent Node
                foreach (EvdaNorNode aNode in ((EvdaNorNode)this.RootNode).getAllsNode())
                {
                    if (aNode.aConcentratorKey == aConcentrator && aNode.aAgentKey == aAgent)
                    {
                        path = aNode.aPath;
                        break;
                    }
                }
                if (path != "")
                {
                    int index = path.LastIndexOf("/");
                    if (index > 0)
                        return path.Substring(0, index);
                }
            }
            catch (System.Exception e)
            {
                DisplayError("MMCPathFromTopToParentOfAgent", e);
            }
            return "";
        }

        /// <summary>
        /// Fetches the current node's server again, rebuilds the tree and removes the modified star
        /// from every node of that server. ReloadXMLFromConcentrator replaces the whole agent set,
        /// so local edits and modified flags are dropped with the old agents.
        /// </summary>
        void OnUserReload_XmlCS()
        {
            if (CurrentScopePaneItem == null)
            {
                return;
            }
            string kk = CurrentScopePaneItem.aConcentratorKey;
            ReloadXMLFromConcentrator(kk);
            XmlDocument oldGeneralTree = new XmlDocument();
            oldGeneralTree.LoadXml(m_GeneralTreeXML.OuterXml);
            BuildTree();
            XmlNode oldGeneralTreeNode = oldGeneralTree.SelectSingleNode("galbezo");
            XmlNode newGeneralTreeNode = m_GeneralTreeXML.SelectSingleNode("galbezo");
            CompareAndUpdateMMCTree(oldGeneralTreeNode, newGeneralTreeNode, "");
            foreach (EvdaNorNode aNode in ((EvdaNorNode)RootNode).getAllsNode())
            {
                if (aNode.aConcentratorKey == kk)
                {
                    aNode.DisplayName = aNode.displayname;
                }
            }
        }

        /// <summary>
        /// Applies the settings that the server page left in _transferObj.ULAXML to the current
        /// node's server. The entry is added again under the new Name with the parsed x and y, its
        /// agents are fetched and the tree is diffed. The new values reach the registry at shutdown
        /// through doRegWriteForConcentrators.
        /// </summary>
        void OnUserChangeXMLCSSettings()
        {
            SetMouseCursor(System.Windows.Forms.Cursors.Default);
            ShowWaitDialog("nrreconnectingbox.htm");
            if (CurrentScopePaneItem != null)
            {
                string kk = CurrentScopePaneItem.aConcentratorKey;
                if (kk != "" && kk != "-1")
                {
                    EvdaNor.ConcentratorInfo theConcentrator;
                    if (this._Concentrators.TryGetValue(kk, out theConcentrator))
                    {
                        XmlCSInfo xmlcsinfo = new XmlCSInfo();
                        xmlcsinfo.ReadFromXmlString(_transferObj.ULAXML);
                        // The entry is removed before it is added again, so an unchanged name can
                        // go back under the same key.
                        this._Concentrators.Remove(kk);
                        // The registry subkey is deleted only when the name changed; otherwise it
                        // is overwritten at shutdown.
                        if (kk != xmlcsinfo.Name)
                            this.DoRegDeleteOneConcentrator(kk);
                        string Name = xmlcsinfo.Name;
                        string IP = xmlcsinfo.IP;
                        int Port = xmlcsinfo.Port;
                        string SS = xmlcsinfo.SS;
                        int x = xmlcsinfo.x;
                        int y = xmlcsinfo.y;
                        // Null Subscribers keeps the empty set, so the old entry's agents are
                        // dropped and fetched again below.
                        this._Concentrators.Add("", null, IP, Port, SS, Name, x, y, Name);
                        LoadXMLFromConcentrator(Name);
                        XmlDocument oldGeneralTree = new XmlDocument();
                        oldGeneralTree.LoadXml(m_GeneralTreeXML.OuterXml);
                        BuildTree();
                        XmlNode oldGeneralTreeNode = oldGeneralTree.SelectSingleNode("galbezo");
                        XmlNode newGeneralTreeNode = m_GeneralTreeXML.SelectSingleNode("galbezo");
                        CompareAndUpdateMMCTree(oldGeneralTreeNode, newGeneralTreeNode, "");
                    }
                }
            }
            CloseWaitDialog();
            SetMouseCursor(System.Windows.Forms.Cursors.Default);
        }

        public void OnUserBackupXMLCS()
        {
            if (CurrentScopePaneItem == null)
                return;

            string KeyXMLCS = CurrentScopePaneItem.aConcentratorKey;
            BackupConcentrator(KeyXMLCS);
        }

        /// <summary>
        /// Writes the filter of the current node, its rules, and the parsers, tasks and WMI
        /// consumers tied to it into a new nrexport file. The returned filter key drives the
        /// selection: parsers whose format equals it and tasks whose target equals it are copied.
        /// Save comes last, so on any exception no file is written and a message is shown.
        /// </summary>
        public void OnUserExportFilter()
        {
            try
            {
                string EXPORTXMLTEMPLATE = GenerateExportXML();
                string strPathTarget;
                EvdaNorNode theNode;
                EvdaNor.ConcentratorInfo theConcentrator;
                XmlDocument xmlDoc = new XmlDocument();

                EvdaNorNode theScopeItem = CurrentScopePaneItem;
                string theAskedPath;
                theAskedPath = AskForExportedFilePath();
                if (theAskedPath == "")
                {
                    return;
                }
                xmlDoc.LoadXml(EXPORTXMLTEMPLATE);

                theNode = theScopeItem;
                theConcentrator = this._Concentrators[theScopeItem.aConcentratorKey];
                // strPathTarget chooses the source: a value starting with /document/backups makes
                // both helpers read the backup agent's XML instead of the live agents.
                strPathTarget = theNode.GetXpathFromKey();

                // Filter and left side filter
                string strTargetDevice;
                strTargetDevice = AddFilterToExportFile(ref xmlDoc, ref theConcentrator, strPathTarget);


                // Parsers
                string strParserFilter;
                strParserFilter = "/document/dsns/dsn[specificcomponentxmlstream/document/parserconfig/format='" + strTargetDevice + "']";

                // Both parser agents use the same filter. AddItemsToExportFile writes a section
                // only when items match.
                AddItemsToExportFile(ref xmlDoc, ref theConcentrator, "{58A30EDF-5342-4733-912A-E1A09A25ACA0}", strParserFilter, "parsers", strPathTarget);
                AddItemsToExportFile(ref xmlDoc, ref theConcentrator, "{ED764187-0C1F-11D7-8B6A-0050BA0D4458}", strParserFilter, "parsers", strPathTarget);

                //Tasks
                if (theConcentrator.Subscribers.ContainsKey("{E19E1ACF-3CFC-4BAA-84DD-3FE895AEED13}"))
                {
                    AddItemsToExportFile(ref xmlDoc, ref theConcentrator, "{E19E1ACF-3CFC-4BAA-84DD-3FE895AEED13}", "/document/tasks/task[target='" + strTargetDevice + "']", "tasks", strPathTarget);
                }

                // "Consumers" (only for local and remote WMI
                if ((theConcentrator.Subscribers.ContainsKey("{E1110A73-E65E-11D6-8B48-0050BA0D4458}")) && (strTargetDevice == "Microsoft WMI"))
                {
                    AddItemsToExportFile(ref xmlDoc, ref theConcentrator, "{E1110A73-E65E-11D6-8B48-0050BA0D4458}", "/document/consumers/consumer[benabled='1']", "consumers", strPathTarget);

                    AddItemsToExportFile(ref xmlDoc, ref theConcentrator, "{AD232B9F-38A8-4E1C-9246-DB5AACEA84E1}", "/document/consumers/consumer[<BACKUP_PATH>/document/computerlists/computerlist[benabled='1']/activeconsumers/consumer=name]", "consumers", strPathTarget);
                }

                xmlDoc.Save(theAskedPath);
                ConsoleMsgBox("The filter and parsers have been successfully exported.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, "AlreTia QUAVEVIO");
            }
            catch (System.Exception e)
            {
                string strShowMesg = e.Message;
                ConsoleMsgBox("Error exporting filter " + strShowMesg, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, "AlreTia QUAVEVIO");

            }

        }


        private string GenerateExportXML()
        {
            // Empty export skeleton. Its section names must match the strItemType values passed to
            // AddItemsToExportFile.
            return "<?xml version=\"1.0\"?><nrexport><filters/><parsers/><tasks/><consumers/></nrexport>";
        }

        private string AddFilterToExportFile(ref XmlDocument xmlDoc, ref EvdaNor.ConcentratorInfo oConcentratorInfo, string strXPath)
        {
            // Copies the filter node at strXPath and the rulesgroups with the same key into a new
            // filter element, and returns the filter key. The first 17 characters of strXPath
            // choose the agent: /document/backups reads the backup agent, anything else the agent
            // CeidToAgentName calls ULA filter. A path shorter than 17 characters makes Substring
            // throw.
            XmlDocument oULAInfo = new XmlDocument();
            string strFilterCEID;
            string strFilterKey;

            //Determine the agent the filter belongs to depending on the XPATH
            if (strXPath.Substring(0, 17) == "/document/backups")
            {
                strFilterCEID = "{40DC7637-31F1-46D9-B343-1A4657B9952B}";
            }
            else
            {
                strFilterCEID = "{9625F762-C4E4-11D6-852D-00C04F6199CF}";
            }

            // And open the right one...
            oULAInfo.LoadXml(oConcentratorInfo.Subscribers[strFilterCEID].XMLConf);

            // Select the node corresponding to this XPath
            XmlNode xmlFilterXML = oULAInfo.SelectSingleNode(strXPath);
            strFilterKey = xmlFilterXML.SelectSingleNode("@key").InnerText;
            // Select left-side rules
            XmlNode xmlRules = xmlFilterXML.SelectSingleNode("../../rules/rulesgroups[@key='" + strFilterKey + "']");

            XmlNode xmlRootFilters = xmlDoc.SelectSingleNode("/nrexport/filters");
            XmlNode xmlFilter = xmlDoc.CreateElement("filter");
            xmlFilter.AppendChild(xmlDoc.ImportNode(xmlFilterXML, true));
            xmlFilter.AppendChild(xmlDoc.ImportNode(xmlRules, true));
            xmlRootFilters.AppendChild(xmlFilter);
            return strFilterKey;
        }

        private void AddItemsToExportFile(ref XmlDocument xmlDoc, ref EvdaNor.ConcentratorInfo oConcentratorInfo, string strCEID, string strBaseXPath, string strItemType, string strBckPath)
        {
            // Selects items from one agent's XML and appends them under a section named after the
            // agent id, with the braces dropped and _ in front: {AB-CD} becomes _AB-CD.
            // ImportItemsFromFile turns this name back into the id.
            bool bIsBackup = false;
            if (strBckPath.Substring(0, 17) == "/document/backups")
            {
                bIsBackup = true;
            }

            // Open the right CE
            XmlDocument oCEInfo = new XmlDocument();
            if (bIsBackup)
            {
                oCEInfo.LoadXml(oConcentratorInfo.Subscribers["{40DC7637-31F1-46D9-B343-1A4657B9952B}"].XMLConf);
            }
            else
            {
                oCEInfo.LoadXml(oConcentratorInfo.Subscribers[strCEID].XMLConf);
            }

            // Get left-side filter for this CE
            string strModifiedXPath = "";
            if (bIsBackup)
            {
                // Inside a backup, the query climbs five levels from the backup path and enters
                // the agent's part, named by CeidToBackupName.
                strModifiedXPath = strBckPath + "/../../../../../" + CeidToBackupName(strCEID);
            }
            // Outside a backup the prefix is empty, so this is strBaseXPath with <BACKUP_PATH>
            // removed. Inside one, the prefix goes both in front and in place of <BACKUP_PATH>.
            strModifiedXPath = strModifiedXPath + strBaseXPath.Replace("<BACKUP_PATH>", strModifiedXPath);

            // Get all of the items and copy them
            XmlNodeList xmlItems = oCEInfo.SelectNodes(strModifiedXPath);

            // No section is written for an agent with no matching items.
            if (xmlItems.Count > 0)
            {
                XmlNode xmlSection = null;
                XmlNode xmlRootSection = xmlDoc.SelectSingleNode("/nrexport/" + strItemType);
                xmlSection = xmlDoc.CreateElement("_" + strCEID.Substring(1, strCEID.Length - 2));

                foreach (XmlNode xnItem in xmlItems)
                {
                    xmlSection.AppendChild(xmlDoc.ImportNode(xnItem, true));
                }
                xmlRootSection.AppendChild(xmlSection);
            }
        }


        private string CeidToBackupName(string strCEID)
        {
            // Agent id to the element name of that agent's part inside a backup, used in backup
            // paths. Unknown ids give an empty string.
            string strName = "";
            switch (strCEID)
            {
                case "{9625F762-C4E4-11D6-852D-00C04F6199CF}":
                    strName = "ula";
                    break;
                case "{58A30EDF-5342-4733-912A-E1A09A25ACA0}":
                    strName = "flatfile";
                    break;
                case "{ED764187-0C1F-11D7-8B6A-0050BA0D4458}":
                    strName = "syslog";
                    break;
                case "{E19E1ACF-3CFC-4BAA-84DD-3FE895AEED13}":
                    strName = "scheduler";
                    break;
                case "{E1110A73-E65E-11D6-8B48-0050BA0D4458}":
                    strName = "wmi";
                    break;
                case "{AD232B9F-38A8-4E1C-9246-DB5AACEA84E1}":
                    strName = "remotewmi";
                    break;
                case "{97B3B883-EC13-11D6-853D-00C04F6199CF}":
                    strName = "lea";
                    break;
                case "{2C7E697B-9CF2-401E-9F23-7FAEC299B479}":
                    strName = "com";
                    break;
                case "{BB69C30B-ECB8-11D6-8B4A-0050BA0D4458}":
                    strName = "ping";
                    break;
                case "{8061BD01-D7AE-11D6-8B40-0050BA0D4458}":
                    strName = "radius";
                    break;
                case "{ABD9DAE6-EA81-11D6-853D-00C04F6199CF}":
                    strName = "error";
                    break;
                case "{B2F9B0A4-D06E-44E1-ABCA-B94A31FE8726}":
                    strName = "logvault";
                    break;
                case "{8699625B-FB92-48A7-980F-0EE8A83F110C}":
                    strName = "sqlspyer";
                    break;
                case "{40DC7637-31F1-46D9-B343-1A4657B9952B}":
                    strName = "backups";
                    break;
                default:
                    break;
            }
            return strName;
        }

        private string CeidToAgentName(string strCEID)
        {
            // Agent id to the readable name used in import prompts and messages. Unknown ids give
            // an empty string.
            string strName = "";
            switch (strCEID)
            {
                case "{9625F762-C4E4-11D6-852D-00C04F6199CF}":
                    strName = "ULA filter";
                    break;
                case "{58A30EDF-5342-4733-912A-E1A09A25ACA0}":
                    strName = "flat file parser";
                    break;
                case "{ED764187-0C1F-11D7-8B6A-0050BA0D4458}":
                    strName = "syslog parser";
                    break;
                case "{E19E1ACF-3CFC-4BAA-84DD-3FE895AEED13}":
                    strName = "task";
                    break;
                case "{E1110A73-E65E-11D6-8B48-0050BA0D4458}":
                    strName = "WMI consumer";
                    break;
                case "{AD232B9F-38A8-4E1C-9246-DB5AACEA84E1}":
                    strName = "Remote WMI consumer";
                    break;
                case "{97B3B883-EC13-11D6-853D-00C04F6199CF}":
                    strName = "LEA parser";
                    break;
                case "{2C7E697B-9CF2-401E-9F23-7FAEC299B479}":
                    strName = "COM agent";
                    break;
                case "{BB69C30B-ECB8-11D6-8B4A-0050BA0D4458}":
                    strName = "Ping agent";
                    break;
                case "{8061BD01-D7AE-11D6-8B40-0050BA0D4458}":
                    strName = "Radius server";
                    break;
                case "{ABD9DAE6-EA81-11D6-853D-00C04F6199CF}":
                    strName = "Error Agent";
                    break;
                case "{B2F9B0A4-D06E-44E1-ABCA-B94A31FE8726}":
                    strName = "Log Vault";
                    break;
                case "{8699625B-FB92-48A7-980F-0EE8A83F110C}":
                    strName = "SQLSpyer";
                    break;
                case "{40DC7637-31F1-46D9-B343-1A4657B9952B}":
                    strName = "Backup";
                    break;
                default:
                    break;
            }
            return strName;
        }

        private bool ImportFiltersFromFile(ref XmlDocument xmlDoc, ref EvdaNor.ConcentratorInfo oConcentratorInfo, string strCSID, ref string strKey)
        {
            // Imports the first filter of an export file into the local copy of the ULA filter
            // agent, after a yes/no prompt. The filter with the same key is replaced, then the
            // rulesgroups under that key. Returns false only when the file has no filter element.
            bool bRetVal = false;
            XmlDocument oULAInfo = new XmlDocument();

            oULAInfo.LoadXml(oConcentratorInfo.Subscribers["{9625F762-C4E4-11D6-852D-00C04F6199CF}"].XMLConf);

            // Check the source filter format
            XmlNode srcFilter = xmlDoc.SelectSingleNode("/nrexport/filters/filter");
            if (srcFilter != null)
            {
                XmlNode leftside = srcFilter.SelectSingleNode("onetypeoflogsource");
                strKey = ModifyConfNode(ref leftside, ref oULAInfo, "/document/definitions/definitionsbytypeoflog", "@key", "filter", true);
                if (strKey != "")
                {
                    // Right-side rule collections should now change their key name
                    leftside = srcFilter.SelectSingleNode("rulesgroups");
                    // The rulesgroups key is set to the accepted filter key before import, so the
                    // rules stay linked to the filter.
                    leftside.SelectSingleNode("@key").InnerText = strKey;
                    ModifyConfNode(ref leftside, ref oULAInfo, "/document/definitions/rules", "@key", "rulesgroups", false);
                }

                // On yes, the agent copy is updated, which rebuilds the tree, and flagged as
                // modified.
                if (strKey != "")
                {
                    this.MMCSnapInHTMLLinkXO_UpdateLocalCopyOfXMLCE(strCSID, "{9625F762-C4E4-11D6-852D-00C04F6199CF}", oULAInfo.OuterXml);
                    this.MMCSnapInHTMLLinkXO_SetModifiedFlag(strCSID, "{9625F762-C4E4-11D6-852D-00C04F6199CF}");
                }
                else
                {
                    // On no, strKey still takes the file's filter key, so later parsers and tasks
                    // are matched to it while the filter itself stays unchanged.
                    strKey = leftside.SelectSingleNode("@key").InnerText;
                }
                bRetVal = true;
            }
            else
            {
                ConsoleMsgBox("The format for the file specified is not valid. Please select a file created by the GalbeZo \"Export Filter and Parsers\" feature", MessageBoxButtons.OK, MessageBoxIcon.Error, "AlreTia QUAVEVIO");
                bRetVal = false;
            }

            return bRetVal;
        }

        private string ModifyConfNode(ref XmlNode srcNode, ref XmlDocument xmlDstDoc, string strBasePath, string strKeyName, string strType, bool bConfirm)
        {
            // Replaces, under strBasePath in xmlDstDoc, the child with the same element name and
            // key value as srcNode, or appends it when there is none. Returns that key value, or
            // an empty string when the user answers No. Example: a dsn with @key K sent to
            // /document/dsns first removes dsn[@key='K']. strBasePath must select a node, because
            // the import is appended to it.
            string strName = "";
            string strItemName = "";
            string strPath = "";
            XmlNode toRemove = null;

            //Get the item name
            if (bConfirm)
            {
                strName = srcNode.SelectSingleNode(strKeyName).InnerText;
                string strR = "Do you want to import the '" + strName + "' " + strType + "?\n\n";
                strR = strR + "Warning: this will overwrite the current configuration for this " + strType + ".\n\n";
                if (this.ConsoleMsgBox(strR, MessageBoxButtons.YesNo, MessageBoxIcon.Question, "Import Filter and/or Parsers") == DialogResult.No)
                {
                    strName = "";
                }
            }
            else
            {
                strName = srcNode.SelectSingleNode(strKeyName).InnerText;
            }

            if (strName != "")
            {
                strItemName = srcNode.Name;

                // Remove existing node with the same name, if any
                strPath = strBasePath + "/" + strItemName + "[" + strKeyName + "='" + strName + "']";
                toRemove = xmlDstDoc.SelectSingleNode(strPath);
                if (toRemove != null)
                {
                    toRemove.ParentNode.RemoveChild(toRemove);
                }

                // Finally, insert the node
                XmlNode xmlNewParent = xmlDstDoc.SelectSingleNode(strBasePath);
                xmlNewParent.AppendChild(xmlDstDoc.ImportNode(srcNode, true));

            }
            return strName;
        }

        private void ImportItemsFromFile(ref XmlDocument xmlDoc, ref EvdaNor.ConcentratorInfo oConcentratorInfo, string strCSID, string strFilterName, string strExportPath, string strImportPath, string strKeyName, string strNodeName, string strDestPath)
        {
            // For each agent section of the export file, rebuilds the agent id from the section
            // name, loads that agent's local XML and offers each item for import. An agent with at
            // least one accepted item has its copy updated and flagged as modified. A section for
            // an agent the server lacks makes the indexer throw, which ends the whole import in
            // UserImportFilter's catch.
            XmlDocument oCEInfo = new XmlDocument();
            XmlNodeList itemList;
            string strAgentName;
            string strFilterCEID;
            long nItemsImported;

            foreach (XmlNode targetNode in xmlDoc.SelectNodes(strExportPath))
            {
                // _ABC becomes {ABC}, reversing the section name that AddItemsToExportFile writes.
                strFilterCEID = "{" + targetNode.Name.Substring(1) + "}";
                strAgentName = this.CeidToAgentName(strFilterCEID);
                // One XmlDocument is reused for every section; LoadXml replaces its content each
                // time.
                oCEInfo.LoadXml(oConcentratorInfo.Subscribers[strFilterCEID].XMLConf);
                nItemsImported = 0;

                itemList = targetNode.SelectNodes(strNodeName);
                XmlNode currentParser = null;
                foreach (XmlNode theParser in itemList)
                {
                    currentParser = theParser;
                    // When strDestPath is given, the item's link field is overwritten with the
                    // imported filter key, so parsers and tasks point to the filter that was just
                    // imported. Consumers keep their own values.
                    if (strDestPath != "")
                    {
                        // Modify filter name
                        theParser.SelectSingleNode(strDestPath).InnerText = strFilterName;
                    }

                    if (ModifyConfNode(ref currentParser, ref oCEInfo, strImportPath, strKeyName, strAgentName, true) != "")
                    {
                        nItemsImported++;
                    }
                }

                if (nItemsImported > 0)
                {
                    this.MMCSnapInHTMLLinkXO_UpdateLocalCopyOfXMLCE(strCSID, strFilterCEID, oCEInfo.OuterXml);
                    this.MMCSnapInHTMLLinkXO_SetModifiedFlag(strCSID, strFilterCEID);
                }
            }
        }

        public void UserImportFilter()
        {
            // The filter goes first, so that its key can be written into the parsers and tasks
            // that follow. A file without a filter stops before anything else changes.
            string strExportedFilePath;
            XmlDocument oFOForExportedFile = new XmlDocument();
            EvdaNorNode theNode;
            EvdaNor.ConcentratorInfo theConcentrator;
            string strImportPrefix;

            try
            {

                strExportedFilePath = AskForImportedFilePath();
                if (strExportedFilePath == "")
                {
                    return;
                }

                // Open exported file
                try
                {
                    oFOForExportedFile.Load(strExportedFilePath);
                }
                catch (Exception e)
                {
                    string strShowMesg = "The file specified cannot be loaded due to the following parsing error:\n\n" + e.Message;
                    this.ConsoleMsgBox(strShowMesg, MessageBoxButtons.OK, MessageBoxIcon.Error, "AlreTia QUAVEVIO");
                    return;
                }

                theNode = CurrentScopePaneItem;
                // Uses the current node's server; a node outside _Concentrators makes the indexer
                // throw into the catch below.
                theConcentrator = this._Concentrators[theNode.aConcentratorKey];

                // Import Filters
                strImportPrefix = "";
                if (!ImportFiltersFromFile(ref oFOForExportedFile, ref theConcentrator, theNode.aConcentratorKey, ref strImportPrefix)) return;

                // Import Parsers
                ImportItemsFromFile(ref oFOForExportedFile, ref theConcentrator, theNode.aConcentratorKey, strImportPrefix, "/nrexport/parsers/*", "/document/dsns", "@key", "dsn", "specificcomponentxmlstream/document/parserconfig/format");

                // Import Tasks
                ImportItemsFromFile(ref oFOForExportedFile, ref theConcentrator, theNode.aConcentratorKey, strImportPrefix, "/nrexport/tasks/*", "/document/tasks", "@key", "task", "target");

                // Import Consumers
                ImportItemsFromFile(ref oFOForExportedFile, ref theConcentrator, theNode.aConcentratorKey, strImportPrefix, "/nrexport/consumers/*", "/document/consumers", "name", "consumer", "");

                ConsoleMsgBox("The filter and/or parsers have been successfully imported.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, "AlreTia QUAVEVIO");
                // Reload mmctree
                if (CurrentScopePaneItem != null)
                {
                    theNode = CurrentScopePaneItem;
                    // theNode was just set to the current node, so this branch runs, and the next
                    // local-copy update after the reselect is skipped.
                    if (CurrentScopePaneItem.aConcentratorKey == theNode.aConcentratorKey)
                    {					// Local Navigation, set flag to not update
                        NavigateWithoutUpdate(theNode.aPath, "#", 1);
                    }
                    else
                    { // Consider it's untrusted if it's another concentrator
                        MMCSnapInHTMLLinkXO_Navigate(theNode.aPath, "#", 1);
                    }
                }
            }
            catch (Exception e)
            {
                DisplayError("Import Filter and/or Parsers...", e);
            }
        }

        private void NavigateWithoutUpdate(string mmcPath, string anchor, int bAbsolute)
        {
            // Sets the one-shot flag before navigating, so the next
            // MMCSnapInHTMLLinkXO_UpdateLocalCopyOfXMLCE call returns without changes.
            g_DoNotUpdate = true;
            MMCSnapInHTMLLinkXO_Navigate(mmcPath, anchor, bAbsolute);
        }

        public void UserChangeLoginPasword()
        {
            //Verify Crypted value under the registry and rensure the user have access to thep password?
            // delete the value and open the login Dialog
            // if login dialog is ok the new cryptid password will be saved under the registry else the registry
            // will be query for the original crypted password that will be replace in the registry
            try
            {
                string oldCryptedPasswd = "";
                Microsoft.Win32.RegistryKey RegRoot = Microsoft.Win32.Registry.LocalMachine;
                oldCryptedPasswd = (string)EvdaNor.RegistryHelper.regQuery_A_Key(RegRoot, SZ_REG_GALBEZO_MMC_PATH, SZ_REG_CRYPT_KEY_VALUE_NAME);
                // Only a non-empty stored value starts the change. If the delete fails, nothing
                // else happens.
                if (oldCryptedPasswd != "")
                {
                    if (EvdaNor.RegistryHelper.regDelete_Sub_Key(RegRoot, SZ_REG_GALBEZO_MMC_PATH, SZ_REG_CRYPT_KEY_VALUE_NAME))
                    {
                        // open the login and create a new record db account
                        EvdaNor.LoginDlg dlg = new EvdaNor.LoginDlg();
                        if (this.Console.ShowDialog(dlg) == System.Windows.Forms.DialogResult.OK)
                        {
                            m_CryptKey = dlg.m_CryptKey;
                        }
                        else
                        {
                            // On cancel, the old encrypted value is written back and m_CryptKey
                            // keeps its current value.
                            EvdaNor.RegistryHelper.regCreate_Key_Value(RegRoot, SZ_REG_GALBEZO_MMC_PATH, SZ_REG_CRYPT_KEY_VALUE_NAME, oldCryptedPasswd, false);
                            ConsoleMsgBox("Unable to complete task, keep old login and password!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, "Error");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DisplayError("UserChangeLoginPasword", e);
            }
        }

        private void NavigateToNode(string Path, string anchor)
        {
            // Selects the first node whose path equals Path exactly. No match leaves the selection
            // unchanged.
            string currname = "";
            EvdaNorNode aNode = null;

            try
            {
                foreach (EvdaNorNode aScopeItemX in ((EvdaNorNode)RootNode).getAllsNode())
                {
                    if (aScopeItemX.aPath == Path)
                    {
                        currname = aScopeItemX.DisplayName;
                        aNode = aScopeItemX;
                        break;
                    }
                }
                if (aNode != null)
                {
                    this.CurrentView.SelectScopeNode(aNode);
                }
            }
            catch (Exception e)
            {
                DisplayError("NavigateToNode", e);
            }
        }

        private void BuildTree()
        {
            // Regenerates m_GeneralTreeXML from _Concentrators: the top node, then one subtree per
            // server in dictionary order. It builds XML only; the scope tree changes when a caller
            // passes the old and new XML to CompareAndUpdateMMCTree.
            try
            {
                m_GeneralTreeXML = new XmlDocument();

                // Write xml version of the document
                XmlNode oNode = m_GeneralTreeXML.CreateProcessingInstruction("xml",
                    "version=\"1.0\" encoding=\"UTF-16\"");
                // The document is empty, so ChildNodes[0] is null and InsertBefore places the
                // declaration first.
                m_GeneralTreeXML.InsertBefore(oNode, m_GeneralTreeXML.ChildNodes[0]);

                XmlNode oGalbeZoNode = m_GeneralTreeXML.CreateElement("galbezo");
                m_GeneralTreeXML.AppendChild(oGalbeZoNode);

                XmlElement oEVDANORNode = m_GeneralTreeXML.CreateElement("node");
                oGalbeZoNode.AppendChild(oEVDANORNode);

                oEVDANORNode.SetAttribute("nodetype", SZ_TOP_NODE);
                oEVDANORNode.SetAttribute("displayname", SZ_TOP_NODE_DISPLAY_NAME);
                oEVDANORNode.SetAttribute("associatedurl", SZ_TOP_NODE_ASSOCIATED_URL);

                foreach (KeyValuePair<string, EvdaNor.ConcentratorInfo> ks in _Concentrators)
                {
                    // Name is passed because it equals the dictionary key for every entry added in
                    // this class.
                    XmlNode oConcentratorNode = BuildTreeForOneConcentrator(ks.Value.Name);
                    // Null comes back only when the failure happened before the server node was
                    // created.
                    if (oConcentratorNode != null)
                    {
                        oEVDANORNode.AppendChild(m_GeneralTreeXML.ImportNode(oConcentratorNode, true));
                    }
                }
            }
            catch (Exception e)
            {
                DisplayError("BuildTree", e);
            }
            // Runs outside the try, so icons are fetched even when building stopped partway. This
            // leaves their image indexes cached for AddScopeItem.
            XmlNodeList someNodes = m_GeneralTreeXML.SelectNodes("//node[@iconuri]");
            foreach (XmlNode aNode in someNodes)
            {
                try
                {
                    string iconURLX = aNode.Attributes["iconuri"].InnerText;
                    LoadIconFromURI(iconURLX);
                }
                catch (System.Exception)
                {
                }
            }
        }

        private Int32 LoadIconFromURI(string uriIcon)
        {
            // Returns the cached index for uriIcon. Otherwise it downloads the image from the
            // resolved address, adds it to SmallImages and caches the index under the unresolved
            // string. Any failure returns 0, which callers treat as not loaded.
            Int32 nIndex = 0;

            try
            {
                string NewIconUri = ReplaceURLBaseIfNeeded(uriIcon);
                if (IconUri2ImageIndex.ContainsKey(uriIcon))
                {
                    return IconUri2ImageIndex[uriIcon];
                }
                System.Net.WebClient wClient = new System.Net.WebClient();
                Stream stream = wClient.OpenRead(NewIconUri);
                Image icON = System.Drawing.Image.FromStream(stream);
                stream.Close();
                nIndex = this.SmallImages.AddStrip(icON);
                this.IconUri2ImageIndex.Add(uriIcon, nIndex);
            }
            catch (System.Exception)
            {
            } //URIImage not available for the moment
            return nIndex;
        }

        private void CompareAndUpdateMMCTree(XmlNode oldGeneralTreeNode, XmlNode newGeneralTreeNode, string mmcPath)
        {
            // Brings the scope tree in line with new XML by matching children by displayname,
            // level by level. A child only in the old XML has its scope node removed, and one only
            // in the new XML gets a node with its whole subtree. One in both is compared
            // recursively and keeps its existing scope node. mmcPath grows by /displayname at each
            // level from empty, e.g. /AlreTia/A.
            try
            {
                Dictionary<string, XmlNode> topNodes = new Dictionary<string, XmlNode>();

                // Step 1: Build list of new Concentrator
                XmlNode newConcentratorNode = newGeneralTreeNode.SelectSingleNode("node");
                newConcentratorNode = SkipComments(newConcentratorNode);
                string dispName = "";
                while (newConcentratorNode != null)
                {
                    dispName = newConcentratorNode.Attributes["displayname"].InnerText;
                    // Display names must be unique among siblings: a repeated name makes Add
                    // throw, and the catch ends this level.
                    topNodes.Add(dispName, newConcentratorNode);
                    newConcentratorNode = newConcentratorNode.NextSibling;
                    newConcentratorNode = SkipComments(newConcentratorNode);
                }

                // Step 2: Run through all Concentrators
                XmlNode oldConcentratorNode = oldGeneralTreeNode.SelectSingleNode("node");
                oldConcentratorNode = SkipComments(oldConcentratorNode);
                string curPath;
                string sPath;
                while (oldConcentratorNode != null)
                {
                    dispName = oldConcentratorNode.Attributes["displayname"].InnerText;
                    curPath = mmcPath + "/" + dispName;
                    if (topNodes.ContainsKey(dispName))
                    {
                        XmlNode aNode = topNodes[dispName];
                        // Matched names are removed, so only the nodes to add remain for step 3.
                        topNodes.Remove(dispName);
                        // Compare Concentrator Nodes
                        CompareAndUpdateMMCTree(oldConcentratorNode, aNode, curPath);
                    }
                    else
                    {
                        // Delete Previous Concentrator Node
                        RemoveScopeItemAtPath(curPath);
                    }
                    oldConcentratorNode = oldConcentratorNode.NextSibling;
                    oldConcentratorNode = SkipComments(oldConcentratorNode);
                }

                // Step 3: What remains are nodes to add
                sPath = mmcPath;

                foreach (string strKey in topNodes.Keys)
                {
                    XmlNode aConcentratorNode = topNodes[strKey];
                    string toCreatePath = "";
                    EvdaNorNode theConcentratorMMCNode;
                    XmlNode oNode;

                    string myName = "";

                    // Checks the later new siblings against the old XML to pick a relative node
                    // for the insertion.
                    oNode = aConcentratorNode.NextSibling;
                    oNode = SkipComments(oNode);
                    while (oNode != null)
                    {
                        myName = oNode.Attributes.GetNamedItem("displayname").InnerText;
                        if (oldGeneralTreeNode.SelectSingleNode("./node[displayname='" + myName + "']") != null)
                        {
                            toCreatePath = mmcPath + "/" + myName;
                            break;
                        }
                        oNode = oNode.NextSibling;
                        oNode = SkipComments(oNode);
                    }

                    // Whether a relative was found decides the relationship passed on.
                    // InsertScopeItemAtPath then looks up both paths.
                    if (oNode != null)
                    {
                        theConcentratorMMCNode =
                            (EvdaNorNode)InsertScopeItemAtPath(
                            sPath,
                            aConcentratorNode,
                            SnapInNodeRelationshipConstants.siNext,
                            toCreatePath);
                    }
                    else
                    {
                        theConcentratorMMCNode =
                            (EvdaNorNode)InsertScopeItemAtPath(
                            sPath,
                            aConcentratorNode,
                            SnapInNodeRelationshipConstants.siParent,
                            "");
                    }
                    // InsertScopeItemAtPath adds only the node itself. Its children are added here
                    // through AddNode, which recurses.
                    XmlNodeList xmlNodes = aConcentratorNode.SelectNodes("./node");
                    for (int i = 0; i < xmlNodes.Count; i++)
                    {
                        AddNode(xmlNodes.Item(i), theConcentratorMMCNode);
                    }
                }
            }
            catch (Exception e)
            {
                DisplayError("CompareAndUpdateMMCTree", e);
            }
        }

        private XmlNode SkipComments(XmlNode aNode)
        {
            // Starting with aNode itself, moves forward to the first sibling that is an element
            // named node, or returns null. Text, comments and other elements are all passed over.
            bool bAgain = true;
            while ((aNode != null) & bAgain)
            {
                bAgain = (aNode.NodeType == XmlNodeType.Comment) || (aNode.LocalName != "node");
                if (bAgain) aNode = aNode.NextSibling;
            }
            return aNode;
        }

        private void ShowWaitDialog(string page)
        {
            // One dialog object is reused until CloseWaitDialog drops it. A failure to create or
            // show it is ignored, and the operation goes on without it.
            try
            {
                if (_WaitDlg == null)
                {
                    _WaitDlg = new Interop.NRMDlg.NRDlgXClass();
                }
                _WaitDlg.ShowDialog(page);
            }
            catch
            {
            }
        }

        private void CloseWaitDialog()
        {
            // Hides the dialog when there is one, then clears the field, so the next
            // ShowWaitDialog creates a new object.
            if (_WaitDlg != null)
                _WaitDlg.HideDialog();
            _WaitDlg = null;
        }

        public bool BackupCanBeRestoredEx(string aConcentratorKey, string aBackupName)
        {
            // A backup is restorable when the version in its key matches the ULA filter agent's
            // /document/version. The agent's version keeps its first character when it is four
            // characters long, otherwise its first two. The text after the last -v keeps one
            // character when three long, otherwise two. Example: version 5.10 gives 5 and a key
            // ending -v510 gives 5, a match. An unknown server or backup name throws.
            EvdaNor.ConcentratorInfo theConcentrator = _Concentrators[aConcentratorKey];
            string ULAXMLVERSION;
            int findstr;
            string theStr;
            string backupstr;
            string theAgentX;

            XmlDocument xxmml;
            XmlDocument xxmmlbackup;

            theAgentX = "{9625F762-C4E4-11D6-852D-00C04F6199CF}";

            xxmml = new XmlDocument();
            xxmml.LoadXml(theConcentrator.Subscribers[theAgentX].XMLConf);


            ULAXMLVERSION = xxmml.SelectSingleNode("/document/version").InnerText;
            if (ULAXMLVERSION.Length == 4)
            {
                ULAXMLVERSION = ULAXMLVERSION.Substring(0, 1);
            }
            else
            {
                ULAXMLVERSION = ULAXMLVERSION.Substring(0, 2);
            }

            theAgentX = "{40DC7637-31F1-46D9-B343-1A4657B9952B}";

            xxmmlbackup = new XmlDocument();
            xxmmlbackup.LoadXml(theConcentrator.Subscribers[theAgentX].XMLConf);

            backupstr = xxmmlbackup.SelectSingleNode("/document/backups/backup[@name='" + aBackupName + "']/@key").InnerText;

            theStr = backupstr;
            findstr = theStr.LastIndexOf("-v");
            // A key with no -v gives false.
            if (findstr >= 0)
            {
                theStr = theStr.Substring(findstr + 2);

                if (theStr.Length == 3)
                {
                    backupstr = theStr.Substring(0, 1);
                }
                else
                {
                    backupstr = theStr.Substring(0, 2);
                }
                if (backupstr == ULAXMLVERSION)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public DialogResult ConsoleMsgBox(string msg, MessageBoxButtons buttons, MessageBoxIcon icons, string title)
        {
            // Buttons, caption and text are passed to the console's dialog, and the button the
            // user chose is returned.
            MessageBoxParameters dlg = new MessageBoxParameters();

            dlg.Buttons = buttons;

            dlg.Caption = title;
            dlg.Text = msg;

            return this.Console.ShowDialog(dlg);
        }

        private void SetMouseCursor(System.Windows.Forms.Cursor mousecursor)
        {
        }

        public void RestoreBackup(string KeyXMLCS, string BackupName)
        {
            // After a yes, asks the backup agent to load the named backup and copies each part of
            // the reply into the matching agent's local copy, flagging that agent as modified.
            // Nothing is written to the servers here; the parts reach them through
            // MMCSnapInHTMLLinkXO_UpdateXMLCE or the save prompt at shutdown.
            string theXMLBackupCET = "{40DC7637-31F1-46D9-B343-1A4657B9952B}";

            string strXMLConf = "";
            string question = "Do you really want to restore the '" + BackupName + "' backup for the '" + KeyXMLCS + "' configuration server?";
            DialogResult mbrResult = ConsoleMsgBox(question, MessageBoxButtons.YesNo, MessageBoxIcon.Question, "AlreTia QUAVEVIO");
            if (mbrResult == DialogResult.Yes)
            {
                SetMouseCursor(System.Windows.Forms.Cursors.WaitCursor);
                ShowWaitDialog("nrrestoringbox.htm");

                EvdaNor.ConcentratorInfo theConcentrator = this._Concentrators[KeyXMLCS];
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(theConcentrator.Subscribers[theXMLBackupCET].XMLConf);
                string strKey = xmldoc.SelectSingleNode("document/backups/backup[@name='" + BackupName + "']/@key").InnerText;
                string backupdir = xmldoc.SelectSingleNode("document/directory").InnerText;
                strXMLConf = "<loadbackup>";
                // SecurityElement.Escape replaces <, >, &, quotes and apostrophes, so the values
                // can sit in element text and attributes.
                strXMLConf = strXMLConf + "<directory>" + System.Security.SecurityElement.Escape(backupdir) + "</directory>";
                strXMLConf = strXMLConf + "<backup name=\"" + System.Security.SecurityElement.Escape(BackupName) + "\" key=\"" + System.Security.SecurityElement.Escape(strKey) + "\"/></loadbackup>";

                string XMLBackup = theConcentrator.XMLConfClient.ExecuteID(theXMLBackupCET, strXMLConf);

                XmlDocument xmlRestoreInfos = new XmlDocument();
                xmlRestoreInfos.LoadXml(XMLBackup);
                XmlNode xmlErrorNode = xmlRestoreInfos.SelectSingleNode("error");
                // An error element in the reply stops the restore before any local copy changes.
                if (xmlErrorNode != null)
                {
                    SetMouseCursor(System.Windows.Forms.Cursors.Default);
                    CloseWaitDialog();
                    ConsoleMsgBox("Error when restoring backup: " + xmlErrorNode.InnerText, MessageBoxButtons.OK, MessageBoxIcon.Error, "AlreTia QUAVEVIO");
                    xmlRestoreInfos = null;
                    return;
                }

                string key;
                string strXPath = "";
                XmlNode xmlPart;
                // Each known agent id maps to its part in the reply. For example, the agent
                // CeidToBackupName maps to ula reads backup/ula/document. Other ids are skipped,
                // and so are parts missing from the reply.
                foreach (KeyValuePair<string, EvdaNor.AgentInfo> anAgent in theConcentrator.Subscribers)
                {
                    key = anAgent.Value.ID;
                    switch (key)
                    {
                        case "{9625F762-C4E4-11D6-852D-00C04F6199CF}": //ula
                            strXPath = "backup/ula/document";
                            break;
                        case "{97B3B883-EC13-11D6-853D-00C04F6199CF}": //lea
                            strXPath = "backup/lea/document";
                            break;
                        case "{E19E1ACF-3CFC-4BAA-84DD-3FE895AEED13}": //scheduler
                            strXPath = "backup/scheduler/document";
                            break;
                        case "{58A30EDF-5342-4733-912A-E1A09A25ACA0}": //flatfile
                            strXPath = "backup/flatfile/document";
                            break;
                        case "{E1110A73-E65E-11D6-8B48-0050BA0D4458}": //wmi
                            strXPath = "backup/wmi/document";
                            break;
                        case "{2C7E697B-9CF2-401E-9F23-7FAEC299B479}": //com
                            strXPath = "backup/com/document";
                            break;
                        case "{BB69C30B-ECB8-11D6-8B4A-0050BA0D4458}": //ping
                            strXPath = "backup/ping/document";
                            break;
                        case "{8061BD01-D7AE-11D6-8B40-0050BA0D4458}": //radius
                            strXPath = "backup/radius/document";
                            break;
                        case "{ED764187-0C1F-11D7-8B6A-0050BA0D4458}": //syslog
                            strXPath = "backup/syslog/document";
                            break;
                        case "{ABD9DAE6-EA81-11D6-853D-00C04F6199CF}": //error
                            strXPath = "backup/error/document";
                            break;
                        case "{B2F9B0A4-D06E-44E1-ABCA-B94A31FE8726}": //logvault
                            strXPath = "backup/logvault/document";
                            break;
                        case "{8699625B-FB92-48A7-980F-0EE8A83F110C}": //sqlspyer
                            strXPath = "backup/sqlspyer/document";
                            break;
                        case "{AD232B9F-38A8-4E1C-9246-DB5AACEA84E1}": //remotewmi
                            strXPath = "backup/remotewmi/document";
                            break;

                        case "{40DC7637-31F1-46D9-B343-1A4657B9952B}": //backup
                            strXPath = "backup/backups/document";
                            break;

                        case "{4DE5CE87-F8D7-4BF1-95AD-5B453106E7EE}": //snmp (wlk)
                            strXPath = "backup/snmp/document";
                            break;
                        default:
                            continue;
                    }

                    xmlPart = xmlRestoreInfos.SelectSingleNode(strXPath);
                    if (xmlPart != null)
                    {
                        // The flag is set before the copy is replaced. The rebuild keeps scope
                        // nodes present before and after, so the star survives on those nodes.
                        MMCSnapInHTMLLinkXO_SetModifiedFlag(KeyXMLCS, key);
                        MMCSnapInHTMLLinkXO_UpdateLocalCopyOfXMLCE(KeyXMLCS, key, xmlPart.OuterXml);
                    }
                }

                xmlRestoreInfos = null;
                SetMouseCursor(System.Windows.Forms.Cursors.Default);
                CloseWaitDialog();
                ConsoleMsgBox("The '" + BackupName + "' backup for the '" + KeyXMLCS + "' configuration server has been successfully restored.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, "AlreTia QUAVEVIO");
            }
        }

        //****************************
        //*** BuildTree Procedures ***
        //****************************
        private XmlNode BuildTreeForOneConcentrator(string strKey)
        {
            // Builds one server's subtree in its own document. The server node is named after the
            // server, and under it go the nodes from applying nrhierarchy.xsl to the server's
            // hierarchy, with logvault_node and backup_node placed last. Each agent's
            // configuration is then transformed with that agent's own XSL and attached under the
            // node whose id equals the agent ID.
            XmlDocument xmlMMCDoc = new XmlDocument();
            try
            {
                string Encoding = "ISO-8859-1";
                EvdaNor.ConcentratorInfo aConcentrator = _Concentrators[strKey];
                XmlDeclaration xmlDeclaration = xmlMMCDoc.CreateXmlDeclaration("1.0", Encoding, null);
                XmlElement root = xmlMMCDoc.DocumentElement;
                xmlMMCDoc.InsertBefore(xmlDeclaration, root);
                XmlNode xmlMMCTree = xmlMMCDoc.CreateElement("galbezo");
                xmlMMCDoc.AppendChild(xmlMMCTree);
                XmlDocument xmlDefinitionsDoc = new XmlDocument();

                // With no hierarchy yet, the server node is created without children, as for a
                // server not expanded since startup.
                if (aConcentrator.XMLHierarchy != "")
                {
                    XmlDocument xmlHierarchyDoc = new XmlDocument();
                    try
                    {
                        // Each of these three steps shows its own message and goes on. A failure
                        // leaves xmlDefinitionsDoc empty, so the server node gets no first-level
                        // children from it.
                        xmlHierarchyDoc.LoadXml(aConcentrator.XMLHierarchy);
                    }
                    catch (Exception)
                    {
                        ConsoleMsgBox("Error loading XMLHierarchy for ULA from " + aConcentrator.Name, MessageBoxButtons.OK, MessageBoxIcon.Error, "Error");
                    }

                    string strTransformedXMLHierarchy = "";
                    try
                    {
                        strTransformedXMLHierarchy = Transform(xmlHierarchyDoc, m_TheXSLHierarchy);
                    }
                    catch (Exception)
                    {
                        ConsoleMsgBox("Error executing the Transform for the first level nodes for ULA from " + aConcentrator.Name, MessageBoxButtons.OK, MessageBoxIcon.Error, "Error");
                    }

                    try
                    {
                        xmlDefinitionsDoc.LoadXml(strTransformedXMLHierarchy);
                    }
                    catch (Exception)
                    {
                        ConsoleMsgBox("Error loading the XML for first level nodes for ULA from " + aConcentrator.Name, MessageBoxButtons.OK, MessageBoxIcon.Error, "Error");
                    }
                }

                XmlNode xmlULANode = xmlMMCDoc.CreateElement("node");
                xmlMMCTree.AppendChild(xmlULANode);

                xmlULANode.Attributes.Append(xmlMMCDoc.CreateAttribute("nodetype"));
                xmlULANode.Attributes.Append(xmlMMCDoc.CreateAttribute("displayname"));
                xmlULANode.Attributes.Append(xmlMMCDoc.CreateAttribute("associatedurl"));

                xmlULANode.Attributes["nodetype"].InnerText = SZ_ULA_NODE;
                xmlULANode.Attributes["displayname"].InnerText = aConcentrator.Name;
                xmlULANode.Attributes["associatedurl"].InnerText = SZ_XMLCS_NODE_ASSOCIATED_URL;

                // Order under the server node: all other first-level nodes, then the logvault
                // node, then the backup node.
                foreach (XmlNode aNode in xmlDefinitionsDoc.SelectNodes("/galbezo/node[@nodetype!='logvault_node' and @nodetype!='backup_node']"))
                {
                    xmlULANode.AppendChild(xmlMMCDoc.ImportNode(aNode, true));
                }


                //LogVault (26 oct 04), syncrho LogVault just under individual filters
                XmlNode logVaultNode = xmlDefinitionsDoc.SelectSingleNode("/galbezo/node[@nodetype='logvault_node']");
                if (logVaultNode != null)
                {
                    xmlULANode.AppendChild(xmlMMCDoc.ImportNode(logVaultNode, true));
                }

                XmlNode backupNode = xmlDefinitionsDoc.SelectSingleNode("/galbezo/node[@nodetype='backup_node']");
                if (backupNode != null)
                {
                    xmlULANode.AppendChild(xmlMMCDoc.ImportNode(backupNode, true));
                }

                // For Each Agent
                foreach (KeyValuePair<string, EvdaNor.AgentInfo> ks in aConcentrator.Subscribers)
                {
                    EvdaNor.AgentInfo anAgent = ks.Value;
                    XmlDocument xmlAgentConfDoc = new XmlDocument();
                    XmlDocument xmlAgentHierarchyDoc = new XmlDocument();
                    XmlDocument xmlAgentDefinitionsDoc = new XmlDocument();

                    // Load XML
                    try
                    {
                        // An agent whose XML or XSL fails to load is skipped after a message, and
                        // the other agents go on.
                        xmlAgentConfDoc.LoadXml(anAgent.XMLConf);
                    }
                    catch (Exception)
                    {
                        ConsoleMsgBox("Error loading XMLConf for agent " + anAgent.Name + " from " + aConcentrator.Name, MessageBoxButtons.OK, MessageBoxIcon.Error, "Error");
                        continue;
                    }
                    try
                    {
                        xmlAgentHierarchyDoc.LoadXml(anAgent.XSLHierarchy);
                    }
                    catch (Exception)
                    {
                        ConsoleMsgBox("Error loading XSLHierarchy for agent " + anAgent.Name + " from " + aConcentrator.Name, MessageBoxButtons.OK, MessageBoxIcon.Error, "Error");
                        continue;
                    }
                    //Transform result
                    xmlAgentDefinitionsDoc.LoadXml(Transform(xmlAgentConfDoc, xmlAgentHierarchyDoc));

                    // Attach the agent nodes under the node carrying the agent id
                    string strXPath = "//node[@id=\"" + anAgent.ID + "\"]";
                    // The search covers the whole server subtree, including nodes added by earlier
                    // agents. Without such a node the agent adds nothing.
                    XmlNode xmlNextLevelMMCNode = xmlULANode.SelectSingleNode(strXPath);
                    if (xmlNextLevelMMCNode != null)
                    {
                        foreach (XmlNode aNode in xmlAgentDefinitionsDoc.SelectNodes("/galbezo/node"))
                        {
                            xmlNextLevelMMCNode.AppendChild(xmlMMCDoc.ImportNode(aNode, true));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DisplayError("BuildTreeForOneConcentrator", e);
            }
            // Returns the server node, or null when the failure came before it was created, e.g.
            // an unknown key.
            return xmlMMCDoc.SelectSingleNode("/galbezo/node");
        }

        private void LoadXMLFromConcentrator(string strKey)
        {
            // Connects, fetches the hierarchy, then each listed subscriber's configuration and
            // XSL, replacing any agent entry with the same id. Errors are gathered with the step
            // that failed, so one failing agent does not stop the others, and are shown together
            // at the end. Agents not listed are kept, unlike ReloadXMLFromConcentrator, which
            // starts from an empty set.
            string current_action = "";
            string strErrors = "";
            try
            {
                EvdaNor.ConcentratorInfo someConcentrators = _Concentrators[strKey];
                if (someConcentrators.ConnectUsingInternalValues() == 0)
                {
                    try
                    {
                        current_action = "Getting Xml Hierarchy From " + strKey;
                        someConcentrators.XMLHierarchy = someConcentrators.XMLConfClient.GetXMLHierarchy();
                        XmlDocument xmldocht = new XmlDocument();
                        current_action = "Loading Xml Hierarchy From " + strKey;
                        xmldocht.LoadXml(someConcentrators.XMLHierarchy);

                        // The subscriber with id Extranodes is left out. The display name is read
                        // one level deeper when the first path node is of the agents type.
                        foreach (XmlNode xmlnode in xmldocht.SelectNodes("xmlconfsrv/subscribers/subscriber[id!='Extranodes']"))
                        {
                            string EID = xmlnode.SelectSingleNode("id").InnerText;
                            string displayname;
                            if (xmlnode.SelectSingleNode("path/node/@nodetype").InnerText == SZ_AGENTS_NODE)
                            {
                                displayname = xmlnode.SelectSingleNode("path/node/node/@displayname").InnerText;
                            }
                            else
                            {
                                displayname = xmlnode.SelectSingleNode("path/node/@displayname").InnerText;
                            }
                            try
                            {
                                current_action = "Loading Xml Configuration From " + displayname + " " + strKey;
                                string XMLConf = someConcentrators.XMLConfClient.GetXMLConfID(EID);
                                current_action = "Loading Xsl Hierarchy From " + displayname + " " + strKey;
                                string XSLHierarchy = someConcentrators.XMLConfClient.GetXSLHierarchyID(EID);
                                if (someConcentrators.Subscribers.ContainsKey(EID))
                                    someConcentrators.Subscribers.Remove(EID);
                                someConcentrators.Subscribers.Add(XSLHierarchy, XMLConf, EID, EID);
                                someConcentrators.Subscribers[EID].Name = displayname;
                            }
                            catch (System.Exception e)
                            {
                                strErrors = strErrors + "\r\n" + current_action + "\r\n" + e.Message + "\r\n\r\n";
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        strErrors = strErrors + "\r\n" + current_action + "\r\n" + e.Message + "\r\n\r\n";
                    }
                }
                else
                {
                    CloseWaitDialog();
                    ConsoleMsgBox("Cannot load XML from Concentrators, reason is : " + someConcentrators.GetBlablaForConnectionStatus(), MessageBoxButtons.OK, MessageBoxIcon.Error, "Error");
                    return;
                }
            }

            catch (Exception e)
            {
                // Gathered step errors are shown in place of the exception that ended the method.
                if (strErrors != "")
                {
                    System.Exception oResumeError = new System.Exception(strErrors);
                    DisplayError("LoadXMLFromConcentrator", oResumeError);
                }
                else
                {
                    DisplayError("LoadXMLFromConcentrator", e);
                }
            }
            if (strErrors != "")
            {
                System.Exception oResumeError = new System.Exception(strErrors);
                DisplayError("LoadXMLFromConcentrator", oResumeError);
            }
        }

        public static string Transform(XmlDocument doc, XmlDocument stylesheet)
        {
            // Compiles the stylesheet on each call, runs it over doc and returns the output text.
            XslCompiledTransform loTrans = new XslCompiledTransform();
            loTrans.Load(stylesheet);
            StringWriter sw = new StringWriter();
            loTrans.Transform(doc, XmlWriter.Create(sw));
            return sw.ToString();
        }

        private void RemoveScopeItemAtPath(string aPath)
        {
            // This routine assumes a path that doesn't include the root node name
            try
            {
                // The leading slash is dropped before comparing, so /AlreTia/A matches the node
                // whose aPath is AlreTia/A. Only the first match is removed.
                aPath = aPath.Substring(1);
                foreach (EvdaNorNode aNode in ((EvdaNorNode)RootNode).getAllsNode())
                {
                    if (aNode.aPath == aPath)
                    {
                        ((EvdaNorNode)aNode.Parent).Children.Remove(aNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                DisplayError("RemoveScopeItemAtPath", e);
            }
        }

        private bool CheckMCLicenseForOneConcentrator(string Key)
        {
            // True only when the server connects and the agent CeidToAgentName calls Error Agent
            // answers <getlicensesolution/> with exactly "3". A failed connection, any other
            // answer or an exception gives false.
            try
            {
                EvdaNor.ConcentratorInfo concentrator = this._Concentrators[Key];
                if (concentrator.ConnectUsingInternalValues() == 0)
                {
                    string theagentKey = "{ABD9DAE6-EA81-11D6-853D-00C04F6199CF}";
                    // Test Licensing via XODK
                    if (concentrator.XMLConfClient.ExecuteID(theagentKey, "<getlicensesolution/>") == "3")
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
            }
            return false;
        }


        private void DisplayError(string szLocation, System.Exception Err)
        {
            string szErrMsg;
            // One error box with the method label, exception source, exception type and message.
            szErrMsg =
                "Method: \t\t" + szLocation + "\n" +
                "Source:\t\t" + Err.Source + "\n" +
                "Error:\t\t" + Err.GetType() + "\n" +
                "Description:\t" + Err.Message;
            ConsoleMsgBox(szErrMsg, MessageBoxButtons.OK, MessageBoxIcon.Error, "Error");
        }


        private ScopeNode InsertScopeItemAtPath(string aPath, XmlNode aXmlNode, SnapInNodeRelationshipConstants relativeRelationShip, string aRelativePath)
        {
            // Finds the parent node at aPath and, unless the relationship is siParent, the node at
            // aRelativePath, then creates the item through AddScopeItem. Both paths lose their
            // leading slash first. With siParent the relative node is not needed. If a required
            // node is never found, null is returned.
            try
            {
                EvdaNorNode theNode = null;
                EvdaNorNode theRelativeNode = null;
                bool gotIt = false;
                bool gotRelative = (relativeRelationShip == SnapInNodeRelationshipConstants.siParent);

                // This routine assumes a path that doesn't include the root node name
                aPath = aPath.Substring(1);
                if (aRelativePath.Length > 0)
                {
                    aRelativePath = aRelativePath.Substring(1);
                }

                foreach (EvdaNorNode aNode in ((EvdaNorNode)RootNode).getAllsNode(true))
                {
                    if (aNode.aPath == aPath)
                    {
                        theNode = aNode;
                        gotIt = true;
                    }
                    if (aNode.aPath == aRelativePath)
                    {
                        theRelativeNode = aNode;
                        gotRelative = true;
                    }
                    if (gotIt & gotRelative)
                    {
                        return AddScopeItem(theNode, aXmlNode, relativeRelationShip, theRelativeNode);
                    }
                }
            }
            catch (Exception e)
            {
                DisplayError("InsertScopeItemAtPath", e);
            }
            return null;
        }

        private void DoRegReadConsoleEnvironment()
        {
            // Creates the base and MMC registry keys when missing. It then reads the optional view
            // settings, each in its own try, so a missing value leaves its field at the default.
            try
            {
                Microsoft.Win32.RegistryKey RegRoot = Microsoft.Win32.Registry.LocalMachine;
                if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(RegRoot, SZ_REG_GALBEZO_BASE_PATH))
                    EvdaNor.RegistryHelper.regCreate_A_Key(RegRoot, SZ_REG_GALBEZO_BASE_PATH);
                if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(RegRoot, SZ_REG_GALBEZO_MMC_PATH))
                    EvdaNor.RegistryHelper.regCreate_A_Key(RegRoot, SZ_REG_GALBEZO_MMC_PATH);
                string regPath = SZ_REG_GALBEZO_MMC_PATH;
                try
                {
                    this.m_HaveBackgroundImage = (int)EvdaNor.RegistryHelper.regQuery_A_Key(RegRoot, regPath, SZ_REG_HAVEBACKGROUNDIMAGE_VALUE_NAME);
                }
                catch
                {//aqui puede ser que no estan...
                }
                try
                {
                    this.m_BackgroundImage = (string)EvdaNor.RegistryHelper.regQuery_A_Key(RegRoot, regPath, SZ_REG_BACKGROUNDIMAGE_VALUE_NAME);
                }
                catch
                {//aqui puede ser que no estan...
                }
                try
                {
                    this.m_LastViewMode = (int)EvdaNor.RegistryHelper.regQuery_A_Key(RegRoot, regPath, SZ_REG_LASTVIEWMODE_VALUE_NAME);
                }
                catch
                {//aqui puede ser que no estan...
                }
                // NRURLBase has no such guard. A null value is added as is and replaced by the
                // constructor's default.
                string temp_NRURLBase = (string)EvdaNor.RegistryHelper.regQuery_A_Key(RegRoot, regPath, SZ_REG_NR_URLBASE_VALUE_NAME);
                // Added before DoRegReadForHTMLProvider runs, so a Providers subkey named
                // NRURLBASE cannot replace it.
                m_HTMLProviders.Add(temp_NRURLBase, "NRURLBASE", "NRURLBASE");
            }
            catch (Exception e)
            {
                DisplayError("DoRegReadConsoleEnvironment", e);
            }
        }

        private void DoRegReadForConcentrators()
        {
            // Adds one server per subkey of Concentrators. IP and port are required, x and y
            // default to 0, and the stored SS is decrypted with m_CryptKey. Servers are added with
            // no hierarchy and no agents. A failure stops the loop with one error box, and the
            // servers read so far stay.
            try
            {
                Interop.CryptHelperX.CryptHelperXO CryptHelper = new Interop.CryptHelperX.CryptHelperXOClass();

                Microsoft.Win32.RegistryKey RegRoot = Microsoft.Win32.Registry.LocalMachine;
                if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(RegRoot, SZ_REG_GALBEZO_BASE_PATH))
                    EvdaNor.RegistryHelper.regCreate_A_Key(RegRoot, SZ_REG_GALBEZO_BASE_PATH);
                if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(RegRoot, SZ_REG_GALBEZO_MMC_PATH))
                    EvdaNor.RegistryHelper.regCreate_A_Key(RegRoot, SZ_REG_GALBEZO_MMC_PATH);
                if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(RegRoot, SZ_REG_GALBEZO_CONFIGS_PATH))
                    EvdaNor.RegistryHelper.regCreate_A_Key(RegRoot, SZ_REG_GALBEZO_CONFIGS_PATH);
                if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(RegRoot, SZ_REG_GALBEZO_PROVIDERS_PATH))
                    EvdaNor.RegistryHelper.regCreate_A_Key(RegRoot, SZ_REG_GALBEZO_PROVIDERS_PATH);

                using (Microsoft.Win32.RegistryKey locKey = RegRoot.OpenSubKey(SZ_REG_GALBEZO_CONFIGS_PATH))
                {
                    foreach (string keyname in locKey.GetSubKeyNames())
                    {
                        string path = SZ_REG_GALBEZO_CONFIGS_PATH + @"\" + keyname;
                        string name = keyname;
                        string ip = EvdaNor.RegistryHelper.regQuery_A_Key(RegRoot, path, SZ_REG_IP_ADDRESS_VALUE_NAME).ToString();
                        // The port is stored as a string and parsed back, e.g. "12343" becomes
                        // 12343.
                        int port = Int32.Parse(EvdaNor.RegistryHelper.regQuery_A_Key(RegRoot, path, SZ_REG_IP_PORT_VALUE_NAME).ToString());
                        object X = EvdaNor.RegistryHelper.regQuery_A_Key(RegRoot, path, SZ_REG_ITEM_X_VALUE_NAME);
                        object Y = EvdaNor.RegistryHelper.regQuery_A_Key(RegRoot, path, SZ_REG_ITEM_Y_VALUE_NAME);
                        int x = 0;
                        int y = 0;
                        if (X != null)
                            x = (int)X;
                        if (Y != null)
                            y = (int)Y;

                        string crypted_ss = (string)EvdaNor.RegistryHelper.regQuery_A_Key(RegRoot, path, SZ_REG_SHARED_SECRET_VALUE_NAME);
                        string ss = CryptHelper.TripleDESDecrypt(crypted_ss, m_CryptKey);
                        this._Concentrators.Add("", null, ip, port, ss, name, x, y, name);
                    }
                }
            }
            catch (Exception e)
            {
                DisplayError("DoRegReadForConcentrators", e);
            }
        }

        private void DoRegDeleteOneConcentrator(string cid)
        {
            // Makes sure the parent keys exist, then deletes the Concentrators subkey whose name
            // equals cid exactly, if there is one.
            try
            {
                Interop.CryptHelperX.CryptHelperXO CryptHelper = new Interop.CryptHelperX.CryptHelperXOClass();

                Microsoft.Win32.RegistryKey RegRoot = Microsoft.Win32.Registry.LocalMachine;
                // If MainNode does not exist then we have to create it
                if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(RegRoot, SZ_REG_GALBEZO_BASE_PATH))
                    EvdaNor.RegistryHelper.regCreate_A_Key(RegRoot, SZ_REG_GALBEZO_BASE_PATH);
                if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(RegRoot, SZ_REG_GALBEZO_MMC_PATH))
                    EvdaNor.RegistryHelper.regCreate_A_Key(RegRoot, SZ_REG_GALBEZO_MMC_PATH);
                if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(RegRoot, SZ_REG_GALBEZO_CONFIGS_PATH))
                    EvdaNor.RegistryHelper.regCreate_A_Key(RegRoot, SZ_REG_GALBEZO_CONFIGS_PATH);
                if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(RegRoot, SZ_REG_GALBEZO_PROVIDERS_PATH))
                    EvdaNor.RegistryHelper.regCreate_A_Key(RegRoot, SZ_REG_GALBEZO_PROVIDERS_PATH);
                using (Microsoft.Win32.RegistryKey locKey = RegRoot.OpenSubKey(SZ_REG_GALBEZO_CONFIGS_PATH))
                {
                    foreach (string keyname in locKey.GetSubKeyNames())
                    {
                        if (keyname == cid)
                        {
                            EvdaNor.RegistryHelper.regDelete_A_Key(Microsoft.Win32.Registry.LocalMachine, SZ_REG_GALBEZO_CONFIGS_PATH, cid);
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DisplayError("DoRegReadForConcentrators", e);
            }
        }

        private void LoadXMLFromConcentrators()
        {
            // Load Data From Concentrators and Merge with existing XML Tree
            try
            {
                // Get XML subscriber and everything else from each concentrator
                foreach (KeyValuePair<string, EvdaNor.ConcentratorInfo> ks in this._Concentrators)
                {
                    EvdaNor.ConcentratorInfo concentrator = ks.Value;
                    LoadXMLFromConcentrator(concentrator.Name);
                }
            }
            catch (Exception e)
            {
                DisplayError("LoadXMLFromConcentrators", e);
            }
        }

        EvdaNorNode AddNode(XmlNode oElem, EvdaNorNode oTreeNode)
        {
            // Turns one XML node and its node children into scope nodes under oTreeNode, depth
            // first. With a null oTreeNode the element describes the root. Its attributes are
            // copied onto the existing RootNode, with -1 as both keys and the display name as its
            // path, and no new node is made.
            EvdaNorNode theNode = null;
            try
            {
                // Add Node to Console

                if (oTreeNode == null)
                {
                    theNode = (EvdaNorNode)this.RootNode;
                    // This is the root. no need to add, just validate root node attributes
                    string dispname = "";
                    string nodetype = "";
                    string associatedURL = "";
                    string iconURI = "";
                    string icon = "";

                    XmlNode attr;
                    attr = oElem.SelectSingleNode("@displayname");
                    if (attr != null) dispname = attr.Value;
                    attr = oElem.SelectSingleNode("@associatedurl");
                    if (attr != null) associatedURL = attr.Value;
                    attr = oElem.SelectSingleNode("@nodetype");
                    if (attr != null) nodetype = attr.Value;
                    attr = oElem.SelectSingleNode("@iconuri");
                    if (attr != null) iconURI = ReplaceURLBaseIfNeeded(attr.Value);
                    theNode.aURL = ReplaceURLBaseIfNeeded(associatedURL);
                    theNode.aAgentKey = "-1";
                    theNode.aConcentratorKey = "-1";
                    theNode.aPath = dispname;
                    theNode.aParentPath = "";
                    theNode.aType = nodetype;
                    theNode.displayname = dispname;

                    // The type gives the default icon name, e.g. top_node gives mmc_top_small. A
                    // name not found in the cache leaves image index 0.
                    icon = GetIconFromSZType(nodetype);
                    if (iconURI.Length == 0)
                        iconURI = icon;
                    int nImageIndex = 0;
                    theNode.ImageIndex = 0;
                    if (this.IconUri2ImageIndex.TryGetValue(iconURI, out nImageIndex))
                    {
                        theNode.ImageIndex = nImageIndex;
                        theNode.SelectedImageIndex = nImageIndex;
                    }

                    theNode.Initialize();
                }
                else
                {
                    theNode = AddScopeItem(oTreeNode, oElem, SnapInNodeRelationshipConstants.siParent, null);
                }

                // Build Child Nodes
                XmlNodeList nodeChildNodes = oElem.SelectNodes("./node");
                for (int i = 0; i < nodeChildNodes.Count; i++)
                {
                    AddNode(nodeChildNodes.Item(i), theNode);
                }
            }
            catch (Exception e)
            {
                DisplayError("AddNode", e);
            }
            return theNode;
        }

        /// <summary>
        /// Replaces the KEY of a URI if it exists,
        /// otherwise use GalbeZo Configuration Server
        /// </summary>
        /// <param name="theAssociatedUrl">input</param>
        /// <returns></returns>
        private string ReplaceURLBaseIfNeeded(string theAssociatedUrl)
        {
            EvdaNor.HTMLProvider thisProvider;
            string newAssociatedUrl = theAssociatedUrl;
            string str_Provider_Name;
            int iBegin = 0;
            int iEnd = theAssociatedUrl.IndexOf("%", Math.Min(2, theAssociatedUrl.Length));
            if (iEnd == -1)
            {
                if (!theAssociatedUrl.StartsWith("file://", StringComparison.Ordinal) &&
                    !theAssociatedUrl.StartsWith("http://", StringComparison.Ordinal))
                {
                    thisProvider = m_HTMLProviders["NRURLBASE"];
                    newAssociatedUrl = (new System.Uri(new System.Uri(thisProvider.Value),
                        theAssociatedUrl)).ToString();
                }
                return newAssociatedUrl;
            }
            str_Provider_Name = theAssociatedUrl.Substring(iBegin + 1, (iEnd - iBegin - 1));
            // An unknown provider name leaves the string unchanged.
            if (m_HTMLProviders.TryGetValue(str_Provider_Name, out thisProvider))
                return theAssociatedUrl.Replace("%" + str_Provider_Name + "%", thisProvider.Value);
            else
                return theAssociatedUrl;
        }

        private string GetIconFromSZType(string szType)
        {
            // Removes every _node and wraps the rest: ula_node gives mmc_ula_small, and
            // backup_migration_node gives mmc_backup_migration_small.
            return "mmc_" + szType.Replace("_node", "") + "_small";
        }

        private EvdaNorNode AddScopeItem(EvdaNorNode aParentNode, XmlNode aXmlNode, SnapInNodeRelationshipConstants aRelativeRelationShip, EvdaNorNode aRelativeNode)
        {
            // Creates a scope node from one XML element and attaches it, without its children.
            // Server and agent keys are inherited from the parent unless the element sets them: a
            // ula_node's display name becomes its server key, and an id attribute becomes its
            // agent key. Its path is the parent path plus /displayname.
            EvdaNorNode FolderItem = null;
            try
            {
                //Create a ScopePaneItem in the Scope Pane
                FolderItem = new EvdaNorNode();

                string displayname = "";
                string nodetype = "";
                string associatedURL = "";
                string icon = "";
                string iconURI = "";
                string strAgentId = "-1";
                string strConcentratorId = "-1";

                XmlNode attr;
                attr = aXmlNode.SelectSingleNode("@displayname");
                if (attr != null) displayname = attr.Value;
                attr = aXmlNode.SelectSingleNode("@associatedurl");
                if (attr != null) associatedURL = attr.Value;
                attr = aXmlNode.SelectSingleNode("@nodetype");
                if (attr != null) nodetype = attr.Value;
                attr = aXmlNode.SelectSingleNode("@id");
                if (attr != null) strAgentId = attr.Value;
                attr = aXmlNode.SelectSingleNode("@iconuri");
                if (attr != null) iconURI = ReplaceURLBaseIfNeeded(attr.Value);

                // If current node is a ULA set ConcentratorKey = displayname
                // Else set ConcentratorKey to parent ConcentratorKey
                if (nodetype == SZ_ULA_NODE)
                {
                    strConcentratorId = displayname;
                }

                icon = GetIconFromSZType(nodetype);
                if (iconURI.Length == 0)
                    iconURI = icon;


                GiveUniqueName();
                FolderItem.aURL = ReplaceURLBaseIfNeeded(associatedURL);
                if (strConcentratorId == "-1")
                    FolderItem.aConcentratorKey = aParentNode.aConcentratorKey;
                else
                    FolderItem.aConcentratorKey = strConcentratorId;

                if (strAgentId == "-1")
                    FolderItem.aAgentKey = aParentNode.aAgentKey;
                else
                    FolderItem.aAgentKey = strAgentId;

                FolderItem.aType = nodetype;
                FolderItem.aParentPath = aParentNode.aPath;
                FolderItem.aPath = aParentNode.aPath + "/" + displayname;
                FolderItem.displayname = displayname;

                int nImageIndex = 0;
                FolderItem.ImageIndex = 0;
                // Icons are tried under the bare name and as images/<name>.png, first in the
                // cache, then by download.
                string NewIcon = @"images/" + iconURI + ".png";
                if ((IconUri2ImageIndex.TryGetValue(iconURI, out nImageIndex)) ||
                    (IconUri2ImageIndex.TryGetValue(NewIcon, out nImageIndex)))
                {
                    FolderItem.ImageIndex = nImageIndex;
                    FolderItem.SelectedImageIndex = nImageIndex;
                }
                else
                {
                    nImageIndex = LoadIconFromURI(iconURI);
                    // A download result of 0 counts as a failure, so the .png form is tried next.
                    // If both fail, the node shows image 0.
                    if (nImageIndex == 0)
                        nImageIndex = LoadIconFromURI(NewIcon);
                    FolderItem.ImageIndex = nImageIndex;
                    FolderItem.SelectedImageIndex = nImageIndex;
                }

                FolderItem.Initialize();
                // insert node as last node
                if ((aRelativeRelationShip == SnapInNodeRelationshipConstants.siParent) || (aRelativeNode == null))
                    aParentNode.Children.Add(FolderItem);
                else
                    aRelativeNode.Children.Add(FolderItem);

                // akey holds the element's key/xpath text and the node path as small XML for the
                // pages. Elements without key/xpath get an empty xpath.
                XmlNode mykey = aXmlNode.SelectSingleNode("./key/xpath");
                string onkey = "";
                if (mykey != null)
                {
                    onkey = mykey.InnerText;
                }

                XmlDocument keyxml = new XmlDocument();
                XmlElement oEVDANORNode = keyxml.CreateElement("key");
                keyxml.AppendChild(oEVDANORNode);
                XmlElement oNDNSNode4X = keyxml.CreateElement("xpath");
                oEVDANORNode.AppendChild(oNDNSNode4X);

                XmlNode obberex3X = keyxml.CreateTextNode(onkey);
                oNDNSNode4X.AppendChild(obberex3X);
                XmlElement oNDNSNode4KEYX = keyxml.CreateElement("mmcpath");
                oEVDANORNode.AppendChild(oNDNSNode4KEYX);

                XmlNode obberex2X = keyxml.CreateTextNode(FolderItem.aPath);
                oNDNSNode4KEYX.AppendChild(obberex2X);

                string ho = keyxml.OuterXml;
                FolderItem.akey = ho;


                FolderItem.displayname = displayname;
            }
            catch (Exception e)
            {
                DisplayError("AddScopeItem", e);
            }

            return FolderItem;
        }

        private string GiveUniqueName()
        {
            // Names run Node1, Node2 and so on for the life of the snap-in.
            m_inc++;
            return "Node" + m_inc.ToString();
        }

        private void DoRegReadForHTMLProvider()
        {
            // Adds one provider per subkey of Providers, named after the subkey, with its URLBase
            // value. A name already present keeps its earlier value.
            try
            {
                Microsoft.Win32.RegistryKey RegRoot = Microsoft.Win32.Registry.LocalMachine;
                if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(RegRoot, SZ_REG_GALBEZO_BASE_PATH))
                    EvdaNor.RegistryHelper.regCreate_A_Key(RegRoot, SZ_REG_GALBEZO_BASE_PATH);
                if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(RegRoot, SZ_REG_GALBEZO_MMC_PATH))
                    EvdaNor.RegistryHelper.regCreate_A_Key(RegRoot, SZ_REG_GALBEZO_MMC_PATH);
                if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(RegRoot, SZ_REG_GALBEZO_PROVIDERS_PATH))
                    EvdaNor.RegistryHelper.regCreate_A_Key(RegRoot, SZ_REG_GALBEZO_PROVIDERS_PATH);

                using (Microsoft.Win32.RegistryKey locKey = RegRoot.OpenSubKey(SZ_REG_GALBEZO_PROVIDERS_PATH))
                {
                    foreach (string keyname in locKey.GetSubKeyNames())
                    {
                        string name = keyname;
                        string path = SZ_REG_GALBEZO_PROVIDERS_PATH + @"\" + keyname;
                        string localurlbase = (string)EvdaNor.RegistryHelper.regQuery_A_Key(Microsoft.Win32.Registry.LocalMachine, path, SZ_REG_PROVIDER_URLBASE_VALUE_NAME);
                        m_HTMLProviders.Add(localurlbase, name, name);
                    }
                }
            }
            catch (Exception e)
            {
                DisplayError("DoRegReadForHTMLProvider", e);
            }
        }

        public void ScopePaneItems_GetResultViewInfo(EvdaNorNode ScopePaneItem)
        {
            // Fills the transfer object that the pages read. The server settings XML and server id
            // are set when the node belongs to a known server, and the agent XML, node key and
            // agent id when it also belongs to a known agent. An early return leaves the remaining
            // fields with the values from a previous selection.
            try
            {
                if (ScopePaneItem == null) return; // Selected item is the current item
                string strConcentratorKey = ScopePaneItem.aConcentratorKey;
                string strAgentKey = ScopePaneItem.aAgentKey;
                if (strConcentratorKey == "") return;
                if (strConcentratorKey == "-1") return;
                EvdaNor.ConcentratorInfo myConcentrator = null;

                if (!_Concentrators.TryGetValue(strConcentratorKey, out myConcentrator)) return;
                // Obtain XML For ULA Concentrator
                this._transferObj.ULAXML = BuildXMLForULANode(strConcentratorKey);
                this._transferObj.XMLCSId = ScopePaneItem.aConcentratorKey;

                if (strAgentKey == "") return;
                if (strAgentKey == "-1") return;
                EvdaNor.AgentInfo myAgent = null;
                if (!myConcentrator.Subscribers.TryGetValue(strAgentKey, out myAgent)) return;

                // Obtain XML For This Node
                this._transferObj.XMLData = myAgent.XMLConf;
                this._transferObj.Key = ScopePaneItem.akey;
                this._transferObj.XMLCEId = ScopePaneItem.aAgentKey;
            }
            catch (Exception e)
            {
                DisplayError("ScopePaneItems_GetResultViewInfo", e);
            }
        }

        private string BuildXMLForULANode(string aULAKey)
        {
            // Writes the server as galbezo/parameters/parameter elements named Name, IP, Port, SS,
            // ConnectionStatus, x and y. XmlCSInfo.ReadFromXmlString reads this same shape back
            // when the page returns edited settings. Numbers are written as their decimal text,
            // e.g. Port 12343 as 12343.
            try
            {
                XmlDocument xmlInfoHierarchy = new XmlDocument();
                EvdaNor.ConcentratorInfo aConcentrator = null;

                aConcentrator = _Concentrators[aULAKey];

                XmlNode oNode = xmlInfoHierarchy.CreateProcessingInstruction("xml",
                    "version=\"1.0\" encoding=\"ISO-8859-1\"");
                xmlInfoHierarchy.InsertBefore(oNode, xmlInfoHierarchy.ChildNodes[0]);
                XmlElement oGalbeZoNode = xmlInfoHierarchy.CreateElement("galbezo");

                xmlInfoHierarchy.AppendChild(oGalbeZoNode);
                XmlElement oParamsNode = xmlInfoHierarchy.CreateElement("parameters");

                oGalbeZoNode.AppendChild(oParamsNode);

                #region Configuration
                XmlElement oParamNode = xmlInfoHierarchy.CreateElement("parameter");

                oParamsNode.AppendChild(oParamNode);
                oParamNode.SetAttribute("name", SZ_REG_CONFIG_NAME_VALUE_NAME);
                XmlNode Config = xmlInfoHierarchy.CreateTextNode(aConcentrator.Name);
                oParamNode.AppendChild(Config);
                #endregion

                #region IP
                XmlElement oIPNode = xmlInfoHierarchy.CreateElement("parameter");
                oParamsNode.AppendChild(oIPNode);
                oIPNode.SetAttribute("name", "IP");
                XmlNode IPNode = xmlInfoHierarchy.CreateTextNode(aConcentrator.IP);
                oIPNode.AppendChild(IPNode);
                #endregion

                #region Port
                XmlElement oPortNode = xmlInfoHierarchy.CreateElement("parameter");
                oParamsNode.AppendChild(oPortNode);
                oPortNode.SetAttribute("name", "Port");
                XmlNode PortNode = xmlInfoHierarchy.CreateTextNode(aConcentrator.Port.ToString());
                oPortNode.AppendChild(PortNode);
                #endregion

                #region SS
                XmlElement oSSNode = xmlInfoHierarchy.CreateElement("parameter");
                oParamsNode.AppendChild(oSSNode);
                oSSNode.SetAttribute("name", "SS");
                XmlNode SSNode = xmlInfoHierarchy.CreateTextNode(aConcentrator.SS);
                oSSNode.AppendChild(SSNode);
                #endregion

                #region Status
                XmlElement oStatusNode = xmlInfoHierarchy.CreateElement("parameter");
                oParamsNode.AppendChild(oStatusNode);
                oStatusNode.SetAttribute("name", "ConnectionStatus");
                XmlNode StatusNode = xmlInfoHierarchy.CreateTextNode(aConcentrator.GetBlablaForConnectionStatus());
                oStatusNode.AppendChild(StatusNode);
                #endregion

                #region X-POS
                XmlElement oXPosNode = xmlInfoHierarchy.CreateElement("parameter");
                oParamsNode.AppendChild(oXPosNode);
                oXPosNode.SetAttribute("name", SZ_REG_ITEM_X_VALUE_NAME);
                XmlNode XPosNode = xmlInfoHierarchy.CreateTextNode(aConcentrator.x.ToString());
                oXPosNode.AppendChild(XPosNode);
                #endregion

                #region Y-POS
                XmlElement oYPosNode = xmlInfoHierarchy.CreateElement("parameter");
                oParamsNode.AppendChild(oYPosNode);
                oYPosNode.SetAttribute("name", SZ_REG_ITEM_Y_VALUE_NAME);
                XmlNode YPosNode = xmlInfoHierarchy.CreateTextNode(aConcentrator.y.ToString());
                oYPosNode.AppendChild(YPosNode);
                #endregion

                return xmlInfoHierarchy.OuterXml;
            }
            catch (Exception e)
            {
                DisplayError("BuildXMLForULANode", e);
            }
            return "";
        }

        private void ReloadXMLFromConcentrator(string strKey)
        {
            // Unlike LoadXMLFromConcentrator, replaces the whole agent set, and any subscriber
            // failure ends the reload. Local edits and modified flags go with the old agent
            // objects. The finally block closes the wait dialog on every path.
            try
            {
                ShowWaitDialog("nrreloadingbox.htm");

                EvdaNor.ConcentratorInfo concentrator = _Concentrators[strKey];
                if (concentrator.ConnectUsingInternalValues() == 0)
                {
                    concentrator.XMLHierarchy = concentrator.XMLConfClient.GetXMLHierarchy();
                    XmlDocument xmldocht = new XmlDocument();
                    xmldocht.LoadXml(concentrator.XMLHierarchy);
                    XmlNodeList xmlnodelist = xmldocht.SelectNodes("xmlconfsrv/subscribers/subscriber");
                    // Clear Current Concentrator
                    concentrator.Subscribers = new EvdaNor.ConcentratorInfo.TSubscribers();

                    foreach (XmlNode xmlnode in xmlnodelist)
                    {
                        string EID = xmlnode.SelectSingleNode("id").InnerText;
                        string nodetype = xmlnode.SelectSingleNode("path/node/@nodetype").InnerText;
                        string displayname = "";
                        if (nodetype == SZ_AGENTS_NODE)
                        {
                            displayname = xmlnode.SelectSingleNode("path/node/node/@displayname").InnerText;
                        }
                        else
                        {
                            displayname = xmlnode.SelectSingleNode("path/node/@displayname").InnerText;
                        }
                        if (EID != "Extranodes")
                        {
                            string XMLConf = concentrator.XMLConfClient.GetXMLConfID(EID);
                            string XSLHierarchy = concentrator.XMLConfClient.GetXSLHierarchyID(EID);
                            concentrator.Subscribers.Add(XSLHierarchy, XMLConf, EID, EID);
                            concentrator.Subscribers[EID].Name = displayname;
                        }
                    }
                }
                else
                {
                    ConsoleMsgBox("Cannot Reload, reason is : " + concentrator.GetBlablaForConnectionStatus(), MessageBoxButtons.OK, MessageBoxIcon.Error, "Error");
                }
            }
            catch (Exception e)
            {
                DisplayError("ReloadXMLFromConcentrator", e);
            }
            finally
            {
                CloseWaitDialog();
            }
        }

        private void BackupConcentrator(string KeyXMLCS)
        {
            // Asks the backup agent to back up to the directory named in its XML. The returned
            // backup element is added to that agent's local copy under a unique name, the tree is
            // rebuilt, and the view moves to the Backups node. The new entry is local only, like
            // other local-copy changes.
            string theXMLBackupCET = "{40DC7637-31F1-46D9-B343-1A4657B9952B}";
            string question = "Do you really want to make a backup for the '" + KeyXMLCS + "' configuration server?";

            try
            {
                DialogResult mbrResult = ConsoleMsgBox(question, MessageBoxButtons.YesNo, MessageBoxIcon.Question, "Backup Configuration");
                if (mbrResult == DialogResult.Yes)
                {
                    SetMouseCursor(System.Windows.Forms.Cursors.WaitCursor);

                    EvdaNor.ConcentratorInfo theConcentrator = this._Concentrators[KeyXMLCS];
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.LoadXml(theConcentrator.Subscribers[theXMLBackupCET].XMLConf);
                    string backupdir = xmldoc.SelectSingleNode("document/directory").InnerText;
                    string XMLBackup = theConcentrator.XMLConfClient.ExecuteID(theXMLBackupCET, "<backupconf>" + System.Security.SecurityElement.Escape(backupdir) + "</backupconf>");
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(XMLBackup);

                    XmlNode xmlErrorNode = xmlDoc.SelectSingleNode("error");
                    // An error element in the reply stops the backup before the local copy
                    // changes.
                    if (xmlErrorNode != null)
                    {
                        SetMouseCursor(System.Windows.Forms.Cursors.Default);
                        ConsoleMsgBox("Error when backuping current configuration: " + xmlErrorNode.InnerText, MessageBoxButtons.OK, MessageBoxIcon.Error, "AlreTia QUAVEVIO");
                        return;
                    }

                    XmlDocument xmlNewBackupDoc = new XmlDocument();
                    xmlNewBackupDoc.LoadXml(XMLBackup);

                    string backupkey = xmlNewBackupDoc.SelectSingleNode("backup/@key").InnerText;
                    ((XmlElement)xmlNewBackupDoc.SelectSingleNode("backup")).SetAttribute("key", backupkey);

                    string backupname = xmlNewBackupDoc.SelectSingleNode("backup/@name").InnerText;
                    int i = 1;
                    string xx = backupname;
                    // A name clash gets a numeric suffix: if B exists, B-1 is tried, then B-2,
                    // until a free name is found.
                    while (xmldoc.SelectSingleNode("document/backups/backup[@name='" + xx + "']") != null)
                    {
                        xx = backupname + "-" + i.ToString();
                        i++;
                    }
                    if (xx != backupname)
                    {
                        ((XmlElement)xmlNewBackupDoc.SelectSingleNode("backup")).SetAttribute("name", xx);
                        backupname = xx;
                    }

                    XmlNode xxmml3 = xmldoc.SelectSingleNode("document/backups");
                    XmlNode xxmml4X = xmlNewBackupDoc.SelectSingleNode("backup");
                    xxmml3.AppendChild(xmldoc.ImportNode(xxmml4X, true));

                    this.MMCSnapInHTMLLinkXO_UpdateLocalCopyOfXMLCE(KeyXMLCS, theXMLBackupCET, xmldoc.OuterXml);
                    // An absolute path made of GalbeZo/, the server name and /Backups.
                    this.MMCSnapInHTMLLinkXO_Navigate("GalbeZo/" + KeyXMLCS + "/Backups", "#", 1);

                    SetMouseCursor(System.Windows.Forms.Cursors.Default);
                    // The message is built from the key split on '-'. The first part gives its
                    // first four, next two and last two characters joined by /, and the second
                    // gives its first two and last two joined by :. Parts that are too short make
                    // Substring throw, after the backup has already been added locally.
                    string[] backupkeyparts = backupkey.Split(new Char[] { '-' });
                    string bk1 = backupkeyparts[0].Substring(0, 4) + "/" + backupkeyparts[0].Substring(4, 2) + "/" + backupkeyparts[0].Substring(backupkeyparts[0].Length - 2);
                    string bk2 = backupkeyparts[1].Substring(0, 2) + ":" + backupkeyparts[1].Substring(backupkeyparts[1].Length - 2, 2);
                    ConsoleMsgBox("The backup for " + bk1 + " at " + bk2 + " for the current '" + KeyXMLCS + "' configuration has been successfully created and is available in Backup branch.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, "AlreTia QUAVEVIO");
                }
            }
            catch (Exception e)
            {
                DisplayError("Backup Configuration", e);
            }

        }

        public void UserDeleteXMLCS(string Name)
        {
            // Removes the server from memory and from the registry, then lets the diff remove its
            // scope node. An unknown name changes nothing.
            this._Concentrators.Remove(Name);
            this.DoRegDeleteOneConcentrator(Name);

            XmlDocument oldGeneralTree = new XmlDocument();
            oldGeneralTree.LoadXml(m_GeneralTreeXML.OuterXml);

            BuildTree();

            XmlNode oldGeneralTreeNode = oldGeneralTree.SelectSingleNode("galbezo");
            XmlNode newGeneralTreeNode = m_GeneralTreeXML.SelectSingleNode("galbezo");
            CompareAndUpdateMMCTree(oldGeneralTreeNode, newGeneralTreeNode, "");
        }
        public void UserAddXMLCS(string Name, string IP, int Port, string SS)
        {
            try
            {
                // Adds the server with x 50, y 100 and no agents, and shows its node with no
                // children. Its agents load when the node is expanded, and the registry entry is
                // written at shutdown.
                this._Concentrators.Add("", null, IP, Port, SS, Name, 50, 100, Name);

                XmlDocument oldGeneralTree = new XmlDocument();
                oldGeneralTree.LoadXml(m_GeneralTreeXML.OuterXml);

                BuildTree();

                XmlNode oldGeneralTreeNode = oldGeneralTree.SelectSingleNode("galbezo");
                XmlNode newGeneralTreeNode = m_GeneralTreeXML.SelectSingleNode("galbezo");
                CompareAndUpdateMMCTree(oldGeneralTreeNode, newGeneralTreeNode, "");
            }
            catch (Exception e)
            {
                DisplayError("UserAddXMLCS", e);
            }
        }

        private string AskForExportedFilePath()
        {
            System.Windows.Forms.SaveFileDialog saveFile = new System.Windows.Forms.SaveFileDialog();
            saveFile.Title = "Save As";
            saveFile.Filter = "XML Files (*.xml)|*.xml|Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
            saveFile.DefaultExt = "*.xml";
            // An empty string means the dialog was cancelled; callers test for it.
            if (this.Console.ShowDialog(saveFile) != System.Windows.Forms.DialogResult.OK) return "";
            return saveFile.FileName;
        }

        private string AskForImportedFilePath()
        {
            System.Windows.Forms.OpenFileDialog openFile = new System.Windows.Forms.OpenFileDialog();
            openFile.Title = "Save As";
            openFile.Filter = "XML Files (*.xml)|*.xml|Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
            openFile.DefaultExt = "*.xml";
            if (this.Console.ShowDialog(openFile) != System.Windows.Forms.DialogResult.OK) return "";
            return openFile.FileName;
        }

        //**************************
        //*** OnShutdown Function ***
        //**************************

        protected override void OnShutdown(AsyncStatus status)
        {
            // Revokes the ROT entry. Only after a successful login does it write the registry and
            // offer to save modified agents. A Yes saves that agent and every later modified one
            // without asking again. A No skips the rest of that server's agents, and the question
            // comes again at the next server with changes.
            try
            {
                _MMCSnapInHTMLLinkXO.RevokeFromROT();

                // Nothing is written to the registry or to the servers unless the login succeeded.
                if (!_bLogged) return;

                // Save Registry Part
                this.DoRegWriteConsoleEnvironment();

                doRegWriteForConcentrators();

                bool asked = false;
                DialogResult theMessageBoxResult = DialogResult.Yes;

                foreach (EvdaNor.ConcentratorInfo aConcentrator in _Concentrators.Values)
                {
                    foreach (EvdaNor.AgentInfo anAgent in aConcentrator.Subscribers.Values)
                    {
                        if (anAgent.modified)
                        {
                            if (!asked)
                            {
                                string question = "Do you want to save all your changes to the '" + aConcentrator.Name + "' configuration server?";
                                theMessageBoxResult = ConsoleMsgBox(question, MessageBoxButtons.YesNo, MessageBoxIcon.Question, "AlreTia QUAVEVIO");
                                if (theMessageBoxResult != DialogResult.Yes)
                                {
                                    break;
                                }
                                aConcentrator.XMLConfClient.PutXMLConfID(anAgent.ID, anAgent.XMLConf);
                                asked = true;
                            }
                            else
                            {
                                aConcentrator.XMLConfClient.PutXMLConfID(anAgent.ID, anAgent.XMLConf);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DisplayError("OnShutdown", e);
            }
        }

        private void doRegWriteForConcentrators()
        {
            // Writes each server under Concentrators\<Name>: IP, port as a string, x, y, and SS
            // encrypted with m_CryptKey. The stored SS is rewritten only when it is missing or
            // when decrypting it with the current key gives a different value.
            try
            {
                Microsoft.Win32.RegistryKey RegRoot = Microsoft.Win32.Registry.LocalMachine;
                if (EvdaNor.RegistryHelper.regDoes_Key_Exist(RegRoot, SZ_REG_GALBEZO_BASE_PATH) == false)
                    EvdaNor.RegistryHelper.regCreate_A_Key(RegRoot, SZ_REG_GALBEZO_BASE_PATH);
                if (EvdaNor.RegistryHelper.regDoes_Key_Exist(RegRoot, SZ_REG_GALBEZO_MMC_PATH) == false)
                    EvdaNor.RegistryHelper.regCreate_A_Key(RegRoot, SZ_REG_GALBEZO_MMC_PATH);
                if (EvdaNor.RegistryHelper.regDoes_Key_Exist(RegRoot, SZ_REG_GALBEZO_CONFIGS_PATH) == false)
                    EvdaNor.RegistryHelper.regCreate_A_Key(RegRoot, SZ_REG_GALBEZO_CONFIGS_PATH);

                foreach (EvdaNor.ConcentratorInfo aConcentrator in _Concentrators.Values)
                {
                    string locpath = SZ_REG_GALBEZO_CONFIGS_PATH + @"\" + aConcentrator.Name;
                    if (EvdaNor.RegistryHelper.regDoes_Key_Exist(RegRoot, locpath) == false)
                    {
                        EvdaNor.RegistryHelper.regCreate_A_Key(RegRoot, locpath);
                    }
                    EvdaNor.RegistryHelper.regCreate_Key_Value(RegRoot, locpath, SZ_REG_IP_ADDRESS_VALUE_NAME, aConcentrator.IP, true);
                    Interop.CryptHelperX.CryptHelperXO CryptHelper = new Interop.CryptHelperX.CryptHelperXOClass();
                    string crypted_ss = CryptHelper.TripleDESEncrypt(aConcentrator.SS, m_CryptKey);
                    object ont = EvdaNor.RegistryHelper.regQuery_A_Key(RegRoot, locpath, SZ_REG_SHARED_SECRET_VALUE_NAME);
                    if (ont == null)
                    {
                        EvdaNor.RegistryHelper.regCreate_Key_Value(RegRoot, locpath, SZ_REG_SHARED_SECRET_VALUE_NAME, crypted_ss, false);
                    }
                    else
                    {
                        string check_before = (string)ont;
                        string checking = CryptHelper.TripleDESDecrypt(check_before, m_CryptKey);
                        if (checking != aConcentrator.SS)
                        {
                            EvdaNor.RegistryHelper.regCreate_Key_Value(RegRoot, locpath, SZ_REG_SHARED_SECRET_VALUE_NAME, crypted_ss, false);
                        }
                    }
                    EvdaNor.RegistryHelper.regCreate_Key_Value(RegRoot, locpath, SZ_REG_IP_PORT_VALUE_NAME, aConcentrator.Port.ToString(), false);
                    EvdaNor.RegistryHelper.regCreate_Key_Value(RegRoot, locpath, SZ_REG_ITEM_X_VALUE_NAME, aConcentrator.x, false);
                    EvdaNor.RegistryHelper.regCreate_Key_Value(RegRoot, locpath, SZ_REG_ITEM_Y_VALUE_NAME, aConcentrator.y, false);
                }
            }
            catch (Exception e)
            {
                DisplayError("doRegWriteForConcentrators", e);
            }
        }

        private void DoRegWriteConsoleEnvironment()
        {
            // Only makes sure the base and MMC keys exist; no values are written here.
            try
            {
                Microsoft.Win32.RegistryKey RegRoot = Microsoft.Win32.Registry.LocalMachine;
                // If MainNode does not exist then we have to create it
                if (EvdaNor.RegistryHelper.regDoes_Key_Exist(RegRoot, SZ_REG_GALBEZO_BASE_PATH) == false)
                    EvdaNor.RegistryHelper.regCreate_A_Key(RegRoot, SZ_REG_GALBEZO_BASE_PATH);
                if (EvdaNor.RegistryHelper.regDoes_Key_Exist(RegRoot, SZ_REG_GALBEZO_MMC_PATH) == false)
                    EvdaNor.RegistryHelper.regCreate_A_Key(RegRoot, SZ_REG_GALBEZO_MMC_PATH);
            }
            catch (Exception e)
            {
                DisplayError("DoRegWriteConsoleEnvironment", e);
            }
        }
    }
}
