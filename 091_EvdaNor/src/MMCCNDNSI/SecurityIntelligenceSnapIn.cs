/*
 * Runs an MMC snap-in that shows configuration servers (concentrators) and their agents as a scope
 * tree, and links that tree to an HTML view through a shared transfer object and the
 * MMCSnapInHTMLLinkXO_* callbacks. Server settings come from the registry into _Concentrators,
 * keyed by server name. Each server's hierarchy and per-agent XML come over its XMLConfClient
 * connection, and BuildTree turns all of it into one XML image held in m_GeneralTreeXML. Changes
 * to servers or agent data follow one pattern: copy the old image, call BuildTree, then let
 * CompareAndUpdateMMCTree add or remove only the scope nodes whose display names changed. Imported
 * or restored agent XML is kept locally and marked with a trailing '*' until
 * MMCSnapInHTMLLinkXO_UpdateXMLCE or OnShutdown sends it to the server.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

namespace MMCCNDNSI {
/// <summary>
/// The snap-in holds the only in-memory copy of the server list and the scope tree. Server entries
/// reach the registry only in OnShutdown through doRegWriteForConcentrators, while removed or
/// renamed servers are deleted from the registry at once by DoRegDeleteOneConcentrator.
/// </summary>
[Microsoft.ManagementConsole.SnapInAbout("EVDANOR")]
[Microsoft.ManagementConsole.SnapInSettings("{BA21423B-F4E4-4b81-9BD1-E0A5D5C8AEB6}", DisplayName="Brightfield QUAVEVIO SnapIn",Description="Brightfield Network Security Intelligence MMC")]
public class SecurityIntelligenceSnapIn: Microsoft.ManagementConsole.SnapIn {
#region Member Variables
// Data members
private EvdaNorNode _currentScopeItem;
/// <summary>
/// NavigateToNode and MMCSnapInHTMLLinkXO_Navigate call SelectScopeNode on this view, so it has to
/// be set before any navigation request arrives.
/// </summary>
Microsoft.ManagementConsole.View _currentview;
/// <summary>
/// Together with _bLoginFailed this makes EnsureLoggedOn a one-time gate: once either flag is true
/// the login dialog is not shown again, and OnShutdown saves nothing unless _bLogged is true.
/// </summary>
bool _bLogged = false;
bool _bLoginFailed = false;
#endregion
#region Accessor methods
/// <summary>
/// Implicit target of many callbacks: GetXMLCS and GetXMLCE fall back to this node's server and
/// agent keys when given an empty key, and the Navigate methods use it to turn relative paths into
/// absolute ones.
/// </summary>
public EvdaNorNode CurrentScopePaneItem {
    get {
        return _currentScopeItem;
    }
    set {
        _currentScopeItem = value;
    }
}
public Microsoft.ManagementConsole.View CurrentView {
    /**
 * Provides read/write access to private member <See cref="_currentview"/>
 */
    get {
        return _currentview;
    }
    set {
        _currentview = value;
    }
}
#endregion Accessor methods
#region Constants
// the name of the root nodes
private const string SZ_MMC_GALBEZO_ROOT_NAME = "GalbeZo";
private const string SZ_HTMLNODE = "HTMLNode";
private const string SZ_STATICNODE = "Static Node";
//String meaning top node as known in MMCNodeIconFactory(format specific)
public const string SZ_TOP_NODE = "top_node";
/// <summary>
/// AddScopeItem takes the server key from the display name of a node with this type, and
/// ScopeItems_Expand reloads that server from the network when such a node expands.
/// </summary>
public const string SZ_ULA_NODE = "ula_node";
/// <summary>
/// When a subscriber's hierarchy path starts with a node of this type, both load methods take the
/// agent name from the nested node one level down instead of from the first node.
/// </summary>
private const string SZ_AGENTS_NODE = "agents_node";
private const string SZ_AGENT_NODE = "agent_node";
private const string SZ_COMAGENT_NODE = "comagent_node";
public const string SZ_BACKUP_MIGRATION_NODE = "backup_migration_node";
public const string SZ_BACKUP_WIZARD_NODE = "backup_wizard_node";
public const string SZ_BACKUP_MANUAL_NODE = "backup_manual_node";
// Transient strings
private const string SZ_XMLCS_NODE_ASSOCIATED_URL = "%NRURLBASE%nrxmlcs.html";
private const string SZ_TOP_NODE_ASSOCIATED_URL = "%NRURLBASE%nrtop.html";
private const string SZ_TOP_NODE_DISPLAY_NAME = "Brightfield";
/// <summary>
/// All these keys live under HKEY_LOCAL_MACHINE. Each subkey of the Concentrators key is one
/// server, named by the subkey, and each subkey of the Providers key is one HTML provider, named
/// the same way.
/// </summary>
private const string SZ_REG_GALBEZO_BASE_PATH = @"SOFTWARE\GalbeZo";
private const string SZ_REG_GALBEZO_MMC_PATH = @"SOFTWARE\GalbeZo\MMC";
private const string SZ_REG_GALBEZO_CONFIGS_PATH = @"SOFTWARE\GalbeZo\MMC\Concentrators";
private const string SZ_REG_GALBEZO_PROVIDERS_PATH = @"SOFTWARE\GalbeZo\MMC\Providers";
private const string SZ_REG_CONFIG_NAME_VALUE_NAME = "Name";
private const string SZ_REG_IP_ADDRESS_VALUE_NAME = "IpAddress";
private const string SZ_REG_IP_PORT_VALUE_NAME = "IpPort";
private const string SZ_REG_SHARED_SECRET_VALUE_NAME = "SharedSecret";
private const string SZ_REG_ITEM_X_VALUE_NAME = "x";
private const string SZ_REG_ITEM_Y_VALUE_NAME = "y";
private const string SZ_REG_HAVEBACKGROUNDIMAGE_VALUE_NAME = "HaveBackgroundImage";
private const string SZ_REG_BACKGROUNDIMAGE_VALUE_NAME = "BackgroundImage";
private const string SZ_REG_LASTVIEWMODE_VALUE_NAME = "LastViewMode";
/// <summary>
/// Value that UserChangeLoginPasword reads, deletes before showing the login dialog, and writes
/// back unchanged when that dialog is cancelled.
/// </summary>
private const string SZ_REG_CRYPT_KEY_VALUE_NAME = "a";
private const string SZ_REG_ENABLE_RENAMED_VALUE_NAME = "EnableImportRenaming";
private const string SZ_REG_NR_URLBASE_VALUE_NAME = "NRURLBase";
private const string SZ_REG_PROVIDER_URLBASE_VALUE_NAME = "URLBase";
private const string SZ_REG_GALBEZO_GENERAL_PATH = @"SOFTWARE\GalbeZo\General";
private const string SZ_REG_GALBEZO_PATH_VALUE_NAME= "Installation Path";
private const string SZ_REG_GALBEZO_VERSION_VALUE_NAME = "version";
/// <summary>
///  Enum for generic node relationships used for node insertion
/// </summary>
public enum SnapInNodeRelationshipConstants  {
    /// <summary>
    /// AddScopeItem only tells siParent, or a missing relative node, apart from all other values;
    /// CompareAndUpdateMMCTree passes siParent or siNext.
    /// </summary>
    siFirst=0,
    siNext=1,
    siParent=2,
    siPrevious=3
}
#endregion Constants
/// <summary>
/// Resolves a server key to its ConcentratorInfo. An empty key falls back to the selected node's
/// server key, which is written back through the ref parameter only when it names a listed server;
/// '' and '-1' mark nodes without a server. Example: with a node of server 'S1' selected and
/// KeyXMLCS == '', KeyXMLCS becomes 'S1' and S1's info is returned. An unknown key returns null and
/// leaves the key as it was.
/// </summary>
private EvdaNor.ConcentratorInfo GetXMLCS(ref string KeyXMLCS) {
    if (KeyXMLCS == "") {
        if (CurrentScopePaneItem != null) {
            string tmp = CurrentScopePaneItem.aConcentratorKey;
            if ((tmp != "") && (tmp != "-1")) {
                if (this._Concentrators.ContainsKey(tmp)) {
                    KeyXMLCS = tmp;
                    return this._Concentrators[tmp];
                }
            }
        }
    }
    else {
        if (this._Concentrators.ContainsKey(KeyXMLCS)) {
            return this._Concentrators[KeyXMLCS];
        }
    }
    return null;
}
#region MMC Snapin Overrides...
/// <summary>
/// BuildTree has to run first, because AddNode reads the top node description from the
/// m_GeneralTreeXML it produces. Passing null as parent makes AddNode fill in the RootNode created
/// here instead of adding a child; servers from the registry join the tree later, when
/// ScopeItems_Expand handles the root.
/// </summary>
protected override void OnInitialize() {
    base.OnInitialize();
    BuildTree();
    XmlNode RootNodeDesc = m_GeneralTreeXML.SelectSingleNode("/galbezo/node");
    base.RootNode = new EvdaNorNode();
    AddNode(RootNodeDesc,null);
}
#endregion MMC Snapin Overrides...
#region Member variables
/// <summary>
/// Counter behind GiveUniqueName; it only grows.
/// </summary>
int m_inc = 0;
/// <summary>
/// Key returned by the login dialog. DoRegReadForConcentrators decrypts and
/// doRegWriteForConcentrators encrypts the stored shared secrets with it, so both depend on a
/// successful EnsureLoggedOn having filled it.
/// </summary>
string m_CryptKey="";
/// <summary>
/// XML image of the whole scope tree: a galbezo root, one top node, and one node per server below
/// it. BuildTree replaces the document, so callers copy its OuterXml into a new document first to
/// keep the old image for CompareAndUpdateMMCTree.
/// </summary>
XmlDocument m_GeneralTreeXML = null;
/// <summary>
/// Server list keyed by server name. BuildTree, MMCSnapInHTMLLinkXO_SetModifiedFlag and
/// doRegWriteForConcentrators rely on each key being equal to the entry's Name, and every caller of
/// Add keeps that by passing the name as the key.
/// </summary>
public class TConcentrators: Dictionary<string,EvdaNor.ConcentratorInfo> {
    /// <summary>
    /// Builds a ConcentratorInfo from the given values and stores it under sKey. A key already in
    /// the dictionary makes the base Dictionary.Add throw ArgumentException, and the new object is
    /// then not stored.
    /// </summary>
    public EvdaNor.ConcentratorInfo Add(string XMLHierarchy,EvdaNor.ConcentratorInfo.TSubscribers Subscribers,string IP,int Port,string SS,string Name,int x,int y,string sKey)  {
        EvdaNor.ConcentratorInfo oConcentratorInfo= new EvdaNor.ConcentratorInfo();
        oConcentratorInfo.XMLHierarchy=XMLHierarchy;
        oConcentratorInfo.Subscribers=Subscribers;
        oConcentratorInfo.IP=IP;
        oConcentratorInfo.Port=Port;
        oConcentratorInfo.SS=SS;
        oConcentratorInfo.Name=Name;
        oConcentratorInfo.x=x;
        oConcentratorInfo.y=y;
        if (sKey.Length==0) {
            this.Add("",oConcentratorInfo);
        }
        else {
        this.Add(sKey,oConcentratorInfo);
        }
        return oConcentratorInfo;
    }
}
TConcentrators _Concentrators = new TConcentrators();
XmlDocument m_TheXSLHierarchy;
int m_HaveBackgroundImage = 0;
string m_BackgroundImage = "";
int m_LastViewMode = 1;
string m_NRURLBase = "";
EvdaNor.HTMLProviders m_HTMLProviders = new EvdaNor.HTMLProviders();
string m_Version;
public string _InstallPath = "";
/// <summary>
/// HTML link object: the callbacks report failures to it through SetLastError, and OnShutdown
/// revokes it from the running object table before anything else.
/// </summary>
public Interop.MMCSnapInHTMLLink.MMCSnapInHTMLLinkXO _MMCSnapInHTMLLinkXO;
/// <summary>
/// Shared transfer object. ScopePaneItems_GetResultViewInfo fills it for the selected node, and
/// OnUserChangeXMLCSSettings reads the edited server parameters back from its ULAXML property.
/// </summary>
public Interop.MmcTalkWithUrlView.IShare _transferObj;
/// <summary>
/// Created on demand by ShowWaitDialog and dropped by CloseWaitDialog, so each show after a close
/// uses a new instance.
/// </summary>
Interop.NRMDlg.NRDlgXClass _WaitDlg = null;
/// <summary>
/// One-shot switch set by NavigateWithoutUpdate; the next
/// MMCSnapInHTMLLinkXO_UpdateLocalCopyOfXMLCE call clears it and returns without storing anything.
/// </summary>
bool g_DoNotUpdate = false;
/// <summary>
/// Holds concentrator settings parsed from the galbezo/parameters form built by BuildXMLForULANode.
/// Name, IP, Port and SS are required. x and y stay 0 when absent.
/// </summary>
private class XmlCSInfo {
    public string Name = "";
    public string IP = "";
    public int Port = 12343;
    public string SS = "";
    public int x ;
    public int y ;
    public string ConnectionStatus = "";
    /// <summary>
    /// A missing Name, IP, Port or SS parameter makes SelectSingleNode return null and the
    /// InnerText access throw; a non-numeric Port, x or y makes int.Parse throw. In both cases the
    /// fields keep what was assigned before the failure. This method leaves ConnectionStatus unset.
    /// </summary>
    public void ReadFromXmlString(string xml) {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(xml);
        Name = xmlDoc.SelectSingleNode("/galbezo/parameters/parameter[@name='Name']").InnerText;
        IP = xmlDoc.SelectSingleNode("/galbezo/parameters/parameter[@name='IP']").InnerText;
        Port = int.Parse(xmlDoc.SelectSingleNode("/galbezo/parameters/parameter[@name='Port']").InnerText);
        SS = xmlDoc.SelectSingleNode("/galbezo/parameters/parameter[@name='SS']").InnerText;
        XmlNode tmp=xmlDoc.SelectSingleNode("/galbezo/parameters/parameter[@name='x']");
        if(tmp!=null) {
            x= int.Parse(tmp.InnerText);
        }
        tmp=xmlDoc.SelectSingleNode("/galbezo/parameters/parameter[@name='y']");
        if(tmp!=null) {
            y= int.Parse(tmp.InnerText);
        }
    }
}
/// <summary>
/// Mapping from imageUri to the mmc corresponding index.
/// </summary>
Dictionary<string, int> IconUri2ImageIndex = new Dictionary<string, int>();
#endregion Member variables
#region methods
/// <summary>
/// OK with retries left marks the session logged on. OK or cancel with m_Retry at 0 sets
/// _bLoginFailed, which blocks every later attempt. Cancel with retries left returns false but lets
/// the next call ask again. m_CryptKey is taken from the dialog whenever it closes with OK,
/// including the case where the login is then marked failed.
/// </summary>
public bool EnsureLoggedOn() {
    if (!_bLogged && !_bLoginFailed) {
        EvdaNor.LoginDlg myLogin = new EvdaNor.LoginDlg();
        myLogin.FirstRun();
        if (Console.ShowDialog(myLogin) == DialogResult.OK) {
            if (myLogin.m_Retry == 0) {
                _bLoginFailed = true;
            }
            else {
                _bLogged = true;
            }
            m_CryptKey = myLogin.m_CryptKey;
        }
        else {
            if (myLogin.m_Retry == 0) {
                _bLoginFailed = true;
            }
            return false;
        }
    }
    return _bLogged;
}
/// <summary>
/// Returns the whole file as text, or '' after showing the error when it cannot be opened or read,
/// so callers cannot tell an empty file from a failure.
/// </summary>
private string Read_Files(string afile) {
    try {
        //Open Stream Reader
        StreamReader oStreamReader = new StreamReader(afile);
        // Load all text into var
        return oStreamReader.ReadToEnd();
    }
    catch(Exception Ex) {
        DisplayError("Read_Files", Ex);
    }
    return "";
}
/// <summary>
/// Finds the first node, in getAllsNode order, whose server and agent keys both match, and returns
/// its path without the last segment. Example: a match at 'Top/S1/Agents/A1' gives 'Top/S1/Agents'.
/// No match returns ''; a matching path without '/' makes Substring throw, and the catch shows the
/// error and also returns ''.
/// </summary>
string MMCPathFromTopToParentOfAgent(string aConcentrator, string aAgent) { try {
    string mmcPath="";
    foreach(EvdaNorNode subNode in ((EvdaNorNode)(this.RootNode)).getAllsNode() ) {
        if (subNode.aConcentratorKey==aConcentrator) {

            if (subNode.aAgentKey==aAgent) {
                mmcPath=subNode.aPath;
                break;
            }
        }
    }
    if (mmcPath!="") {
        int p=mmcPath.LastIndexOf("/");
        string mmcPath2=mmcPath.Substring(0, p);
        return mmcPath2;
    }
    }
        catch(Exception Err) {
DisplayError("MMCPathFromTopToParentOfAgent",Err);}
    return "";
}

/// <summary>
/// For the data of ULA on user space
/// </summary>
void OnUserReload_XmlCS() { if (CurrentScopePaneItem == null) return;
    // Fetches the selected server's hierarchy and agent XML again, then rebuilds and diffs the
    // tree. Afterwards every node of that server gets its stored display name back, which removes
    // any '*' that MMCSnapInHTMLLinkXO_SetModifiedFlag added.
    string KeyXMLCS = CurrentScopePaneItem.aConcentratorKey;
    ReloadXMLFromConcentrator(KeyXMLCS);
    // The copy has to be made before BuildTree replaces m_GeneralTreeXML; loading OuterXml into a
    // new document gives an independent image that BuildTree cannot alter, and
    // CompareAndUpdateMMCTree needs both images to add only what changed.
    XmlDocument originalMMCTree = new XmlDocument();
    originalMMCTree.LoadXml(m_GeneralTreeXML.OuterXml);
    BuildTree();
    XmlNode originalTree = originalMMCTree.SelectSingleNode("galbezo");
    XmlNode newTree = m_GeneralTreeXML.SelectSingleNode("galbezo");
    CompareAndUpdateMMCTree(originalTree, newTree, "");
    foreach(EvdaNorNode subNode in ((EvdaNorNode)(RootNode)).getAllsNode() ) {
        if (subNode.aConcentratorKey==KeyXMLCS   ) {
            (subNode).DisplayName=subNode.displayname;
        }
    } 
}
/// <summary>
/// Applies edited server settings taken from _transferObj.ULAXML, the parameter form that
/// BuildXMLForULANode wrote there. The old entry is dropped and added again under the new name; the
/// new registry subkey is written only by doRegWriteForConcentrators at shutdown. The wait dialog
/// closes on every path that returns normally.
/// </summary>
void OnUserChangeXMLCSSettings() {
    SetMouseCursor(System.Windows.Forms.Cursors.Default);
    ShowWaitDialog("nrreconnectingbox.htm");
    if (CurrentScopePaneItem != null) {
        string ULAKey = CurrentScopePaneItem.aConcentratorKey;
        if ((ULAKey != "") && (ULAKey != "-1")) {
            EvdaNor.ConcentratorInfo oConcentratorInfo = null;
            // A selected node whose server is not listed only opens and closes the wait dialog.
            if (_Concentrators.TryGetValue(ULAKey, out oConcentratorInfo)) {
                XmlCSInfo oXmlCSInfo = new XmlCSInfo();
                oXmlCSInfo.ReadFromXmlString(_transferObj.ULAXML);
                _Concentrators.Remove(ULAKey);
                // The registry subkey is deleted only on a rename; with the same name it stays and
                // is overwritten at shutdown.
                if (ULAKey != oXmlCSInfo.Name) {
                    DoRegDeleteOneConcentrator(ULAKey);
                }
                string strName = oXmlCSInfo.Name;
                string strIP = oXmlCSInfo.IP;
                int nPort = oXmlCSInfo.Port;
                string strSS = oXmlCSInfo.SS;
                int x = oXmlCSInfo.x;
                int y = oXmlCSInfo.y;
                // The entry starts without hierarchy or subscribers; LoadXMLFromConcentrator then
                // fetches both from the server before the tree is rebuilt.
                _Concentrators.Add("",null, strIP, nPort, strSS, strName,x,y, strName);
                LoadXMLFromConcentrator(strName);
                XmlDocument originalMMCTree = new XmlDocument();
                originalMMCTree.LoadXml(m_GeneralTreeXML.OuterXml);
                BuildTree();
                XmlNode originalTree = originalMMCTree.SelectSingleNode("galbezo");
                XmlNode newTree = m_GeneralTreeXML.SelectSingleNode("galbezo");
                CompareAndUpdateMMCTree(originalTree, newTree, "");
            }
        }
    }
    CloseWaitDialog();
    SetMouseCursor(System.Windows.Forms.Cursors.Default);
}
/// <summary>
/// Backs up the selected node's server after the confirmation in BackupConcentrator; without a
/// selection nothing happens.
/// </summary>
public void OnUserBackupXMLCS() {
    if (CurrentScopePaneItem ==null) return;
    string strKey = CurrentScopePaneItem.aConcentratorKey;
    BackupConcentrator(strKey);
}
/// <summary>
/// Writes the selected filter plus the parsers, tasks and WMI consumers tied to it into an nrexport
/// file. The filter key returned by AddFilterToExportFile is the value parsers carry in
/// parserconfig/format and tasks in target, so it picks which of them go along. Any failure,
/// including a node of an unlisted server or a missing subscriber, ends in a message box, and no
/// file is written because Save is the last step.
/// </summary>
public void OnUserExportFilter() {
    try {
        EvdaNorNode oCurrentNode = (EvdaNorNode)CurrentScopePaneItem;
        string strExportedFile = AskForExportedFilePath();
        if (strExportedFile == "") return;
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(GenerateExportXML());

        EvdaNor.ConcentratorInfo oConcentratorInfo = (EvdaNor.ConcentratorInfo)_Concentrators[oCurrentNode.aConcentratorKey];

        string strBckPath = oCurrentNode.GetXpathFromKey();

        string strTargetFilter = AddFilterToExportFile(ref xmlDoc, ref oConcentratorInfo, strBckPath);

        // Example: with filter key 'K' this selects every /document/dsns/dsn whose
        // specificcomponentxmlstream/document/parserconfig/format equals 'K'.
        string strConditionalTarget = "/document/dsns/dsn[specificcomponentxmlstream/document/parserconfig/format='" + strTargetFilter + "']";

        // Flat file and syslog parsers
        AddItemsToExportFile(ref xmlDoc, ref oConcentratorInfo, "{58A30EDF-5342-4733-912A-E1A09A25ACA0}", strConditionalTarget, "parsers", strBckPath);
        AddItemsToExportFile(ref xmlDoc, ref oConcentratorInfo, "{ED764187-0C1F-11D7-8B6A-0050BA0D4458}", strConditionalTarget, "parsers", strBckPath);

        // Tasks
        if (oConcentratorInfo.Subscribers.ContainsKey("{E19E1ACF-3CFC-4BAA-84DD-3FE895AEED13}")) {
            // Dont consider task with only a target from a flatfile and syslog parsers.
            AddItemsToExportFile(ref xmlDoc, ref oConcentratorInfo, "{E19E1ACF-3CFC-4BAA-84DD-3FE895AEED13}", "/document/tasks/task[target='" + strTargetFilter + "']", "tasks", strBckPath);
        }

        // WMI filter and other filters
        if (oConcentratorInfo.Subscribers.ContainsKey("{E1110A73-E65E-11D6-8B48-0050BA0D4458}") && strTargetFilter == "Microsoft WMI") {
            // Consumers are exported only for the filter keyed 'Microsoft WMI' and only when the
            // server has this subscriber; this first query takes the enabled local consumers.
            AddItemsToExportFile(ref xmlDoc, ref oConcentratorInfo, "{E1110A73-E65E-11D6-8B48-0050BA0D4458}", "/document/consumers/consumer[benabled='1']", "consumers", strBckPath);
            // The predicate keeps consumers whose name appears among the active consumers of an
            // enabled computer list; AddItemsToExportFile replaces <BACKUP_PATH>, which becomes
            // empty outside a backup so the inner path starts at the same configuration's
            // /document.
            AddItemsToExportFile(ref xmlDoc, ref oConcentratorInfo, "{AD232B9F-38A8-4E1C-9246-DB5AACEA84E1}", "/document/consumers/consumer[<BACKUP_PATH>/document/computerlists/computerlist[benabled='1']/activeconsumers/consumer=name]", "consumers", strBckPath);
        }

        xmlDoc.Save(strExportedFile);
        ConsoleMsgBox("The filter and parsers have been successfully exported.", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, "Brightfield QUAVEVIO");
    }
    catch(Exception ex) {
        ConsoleMsgBox("Error exporting filter " + ex.Message, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, "Brightfield QUAVEVIO");
    }
}
/// <summary>
/// Empty skeleton whose four sections the Add*ToExportFile methods fill and whose paths
/// UserImportFilter reads back.
/// </summary>
string GenerateExportXML() {
    return "<?xml version=\"1.0\"?><nrexport><filters/><parsers/><tasks/><consumers/></nrexport>";
}

/// <summary>
/// Copies the node at strXPath and the rules group with the same key, found two levels up under
/// rules/rulesgroups, into a new filter element under /nrexport/filters, and returns that key. A
/// path into /document/backups is read from the subscriber CeidToBackupName maps to 'backups', any
/// other from the one it maps to 'ula'. strXPath must be at least 17 characters long, or Substring
/// throws.
/// </summary>
string AddFilterToExportFile(ref XmlDocument xmlDoc, ref EvdaNor.ConcentratorInfo oConcentratorInfo, string strXPath) {
    XmlDocument xmlSourceDoc = new XmlDocument();
    string tmp = "";
    // '/document/backups' is exactly 17 characters, so this prefix test picks out filters stored
    // inside a backup.
    if (strXPath.Substring(0, 17) == "/document/backups") tmp = "{40DC7637-31F1-46D9-B343-1A4657B9952B}";
        else tmp = "{9625F762-C4E4-11D6-852D-00C04F6199CF}";
    xmlSourceDoc.LoadXml(oConcentratorInfo.Subscribers[tmp].XMLConf);
    XmlNode NodeToExport = xmlSourceDoc.SelectSingleNode(strXPath);
    string strKey = NodeToExport.SelectSingleNode("@key").InnerText;
    XmlNode RulesGroup = NodeToExport.SelectSingleNode("../../rules/rulesgroups[@key='" + strKey + "']");
    XmlNode nodeFilters = xmlDoc.SelectSingleNode("/nrexport/filters");
    XmlNode nodeFilter = xmlDoc.CreateElement("filter");
    nodeFilter.AppendChild(xmlDoc.ImportNode(NodeToExport, true));
    nodeFilter.AppendChild(xmlDoc.ImportNode(RulesGroup, true));
    nodeFilters.AppendChild(nodeFilter);
    return strKey;
}

/// <summary>
/// Runs strBaseXPath over one agent's XML and appends the hits, grouped in one element per agent,
/// under /nrexport/&lt;strItemType&gt;. For a filter inside a backup the backups XML is searched
/// instead, and the path climbs five levels from the filter node and goes down into that agent's
/// section of the same backup. A query with no hits adds nothing, not even the group element.
/// </summary>
void AddItemsToExportFile(ref XmlDocument xmlDoc, ref EvdaNor.ConcentratorInfo oConcentratorInfo, string strCEID, string strBaseXPath, string strItemType, string strBckPath) {
    bool bBackupsFilter = false;
    if (strBckPath.Substring(0, 17) == "/document/backups") bBackupsFilter = true;
    XmlDocument xmlSourceDoc = new XmlDocument();
    if (bBackupsFilter) xmlSourceDoc.LoadXml(oConcentratorInfo.Subscribers["{40DC7637-31F1-46D9-B343-1A4657B9952B}"].XMLConf);
        else xmlSourceDoc.LoadXml(oConcentratorInfo.Subscribers[strCEID].XMLConf);
    string xPath = "";
    // Example: backup filter path 'P' with the ID mapped to 'scheduler' gives
    // 'P/../../../../../scheduler', to which the base path such as '/document/tasks/task[...]' is
    // appended. Outside a backup xPath stays ''.
    if (bBackupsFilter) xPath = strBckPath + "/../../../../../" + CeidToBackupName(strCEID);
    // Replace uses the prefix built so far, so a <BACKUP_PATH> inside a predicate points into the
    // same backup section as the outer path.
    xPath += strBaseXPath.Replace("<BACKUP_PATH>", xPath);
    XmlNodeList oNodes = xmlSourceDoc.SelectNodes(xPath);
    if (oNodes.Count > 0) {
        XmlNode tmpNode = null;
        XmlNode where = xmlDoc.SelectSingleNode("/nrexport/" + strItemType);
        // The group name is '_' plus the ID without its braces, e.g. '{AB-CD}' becomes '_AB-CD';
        // ImportItemsFromFile rebuilds the ID by dropping the '_' and adding the braces back.
        tmpNode = xmlDoc.CreateElement("_" + strCEID.Substring(1, strCEID.Length - 2));
        foreach (XmlNode oNode in oNodes) {
            tmpNode.AppendChild(xmlDoc.ImportNode(oNode, true));
        }
        where.AppendChild(tmpNode);
    }
}

/// <summary>
/// Maps a subscriber ID to its section name inside a backup document, the same names RestoreBackup
/// uses in 'backup/&lt;name&gt;/document'. An ID not listed here gives ''.
/// </summary>
string CeidToBackupName(string strCEID) {
    string strName = "";
    switch (strCEID) {
        case "{9625F762-C4E4-11D6-852D-00C04F6199CF}": {
                strName = "ula";
                break;
            }
        case "{58A30EDF-5342-4733-912A-E1A09A25ACA0}": {
                strName = "flatfile";
                break;
            }
        case "{ED764187-0C1F-11D7-8B6A-0050BA0D4458}": {
                strName = "syslog";
                break;
            }
        case "{E19E1ACF-3CFC-4BAA-84DD-3FE895AEED13}": {
                strName = "scheduler";
                break;
            }
        case "{E1110A73-E65E-11D6-8B48-0050BA0D4458}": {
                strName = "wmi";
                break;
            }
        case "{AD232B9F-38A8-4E1C-9246-DB5AACEA84E1}": {
                strName = "remotewmi";
                break;
            }
        case "{97B3B883-EC13-11D6-853D-00C04F6199CF}": {
                strName = "lea";
                break;
            }
        case "{2C7E697B-9CF2-401E-9F23-7FAEC299B479}": {
                strName = "com";
                break;
            }
        case "{BB69C30B-ECB8-11D6-8B4A-0050BA0D4458}": {
                strName = "ping";
                break;
            }
        case "{8061BD01-D7AE-11D6-8B40-0050BA0D4458}": {
                strName = "radius";
                break;
            }
        case "{ABD9DAE6-EA81-11D6-853D-00C04F6199CF}": {
                strName = "error";
                break;
            }
        case "{B2F9B0A4-D06E-44E1-ABCA-B94A31FE8726}": {
                strName = "logvault";
                break;
            }
        case "{8699625B-FB92-48A7-980F-0EE8A83F110C}": {
                strName = "sqlspyer";
                break;
            }
        case "{40DC7637-31F1-46D9-B343-1A4657B9952B}": {
                strName = "backups";
                break;
            }
    }
    return strName;
}

/// <summary>
/// Display wording for the same IDs, passed to ModifyConfNode as the item type in its import
/// prompt; an ID not listed gives ''.
/// </summary>
string CeidToAgentName(string strCEID) {
    string strName = "";
    switch (strCEID) {
        case "{9625F762-C4E4-11D6-852D-00C04F6199CF}": {
                strName = "ULA filter";
                break;
            }
        case "{58A30EDF-5342-4733-912A-E1A09A25ACA0}": {
                strName = "flat file parser";
                break;
            }
        case "{ED764187-0C1F-11D7-8B6A-0050BA0D4458}": {
                strName = "syslog parser";
                break;
            }
        case "{E19E1ACF-3CFC-4BAA-84DD-3FE895AEED13}": {
                strName = "task";
                break;
            }
        case "{E1110A73-E65E-11D6-8B48-0050BA0D4458}": {
                strName = "WMI consumer";
                break;
            }
        case "{AD232B9F-38A8-4E1C-9246-DB5AACEA84E1}": {
                strName = "Remote WMI consumer";
                break;
            }
        case "{97B3B883-EC13-11D6-853D-00C04F6199CF}": {
                strName = "LEA parser";
                break;
            }
        case "{2C7E697B-9CF2-401E-9F23-7FAEC299B479}": {
                strName = "COM agent";
                break;
            }
        case "{BB69C30B-ECB8-11D6-8B4A-0050BA0D4458}": {
                strName = "Ping agent";
                break;
            }
        case "{8061BD01-D7AE-11D6-8B40-0050BA0D4458}": {
                strName = "Radius server";
                break;
            }
        case "{ABD9DAE6-EA81-11D6-853D-00C04F6199CF}": {
                strName = "Error Agent";
                break;
            }
        case "{B2F9B0A4-D06E-44E1-ABCA-B94A31FE8726}": {
                strName = "Log Vault";
                break;
            }
        case "{8699625B-FB92-48A7-980F-0EE8A83F110C}": {
                strName = "SQLSpyer";
                break;
            }
        case "{40DC7637-31F1-46D9-B343-1A4657B9952B}": {
                strName = "Backup";
                break;
            }
    }
    return strName;
}

/// <summary>
/// Imports the first filter element of an export file into the ULA subscriber's XML and reports the
/// filter key through strKey. The definition is imported only after the user agrees; its rules
/// group then follows without a second prompt, under the same key. If the user declines, strKey
/// still receives the file's filter key so parsers and tasks can point to it, and true is returned;
/// false comes back only when the file has no filter element.
/// </summary>
bool ImportFiltersFromFile(ref XmlDocument xmlDoc, ref EvdaNor.ConcentratorInfo oConcentratorInfo, string strCSID, ref string strKey) {
    bool bRet = false;
    XmlDocument xmlSourceDoc = new XmlDocument();
    xmlSourceDoc.LoadXml(oConcentratorInfo.Subscribers["{9625F762-C4E4-11D6-852D-00C04F6199CF}"].XMLConf);
    XmlNode oFilter = xmlDoc.SelectSingleNode("/nrexport/filters/filter");
    if (oFilter != null) {
        XmlNode oFilterItem = oFilter.SelectSingleNode("onetypeoflogsource");
        strKey = ModifyConfNode(ref oFilterItem, ref xmlSourceDoc, "/document/definitions/definitionsbytypeoflog", "@key", "filter", true);
        if (strKey != "") {
            oFilterItem = oFilter.SelectSingleNode("rulesgroups");
            // The rules group takes the accepted definition's key, so the imported pair stays
            // linked by key in the destination XML.
            oFilterItem.SelectSingleNode("@key").InnerText = strKey;
            ModifyConfNode(ref oFilterItem, ref xmlSourceDoc, "/document/definitions/rules", "@key", "rulesgroups", false);
        }
        if (strKey != "") {
            // Nothing goes to the server here: the ULA XML becomes the local copy and the agent
            // gets the '*' mark until MMCSnapInHTMLLinkXO_UpdateXMLCE or OnShutdown sends it.
            MMCSnapInHTMLLinkXO_UpdateLocalCopyOfXMLCE(strCSID, "{9625F762-C4E4-11D6-852D-00C04F6199CF}", xmlSourceDoc.OuterXml);
            MMCSnapInHTMLLinkXO_SetModifiedFlag(strCSID, "{9625F762-C4E4-11D6-852D-00C04F6199CF}");
        }
        else {
            // On a declined import oFilterItem still points at the onetypeoflogsource node, so
            // this reads the filter key from the file.
            strKey = oFilterItem.SelectSingleNode("@key").InnerText;
        }
        bRet = true;
    }
    else {
        ConsoleMsgBox("The format for the file specified is not valid. Please select a file created by the Brightfield \"Export Filter and Parsers\" feature", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand, "Brightfield QUAVEVIO");
        bRet = false;
    }
    return bRet;
}
string ModifyConfNode(ref XmlNode srcNode, ref XmlDocument xmlDstDoc, string strBasePath, string strKeyName, string strType, bool bConfirm) {
    string strKeyValue = "";
    string strname = "";
    string strInsertPath = "";
    XmlNode oNodeTemp = null;
    if (bConfirm) {
        strKeyValue = srcNode.SelectSingleNode(strKeyName).InnerText;
        string strMsg = "Do you want to import the '" + strKeyValue + "' " + strType + "?\n\n";
        strMsg += "Warning: this will overwrite the current configuration for this " + strType + ".\n\n";
        if (ConsoleMsgBox(strMsg, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, "Import Filter and/or Parsers") == System.Windows.Forms.DialogResult.No) {
            strKeyValue = "";
        }
    }
    else {
        strKeyValue = srcNode.SelectSingleNode(strKeyName).InnerText;
    }
    if (strKeyValue != "") {
        strname = srcNode.Name;
        strInsertPath = strBasePath + "/" + strname + "[" + strKeyName + "='" + strKeyValue + "']";
        oNodeTemp = xmlDstDoc.SelectSingleNode(strInsertPath);
        if (oNodeTemp != null) {
            oNodeTemp.ParentNode.RemoveChild(oNodeTemp);
        }
        oNodeTemp = xmlDstDoc.SelectSingleNode(strBasePath);
        oNodeTemp.AppendChild(xmlDstDoc.ImportNode(srcNode, true));
    }
    return strKeyValue;
}
/// <summary>
/// Walks each agent group under strExportPath, rebuilds the agent ID from the group name, and
/// imports its items one by one through ModifyConfNode into that agent's XML. The local copy is
/// replaced and marked modified only when at least one item was accepted. An ID the server does not
/// have makes the Subscribers lookup throw, which ends the import in UserImportFilter's handler.
/// </summary>
void ImportItemsFromFile(ref XmlDocument xmlDoc, ref EvdaNor.ConcentratorInfo oConcentratorInfo, string strCSID, string strFilterName, string strExportPath, string strImportPath, string strKeyName, string strNodeName, string strDestPath) {
    XmlNodeList oRootNodes = xmlDoc.SelectNodes(strExportPath);
    foreach (XmlNode oParentNode in oRootNodes) {
        string strCEID = "{" + oParentNode.Name.Substring(1) + "}";
        string strAgentName = CeidToAgentName(strCEID);
        XmlDocument xmlSourceDoc = new XmlDocument();
        xmlSourceDoc.LoadXml(oConcentratorInfo.Subscribers[strCEID].XMLConf);
        long nTaskCount = 0;
        XmlNodeList oAgentNodes = oParentNode.SelectNodes(strNodeName);
        XmlNode srcNode = null;
        foreach (XmlNode oAgentNodeTemp in oAgentNodes) {
            srcNode = oAgentNodeTemp;
            if (strDestPath != "") {
                // When strDestPath is given, each item in the file is pointed at the imported
                // filter name before the prompt, so an accepted parser or task refers to that
                // filter; consumers pass '' and keep their content.
                oAgentNodeTemp.SelectSingleNode(strDestPath).InnerText = strFilterName;
            }
            string strKeyName2 = ModifyConfNode(ref srcNode, ref xmlSourceDoc, strImportPath, strKeyName, strAgentName, true);
            if (strKeyName2 != "") {
                nTaskCount++;
            }
        }
        if (nTaskCount > 0) {
            MMCSnapInHTMLLinkXO_UpdateLocalCopyOfXMLCE(strCSID, strCEID, xmlSourceDoc.OuterXml);
            MMCSnapInHTMLLinkXO_SetModifiedFlag(strCSID, strCEID);
        }
    }
}
/// <summary>
/// The filter is imported first because its key becomes strFilterName, which parsers and tasks are
/// then rewritten to; a file without a filter stops before any parser or task is touched. Each
/// later section may be empty, in which case nothing is imported from it. With XmlResolver set to
/// null, loading the file resolves no external resources.
/// </summary>
public void UserImportFilter() {
    try {
        string strImportedFile = AskForImportedFilePath();
        if (strImportedFile == "") return;
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        try {
            xmlDoc.Load(strImportedFile);
        }
        catch(Exception ex) {
            string strMsg = "The file specified cannot be loaded due to the following parsing error:\n\n" + ex.Message;
            ConsoleMsgBox(strMsg, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand, "Brightfield QUAVEVIO");
            return;
        }
        // The selected node must belong to a listed server; otherwise the dictionary lookup throws
        // and the outer catch reports it.
        EvdaNorNode oCurrentNode = (EvdaNorNode)CurrentScopePaneItem;
        EvdaNor.ConcentratorInfo oConcentratorInfo = (EvdaNor.ConcentratorInfo)_Concentrators[oCurrentNode.aConcentratorKey];
        string strFilterName = "";
        if (!ImportFiltersFromFile(ref xmlDoc, ref oConcentratorInfo, oCurrentNode.aConcentratorKey, ref strFilterName)) return;
        // Flat file and syslog parsers
        ImportItemsFromFile(ref xmlDoc, ref oConcentratorInfo, oCurrentNode.aConcentratorKey, strFilterName, "/nrexport/parsers/*", "/document/dsns", "@key", "dsn", "specificcomponentxmlstream/document/parserconfig/format");
        ImportItemsFromFile(ref xmlDoc, ref oConcentratorInfo, oCurrentNode.aConcentratorKey, strFilterName, "/nrexport/tasks/*", "/document/tasks", "@key", "task", "target");
        ImportItemsFromFile(ref xmlDoc, ref oConcentratorInfo, oCurrentNode.aConcentratorKey, strFilterName, "/nrexport/consumers/*", "/document/consumers", "name", "consumer", "");
        ConsoleMsgBox("The filter and/or parsers have been successfully imported.", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, "Brightfield QUAVEVIO");
        // Both branches compare keys of the same selected node, so navigation goes to its own path
        // through NavigateWithoutUpdate, which arms g_DoNotUpdate for the next local-copy update.
        if (CurrentScopePaneItem != null) {
            oCurrentNode = (EvdaNorNode)CurrentScopePaneItem;
            if (CurrentScopePaneItem.aConcentratorKey == oCurrentNode.aConcentratorKey) {
                NavigateWithoutUpdate(oCurrentNode.aPath, "#", 1);
            }
            else {
                MMCSnapInHTMLLinkXO_Navigate(oCurrentNode.aPath, "#", 1);
            }
        }
    }
    catch(Exception ex) {
        DisplayError("Import Filter and/or Parsers...", ex);
    }
}

/// <summary>
/// Arms the one-shot g_DoNotUpdate switch before navigating; the flag stays set until the next
/// MMCSnapInHTMLLinkXO_UpdateLocalCopyOfXMLCE call consumes it, whenever that call comes.
/// </summary>
void NavigateWithoutUpdate(string mmcPath, string anchor, int bAbsolute) {
    g_DoNotUpdate=true;
    MMCSnapInHTMLLinkXO_Navigate(mmcPath,anchor ,bAbsolute);
}

/// <summary>
/// Deletes the stored value, then shows the login dialog. OK replaces m_CryptKey with the dialog's
/// key; cancel writes the previous value back, keeps m_CryptKey and shows a message. Nothing
/// happens when no value is stored or the delete reports failure.
/// </summary>
public void UserChangeLoginPasword() {
    try {
        string strCryptKey = "";
        Microsoft.Win32.RegistryKey myRoot = Microsoft.Win32.Registry.LocalMachine;
        bool Ret = false;
        strCryptKey = (string)EvdaNor.RegistryHelper.regQuery_A_Key(myRoot, SZ_REG_GALBEZO_MMC_PATH, SZ_REG_CRYPT_KEY_VALUE_NAME);
        if (strCryptKey != "") {
            Ret = EvdaNor.RegistryHelper.regDelete_Sub_Key(myRoot, SZ_REG_GALBEZO_MMC_PATH, SZ_REG_CRYPT_KEY_VALUE_NAME);
            if(Ret) {	
                EvdaNor.LoginDlg myLogin = new EvdaNor.LoginDlg();
                if (Console.ShowDialog(myLogin) == DialogResult.OK) {
                    m_CryptKey = myLogin.m_CryptKey;
                }
                else {
                    EvdaNor.RegistryHelper.regCreate_Key_Value(myRoot, SZ_REG_GALBEZO_MMC_PATH, SZ_REG_CRYPT_KEY_VALUE_NAME, strCryptKey, false);
                    ConsoleMsgBox("Unable to complete task, keep old login and password!", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation, "Error");
                }
            }
        }
    }
    catch(Exception Err) {
        DisplayError("UserChangeLoginPasword", Err);
    }
}

/// <summary>
/// Selects the node whose aPath equals Path exactly; paths carry no leading '/', e.g.
/// 'Top/S1/Backups'. No match leaves the selection unchanged.
/// </summary>
void NavigateToNode(string Path, string anchor) {
    try {
        EvdaNorNode NodeToSelect=null;
        foreach(EvdaNorNode subNode in ((EvdaNorNode)(RootNode)).getAllsNode() ) {
            if (subNode.aPath==Path) {
                NodeToSelect=subNode;
                break;
            }
        }
        if (NodeToSelect!=null) {
            CurrentView.SelectScopeNode(NodeToSelect);
        }
    }
    catch(Exception Err) {
        DisplayError("NavigateToNode", Err);
    }
}
/// <summary>
/// Regenerates m_GeneralTreeXML from _Concentrators: one top node, plus for each server the subtree
/// BuildTreeForOneConcentrator returns; servers whose subtree is null are left out. Icons named by
/// iconuri attributes are then fetched into IconUri2ImageIndex so AddScopeItem and AddNode find
/// them cached.
/// </summary>
void BuildTree() {
    try {
        // Create basic XML tree
        m_GeneralTreeXML = new XmlDocument();
        XmlNode nodeXML = m_GeneralTreeXML.CreateProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-16\"");
        m_GeneralTreeXML.InsertBefore(nodeXML, m_GeneralTreeXML.ChildNodes[0]);
        XmlElement nodeTreegalbezo = m_GeneralTreeXML.CreateElement("galbezo");
        m_GeneralTreeXML.AppendChild(nodeTreegalbezo);
        XmlElement nodeTreenode = m_GeneralTreeXML.CreateElement("node");
        nodeTreegalbezo.AppendChild(nodeTreenode);
        nodeTreenode.SetAttribute("nodetype", SZ_TOP_NODE);
        nodeTreenode.SetAttribute("displayname", SZ_TOP_NODE_DISPLAY_NAME);
        nodeTreenode.SetAttribute("associatedurl", SZ_TOP_NODE_ASSOCIATED_URL);
        // Looks each server up again by its Name inside BuildTreeForOneConcentrator, which works
        // because keys and names are kept equal.
        foreach (KeyValuePair<String, EvdaNor.ConcentratorInfo> ConcentratorItem in _Concentrators) {
            XmlNode oConcentratorNode = BuildTreeForOneConcentrator(ConcentratorItem.Value.Name);
            if (oConcentratorNode != null) {
                nodeTreenode.AppendChild(m_GeneralTreeXML.ImportNode(oConcentratorNode, true));
            }
        }
    }
    catch (Exception Err) {
        DisplayError("BuildTree", Err);
    }
        // load icons used
        XmlNodeList iconnodes = m_GeneralTreeXML.SelectNodes("//node[@iconuri]");
        // This pass runs even after a failed build, over whatever part of the tree exists; a
        // failing icon is skipped and the others still load.
        foreach (XmlNode iconnode in iconnodes) {
            try {
                string iconuri = iconnode.Attributes["iconuri"].InnerText;
                LoadIconFromURI(iconuri);
            }
            catch (Exception) { 
            }    
        }
    }
/// <summary>
/// Returns the image-list index of an icon, downloading it once per URI. The cache key is the URI
/// as given, while the download uses it after ReplaceURLBaseIfNeeded. Any failure returns 0, which
/// AddScopeItem reads as the cue to try its images/&lt;name&gt;.png form.
/// </summary>
int LoadIconFromURI(string uriIcon) {
    int imageIndex = 0;
    try {
        string newUriIcon = ReplaceURLBaseIfNeeded(uriIcon);
        if (IconUri2ImageIndex.ContainsKey(uriIcon)) {
            return IconUri2ImageIndex[uriIcon];
        }
        System.Net.WebClient webClient = new System.Net.WebClient();
        System.IO.Stream stream = webClient.OpenRead(newUriIcon);
        System.Drawing.Image image = System.Drawing.Image.FromStream(stream);
        stream.Close();
        imageIndex = SmallImages.AddStrip(image);
        IconUri2ImageIndex.Add(uriIcon, imageIndex);
    }
    catch (Exception) {
    }
    return imageIndex;
}
/// <summary>
/// Brings the MMC scope tree in line with a new XML image without rebuilding it. At each level,
/// child node elements are matched by displayname: matches recurse, old-only nodes are removed at
/// their path, and new-only nodes are inserted with all descendants. mmcPath grows as '/'+name per
/// level, e.g. '', '/Top', '/Top/S1'. Attributes of matched nodes are not compared. Two new
/// siblings with the same displayname make Dictionary.Add throw; the catch reports it and this
/// level stops there.
/// </summary>
void CompareAndUpdateMMCTree(XmlNode originalTree, XmlNode newTree, string mmcPath) {
    try {
        // First, build a list of all nodes of the new tree
        Dictionary<string, XmlNode> nodeToCreate = new Dictionary<string, XmlNode>();
        XmlNode child = newTree.SelectSingleNode("node");
        child = SkipComments(child);
        string displayname = "";
        while (child != null) {
            displayname = child.Attributes["displayname"].InnerText;
            nodeToCreate.Add(displayname, child);
            child = child.NextSibling;
            child = SkipComments(child);
        }
        //Search for same nodes in new tree
        child = originalTree.SelectSingleNode("node");
        child = SkipComments(child);
        string mmcPathOfChild;
        while (child != null) {
            displayname = child.Attributes["displayname"].InnerText;
            mmcPathOfChild = mmcPath + "/" + displayname;
            if (nodeToCreate.ContainsKey(displayname)) { 
                XmlNode toCompare = nodeToCreate[displayname]; //  found node in new tree
                nodeToCreate.Remove(displayname);
                CompareAndUpdateMMCTree(child, toCompare, mmcPathOfChild);
            } else // The Original tree contains a node that is not contained in the new tree so delete it. 
                RemoveScopeItemAtPath(mmcPathOfChild);
            child = child.NextSibling;
            child = SkipComments(child);
        }
        // Nodes left in nodeToCreate are new: insert them at mmcPath
        string parentName = mmcPath;
        XmlNode toInsert;
        foreach (string subTreeName in nodeToCreate.Keys) {
            toInsert = nodeToCreate[subTreeName];
            string siblingNode = ""; string siblingName = "";
            // Walks the new node's following siblings in the new image and queries the original
            // tree with each sibling's name; the first hit stops the walk, gives siblingNode and
            // an siNext insert, and no hit gives a plain insert under the parent path.
            XmlNode subchild = toInsert.NextSibling;
            XmlNode matchNode = null;
            subchild = SkipComments(subchild);
            while (subchild != null) {
                siblingName = subchild.Attributes.GetNamedItem("displayname").InnerText;
                matchNode = originalTree.SelectSingleNode("./node[displayname='" + siblingName + "']");
                if (matchNode != null) {
                    siblingNode = mmcPath + "/" + siblingName;
                    break;
                }
                subchild = subchild.NextSibling;
                subchild = SkipComments(subchild);
            }
            EvdaNorNode addedScopeItem;
            if (subchild != null) {
                addedScopeItem = (EvdaNorNode)InsertScopeItemAtPath(parentName, toInsert, SnapInNodeRelationshipConstants.siNext, siblingNode);
            }
            else {
                addedScopeItem = (EvdaNorNode)InsertScopeItemAtPath(parentName, toInsert, SnapInNodeRelationshipConstants.siParent, "");
            }
            // Inserting all the children of the new inserted root node in the MMC tree.
            XmlNodeList subchildrenNodes = toInsert.SelectNodes("./node");
            int i;
            // InsertScopeItemAtPath creates only the node itself, so its XML children are added
            // here, each recursively through AddNode.
            for (i = 0; i < subchildrenNodes.Count; i++) {
                AddNode(subchildrenNodes.Item(i), addedScopeItem);
            }
        }
    }
    catch(Exception Err) {
        DisplayError("CompareAndUpdateMMCTree", Err);
    }
}
/// <summary>
/// Returns aNode itself or its first following sibling that is an element named 'node', skipping
/// comments and any other kind or name of node; null when none is left.
/// </summary>
XmlNode SkipComments(XmlNode aNode) {
    bool go = true;
    while ((aNode!=null) && (go != false)) { 
        go = (aNode.NodeType==XmlNodeType.Comment) || (aNode.LocalName!="node");
        if (go) {
            aNode=aNode.NextSibling;
        }
    }
    return aNode;
}
/// <summary>
/// Shows the given page, creating the dialog if needed; any failure is ignored so the operation
/// goes on without the dialog.
/// </summary>
void ShowWaitDialog(string page) {
    try {
        if (_WaitDlg == null) {
            _WaitDlg = new Interop.NRMDlg.NRDlgXClass();
        }
        _WaitDlg.ShowDialog(page);
    }
    catch {
    }
}
/// <summary>
/// Can be called with no dialog open; it hides the dialog if there is one and forgets the instance.
/// </summary>
void CloseWaitDialog() {
    if (_WaitDlg != null) { 
        _WaitDlg.HideDialog(); 
    }
    _WaitDlg = null;
}
/// <summary>
/// Allows a restore only when the leading version characters of the backup match those of the
/// server's ULA configuration. The server version keeps its first character when it is 4 characters
/// long and its first two otherwise; the backup version is the text after the last '-v' in the
/// backup key, cut to one character when 3 long and two otherwise. A key without '-v' gives false.
/// </summary>
public bool BackupCanBeRestoredEx(string aConcentratorKey, string aBackupName) {
    EvdaNor.ConcentratorInfo oConcentratorInfo = (EvdaNor.ConcentratorInfo)_Concentrators[aConcentratorKey];
    string strGeneralSubscriber = "{9625F762-C4E4-11D6-852D-00C04F6199CF}";
    XmlDocument xmlDoc = new XmlDocument();
    xmlDoc.LoadXml(oConcentratorInfo.Subscribers[strGeneralSubscriber].XMLConf);
    string strVersion = xmlDoc.SelectSingleNode("/document/version").InnerText;
    if(strVersion.Length == 4)
        strVersion = strVersion.Substring(0, 1);
    else
        strVersion = strVersion.Substring(0, 2);
    // header section
    string strBackupsSubscriber = "{40DC7637-31F1-46D9-B343-1A4657B9952B}";
    XmlDocument xmlDocBac = new XmlDocument();
    xmlDocBac.LoadXml(oConcentratorInfo.Subscribers[strBackupsSubscriber].XMLConf);
    string strBackupKey = xmlDocBac.SelectSingleNode("/document/backups/backup[@name='" + aBackupName + "']/@key").InnerText;
    // Example: server version '2345' gives '2' and a key ending in '-v234' gives '234' and then
    // '2', so the result is true; version '12345' gives '12' and would need a backup version such
    // as '1234'.
    int iEnd = strBackupKey.LastIndexOf("-v");
    if(iEnd >= 0) {
        strBackupKey = strBackupKey.Substring(iEnd + 2);
        string strBackVersion;
        if(strBackupKey.Length == 3)
            strBackVersion = strBackupKey.Substring(0, 1);
        else
            strBackVersion = strBackupKey.Substring(0, 2);
        if(strBackVersion == strVersion)
            return true;
        else return false;
    }
    else return false;
}
/// <summary>
/// Shows the text and caption through the console's ShowDialog with the given buttons and returns
/// the button pressed, which callers compare with Yes or OK.
/// </summary>
public DialogResult ConsoleMsgBox(string msg, MessageBoxButtons buttons, System.Windows.Forms.MessageBoxIcon icons, string title) {
    Microsoft.ManagementConsole.Advanced.Console MyConsole = Console;
    Microsoft.ManagementConsole.Advanced.MessageBoxParameters MyParam = new Microsoft.ManagementConsole.Advanced.MessageBoxParameters();
    MyParam.Buttons = buttons;
    MyParam.Caption = title;
    MyParam.Text = msg;
    return MyConsole.ShowDialog(MyParam);
}
private void SetMouseCursor(System.Windows.Forms.Cursor mousecursor) {
}
/// <summary>
/// After confirmation, asks the backups subscriber to load the named backup, then copies each agent
/// section of the reply into the local copies. The reply is either an &lt;error&gt; root, shown to
/// the user, or a document with one backup/&lt;section&gt;/document per agent; agents without a
/// section keep their XML. Restored agents are marked modified, like an import. Values in the
/// command are escaped with SecurityElement.Escape.
/// </summary>
public void RestoreBackup(string KeyXMLCS, string BackupName) {
    string strMsg = "Do you really want to restore the '" + BackupName + "' backup for the '" + KeyXMLCS + "' configuration server?";
    if (ConsoleMsgBox(strMsg, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, "Brightfield QUAVEVIO") == System.Windows.Forms.DialogResult.Yes) {
        SetMouseCursor(System.Windows.Forms.Cursors.WaitCursor);
        ShowWaitDialog("nrrestoringbox.htm");
        EvdaNor.ConcentratorInfo oConcentratorInfo = (EvdaNor.ConcentratorInfo)_Concentrators[KeyXMLCS];
        string strSubscriberID = "{40DC7637-31F1-46D9-B343-1A4657B9952B}";
        XmlDocument strTmp = new XmlDocument();
        strTmp.LoadXml(oConcentratorInfo.Subscribers[strSubscriberID].XMLConf);
        // The backup key comes from the local backups XML; a name not listed there makes
        // SelectSingleNode return null and the InnerText access throw out of this method.
        string strKey = strTmp.SelectSingleNode("document/backups/backup[@name='" + BackupName + "']/@key").InnerText;
        string strDir = strTmp.SelectSingleNode("document/directory").InnerText;
        string XMLCommand = "<loadbackup>";
        XMLCommand = XMLCommand + "<directory>" + System.Security.SecurityElement.Escape(strDir) + "</directory>";
        XMLCommand = XMLCommand + "<backup name=\"" + System.Security.SecurityElement.Escape(BackupName) + "\" key=\"" + System.Security.SecurityElement.Escape(strKey) + "\"/></loadbackup>";
        // The command goes to the backups subscriber through ExecuteID, whose return value is the
        // XML reply parsed next.
        string strRet = ((Interop.XMLConfClient.IXMLConfClientX)oConcentratorInfo.XMLConfClient).ExecuteID(strSubscriberID, XMLCommand);
        XmlDocument strTmp2 = new XmlDocument();
        strTmp2.LoadXml(strRet);
        XmlNode Error = strTmp2.SelectSingleNode("error");
        if(Error != null) {
            SetMouseCursor(System.Windows.Forms.Cursors.Default);
            CloseWaitDialog();
            ConsoleMsgBox("Error when restoring backup: " + Error.InnerText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand, "Brightfield QUAVEVIO");
            strTmp2 = null;
            return;
        }
        string strSubscriber = "";
        string strPath = "";
        foreach (KeyValuePair<string, EvdaNor.AgentInfo> SubscriberInfoItem in oConcentratorInfo.Subscribers) {
            EvdaNor.AgentInfo AgentInfoItem = SubscriberInfoItem.Value;
            strSubscriber = AgentInfoItem.ID;
            // An ID not listed here is skipped, so it gets no backup document. The
            // "{4DE5CE87-F8D7-4BF1-95AD-5B453106E7EE}" case maps to "snmp", which has no entry in
            // CeidToBackupName or CeidToAgentName.
            switch (strSubscriber) {
                case "{9625F762-C4E4-11D6-852D-00C04F6199CF}": {
                        strPath = "backup/ula/document";
                        break;
                    }
                case "{97B3B883-EC13-11D6-853D-00C04F6199CF}": {
                        strPath = "backup/lea/document";
                        break;
                    }
                case "{E19E1ACF-3CFC-4BAA-84DD-3FE895AEED13}": {
                        strPath = "backup/scheduler/document";
                        break;
                    }
                case "{58A30EDF-5342-4733-912A-E1A09A25ACA0}": {
                        strPath = "backup/flatfile/document";
                        break;
                    }
                case "{E1110A73-E65E-11D6-8B48-0050BA0D4458}": {
                        strPath = "backup/wmi/document";
                        break;
                    }
                case "{2C7E697B-9CF2-401E-9F23-7FAEC299B479}": {
                        strPath = "backup/com/document";
                        break;
                    }
                case "{BB69C30B-ECB8-11D6-8B4A-0050BA0D4458}": {
                        strPath = "backup/ping/document";
                        break;
                    }
                case "{8061BD01-D7AE-11D6-8B40-0050BA0D4458}": {
                        strPath = "backup/radius/document";
                        break;
                    }
                case "{ED764187-0C1F-11D7-8B6A-0050BA0D4458}": {
                        strPath = "backup/syslog/document";
                        break;
                    }
                case "{ABD9DAE6-EA81-11D6-853D-00C04F6199CF}": {
                        strPath = "backup/error/document";
                        break;
                    }
                case "{B2F9B0A4-D06E-44E1-ABCA-B94A31FE8726}": {
                        strPath = "backup/logvault/document";
                        break;
                    }
                case "{8699625B-FB92-48A7-980F-0EE8A83F110C}": {
                        strPath = "backup/sqlspyer/document";
                        break;
                    }
                case "{AD232B9F-38A8-4E1C-9246-DB5AACEA84E1}": {
                        strPath = "backup/remotewmi/document";
                        break;
                    }
                case "{40DC7637-31F1-46D9-B343-1A4657B9952B}": {
                        strPath = "backup/backups/document";
                        break;
                    }
                case "{4DE5CE87-F8D7-4BF1-95AD-5B453106E7EE}": {
                        strPath = "backup/snmp/document";
                        break;
                    }
                default:
                    continue;
            }
            // Example: for the agent mapped to 'ping', the reply's backup/ping/document replaces
            // that agent's local XML.
            XmlNode curNode = strTmp2.SelectSingleNode(strPath);
            if (curNode != null) {
                MMCSnapInHTMLLinkXO_SetModifiedFlag(KeyXMLCS, strSubscriber);
                MMCSnapInHTMLLinkXO_UpdateLocalCopyOfXMLCE(KeyXMLCS, strSubscriber, curNode.OuterXml);
            }
        }
        strTmp2 = null;
        SetMouseCursor(System.Windows.Forms.Cursors.Default);
        CloseWaitDialog();
        ConsoleMsgBox("The '" + BackupName + "' backup for the '" + KeyXMLCS + "' configuration server has been successfully restored.", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, "Brightfield QUAVEVIO");
    }
}

/// <summary>
/// Builds one server's subtree in a private document and returns its ula node, which BuildTree
/// imports. The server hierarchy is transformed with m_TheXSLHierarchy into first-level nodes,
/// followed by the first log vault node and the first backup node. Each agent's XML is then
/// transformed with its own XSLHierarchy and the resulting nodes are added under the node whose id
/// equals the agent ID, or dropped when there is none. An unknown server key returns null.
/// </summary>
XmlNode BuildTreeForOneConcentrator(string strKey) {
    XmlDocument XMLDocument = new XmlDocument();
    try {
        EvdaNor.ConcentratorInfo oConcentratorInfo = (EvdaNor.ConcentratorInfo)_Concentrators[strKey];
        XmlDeclaration xmldecl = XMLDocument.CreateXmlDeclaration("1.0", "ISO-8859-1", null);
        XmlElement root = XMLDocument.DocumentElement;
        XMLDocument.InsertBefore(xmldecl, root);
        XmlElement nreport = XMLDocument.CreateElement("galbezo");
        XMLDocument.AppendChild(nreport);
        //Create first layer
        XmlDocument oXMLHierarchy = new XmlDocument();
        // A server not yet loaded has an empty XMLHierarchy, and its ula node then gets no
        // first-level children.
        if (oConcentratorInfo.XMLHierarchy != "") {
            XmlDocument Hierarchy = new XmlDocument();
            try {
                Hierarchy.LoadXml(oConcentratorInfo.XMLHierarchy);
            }
            catch (Exception) {
                ConsoleMsgBox("Error loading XMLHierarchy for ULA from " + oConcentratorInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error, "Error");
            }
            string firstLevelStr = "";
            try {
                firstLevelStr=Transform(Hierarchy, m_TheXSLHierarchy);
            }
            catch(Exception) {
                ConsoleMsgBox("Error executing the Transform for the first level nodes for ULA from " + oConcentratorInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error, "Error");
            }
            try {
                oXMLHierarchy.LoadXml(firstLevelStr);
            }
            catch(Exception) {
                ConsoleMsgBox("Error loading the XML for first level nodes for ULA from " + oConcentratorInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error, "Error");
            }
        }
        XmlElement ulanode = XMLDocument.CreateElement("node");
        nreport.AppendChild(ulanode);
        ulanode.Attributes.Append(XMLDocument.CreateAttribute("nodetype"));
        ulanode.Attributes.Append(XMLDocument.CreateAttribute("displayname"));
        ulanode.Attributes.Append(XMLDocument.CreateAttribute("associatedurl"));
        ulanode.Attributes["nodetype"].InnerText = SZ_ULA_NODE;
        // The display name is the server name, which AddScopeItem copies into aConcentratorKey for
        // ula nodes, so every node below inherits it as its server key.
        ulanode.Attributes["displayname"].InnerText = oConcentratorInfo.Name;
        ulanode.Attributes["associatedurl"].InnerText = SZ_XMLCS_NODE_ASSOCIATED_URL;
        // Copy existing ULA XMLHierarchy properly
        XmlNodeList firstLevelNodes = oXMLHierarchy.SelectNodes("/galbezo/node[@nodetype!='logvault_node' and @nodetype!='backup_node']");
        foreach (XmlNode firstLevelNode in firstLevelNodes) {
            ulanode.AppendChild(XMLDocument.ImportNode(firstLevelNode, true));
        }
        // Copy the log vault node to ULA node
            XmlNode XMLNode = oXMLHierarchy.SelectSingleNode("/galbezo/node[@nodetype='logvault_node']");
            if (XMLNode != null) {
            ulanode.AppendChild(XMLDocument.ImportNode(XMLNode, true));
            }
        // Copy the backups node to ULA node
            XMLNode = oXMLHierarchy.SelectSingleNode("/galbezo/node[@nodetype='backup_node']");
            if (XMLNode != null) {
            ulanode.AppendChild(XMLDocument.ImportNode(XMLNode, true));
            }
        foreach (KeyValuePair<String, EvdaNor.AgentInfo> SubscriberInfoItem in oConcentratorInfo.Subscribers) {
                EvdaNor.AgentInfo oSubscriberInfo = SubscriberInfoItem.Value;
                XmlDocument oSubscriberConf = new XmlDocument();
                XmlDocument xslSubscriberConf = new XmlDocument();
                XmlDocument SubscriberParams = new XmlDocument();
                try {
                    oSubscriberConf.LoadXml(oSubscriberInfo.XMLConf);
                }
                catch (Exception) {
                    ConsoleMsgBox("Error loading XMLConf for agent " + oSubscriberInfo.Name + " from " + oConcentratorInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error, "Error");
                    continue;
                }
                try {
                    xslSubscriberConf.LoadXml(oSubscriberInfo.XSLHierarchy);
                }
                catch (Exception) {
                    ConsoleMsgBox("Error loading XSLHierarchy for agent " + oSubscriberInfo.Name + " from " + oConcentratorInfo.Name, MessageBoxButtons.OK, MessageBoxIcon.Error, "Error");
                    continue;
                }
                // A failing transform is not caught per agent: it ends the loop through the outer
                // catch, and the node built so far is still returned.
                SubscriberParams.LoadXml(Transform(oSubscriberConf, xslSubscriberConf));

            // The id is searched at any depth below the ula node, so an agent can sit anywhere in
            // the first-level hierarchy.
            string strxpath = "//node[@id=\"" + oSubscriberInfo.ID + "\"]";
                XmlNode SubNode = ulanode.SelectSingleNode(strxpath);
                if (SubNode != null) {
                    XmlNodeList ModuleTypeNodes = SubscriberParams.SelectNodes("/galbezo/node");
                    foreach (XmlNode ModuleTypeNode in ModuleTypeNodes) {
                         SubNode.AppendChild(XMLDocument.ImportNode(ModuleTypeNode, true));
                    }
                }
        }
    }
    catch(Exception Err) {
        DisplayError("BuildTreeForOneConcentrator", Err);
    }
    return XMLDocument.SelectSingleNode("/galbezo/node");
}
/// <summary>
/// Fetches the server's hierarchy and, for each subscriber other than 'Extranodes', its XML
/// configuration and XSL hierarchy. Existing agents are replaced one by one, and agents no longer
/// on the server stay in the list, unlike ReloadXMLFromConcentrator. A failure for one subscriber
/// is recorded with the step text in msg and the loop goes on; the recorded failures are shown
/// together at the end.
/// </summary>
void LoadXMLFromConcentrator(string strKey) {
    string msg = "";
    string msgsolution = "";
    try {
        EvdaNor.ConcentratorInfo oConcentratorInfo = (EvdaNor.ConcentratorInfo)_Concentrators[strKey];
        // 0 means connected; any other value is a status whose text GetBlablaForConnectionStatus
        // provides, and the wait dialog is closed before that message.
        if (oConcentratorInfo.ConnectUsingInternalValues() == 0) {
            try { // Hierarchy
                msg = "Getting Xml Hierarchy From " + strKey;
                oConcentratorInfo.XMLHierarchy = ((Interop.XMLConfClient.IXMLConfClientX)oConcentratorInfo.XMLConfClient).GetXMLHierarchy();
                XmlDocument Hierarchy=new XmlDocument();
                msg = "Loading Xml Hierarchy From " + strKey;
                Hierarchy.LoadXml(oConcentratorInfo.XMLHierarchy);
                XmlNodeList HierarchyNodes = Hierarchy.SelectNodes("xmlconfsrv/subscribers/subscriber[id!='Extranodes']");
                foreach (XmlNode HierarchyNode in HierarchyNodes) {
                    string subscriberId = HierarchyNode.SelectSingleNode("id").InnerText;
                    string unused = HierarchyNode.SelectSingleNode("path/node/@nodetype").InnerText;
                    string subscriberName="";
                    // Under an agents group node the agent's own name sits one level deeper;
                    // otherwise the first path node names the subscriber.
                    if (unused==SZ_AGENTS_NODE)
                        subscriberName = HierarchyNode.SelectSingleNode("path/node/node/@displayname").InnerText;
                    else
                        subscriberName = HierarchyNode.SelectSingleNode("path/node/@displayname").InnerText;
                    try {
                        msg = "Loading Xml Configuration From " + subscriberName + " " + strKey;
                        string strSubscriberXMLConf = ((Interop.XMLConfClient.IXMLConfClientX)oConcentratorInfo.XMLConfClient).GetXMLConfID(subscriberId);
                        msg = "Loading Xsl Hierarchy From " + subscriberName + " " + strKey;
                        string strXSLHierarchy = ((Interop.XMLConfClient.IXMLConfClientX)oConcentratorInfo.XMLConfClient).GetXSLHierarchyID(subscriberId);
                        if (oConcentratorInfo.Subscribers.ContainsKey(subscriberId)) {
                            oConcentratorInfo.Subscribers.Remove(subscriberId);
                        }
                        // The ID is passed for both of the last two arguments, and the next line
                        // looks the new agent up by that same ID.
                        oConcentratorInfo.Subscribers.Add(strXSLHierarchy, strSubscriberXMLConf, subscriberId, subscriberId);
                        oConcentratorInfo.Subscribers[subscriberId].Name = subscriberName;
                    }
                    catch (Exception ex1) {
                        msgsolution = msgsolution + "\r\n" + msg + "\r\n" + ex1.Message + "\r\n\r\n";
                    }
                }
            }
            catch (Exception ex2) {
                msgsolution = msgsolution + "\r\n" + msg + "\r\n" + ex2.Message + "\r\n\r\n";
            }
        }
        else {
            CloseWaitDialog();
            ConsoleMsgBox("Cannot load XML from Concentrators, reason is : " + oConcentratorInfo.GetBlablaForConnectionStatus(), MessageBoxButtons.OK, MessageBoxIcon.Error, "Error");
            return;
        }
    }
    catch(Exception Err) {
        if (msgsolution != "") { 
            Exception invalidExp=new Exception(msgsolution);
            DisplayError("LoadXMLFromConcentrator", invalidExp);
        }
        else {
            DisplayError("LoadXMLFromConcentrator", Err);
        }
    }
    if (msgsolution != "") { 
        Exception invalidExp=new Exception(msgsolution);
        DisplayError("LoadXMLFromConcentrator", invalidExp);
    }
}
/// <summary>
/// Perfom a XSLT transform
/// </summary>
/// <param name="doc">XML document to apply the transform</param>
/// <param name="stylesheet">Stylesheet</param>
/// <returns>The output result of the XSLT</returns>
public static string Transform(XmlDocument doc, XmlDocument stylesheet) {
    // The stylesheet is compiled on every call; BuildTreeForOneConcentrator calls this once per
    // agent, so each rebuild compiles every agent's stylesheet again.
    System.Xml.Xsl.XslCompiledTransform xslt = new System.Xml.Xsl.XslCompiledTransform();
    xslt.Load(stylesheet);
    StringWriter sw = new StringWriter();
    xslt.Transform(doc,System.Xml.XmlWriter.Create(sw));
    return sw.ToString();
}
/// <summary>
/// Removes a item (and its children) at the specified XPath-like path.
/// </summary>
/// <param name="aPath">The XPath-like path of the item</param>
void RemoveScopeItemAtPath(string aPath) {
    // Drops the leading '/' that CompareAndUpdateMMCTree puts on paths, then removes the first
    // node with that exact aPath from its parent's children. An unknown path does nothing; an
    // empty one makes Substring throw, which the catch reports.
    try {
        aPath=aPath.Substring(1);
        EvdaNorNode nodetoremove=null;
        foreach(EvdaNorNode subNode in ((EvdaNorNode)(RootNode)).getAllsNode() ) {
            if (subNode.aPath==aPath) {
                nodetoremove=(EvdaNorNode)(subNode.Parent);
                nodetoremove.Children.Remove(subNode);
                break;
            }
        }
    }
        catch(Exception Err) { 
DisplayError("RemoveScopeItemAtPath",Err);}
}
/// <summary>
/// Sends &lt;getlicensesolution/&gt; to the subscriber that CeidToBackupName calls 'error' and
/// answers true only for the exact reply '3'. A failed connection, any other reply, an unknown key
/// or any exception gives false.
/// </summary>
bool CheckMCLicenseForOneConcentrator(string Key) {
    try {
        EvdaNor.ConcentratorInfo oConcentratorInfo = (EvdaNor.ConcentratorInfo)_Concentrators[Key];
        int iret = oConcentratorInfo.ConnectUsingInternalValues();
        if (iret==0) { 
            string strSubscriberID = "{ABD9DAE6-EA81-11D6-853D-00C04F6199CF}";
            string strCommand = "<getlicensesolution/>";
            string strRes = ((Interop.XMLConfClient.IXMLConfClientX)oConcentratorInfo.XMLConfClient).ExecuteID(strSubscriberID, strCommand);
            if (strRes == "3") {
                return true;
            }
            else {
                return false;
            }
        }
        return false;
    }
    catch {
    }
    return false;
}
/// <summary>
/// Shows an error in a console message box.
/// </summary>
/// <param name="szLocation">Method that call DisplayError</param>
/// <param name="Err">Error to record</param>
void DisplayError(string szLocation, Exception Err) {
    // Each detail goes on its own tab-aligned line: calling method, exception source, exception
    // type, message.
    ConsoleMsgBox("Method: " + "\t\t" + szLocation + "\n" + "Source:" + "\t\t" + Err.Source + "\n" + "Error:" + "\t\t" + Err.GetType() + "\n" + "Description:" + "\t" + Err.Message, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, "Error");
}
/// <summary>
/// Finds the parent node, and for siNext also the relative node, by exact path after stripping the
/// leading '/' from both; e.g. '/Top/S1' matches the node whose aPath is 'Top/S1'. AddScopeItem
/// runs as soon as both are known, and siParent needs no relative node. If the parent or a required
/// relative is never found, nothing is added and null is returned; an empty aPath makes Substring
/// throw and also ends in null.
/// </summary>
Microsoft.ManagementConsole.ScopeNode InsertScopeItemAtPath(string aPath,XmlNode aXmlNode,SnapInNodeRelationshipConstants relativeRelationShip,string aRelativePath) {
    try {
        EvdaNorNode NodeParent=null;
        EvdaNorNode NodeRelative=null;
        bool NodeParentOk=false;
        bool relativeOk= relativeRelationShip==SnapInNodeRelationshipConstants.siParent;
        aPath=aPath.Substring(1);
        if (aRelativePath.Length>0) {
            aRelativePath=aRelativePath.Substring(1);
        }
        foreach(EvdaNorNode subNode in ((EvdaNorNode)(RootNode)).getAllsNode(true) ) {
            if (subNode.aPath==aPath) {
                NodeParent=subNode;
                NodeParentOk=true;
            }
            if (subNode.aPath==aRelativePath) {
                NodeRelative=subNode;
                relativeOk=true;
            }
            if (NodeParentOk) {
                if (relativeOk) {
                    return AddScopeItem(NodeParent, aXmlNode, relativeRelationShip,NodeRelative);
                }
            }
        }
    }
        catch(Exception Err) {
DisplayError("InsertScopeItemAtPath",Err);    
    }
    return null;
}
/// <summary>
/// Read values from the registry concerning the console development environment.
/// </summary>
void DoRegReadConsoleEnvironment() {
    // Creates the base and MMC keys when missing, then reads display settings, each in its own
    // try, so a missing or mistyped value keeps the field's default. The NRURLBase value is
    // registered as provider NRURLBASE, which ReplaceURLBaseIfNeeded uses for %NRURLBASE% URLs and
    // for relative ones.
    try {
        Microsoft.Win32.RegistryKey myRoot = Microsoft.Win32.Registry.LocalMachine;
        if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(myRoot, SZ_REG_GALBEZO_BASE_PATH)) {
            EvdaNor.RegistryHelper.regCreate_A_Key(myRoot, SZ_REG_GALBEZO_BASE_PATH);
        }
        if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(myRoot, SZ_REG_GALBEZO_MMC_PATH)) {
            EvdaNor.RegistryHelper.regCreate_A_Key(myRoot, SZ_REG_GALBEZO_MMC_PATH);
        }
        string keyName = SZ_REG_GALBEZO_MMC_PATH;
        try {
            m_HaveBackgroundImage = (int)EvdaNor.RegistryHelper.regQuery_A_Key(myRoot, keyName, SZ_REG_HAVEBACKGROUNDIMAGE_VALUE_NAME);
        }
        catch {
        }
        try {
            m_BackgroundImage = (string)EvdaNor.RegistryHelper.regQuery_A_Key(myRoot, keyName, SZ_REG_BACKGROUNDIMAGE_VALUE_NAME);
        }
        catch {
        }
        try {
            m_LastViewMode = (int)EvdaNor.RegistryHelper.regQuery_A_Key(myRoot, keyName, SZ_REG_LASTVIEWMODE_VALUE_NAME);
        }
        catch {
        }
        // Unlike the values above, a failure here ends the method through the outer catch, and no
        // NRURLBASE provider is registered.
        string strurlbase = (string)EvdaNor.RegistryHelper.regQuery_A_Key(myRoot, keyName, SZ_REG_NR_URLBASE_VALUE_NAME);
        m_HTMLProviders.Add(strurlbase, "NRURLBASE", "NRURLBASE");
    }
    catch(Exception Err) {
DisplayError("DoRegReadConsoleEnvironment",Err);
    }
}
/// <summary>
/// Read values from the registry concerning the concentrators/servers/services.
/// </summary>
void DoRegReadForConcentrators() {
    // Creates the key chain when missing, then adds one server per subkey of the Concentrators
    // key, with the subkey name as both key and Name. Port is parsed from the value's text, x and
    // y stay 0 when the value comes back null, and the shared secret is decrypted with m_CryptKey.
    // Any exception in the loop, such as int.Parse on a bad port or Dictionary.Add on a name
    // already listed, ends it; the catch shows the error and servers read before it stay listed.
    try {
        Interop.CryptHelperX.CryptHelperXO oCryptoHelper = new Interop.CryptHelperX.CryptHelperXOClass();
        Microsoft.Win32.RegistryKey myRoot = Microsoft.Win32.Registry.LocalMachine;
        if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(myRoot, SZ_REG_GALBEZO_BASE_PATH)) {
            EvdaNor.RegistryHelper.regCreate_A_Key(myRoot, SZ_REG_GALBEZO_BASE_PATH);
        }
        if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(myRoot, SZ_REG_GALBEZO_MMC_PATH)) {
            EvdaNor.RegistryHelper.regCreate_A_Key(myRoot, SZ_REG_GALBEZO_MMC_PATH);
        }
        if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(myRoot, SZ_REG_GALBEZO_CONFIGS_PATH)) {
            EvdaNor.RegistryHelper.regCreate_A_Key(myRoot, SZ_REG_GALBEZO_CONFIGS_PATH);
        }
        if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(myRoot, SZ_REG_GALBEZO_PROVIDERS_PATH)) {
            EvdaNor.RegistryHelper.regCreate_A_Key(myRoot, SZ_REG_GALBEZO_PROVIDERS_PATH);
        }
        using(Microsoft.Win32.RegistryKey key = myRoot.OpenSubKey(SZ_REG_GALBEZO_CONFIGS_PATH)) {
            foreach(string subkeyname in key.GetSubKeyNames()) {
                string fullKeyName = SZ_REG_GALBEZO_CONFIGS_PATH+"\\" + subkeyname;
                string strKey = subkeyname;
                string strIP = EvdaNor.RegistryHelper.regQuery_A_Key(myRoot, fullKeyName, SZ_REG_IP_ADDRESS_VALUE_NAME).ToString();
                int nPort = int.Parse(EvdaNor.RegistryHelper.regQuery_A_Key(myRoot, fullKeyName, SZ_REG_IP_PORT_VALUE_NAME).ToString());
                object oItemX = EvdaNor.RegistryHelper.regQuery_A_Key(myRoot, fullKeyName, SZ_REG_ITEM_X_VALUE_NAME);
                object oItemY = EvdaNor.RegistryHelper.regQuery_A_Key(myRoot, fullKeyName, SZ_REG_ITEM_Y_VALUE_NAME);
                int x=0;
                int y=0;
                if (oItemX!=null) {
                x = (int)oItemX;
                }
                if (oItemY!=null) {
                    y = (int)oItemY;
                }
                string strTmpSecret = (string)EvdaNor.RegistryHelper.regQuery_A_Key(myRoot, fullKeyName, SZ_REG_SHARED_SECRET_VALUE_NAME);
                string strSecret = oCryptoHelper.TripleDESDecrypt(strTmpSecret, m_CryptKey);
                _Concentrators.Add("",null, strIP, nPort, strSecret, strKey,x,y, strKey);
            }
        }
    }
    catch(Exception Err) {
DisplayError("DoRegReadForConcentrators",Err);
    }
}
/// <summary>
/// Delete one concentrator from the registry.
/// </summary>
void DoRegDeleteOneConcentrator(string cid) {
    // Ensures the key chain exists, then deletes the subkey whose name equals cid exactly; no
    // match deletes nothing. Only the registry changes, and callers remove the entry from
    // _Concentrators themselves.
    try {
        Interop.CryptHelperX.CryptHelperXO oCryptoHelper = new Interop.CryptHelperX.CryptHelperXOClass();
        Microsoft.Win32.RegistryKey myRoot = Microsoft.Win32.Registry.LocalMachine;
        if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(myRoot, SZ_REG_GALBEZO_BASE_PATH)) {
            EvdaNor.RegistryHelper.regCreate_A_Key(myRoot, SZ_REG_GALBEZO_BASE_PATH);
        }
        if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(myRoot, SZ_REG_GALBEZO_MMC_PATH)) {
            EvdaNor.RegistryHelper.regCreate_A_Key(myRoot, SZ_REG_GALBEZO_MMC_PATH);
        }
        if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(myRoot, SZ_REG_GALBEZO_CONFIGS_PATH)) {
            EvdaNor.RegistryHelper.regCreate_A_Key(myRoot, SZ_REG_GALBEZO_CONFIGS_PATH);
        }
        if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(myRoot, SZ_REG_GALBEZO_PROVIDERS_PATH)) {
            EvdaNor.RegistryHelper.regCreate_A_Key(myRoot, SZ_REG_GALBEZO_PROVIDERS_PATH);
        }
        using(Microsoft.Win32.RegistryKey key = myRoot.OpenSubKey(SZ_REG_GALBEZO_CONFIGS_PATH)) {
            foreach(string subkeyname in key.GetSubKeyNames()) {
                //find the key
                if (subkeyname==cid) {
                    EvdaNor.RegistryHelper.regDelete_A_Key(Microsoft.Win32.Registry.LocalMachine, SZ_REG_GALBEZO_CONFIGS_PATH, cid);
                    break;
                }
            }
        }
    }
    catch(Exception Err) {
DisplayError("DoRegReadForConcentrators",Err);
    }
}
/// <summary>
/// Loads every listed server in turn by its Name; LoadXMLFromConcentrator shows its own errors, so
/// one unreachable server does not stop the others.
/// </summary>
void LoadXMLFromConcentrators() {
    try {
        EvdaNor.ConcentratorInfo oConcentratorInfo;
        foreach (KeyValuePair<String, EvdaNor.ConcentratorInfo> ConcentratorItem in _Concentrators) {
            oConcentratorInfo = ConcentratorItem.Value;
            LoadXMLFromConcentrator(oConcentratorInfo.Name);
        }
    }
    catch (Exception Err) {
        DisplayError("LoadXMLFromConcentrators", Err);
    }
}
/// <summary>
/// Turns an XML node element and its node descendants into scope nodes, depth first. With a null
/// parent no node is created: the existing RootNode is filled in from the element, with its display
/// name as path and both keys '-1'. Otherwise AddScopeItem creates the child. An exception stops
/// the current branch; the catch reports it and the node made so far is returned.
/// </summary>
EvdaNorNode AddNode(XmlNode oElem, EvdaNorNode oTreeNode) {
    EvdaNorNode oScopePaneItem=null;
    try {
        XmlNodeList oChildrenNodes;
        if (oTreeNode == null) {
            oScopePaneItem=(EvdaNorNode)RootNode;
            string displayname = "";
            string szType = "";
            string mmcNodePath = "";
            string iconName = "";
            string iconuri = "";
            XmlNode root = oElem.SelectSingleNode("@displayname");
            if (root != null) {
                displayname = root.Value;
            }
            root = oElem.SelectSingleNode("@associatedurl");
            if (root != null) {
                mmcNodePath = root.Value;
            }
            root = oElem.SelectSingleNode("@nodetype");
            if (root != null) {
                szType = root.Value;
            }
            root = oElem.SelectSingleNode("@iconuri");
            if (root != null) {
                iconuri = ReplaceURLBaseIfNeeded(root.Value);
            }
            oScopePaneItem.aURL=ReplaceURLBaseIfNeeded(mmcNodePath);
            oScopePaneItem.aAgentKey="-1";
            oScopePaneItem.aConcentratorKey="-1";
            oScopePaneItem.aPath=displayname;
            oScopePaneItem.aParentPath="";
            oScopePaneItem.aType=szType;
            oScopePaneItem.displayname = displayname;
            // GetIconFromSZType supplies the name only when the element has no iconuri. The root
            // takes an icon only if that name is already cached, as it never downloads one, and
            // keeps index 0 otherwise.
            iconName = GetIconFromSZType(szType);
            //only set iconuri if it is not set in the xml:
            if (iconuri.Length==0) {
                iconuri=iconName;
            }
            int imageIndex = 0;
            oScopePaneItem.ImageIndex = 0;
            if (IconUri2ImageIndex.TryGetValue(iconuri, out imageIndex)) {
                oScopePaneItem.ImageIndex = imageIndex;
                oScopePaneItem.SelectedImageIndex = imageIndex;
            }
            oScopePaneItem.Initialize();
        }
        else {
            oScopePaneItem = AddScopeItem(oTreeNode, oElem, SnapInNodeRelationshipConstants.siParent, null);
        }

        oChildrenNodes = oElem.SelectNodes("./node");
        for (int i = 0; i < oChildrenNodes.Count; i++ ) {
            AddNode(oChildrenNodes.Item(i), oScopePaneItem);
        }
    

    }
    catch (Exception Err) {
        DisplayError("AddNode", Err);
    }
    return oScopePaneItem;
}
/// <summary>
/// Replaces a %PROVIDER% prefix or a relative URL by the matching HTML provider base URL.
/// </summary>
/// <param name="theAssociatedUrl"></param>
/// <returns></returns>
private string ReplaceURLBaseIfNeeded(string theAssociatedUrl) {
    EvdaNor.HTMLProvider aProvider=null;
    string oprovider;
    int iOpenPos, iClosePos;
    string theReplacedAssociatedUrl = theAssociatedUrl;
    iOpenPos = 0;
    // The search starts at index 2, so a '%' at index 0 counts as the opening mark; Math.Min keeps
    // the start index valid for values shorter than two characters.
    iClosePos = theAssociatedUrl.IndexOf("%", Math.Min(2, theAssociatedUrl.Length));
    if (iClosePos == -1) {
        if (!theAssociatedUrl.StartsWith("file://", StringComparison.Ordinal) && !theAssociatedUrl.StartsWith("http://", StringComparison.Ordinal)) {
            aProvider = (EvdaNor.HTMLProvider)m_HTMLProviders["NRURLBASE"];
            System.Uri urlBase = new System.Uri(aProvider.Value);
            System.Uri url2 = new System.Uri(urlBase, theAssociatedUrl);
            theReplacedAssociatedUrl = url2.ToString();
        }
        return theReplacedAssociatedUrl;
    }
    oprovider = theAssociatedUrl.Substring(iOpenPos + 1, iClosePos - iOpenPos - 1);
    aProvider = (EvdaNor.HTMLProvider)m_HTMLProviders[oprovider];
    if (m_HTMLProviders.TryGetValue(oprovider,out aProvider)) {
        theReplacedAssociatedUrl = theAssociatedUrl.Replace("%" + oprovider + "%", aProvider.Value);
    }
    return theReplacedAssociatedUrl;
}
/// <summary>
/// Removes every '_node' from the type and wraps the rest: 'ping_node' gives 'mmc_ping_small', and
/// '' gives 'mmc__small'.
/// </summary>
private string GetIconFromSZType(string szType) {
    // Determine which image is relevant
    string iconName = "mmc_"+ szType.Replace("_node","")+"_small";
    return iconName;
}
/// <summary>
/// Adds an item in the scope pane
/// </summary>
/// <param name="aParentNode">The root node to which the new node should be added</param>
/// <param name="aXmlNode">The XmlNode which encompasses the scope pane information</param>
/// <param name="aRelativeRelationShip">Relationship of the new node to aRelativeNode</param>
/// <param name="aRelativeNode">(Optional) The node the new node is inserted relative to</param>
EvdaNorNode AddScopeItem(EvdaNorNode aParentNode, XmlNode aXmlNode, SnapInNodeRelationshipConstants aRelativeRelationShip,EvdaNorNode aRelativeNode) {
    // The new child's keys come from the parent unless the element sets them: a ula node takes its
    // display name as server key, and an id attribute becomes the agent key. Example: under server
    // node 'S1', an element with id 'X' gets keys 'S1' and 'X' and path parent + '/' + name, and
    // an element below it without id inherits 'S1' and 'X'. Key becomes a small XML document
    // holding the element's key/xpath text and the node path, which
    // MMCSnapInHTMLLinkXO_GetCurrentXPath reads back.
    EvdaNorNode aScopeItem=null;
    try {
        aScopeItem = new EvdaNorNode();
        string displayname = "";
        string szType = "";
        string mmcNodePath = "";
        string serviceType="";
        string associatedConcentrator = "-1";
        string associatedEntryKey="-1";
        string iconName = "";
        string iconuri = "";
        XmlNode root = aXmlNode.SelectSingleNode("@displayname");
        if (root != null) {
            displayname = root.Value;
        }
        root = aXmlNode.SelectSingleNode("@associatedurl");
        if (root != null) {
            mmcNodePath = root.Value;
        }
        root = aXmlNode.SelectSingleNode("@nodetype");
        if (root != null) {
            szType = root.Value;
        }
        root = aXmlNode.SelectSingleNode("@id");
        if (root != null) {
            associatedEntryKey = root.Value;
        }
        root = aXmlNode.SelectSingleNode("@iconuri");
        if (root != null) {
            iconuri = ReplaceURLBaseIfNeeded(root.Value);
        }
        if (szType == SZ_ULA_NODE) {
            associatedConcentrator = displayname;
        }
        serviceType = GetIconFromSZType(szType);
        //only set iconuri if it is not set in the xml:
        if (iconuri.Length==0) {
            iconuri=serviceType;
        }
        GiveUniqueName();
        aScopeItem.aURL=ReplaceURLBaseIfNeeded(mmcNodePath);
        if (associatedConcentrator=="-1") {
            aScopeItem.aConcentratorKey=aParentNode.aConcentratorKey;
        }
        else {
            aScopeItem.aConcentratorKey=associatedConcentrator;
        }
        if (associatedEntryKey=="-1") {
            aScopeItem.aAgentKey=aParentNode.aAgentKey;
        }
        else {
            aScopeItem.aAgentKey=associatedEntryKey;
        }
        aScopeItem.aType=szType;
        aScopeItem.aParentPath=aParentNode.aPath;
        aScopeItem.aPath=aParentNode.aPath + "/" +displayname;
        aScopeItem.displayname = displayname;
        int imageIndex = 0;
        aScopeItem.ImageIndex = 0;
        // The cache is tried under the bare name and under 'images/<name>.png', then both are
        // downloaded in that order, the second only when the first returns 0. Example: type
        // 'ping_node' without iconuri tries 'mmc_ping_small', then 'images/mmc_ping_small.png',
        // which ReplaceURLBaseIfNeeded resolves against the NRURLBASE base.
        string iconuri2 = "images/"+iconuri+".png";
        if (IconUri2ImageIndex.TryGetValue(iconuri,out imageIndex) || IconUri2ImageIndex.TryGetValue(iconuri2,out imageIndex)) {
            aScopeItem.ImageIndex = imageIndex;
            aScopeItem.SelectedImageIndex = imageIndex;
        }
        else {
            imageIndex = LoadIconFromURI(iconuri);
            if(imageIndex == 0) {
                imageIndex = LoadIconFromURI(iconuri2);
            }
            aScopeItem.ImageIndex = imageIndex;
            aScopeItem.SelectedImageIndex = imageIndex;
        }
        aScopeItem.Initialize();
        // Insert in correct collection
        if (aRelativeRelationShip==SnapInNodeRelationshipConstants.siParent  || aRelativeNode==null) { 
            // siParent, or no relative node, puts the item under the parent; any other
            // relationship puts it into the relative node's own Children collection.
            aParentNode.Children.Add(aScopeItem);
        }
        else {
            aRelativeNode.Children.Add(aScopeItem);
        }

        // Without a key/xpath child the Key document gets an empty xpath instead of failing.
        XmlNode unused2 = aXmlNode.SelectSingleNode("./key/xpath");
        string strkeyKey = "";
        if (unused2 != null) {
            strkeyKey = unused2.InnerText;
        }
        XmlDocument thekeyXML = new XmlDocument();
        XmlElement thekeyXMLRoot = thekeyXML.CreateElement("key");
        thekeyXML.AppendChild(thekeyXMLRoot);
        XmlElement thekeyXPath = thekeyXML.CreateElement("xpath");
        thekeyXMLRoot.AppendChild(thekeyXPath);
        XmlNode thekeyxpathValue = thekeyXML.CreateTextNode(strkeyKey);
        thekeyXPath.AppendChild(thekeyxpathValue);
        XmlElement thekeyMMCPath = thekeyXML.CreateElement("mmcpath");
        thekeyXMLRoot.AppendChild(thekeyMMCPath);
        XmlNode thekeymmcpathValue = thekeyXML.CreateTextNode(aScopeItem.aPath);
        thekeyMMCPath.AppendChild(thekeymmcpathValue);
        string strKeyXMLCE = thekeyXML.OuterXml;
        aScopeItem.Key=strKeyXMLCE;
        aScopeItem.displayname = displayname;
    }
    catch (Exception Err) {
        DisplayError("AddScopeItem", Err);
    }
    return aScopeItem;
}
/// <summary>
/// Returns 'Node1', 'Node2' and so on; each call advances m_inc, so every call yields a new name.
/// </summary>
string GiveUniqueName() {
    m_inc++;
    return ("Node" + m_inc.ToString());
}

/// <summary>
/// Read values from the registry concerning the HTML providers.
/// </summary>
void DoRegReadForHTMLProvider() {
    // Registers one HTML provider per subkey of the Providers key, named by the subkey and
    // pointing at its URLBase value, so ReplaceURLBaseIfNeeded can swap '%Name%' prefixes for that
    // URL.
    try {
        Microsoft.Win32.RegistryKey myRoot = Microsoft.Win32.Registry.LocalMachine;
        if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(myRoot, SZ_REG_GALBEZO_BASE_PATH)) {
            EvdaNor.RegistryHelper.regCreate_A_Key(myRoot, SZ_REG_GALBEZO_BASE_PATH);
        }
        if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(myRoot, SZ_REG_GALBEZO_MMC_PATH)) {
            EvdaNor.RegistryHelper.regCreate_A_Key(myRoot, SZ_REG_GALBEZO_MMC_PATH);
        }
        if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(myRoot, SZ_REG_GALBEZO_PROVIDERS_PATH)) {
            EvdaNor.RegistryHelper.regCreate_A_Key(myRoot, SZ_REG_GALBEZO_PROVIDERS_PATH);
        }
        using(Microsoft.Win32.RegistryKey key = myRoot.OpenSubKey(SZ_REG_GALBEZO_PROVIDERS_PATH)) {
            foreach(string subkeyname in key.GetSubKeyNames()) {
                string providerName = subkeyname;
                string fullKeyName = SZ_REG_GALBEZO_PROVIDERS_PATH+"\\" + subkeyname;
                string strurlbase = (string)EvdaNor.RegistryHelper.regQuery_A_Key(Microsoft.Win32.Registry.LocalMachine, fullKeyName, SZ_REG_PROVIDER_URLBASE_VALUE_NAME);
                m_HTMLProviders.Add(strurlbase, providerName, providerName);
            }
        }
    }
    catch(Exception Err) {
DisplayError("DoRegReadForHTMLProvider",Err);
    }
}

/// <summary>
/// Fills the shared transfer object for a node: the server parameter form and server key when the
/// node belongs to a listed server, and also the agent XML, node Key and agent key when it belongs
/// to a known agent. For a server-level node the agent fields keep what an earlier call stored.
/// </summary>
public void ScopePaneItems_GetResultViewInfo(EvdaNorNode ScopePaneItem) {
    try {
        if (ScopePaneItem != null) {
            string KeyXMLCS = ScopePaneItem.aConcentratorKey;
            string KeyXMLCE = ScopePaneItem.aAgentKey;
            if (KeyXMLCS != "") {
                if (KeyXMLCS != "-1") {
                    EvdaNor.ConcentratorInfo oConcentratorInfo = null;
                    if (_Concentrators.TryGetValue(KeyXMLCS,out oConcentratorInfo)) {
                        _transferObj.ULAXML = BuildXMLForULANode(KeyXMLCS);
                        _transferObj.XMLCSId = ScopePaneItem.aConcentratorKey;
                        if (KeyXMLCE != "") {
                            if (KeyXMLCE != "-1") {
                                EvdaNor.AgentInfo oSubscriberInfo = null ;
                                if (oConcentratorInfo.Subscribers.TryGetValue(KeyXMLCE,out oSubscriberInfo)) { 
                                    _transferObj.XMLData = oSubscriberInfo.XMLConf;
                                    _transferObj.Key = ScopePaneItem.Key;
                                    _transferObj.XMLCEId = ScopePaneItem.aAgentKey;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    catch (Exception Err) {
DisplayError("ScopePaneItems_GetResultViewInfo",Err);    
    }
}
/// <summary>
/// Writes the server settings as a galbezo/parameters document with one parameter element per
/// value, named Name, IP, Port, SS, ConnectionStatus, x and y; XmlCSInfo.ReadFromXmlString parses
/// the same form back. Values go in as text nodes, so the DOM escapes them. An unknown key is
/// caught, shown, and yields ''.
/// </summary>
private string BuildXMLForULANode(string aULAKey) {
    try {
        XmlDocument xmlDoc=new XmlDocument();
        EvdaNor.ConcentratorInfo oConcentratorInfo;
        oConcentratorInfo = _Concentrators[aULAKey];
        XmlNode RootNode2 = xmlDoc.CreateProcessingInstruction("xml", "version=\"1.0\" encoding=\"ISO-8859-1\"");
        xmlDoc.InsertBefore(RootNode2, xmlDoc.ChildNodes[0]);
        XmlElement RootNOde = xmlDoc.CreateElement("galbezo");
        xmlDoc.AppendChild(RootNOde);
        XmlElement ParamNode = xmlDoc.CreateElement("parameters");
        RootNOde.AppendChild(ParamNode);
        XmlElement ParamNodeNAME = xmlDoc.CreateElement("parameter");
        ParamNode.AppendChild(ParamNodeNAME);
        ParamNodeNAME.SetAttribute("name", SZ_REG_CONFIG_NAME_VALUE_NAME);
        XmlNode ParaNameValue = xmlDoc.CreateTextNode(oConcentratorInfo.Name);
        ParamNodeNAME.AppendChild(ParaNameValue);
        //
        XmlElement ParamNodeIP = xmlDoc.CreateElement("parameter");
        ParamNode.AppendChild(ParamNodeIP);
        ParamNodeIP.SetAttribute("name", "IP");
        XmlNode ParaIPValue = xmlDoc.CreateTextNode(oConcentratorInfo.IP);
        ParamNodeIP.AppendChild(ParaIPValue);
        //
        XmlElement ParamNodePort = xmlDoc.CreateElement("parameter");
        ParamNode.AppendChild(ParamNodePort);
        ParamNodePort.SetAttribute("name", "Port");
        XmlNode ParaPortValue = xmlDoc.CreateTextNode(oConcentratorInfo.Port.ToString());
        ParamNodePort.AppendChild(ParaPortValue);
        //
        XmlElement ParamNodeSecret = xmlDoc.CreateElement("parameter");
        ParamNode.AppendChild(ParamNodeSecret);
        ParamNodeSecret.SetAttribute("name", "SS");
        XmlNode ParaSecretValue = xmlDoc.CreateTextNode(oConcentratorInfo.SS);
        ParamNodeSecret.AppendChild(ParaSecretValue);
        //
        XmlElement ParamNodeStatus = xmlDoc.CreateElement("parameter");
        ParamNode.AppendChild(ParamNodeStatus);
        ParamNodeStatus.SetAttribute("name", "ConnectionStatus");
        XmlNode ParaStatusValue = xmlDoc.CreateTextNode(oConcentratorInfo.GetBlablaForConnectionStatus());
        ParamNodeStatus.AppendChild(ParaStatusValue);
        //
        XmlElement ParamNodeItemX = xmlDoc.CreateElement("parameter");
        ParamNode.AppendChild(ParamNodeItemX);
        ParamNodeItemX.SetAttribute("name", "x");
        XmlNode ParaItemXValue = xmlDoc.CreateTextNode(oConcentratorInfo.x.ToString());
        ParamNodeItemX.AppendChild(ParaItemXValue);
        //
        XmlElement ParamNodeItemY = xmlDoc.CreateElement("parameter");
        ParamNode.AppendChild(ParamNodeItemY);
        ParamNodeItemY.SetAttribute("name", "y");
        XmlNode ParaItemYValue = xmlDoc.CreateTextNode(oConcentratorInfo.y.ToString());
        ParamNodeItemY.AppendChild(ParaItemYValue);
        //
        string strrr = xmlDoc.OuterXml;
        return strrr;
    }
    catch(Exception Err) {
DisplayError("BuildXMLForULANode",Err);    
    }
    return "";
}
/// <summary>
/// Works like LoadXMLFromConcentrator but first replaces the Subscribers collection with a new one,
/// so agents gone from the server disappear and all local agent XML is replaced by the server's.
/// Any failure aborts the whole reload. The wait dialog opened here is closed in finally on every
/// path.
/// </summary>
void ReloadXMLFromConcentrator(string strKey) {
    try {
        ShowWaitDialog("nrreloadingbox.htm");
        EvdaNor.ConcentratorInfo oConcentratorInfo = _Concentrators[strKey];
        int connectStatus = oConcentratorInfo.ConnectUsingInternalValues();
        if (connectStatus == 0) {
            oConcentratorInfo.XMLHierarchy = ((Interop.XMLConfClient.IXMLConfClientX)oConcentratorInfo.XMLConfClient).GetXMLHierarchy();
            XmlDocument Hierarchy = new XmlDocument();
            Hierarchy.LoadXml(oConcentratorInfo.XMLHierarchy);
            XmlNodeList HierarchyNodes = Hierarchy.SelectNodes("xmlconfsrv/subscribers/subscriber");
            oConcentratorInfo.Subscribers = new EvdaNor.ConcentratorInfo.TSubscribers();
            foreach (XmlNode HierarchyNode in HierarchyNodes) {
                string subscriberId = HierarchyNode.SelectSingleNode("id").InnerText;
                string nodeType = HierarchyNode.SelectSingleNode("path/node/@nodetype").InnerText;
                string subscriberName = "";
                if (nodeType == SZ_AGENTS_NODE)
                    subscriberName = HierarchyNode.SelectSingleNode("path/node/node/@displayname").InnerText;
                else
                    subscriberName = HierarchyNode.SelectSingleNode("path/node/@displayname").InnerText;
                if (subscriberId != "Extranodes") {
                    string strSubscriberXMLConf = ((Interop.XMLConfClient.IXMLConfClientX)oConcentratorInfo.XMLConfClient).GetXMLConfID(subscriberId);
                    string strXSLHierarchy = ((Interop.XMLConfClient.IXMLConfClientX)oConcentratorInfo.XMLConfClient).GetXSLHierarchyID(subscriberId);
                    oConcentratorInfo.Subscribers.Add(strXSLHierarchy, strSubscriberXMLConf, subscriberId, subscriberId);
                    oConcentratorInfo.Subscribers[subscriberId].Name = subscriberName;
                }
            }
        }
        else {
            ConsoleMsgBox("Cannot Reload, reason is : " + oConcentratorInfo.GetBlablaForConnectionStatus(), MessageBoxButtons.OK, MessageBoxIcon.Error, "Error");
        }
    }
    catch (Exception Err) {
        DisplayError("ReloadXMLFromConcentrator", Err);
    }
    finally {
        CloseWaitDialog();
    }
}
/// <summary>
/// After confirmation, asks the backups subscriber to write a backup into the directory named in
/// its XML, then adds the returned backup element to the local backups XML and requests navigation
/// to the server's Backups branch. A name already used locally gets a numeric suffix. An
/// &lt;error&gt; reply stops after a message. A key not shaped as described below makes Substring
/// or the index throw after the backup is recorded, and the catch reports it.
/// </summary>
void BackupConcentrator(string KeyXMLCS) {
    try {
        if (ConsoleMsgBox("Do you really want to make a backup for the '" + KeyXMLCS + "' configuration server?", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, "Backup Configuration") == System.Windows.Forms.DialogResult.Yes) {
            SetMouseCursor(System.Windows.Forms.Cursors.WaitCursor);
            EvdaNor.ConcentratorInfo oConcentratorInfo = _Concentrators[KeyXMLCS];
            string strSubscriberID = "{40DC7637-31F1-46D9-B343-1A4657B9952B}";
            XmlDocument xmlBackups = new XmlDocument();
            xmlBackups.LoadXml(oConcentratorInfo.Subscribers[strSubscriberID].XMLConf);
            string strDir = xmlBackups.SelectSingleNode("document/directory").InnerText;
            string strRet = ((Interop.XMLConfClient.IXMLConfClientX)oConcentratorInfo.XMLConfClient).ExecuteID(strSubscriberID, "<backupconf>" + System.Security.SecurityElement.Escape(strDir) + "</backupconf>");
            XmlDocument xmlResult = new XmlDocument();
            xmlResult.LoadXml(strRet);
            XmlNode Error = xmlResult.SelectSingleNode("error");
            if (Error != null) {
                SetMouseCursor(System.Windows.Forms.Cursors.Default);
                ConsoleMsgBox("Error when backuping current configuration: " + Error.InnerText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand, "Brightfield QUAVEVIO");
                return;
            }
            XmlDocument xmlBackup = new XmlDocument();
            xmlBackup.LoadXml(strRet);
            string strKey = xmlBackup.SelectSingleNode("backup/@key").InnerText;
            XmlElement backupElement = (XmlElement)xmlBackup.SelectSingleNode("backup");
            backupElement.SetAttribute("key", strKey);
            string strName = xmlBackup.SelectSingleNode("backup/@name").InnerText;
            string strUniqueName = strName;
            int nSuffix = 1;
            // Example: with 'B' and 'B-1' already present, the loop tries 'B-1' and then 'B-2',
            // and the new backup is renamed 'B-2'.
            while (xmlBackups.SelectSingleNode("document/backups/backup[@name='" + strUniqueName + "']") != null) {
                strUniqueName = strName + "-" + nSuffix.ToString();
                nSuffix++;
            }
            if (strUniqueName != strName) {
                backupElement = (XmlElement)xmlBackup.SelectSingleNode("backup");
                backupElement.SetAttribute("name", strUniqueName);
                strName = strUniqueName;
            }
            XmlNode backupsNode = xmlBackups.SelectSingleNode("document/backups");
            XmlNode newBackupNode = xmlBackup.SelectSingleNode("backup");
            backupsNode.AppendChild(xmlBackups.ImportNode(newBackupNode, true));
            MMCSnapInHTMLLinkXO_UpdateLocalCopyOfXMLCE(KeyXMLCS, strSubscriberID, xmlBackups.OuterXml);
            MMCSnapInHTMLLinkXO_Navigate("GalbeZo/" + KeyXMLCS + "/Backups", "#", 1);
            SetMouseCursor(System.Windows.Forms.Cursors.Default);
            // The backup key starts with its date and time: yyyyMMdd-HHmm...
            string[] keyParts = strKey.Split('-');
            // Example of the slicing: a first part 'abcdefgh' gives 'abcd/ef/gh' and a second part
            // 'ijkl' gives 'ij:kl'; only the first four, next two and last two characters of the
            // first part are used.
            string strDate = keyParts[0].Substring(0, 4) + "/" + keyParts[0].Substring(4, 2) + "/" + keyParts[0].Substring(keyParts[0].Length - 2);
            string strTime = keyParts[1].Substring(0, 2) + ":" + keyParts[1].Substring(keyParts[1].Length - 2);
            ConsoleMsgBox("The backup for " + strDate + " at " + strTime + " for the current '" + KeyXMLCS + "' configuration has been successfully created and is available in Backup branch.", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, "Brightfield QUAVEVIO");
        }
    }
    catch (Exception Err) {
        DisplayError("Backup Configuration", Err);
    }
}
/// <summary>
/// Removes the server from memory and the registry, then rebuilds and diffs the tree, which drops
/// its scope subtree. Registry errors are shown inside DoRegDeleteOneConcentrator; other exceptions
/// reach the caller.
/// </summary>
public void UserDeleteXMLCS(string Name) {
    _Concentrators.Remove(Name);
    DoRegDeleteOneConcentrator(Name);
    XmlDocument originalMMCTree = new XmlDocument();
    originalMMCTree.LoadXml(m_GeneralTreeXML.OuterXml);
    BuildTree();
    XmlNode originalTree = originalMMCTree.SelectSingleNode("galbezo");
    XmlNode newTree = m_GeneralTreeXML.SelectSingleNode("galbezo");
    CompareAndUpdateMMCTree(originalTree, newTree, "");
}
/// <summary>
/// Adds a server at position 50,100. Its hierarchy stays empty until the node is expanded, so the
/// new entry appears without children. A name already listed makes Add throw, and the catch shows
/// it before the tree changes.
/// </summary>
public void UserAddXMLCS(string Name, string IP, int Port, string SS) {
    try {
        _Concentrators.Add("", null, IP, Port, SS, Name, 50, 100, Name);
        XmlDocument originalMMCTree = new XmlDocument();
        originalMMCTree.LoadXml(m_GeneralTreeXML.OuterXml);
        BuildTree();
        XmlNode originalTree = originalMMCTree.SelectSingleNode("galbezo");
        XmlNode newTree = m_GeneralTreeXML.SelectSingleNode("galbezo");
        CompareAndUpdateMMCTree(originalTree, newTree, "");
    }
    catch (Exception Err) {
        DisplayError("UserAddXMLCS", Err);
    }
}
/// <summary>
/// Returns the chosen path, or '' on cancel, which OnUserExportFilter takes as the signal to stop.
/// </summary>
string AskForExportedFilePath() {
    string strFile = "";
    SaveFileDialog oDialog = new SaveFileDialog();
    oDialog.Title = "Save As";
    oDialog.Filter = "XML Files (*.xml)|*.xml|Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
    oDialog.DefaultExt = "*.xml";
    if (Console.ShowDialog(oDialog) != DialogResult.OK) {
        return "";
    }
    strFile = oDialog.FileName;
    return strFile;
}
/// <summary>
/// Same contract as AskForExportedFilePath, for a file to read; '' means cancel.
/// </summary>
string AskForImportedFilePath() {
    string strFile = "";
    OpenFileDialog oDialog = new OpenFileDialog();
    oDialog.Title = "Save As";
    oDialog.Filter = "XML Files (*.xml)|*.xml|Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
    oDialog.DefaultExt = "*.xml";
    if (Console.ShowDialog(oDialog) != DialogResult.OK) {
        return "";
    }
    strFile = oDialog.FileName;
    return strFile;
}
/// <summary>
/// Every expansion first passes the login gate; a failed or cancelled login returns without
/// touching the tree. Expanding the root reads the server list from the registry, and expanding a
/// ula node reloads that server over the network; both end with the snapshot, BuildTree and diff.
/// Other nodes need nothing here, as AddNode added their children together with them.
/// </summary>
public void ScopeItems_Expand(Microsoft.ManagementConsole.ScopeNode aScopeItem) {
    if (!EnsureLoggedOn())
        return;
    if (aScopeItem.Parent==null) { // if it's the root node
        DoRegReadForConcentrators();
        XmlDocument originalMMCTree = new XmlDocument();
        originalMMCTree.LoadXml(m_GeneralTreeXML.OuterXml);
        BuildTree();
        XmlNode originalTree = originalMMCTree.SelectSingleNode("galbezo");
        XmlNode newTree = m_GeneralTreeXML.SelectSingleNode("galbezo");
        CompareAndUpdateMMCTree(originalTree, newTree, "");
        return;
    }
    else //if the expanded node is an ULA node
    if (aScopeItem!=null && aScopeItem is EvdaNorNode) {
        EvdaNorNode anODE=(EvdaNorNode)(aScopeItem);
        if (anODE.aType == SZ_ULA_NODE) {
            LoadXMLFromConcentrator(anODE.aConcentratorKey);
            XmlDocument originalMMCTree = new XmlDocument();
            originalMMCTree.LoadXml(m_GeneralTreeXML.OuterXml);
            BuildTree();
            XmlNode originalTree = originalMMCTree.SelectSingleNode("galbezo");
            XmlNode newTree = m_GeneralTreeXML.SelectSingleNode("galbezo");
            CompareAndUpdateMMCTree(originalTree, newTree, "");
        }
    }
}

/// <summary>
/// Returns the xpath text that AddScopeItem stored in the selected node's Key document; no
/// selection, a Key that does not parse or a missing xpath element gives ''.
/// </summary>
public void MMCSnapInHTMLLinkXO_GetCurrentXPath(ref string ret) {
    ret = "";
    try {
        if (CurrentScopePaneItem != null) {
            string thekey = CurrentScopePaneItem.Key;
            XmlDocument thekeyXML = new XmlDocument();
            thekeyXML.LoadXml(thekey);
            ret = thekeyXML.SelectSingleNode("//xpath").InnerText;
            thekeyXML = null;
        }
    }
    catch  {
    }
}
/// <summary>
/// Returns an agent's locally held XML without contacting the server. Empty keys are first filled
/// from the selection by GetXMLCS and GetXMLCE; keys that still name no server or agent make the
/// dictionary lookups throw, and the message goes to SetLastError with code 0 while ret stays
/// unchanged.
/// </summary>
public void MMCSnapInHTMLLinkXO_GetLocalCopyOfXMLCE(string KeyXMLCS, string KeyXMLCE, ref string ret) {
    try {
        string tmp="";
        if (GetXMLCS(ref KeyXMLCS) != null) {
            GetXMLCE(KeyXMLCS, ref KeyXMLCE);
        }
        tmp=(_Concentrators[KeyXMLCS] as EvdaNor.ConcentratorInfo).Subscribers[KeyXMLCE].XMLConf;
        ret = tmp;
    }
    catch (Exception Ex) {
        _MMCSnapInHTMLLinkXO.SetLastError(Ex.Message,0);
    }
}
/// <summary>
/// Resolves the keys, connects, and forwards Action to the agent through ControlID, storing the
/// result in ret. An unknown server returns with ret untouched; a failed connection reports the
/// status text and code through SetLastError; exceptions are swallowed.
/// </summary>
private void MMCSnapInHTMLLinkXO_ControlOnXMLCE(string KeyXMLCS, string KeyXMLCE, int Action, ref int ret) {
    try {
        EvdaNor.ConcentratorInfo oConcentratorInfo = GetXMLCS(ref KeyXMLCS) as EvdaNor.ConcentratorInfo;
        if (oConcentratorInfo == null) {
            return;
        }
        int connectStatus = oConcentratorInfo.ConnectUsingInternalValues();
        if (connectStatus==0) {
            GetXMLCE(KeyXMLCS, ref KeyXMLCE);
            ret = ((Interop.XMLConfClient.IXMLConfClientX)oConcentratorInfo.XMLConfClient).ControlID(KeyXMLCE, Action);
        }
        else {
            _MMCSnapInHTMLLinkXO.SetLastError(oConcentratorInfo.GetBlablaForConnectionStatus(),connectStatus);
        }
    }
    catch  {
    }
}
/// <summary>
/// Same flow as MMCSnapInHTMLLinkXO_ControlOnXMLCE, but the command text goes through ExecuteID and
/// the reply lands in ret; exceptions are reported with code 3.
/// </summary>
private void MMCSnapInHTMLLinkXO_ExecuteOnXMLCE(string KeyXMLCS, string KeyXMLCE, string cmd, ref string ret) {
    try {
        EvdaNor.ConcentratorInfo oConcentratorInfo = GetXMLCS(ref KeyXMLCS) as EvdaNor.ConcentratorInfo;
        if (oConcentratorInfo == null) {
            return;
        }
        int connectStatus = oConcentratorInfo.ConnectUsingInternalValues();
        if (connectStatus==0) {
            GetXMLCE(KeyXMLCS, ref KeyXMLCE);
            ret = ((Interop.XMLConfClient.IXMLConfClientX)oConcentratorInfo.XMLConfClient).ExecuteID(KeyXMLCE, cmd);
            }
        else {
            _MMCSnapInHTMLLinkXO.SetLastError(oConcentratorInfo.GetBlablaForConnectionStatus(),connectStatus);
        }
    }
       
    catch (Exception Ex) {
        _MMCSnapInHTMLLinkXO.SetLastError(Ex.Message,3);
    }
}
/// <summary>
/// Lists the direct children of a path as &lt;nodes&gt;&lt;node&gt;&lt;parameters&gt;... entries
/// holding each child's path, type, Key and last path segment. mmcPath uses the aPath form without
/// a leading '/': 'Top/S1' lists the nodes whose aParentPath is 'Top/S1'. A path without children
/// gives '&lt;nodes&gt;&lt;/nodes&gt;'.
/// </summary>
void MMCSnapInHTMLLinkXO_GetChildrenOfOneMMCPath(string mmcPath, ref string ret) { 
    try {
        string arettene = "";
arettene += "<nodes>";
    foreach(EvdaNorNode subNode in ((EvdaNorNode)(RootNode)).getAllsNode() ) {
        if (subNode.aParentPath==mmcPath) {
            arettene += "<node>";
            arettene += "<parameters>";
            arettene += "<parameter name=\"mmcpath \">";
            arettene += subNode.aPath;
            arettene += "</parameter>";
            arettene += "<parameter name=\"nodetype\">";
            arettene += subNode.aType;
            arettene += "</parameter>";
            arettene += "<parameter name=\"key\">";
            arettene += subNode.Key;
            arettene += "</parameter>";
            String theStr=subNode.aPath;
            int i=theStr.LastIndexOf("/");
            string displaytext=theStr.Substring(i+1);
            arettene += "<parameter name=\"displayname\">";
            arettene += displaytext;
            arettene += "</parameter>";
            arettene += "</parameters>";
            arettene += "</node>";
        }
    } 
arettene += "</nodes>";
ret=arettene;
}
    catch  {
    }
}
/// <summary>
/// Hands out the selected node's Key XML; without a selection ret keeps whatever the caller passed
/// in.
/// </summary>
private void MMCSnapInHTMLLinkXO_GetCurrentInfos(ref string ret) {
    if (CurrentScopePaneItem != null) {
        ret = CurrentScopePaneItem.Key;
    }
}
/// <summary>
/// Returns the selected node's aPath, or '' without a selection.
/// </summary>
private void MMCSnapInHTMLLinkXO_GetCurrentMMCPath(ref string ret) {
    ret = "";
    if (CurrentScopePaneItem != null) {
        ret = CurrentScopePaneItem.aPath;
    }
}
/// <summary>
/// Agent counterpart of GetXMLCS: an empty agent key falls back to the selected node's agent key,
/// written back through ref only when that agent exists on the resolved server. Example: with agent
/// 'A' of 'S1' selected, GetXMLCE('', ref k) with k == '' sets k to 'A'. The resolved server key
/// does not reach the caller, because KeyXMLCS is passed by value.
/// </summary>
private EvdaNor.AgentInfo GetXMLCE(string KeyXMLCS, ref string KeyXMLCE) {
    EvdaNor.ConcentratorInfo oConcentratorInfo = GetXMLCS(ref KeyXMLCS);
    if (oConcentratorInfo == null) {
        return null;
    }
    string tmp = "";
    if (KeyXMLCE == "") {
        if (CurrentScopePaneItem != null) {
            // Use the currently selected treenode 
            tmp = CurrentScopePaneItem.aAgentKey;
            if (tmp != "" && tmp != "-1") {
                if (oConcentratorInfo.Subscribers.ContainsKey(tmp)) {
                    KeyXMLCE = tmp;
                    return oConcentratorInfo.Subscribers[tmp];
                }
            }
        }
    }
    else {
        // standard case: the caller gave us explicitely the XMLCE SubscriberID
        if (oConcentratorInfo.Subscribers.ContainsKey(KeyXMLCE)) {
            return oConcentratorInfo.Subscribers[KeyXMLCE];
        }
    }
    return null;
}
/// <summary>
/// The returned agent is discarded; only the ref write-back matters, so an empty ret comes back as
/// the selected agent's key when that agent is known.
/// </summary>
private void MMCSnapInHTMLLinkXO_GetRegisteredXMLCE(string KeyXMLCS, ref string ret) {
    EvdaNor.AgentInfo tmp = GetXMLCE(KeyXMLCS, ref ret);
}
/// <summary>
/// Same as above for the server: an empty ret comes back as the selected node's server key when
/// that server is listed.
/// </summary>
private void MMCSnapInHTMLLinkXO_GetRegisteredXMLCS(ref string ret) {
    EvdaNor.ConcentratorInfo tmp = GetXMLCS(ref ret);
}
/// <summary>
/// Same forwarding flow as the other callbacks, returning the agent's status text from
/// get_StatusTextID; exceptions are swallowed.
/// </summary>
private void MMCSnapInHTMLLinkXO_GetStatusTextOfXMLCE(string KeyXMLCS, string KeyXMLCE, ref string ret) {
    try {
        EvdaNor.ConcentratorInfo oConcentratorInfo = GetXMLCS(ref KeyXMLCS) as EvdaNor.ConcentratorInfo;
        if (oConcentratorInfo == null) {
            return;
        }
        int connectStatus = oConcentratorInfo.ConnectUsingInternalValues();
        if (connectStatus==0) {
            GetXMLCE(KeyXMLCS, ref KeyXMLCE);
            ret = oConcentratorInfo.XMLConfClient.get_StatusTextID(KeyXMLCE);
        }
        else {
            _MMCSnapInHTMLLinkXO.SetLastError(oConcentratorInfo.GetBlablaForConnectionStatus(),connectStatus);
        }
    }
    catch {
    }
}
/// <summary>
/// Returns an agent's locally held XSL hierarchy, with the same key fallback and error reporting as
/// MMCSnapInHTMLLinkXO_GetLocalCopyOfXMLCE.
/// </summary>
private void MMCSnapInHTMLLinkXO_GetXSLHierarchyOfXMLCE(string KeyXMLCS, string KeyXMLCE, ref string ret) {
    try {
        if (GetXMLCS(ref KeyXMLCS) != null) {
            GetXMLCE(KeyXMLCS, ref KeyXMLCE);
            string tmp = (_Concentrators[KeyXMLCS] as EvdaNor.ConcentratorInfo).Subscribers[KeyXMLCE].XSLHierarchy;
            ret = tmp;
        }
    }
    catch (Exception Ex) {
        _MMCSnapInHTMLLinkXO.SetLastError(Ex.Message,0);
    }
}
/// <summary>
/// Example of the relative case: with agent node 'Top/S1/Agents/A1' selected, bAbsolute 0 and
/// mmcPath 'Sub' give 'Top/S1/Agents/Sub'. When the selection has no listed server or known agent,
/// the path is used as given.
/// </summary>
private void Navigate(string mmcPath, string anchor, int bAbsolute) {
    try {
        string mmcPath2 = mmcPath;
        // Navigate is often used after MMCSnapInHTMLLinkXO_GetCurrentMMCPath...
        // In which case it mean that the caller want a relative path
        if (bAbsolute == 0) {
            if (CurrentScopePaneItem != null) {

                string tmpKeyXMLCS =CurrentScopePaneItem.aConcentratorKey;
                string tmpKeyXMLCE = CurrentScopePaneItem.aAgentKey;
                if (tmpKeyXMLCS != "" && tmpKeyXMLCS != "-1" && _Concentrators.ContainsKey(tmpKeyXMLCS)) {
                    if (tmpKeyXMLCE != "" && tmpKeyXMLCE != "-1" && _Concentrators[tmpKeyXMLCS].Subscribers.ContainsKey(tmpKeyXMLCE)) {
                        string mmcPathTmp = MMCPathFromTopToParentOfAgent(tmpKeyXMLCS, tmpKeyXMLCE);
                        mmcPath2 = mmcPathTmp + "/" + mmcPath2;
                    }
                }
            }
        }
        NavigateToNode(mmcPath2, anchor);
    }
    catch (Exception Ex) {
        _MMCSnapInHTMLLinkXO.SetLastError(Ex.Message,0);
    }
}
/// <summary>
/// An empty path with anchor 'xmlcs_reload', 'xmlcs_update' or 'xmlcs_backup' runs that action on
/// the selected node's server and returns without navigating; any other anchor falls through to
/// ordinary navigation. Relative paths are resolved as in Navigate.
/// </summary>
private void MMCSnapInHTMLLinkXO_Navigate(string mmcPath, string anchor, int bAbsolute) {
    try {
        if (mmcPath == "") {
            string anchor2;
            if ((anchor2 = anchor) != null) {
                switch (anchor2) {
                    case "xmlcs_reload": {
                        OnUserReload_XmlCS();
                        return;
                    }
                    case "xmlcs_update": {
                        OnUserChangeXMLCSSettings();
                        return;
                    }
                    case "xmlcs_backup": {
                        OnUserBackupXMLCS();
                        return;
                    }
                }
            }
        }
        if (CurrentScopePaneItem != null) {
            // When the target is the node already selected, the root is selected first, so that
            // selecting the target afterwards is a real change of selection.
            if (CurrentScopePaneItem.aPath==mmcPath) {
                CurrentView.SelectScopeNode(RootNode);
            }
        }
        string mmcPath2 = mmcPath;
        // Navigate is often used after MMCSnapInHTMLLinkXO_GetCurrentMMCPath...
        // In which case it mean that the caller want a relative path
        if (bAbsolute == 0) {
           if (CurrentScopePaneItem != null) {
                string tmpKeyXMLCS = CurrentScopePaneItem.aConcentratorKey;
                string tmpKeyXMLCE = CurrentScopePaneItem.aAgentKey;
                if (tmpKeyXMLCS != "" && tmpKeyXMLCS != "-1" && _Concentrators.ContainsKey(tmpKeyXMLCS)) {
                    if (tmpKeyXMLCE != "" && tmpKeyXMLCE != "-1" && _Concentrators[tmpKeyXMLCS].Subscribers.ContainsKey(tmpKeyXMLCE)) {
                        string mmcPathTmp = MMCPathFromTopToParentOfAgent(tmpKeyXMLCS, tmpKeyXMLCE);
                            mmcPath2 = mmcPathTmp + "/" + mmcPath2;
                    }
                }
            }
        }
        NavigateToNode(mmcPath2, anchor);
    }
    catch (Exception Ex) {
        _MMCSnapInHTMLLinkXO.SetLastError(Ex.Message,0);
    }
}
/// <summary>
/// Stores new agent XML locally and rebuilds and diffs the tree, because the agent's XSL hierarchy
/// may now produce other nodes. Nothing is sent to the server and no modified mark is set here. An
/// armed g_DoNotUpdate turns this call into a no-op that disarms it. An unknown agent makes the
/// Subscribers lookup throw, and the message goes to SetLastError.
/// </summary>
private void MMCSnapInHTMLLinkXO_UpdateLocalCopyOfXMLCE(string KeyXMLCS, string KeyXMLCE, string XMLDataForUpdate) {
    if (g_DoNotUpdate == true) {
        g_DoNotUpdate=false;
        return;
    }
    try {
        if (GetXMLCS(ref KeyXMLCS) != null) {
            XmlDocument originalMMCTree = new XmlDocument();
            GetXMLCE(KeyXMLCS, ref KeyXMLCE);
            _Concentrators[KeyXMLCS].Subscribers[KeyXMLCE].XMLConf = XMLDataForUpdate;
            originalMMCTree.LoadXml(m_GeneralTreeXML.OuterXml);
            BuildTree();
            XmlNode originalTree = originalMMCTree.SelectSingleNode("galbezo");
            XmlNode newTree = m_GeneralTreeXML.SelectSingleNode("galbezo");
            CompareAndUpdateMMCTree(originalTree, newTree, "");
            originalMMCTree = null;
        }
    }
    catch (Exception Ex) {
        _MMCSnapInHTMLLinkXO.SetLastError(Ex.Message,0);
    }
}
/// <summary>
/// Sends the agent's XML to the server and clears its modified mark. When the connection fails, the
/// error goes to the HTML link object, and the mark is kept.
/// </summary>
private void MMCSnapInHTMLLinkXO_UpdateXMLCE(string KeyXMLCS, string KeyXMLCE, string XMLDataForUpdate) {
    // Clearing the mark also sets the first matching node's DisplayName back to its stored
    // displayname, removing the '*' that MMCSnapInHTMLLinkXO_SetModifiedFlag added. Empty keys
    // fall back to the selection as in GetXMLCS and GetXMLCE.
    try {
        ShowWaitDialog("nrapplyingbox.htm");
        EvdaNor.ConcentratorInfo oConcentratorInfo = GetXMLCS(ref KeyXMLCS);
        if (oConcentratorInfo == null) {
            return;
        }
        int connectStatus = oConcentratorInfo.ConnectUsingInternalValues();
        if (connectStatus==0) { 
            GetXMLCE(KeyXMLCS, ref KeyXMLCE);
            ((Interop.XMLConfClient.IXMLConfClientX)oConcentratorInfo.XMLConfClient).PutXMLConfID(KeyXMLCE, XMLDataForUpdate);
        }
        else {
            _MMCSnapInHTMLLinkXO.SetLastError(oConcentratorInfo.GetBlablaForConnectionStatus(),connectStatus);
            CloseWaitDialog();
            return;
        }
        EvdaNor.AgentInfo oAgent = oConcentratorInfo.Subscribers[KeyXMLCE];
        oAgent.modified=false;

        foreach(EvdaNorNode subNode in ((EvdaNorNode)(RootNode)).getAllsNode() ) {
            if (subNode.aConcentratorKey == KeyXMLCS ) {
                if (subNode.aAgentKey==KeyXMLCE) {
                    (subNode).DisplayName=subNode.displayname;
                    break;
                }
            }
        }
        CloseWaitDialog();
    }
    catch (Exception Ex) {
        CloseWaitDialog();
        _MMCSnapInHTMLLinkXO.SetLastError(Ex.Message,0);
    }
}
/// <summary>
/// Marks an agent as changed in two places: the first scope node with both keys shows its
/// displayname plus '*', and the AgentInfo with that ID under the server whose Name equals KeyXMLCS
/// gets modified set to true. The star is built from the stored displayname, so repeated calls
/// still show one '*'. Without a scope node for the pair neither change happens, and OnShutdown
/// will not offer to save that agent.
/// </summary>
private void MMCSnapInHTMLLinkXO_SetModifiedFlag(string KeyXMLCS, string KeyXMLCE) {
    try {
        foreach(EvdaNorNode subNode in ((EvdaNorNode)(RootNode)).getAllsNode() ) {
            if (subNode.aConcentratorKey == KeyXMLCS ) {
                if (subNode.aAgentKey==KeyXMLCE) {
                    (subNode).DisplayName=subNode.displayname+"*";
                    foreach (KeyValuePair<String, EvdaNor.ConcentratorInfo> ConcentratorItem in this._Concentrators) {
                        if (KeyXMLCS == ConcentratorItem.Value.Name) {
                            foreach (KeyValuePair<String, EvdaNor.AgentInfo> SubscriberInfoItem in ConcentratorItem.Value.Subscribers) {
                                if (SubscriberInfoItem.Value.ID == KeyXMLCE) {
                                    SubscriberInfoItem.Value.modified = true;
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
    }
    catch (Exception Ex) {
        _MMCSnapInHTMLLinkXO.SetLastError(Ex.Message,0);
    }
}
/// <summary>
/// Replaces a server's settings from a parameter form like the one BuildXMLForULANode writes.
/// Unlike OnUserChangeXMLCSSettings, it always deletes the old registry subkey and sets the
/// position to 50,100 instead of the form's x and y. The new entry is stored under the new name and
/// loaded from the server before the tree is rebuilt and diffed.
/// </summary>
private void MMCSnapInHTMLLinkXO_UpdateXMLCSInfos(string KeyXMLCS, string XMLInfos) {
    try {
        XmlDocument originalMMCTree = new XmlDocument();
        if (GetXMLCS(ref KeyXMLCS) != null) {
            XmlCSInfo mysubcriber=new XmlCSInfo();
            mysubcriber.ReadFromXmlString(XMLInfos);
            _Concentrators.Remove(KeyXMLCS);
            DoRegDeleteOneConcentrator(KeyXMLCS);
            string strName = mysubcriber.Name;
            string strIP = mysubcriber.IP;
            int nPort = mysubcriber.Port;
            string strSS = mysubcriber.SS;
            EvdaNor.ConcentratorInfo oConcentratorInfo = new EvdaNor.ConcentratorInfo();
            oConcentratorInfo.IP = strIP;
            oConcentratorInfo.Port = nPort;
            oConcentratorInfo.SS = strSS;
            oConcentratorInfo.Name = strName;
            oConcentratorInfo.x = 50;
            oConcentratorInfo.y = 100;
            _Concentrators.Add(strName, oConcentratorInfo);
            LoadXMLFromConcentrator(strName);
            originalMMCTree.LoadXml(m_GeneralTreeXML.OuterXml);
            BuildTree();
            XmlNode originalTree = originalMMCTree.SelectSingleNode("galbezo");
            XmlNode newTree = m_GeneralTreeXML.SelectSingleNode("galbezo");
            CompareAndUpdateMMCTree(originalTree, newTree, "");
        }
    }
    catch (Exception Ex) {
        _MMCSnapInHTMLLinkXO.SetLastError(Ex.Message,0);
    }
}
/// <summary>
/// Exceptions from the restore, such as an unknown backup name, go to SetLastError instead of a
/// message box.
/// </summary>
private void MMCSnapInHTMLLinkXO_RestoreBackup(string KeyXMLCS, string BackupName) {
    try {
        RestoreBackup(KeyXMLCS, BackupName);            
    }
    catch (Exception Ex) {
        _MMCSnapInHTMLLinkXO.SetLastError(Ex.Message,0);
    }
}
/// <summary>
/// Connection failures and exceptions already come back as false from
/// CheckMCLicenseForOneConcentrator.
/// </summary>
private void MMCSnapInHTMLLinkXO_CheckMonitoringCenterLicense(string Key, out bool ret) {
    ret = CheckMCLicenseForOneConcentrator(Key);
}
private void MMCSnapInHTMLLinkXO_ShowWaitDialog(string page) {
    ShowWaitDialog(page);
}
private void MMCSnapInHTMLLinkXO_CloseWaitDialog() {
    CloseWaitDialog();
}
/// <summary>
/// Exceptions from BackupCanBeRestoredEx are not caught here and reach the caller, unlike in the
/// restore wrapper.
/// </summary>
private void MMCSnapInHTMLLinkXO_BackupCanBeRestored(string CSkey, string BackupName, out bool ret) {
    ret = BackupCanBeRestoredEx(CSkey, BackupName);
}
#endregion Methods
/// <summary>
/// Revokes the HTML link object first; only after a successful login are the registry entries
/// written and unsaved agents offered for saving. The first modified agent brings up a Yes/No
/// prompt naming its server: Yes saves it and every later modified agent of any server without
/// asking again, while No skips the rest of that server, and the next server with a modified agent
/// asks again. Example: S1 and S2 both changed, No for S1 and Yes for S2 saves only S2.
/// </summary>
protected override void OnShutdown(Microsoft.ManagementConsole.AsyncStatus status) {
try {
    _MMCSnapInHTMLLinkXO.RevokeFromROT();
    if (_bLogged==false) return;
    DoRegWriteConsoleEnvironment();
    doRegWriteForConcentrators();
    bool bConfirmAll = false;
    foreach (EvdaNor.ConcentratorInfo oConcentratorInfo in _Concentrators.Values) {
        foreach (EvdaNor.AgentInfo oSubscriberInfo in oConcentratorInfo.Subscribers.Values) {
            if (oSubscriberInfo.modified) {
                if (!bConfirmAll) {
                    if (System.Windows.Forms.DialogResult.Yes != ConsoleMsgBox("Do you want to save all your changes to the '" + oConcentratorInfo.Name + "' configuration server?",System.Windows.Forms.MessageBoxButtons.YesNo,System.Windows.Forms.MessageBoxIcon.Question,"Brightfield QUAVEVIO"))
                        break;
                    ((Interop.XMLConfClient.IXMLConfClientX)oConcentratorInfo.XMLConfClient).PutXMLConfID(oSubscriberInfo.ID, oSubscriberInfo.XMLConf);
                    bConfirmAll = true;
                }
                else {
                    ((Interop.XMLConfClient.IXMLConfClientX)oConcentratorInfo.XMLConfClient).PutXMLConfID(oSubscriberInfo.ID, oSubscriberInfo.XMLConf);
                }
            }
        }
    }
    }
        catch(Exception Err) {
DisplayError("OnShutdown",Err);    
    }
}
/// <summary>
/// Write values to the registry concerning the concentrators/servers/services.
/// </summary>
void doRegWriteForConcentrators() {
    // Writes one subkey per listed server, named by its Name, with IP, port as text, and position;
    // these are the values DoRegReadForConcentrators reads back. The secret is encrypted with
    // m_CryptKey and rewritten only when no value is stored or the stored one decrypts to
    // something other than the current secret, so an unchanged secret keeps its stored form.
    // Subkeys of servers no longer listed are left alone; removals go through
    // DoRegDeleteOneConcentrator.
    try {
        Microsoft.Win32.RegistryKey myRoot = Microsoft.Win32.Registry.LocalMachine;
        if (EvdaNor.RegistryHelper.regDoes_Key_Exist(myRoot, SZ_REG_GALBEZO_BASE_PATH)) {
            EvdaNor.RegistryHelper.regCreate_A_Key(myRoot, SZ_REG_GALBEZO_BASE_PATH);
        }
        if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(myRoot, SZ_REG_GALBEZO_MMC_PATH)) {
            EvdaNor.RegistryHelper.regCreate_A_Key(myRoot, SZ_REG_GALBEZO_MMC_PATH);
        }
        if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(myRoot, SZ_REG_GALBEZO_CONFIGS_PATH)) {
            EvdaNor.RegistryHelper.regCreate_A_Key(myRoot, SZ_REG_GALBEZO_CONFIGS_PATH);
        }
        foreach (EvdaNor.ConcentratorInfo oConcentratorInfo in _Concentrators.Values) {
            string fullKeyName = SZ_REG_GALBEZO_CONFIGS_PATH+"\\" + oConcentratorInfo.Name;
            if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(myRoot, fullKeyName)) {
                EvdaNor.RegistryHelper.regCreate_A_Key(myRoot, fullKeyName);
            }
            EvdaNor.RegistryHelper.regCreate_Key_Value(myRoot, fullKeyName, SZ_REG_IP_ADDRESS_VALUE_NAME, oConcentratorInfo.IP, true);
            Interop.CryptHelperX.CryptHelperXO oCryptoHelper = new Interop.CryptHelperX.CryptHelperXOClass();
            string strTmpCleSS = oCryptoHelper.TripleDESEncrypt(oConcentratorInfo.SS, m_CryptKey);
            object valSecret = EvdaNor.RegistryHelper.regQuery_A_Key(myRoot, fullKeyName, SZ_REG_SHARED_SECRET_VALUE_NAME);
            if (valSecret == null) {
                EvdaNor.RegistryHelper.regCreate_Key_Value(myRoot, fullKeyName, SZ_REG_SHARED_SECRET_VALUE_NAME, strTmpCleSS, false);
            }
            else {
                string strTmp = (string)valSecret;
                string strCleSS = oCryptoHelper.TripleDESDecrypt(strTmp, m_CryptKey);
                if (strCleSS != oConcentratorInfo.SS) {
                    EvdaNor.RegistryHelper.regCreate_Key_Value(myRoot, fullKeyName, SZ_REG_SHARED_SECRET_VALUE_NAME, strTmpCleSS, false);
                }
            }
            EvdaNor.RegistryHelper.regCreate_Key_Value(myRoot, fullKeyName, SZ_REG_IP_PORT_VALUE_NAME, oConcentratorInfo.Port.ToString(), false);
            // Store user position on graph:
            EvdaNor.RegistryHelper.regCreate_Key_Value(myRoot, fullKeyName, SZ_REG_ITEM_X_VALUE_NAME, oConcentratorInfo.x, false);
            EvdaNor.RegistryHelper.regCreate_Key_Value(myRoot, fullKeyName, SZ_REG_ITEM_Y_VALUE_NAME, oConcentratorInfo.y, false);
        }
    }
    catch(Exception Err) {
DisplayError("doRegWriteForConcentrators",Err);
    }
}
/// <summary>
/// Write values to the registry concerning the console environment.
/// </summary>
void DoRegWriteConsoleEnvironment() {
    // Makes sure the base and MMC keys exist; OnShutdown calls it just before the server entries
    // are written.
    try {
        Microsoft.Win32.RegistryKey myRoot = Microsoft.Win32.Registry.LocalMachine;
        if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(myRoot, SZ_REG_GALBEZO_BASE_PATH)) {
            EvdaNor.RegistryHelper.regCreate_A_Key(myRoot, SZ_REG_GALBEZO_BASE_PATH);
        }
        if (!EvdaNor.RegistryHelper.regDoes_Key_Exist(myRoot, SZ_REG_GALBEZO_MMC_PATH)) {
            EvdaNor.RegistryHelper.regCreate_A_Key(myRoot, SZ_REG_GALBEZO_MMC_PATH);
        }
    }
    catch(Exception Err) {
DisplayError("DoRegWriteConsoleEnvironment",Err);
    }
}
}
}
