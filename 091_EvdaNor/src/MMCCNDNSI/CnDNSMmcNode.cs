/*
 * Builds the MMC scope-node type for the snap-in, an installer hook, and two result-pane views: a
 * list view for the top node and an HTML view for every other node. Each node holds string
 * metadata (type, paths, keys, URL, display name) that callers set, after which Initialize must
 * run to copy the display name and attach a view. Expansion, view display and every action handler
 * forward into CNDNSIMMC, reached by casting SnapIn. A node's aType picks its view and the action
 * groups that view adds in OnInitialize. For backup nodes and filter paths, those groups also
 * depend on a snap-in check or on path suffixes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
 

using EvdaNor;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using System.Xml;
using System.ComponentModel;
using MMCCNDNSI;
using System.IO;
using System.Diagnostics;

namespace MMCCNDNSI
{
    /// <summary>
    /// RunInstaller(true) lets InstallUtil find this SnapInInstaller subclass and run it, so the
    /// snap-in gets registered with MMC.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class InstallUtilSupport : Microsoft.ManagementConsole.SnapInInstaller
    {
    }

    /// <summary>
    /// Scope node whose behaviour is driven by its aType string. Views cast ScopeNode to this type,
    /// so any other node type in the tree throws InvalidCastException there.
    /// </summary>
    public class EvdaNorNode : ScopeNode
    {
        public string aType
        {
            get
            {
                return mvaraType;
            }
            set
            {
                mvaraType = value;
            }
        }
        public string aParentPath
        {
            get
            {
                return mvaraParentPath;
            }
            set
            {
                mvaraParentPath = value;
            }
        }
        public string aPath
        {
            get
            {
                return mvaraPath;
            }
            set
            {
                mvaraPath = value;
            }
        }
        public string akey
        {
            get
            {
                return mvaraKey;
            }
            set
            {
                mvaraKey = value;
            }
        }
        public string aURL
        {
            get
            {
                return mvaraURL;
            }
            set
            {
                mvaraURL = value;
            }
        }
        public string aAgentKey
        {
            get
            {
                return mvaraAgentKey;
            }
            set
            {
                mvaraAgentKey = value;
            }
        }
        public string aConcentratorKey
        {
            get
            {
                return mvaraConcentratorKey;
            }
            set
            {
                mvaraConcentratorKey = value;
            }
        }
        /// <summary>
        /// Stored apart from the inherited DisplayName; Initialize copies it across, and
        /// BackupCanBeRestoredEx and RestoreBackup receive this value, not DisplayName.
        /// </summary>
        public string displayname
        {
            get
            {
                return mvardisplayname;
            }
            set
            {
                mvardisplayname = value;
            }
        }
        
        private string mvaraConcentratorKey;// As String
        private string mvaraAgentKey;// As String
        private string mvaraURL;// As String
        private string mvaraKey;// As String
        private string mvaraPath;// As String
        private string mvaraParentPath; // As String
        private string mvaraType;// As String
        private string mvardisplayname;// As String


        public string _xmldata = "";

        /// <summary>
        /// Descendants only, without this node; the same call is used inside the recursion so
        /// nested nodes never yield themselves twice.
        /// </summary>
        public IEnumerable<EvdaNorNode> getAllsNode()
        {
            return getAllsNode(false);
        }
        /// <summary>
        /// Depth-first pre-order: each child comes before its own descendants. The recursive call
        /// passes false, so only the outermost node can yield itself. Every child is cast to
        /// EvdaNorNode, so any other ScopeNode type in the tree throws InvalidCastException while
        /// the sequence is enumerated.
        /// </summary>
        public IEnumerable<EvdaNorNode> getAllsNode(bool bIncludeSelf)
        {
            if (bIncludeSelf)
            {
                yield return this;
            }
            foreach (ScopeNode Itm in base.Children)
            {
                yield return (EvdaNorNode)Itm;
                // The child was yielded just above, so recursing without self keeps each node in
                // the sequence exactly once.
                foreach (EvdaNorNode node in (((EvdaNorNode)Itm).getAllsNode()))
                {
                    yield return node;
                }
            }
        }

        public EvdaNorNode()
            : base()
        {
        }

        /// <summary>
        /// Child nodes are created by the snap-in's ScopeItems_Expand for this node; the
        /// AsyncStatus argument is not used here.
        /// </summary>
        protected override void OnExpand(AsyncStatus status)
        {
            ((CNDNSIMMC)SnapIn).ScopeItems_Expand(this);
        }

        /// <summary>
        /// Must run after displayname and aType are set, and for any type other than top_node after
        /// aURL too. Calling it again appends another view description rather than replacing the
        /// first.
        /// </summary>
        public void Initialize()
        {
            DisplayName = displayname;
            // Only the exact string "top_node" gets the list view; the early return keeps it from
            // also getting the HTML view below.
            if (aType == "top_node")
            {
                var _with1 = new MmcListViewDescription();
                _with1.DisplayName = "Items d'accueil";
                // Child scope nodes are kept out of the result list, so only items the view adds
                // itself appear there.
                _with1.Options = MmcListViewOptions.ExcludeScopeNodes;
                _with1.ViewType = typeof(ListViewWithSelection);
                this.ViewDescriptions.Add(_with1);
                this.ViewDescriptions.DefaultIndex = 0;
                EnabledStandardVerbs = StandardVerbs.Refresh;
                return;
            }
            // The HTML view's Url is built with new Uri(aURL), which throws ArgumentNullException
            // when aURL is null and UriFormatException when it is relative or malformed, so aURL
            // must be an absolute URI.
            HtmlViewDescription oHTMLView;
            oHTMLView = new HtmlViewDescription();
            //  -- optionally use property to set visible name for pane item, so
            //	 the user knows they are getting selection info
            oHTMLView.DisplayName = "HTMVIEW";
            //  -- set the view type to the custom class, which should 
            //	 implement the real functionality
            oHTMLView.ViewType = typeof(HtmlViewWithSelection);
            //  -- use this URL property to specify client-side HTML or script
            //  (for example, "script.js");
            oHTMLView.Url = new Uri(this.aURL);
            this.ViewDescriptions.Add(oHTMLView);
            // Index 0 is the first description added, so a node initialized once opens on its only
            // view.
            this.ViewDescriptions.DefaultIndex = 0;
            EnabledStandardVerbs = Microsoft.ManagementConsole.StandardVerbs.Refresh;
        }

        /// <summary>
        /// akey must hold well-formed XML with a /key/xpath element. For example
        /// "&lt;key&gt;&lt;xpath&gt;/a/b&lt;/xpath&gt;&lt;/key&gt;" returns "/a/b". Malformed text
        /// throws XmlException, and a missing element makes InnerText throw NullReferenceException.
        /// </summary>
        public string GetXpathFromKey()
        {
            XmlDocument oxmldoc1;
            oxmldoc1 = new XmlDocument();
            oxmldoc1.LoadXml(this.mvaraKey);
            return oxmldoc1.SelectSingleNode("/key/xpath").InnerText;
        }
        // ************************************************************
        //    List View with Selection Code
        // ************************************************************

        //  -- this class derives from Microsoft.ManagementConsole.MmcListView
        private class ListViewWithSelection : Microsoft.ManagementConsole.MmcListView
        {
            //  -- you will need to override some or all of the notification
            //	 methods to provide your implementation
            protected override void OnShow()
            {
                //  -- assume our SnapIn throughout, but you could handle
                //	 different subclasses (or confirm the current is the
                //	 specific expected type before casting like this)
                CNDNSIMMC oEvdaNor = (CNDNSIMMC)SnapIn;
                // The cast comes before the null check in OnInitialize; here a detached view would
                // pass null on to the snap-in.
                EvdaNorNode oNode = (EvdaNorNode)ScopeNode;
                // Both snap-in fields are set before ScopePaneItems_GetResultViewInfo runs, so
                // they already refer to this node and view during that call.
                oEvdaNor.CurrentScopePaneItem = oNode;
                oEvdaNor.CurrentView = this;
                oEvdaNor.ScopePaneItems_GetResultViewInfo(oNode);
                base.OnShow();
            }

            //  -- here's something to start with for setting
            //  action menus
            protected override void OnInitialize(Microsoft.ManagementConsole.AsyncStatus status)
            {
                // The base is initialized first; the null check below handles a node that is no
                // longer attached, since casting null yields null.
                base.OnInitialize(status);
                CNDNSIMMC oEvdaNor = (CNDNSIMMC)SnapIn;
                EvdaNorNode oNode = (EvdaNorNode)ScopeNode;
                if (oNode == null)
                {
                    return;
                }
                // Only top_node gets actions from this view; any other type shown in a list view
                // gets an empty actions pane.
                switch (oNode.aType)
                {
                    case "top_node":
                        ActionGroup oActionPane = new ActionGroup("Manage Console", "Manage Console");
                        Microsoft.ManagementConsole.Action oAdd = new Microsoft.ManagementConsole.Action("New...", "Create a new configuration server node.");
                        oAdd.Triggered += NewXmlcsAction_Triggered;
                        oActionPane.Items.Add(oAdd);
                        Microsoft.ManagementConsole.Action oChgPwd = new Microsoft.ManagementConsole.Action("Change Login/Password...", "Change Login/Password.");
                        oChgPwd.Triggered += ChangeLoginAction_Triggered;
                        oActionPane.Items.Add(oChgPwd);
                        Microsoft.ManagementConsole.Action oAbout = new Microsoft.ManagementConsole.Action("About...", "About.");
                        oAbout.Triggered += AboutAction_Triggered;
                        oActionPane.Items.Add(oAbout);
                        ActionsPaneItems.Add(oActionPane);
                        break;
                }
            }

            private void NewXmlcsAction_Triggered(object sender, ActionEventArgs e)
            {
                EvdaNor.NewULADlg frmule ;
                CNDNSIMMC c = (CNDNSIMMC)SnapIn;
                // Nothing happens unless the snap-in reports a logged-on session.
                if (!c.EnsureLoggedOn())
                {
                    return;
                }
                frmule = new EvdaNor.NewULADlg();
                // The dialog is shown through the console so it is parented to the MMC window.
                // int.Parse throws FormatException on a non-numeric port, and that exception is
                // not caught here.
                if (DialogResult.OK == (SnapIn.Console.ShowDialog(frmule)))
                {
                    c.UserAddXMLCS(frmule.m_Name, frmule.m_IP, int.Parse(frmule.m_Port), frmule.m_SS);
                }
            }
            private void ChangeLoginAction_Triggered(object sender, ActionEventArgs e)
            {
                CNDNSIMMC c = (CNDNSIMMC)SnapIn;
                if (!c.EnsureLoggedOn())
                {
                    return;
                }
                // Any exception from the change-login flow is discarded, so a failure leaves no
                // message.
                try
                {
                    c.UserChangeLoginPasword();
                }
                catch (Exception ex)
                {
                }
            }
            private void AboutAction_Triggered(object sender, ActionEventArgs e)
            {
                CNDNSIMMC c = (CNDNSIMMC)SnapIn;
                try
                {
                    // Runs the version tool from the snap-in's install folder. Any failure to
                    // start it, such as a missing file, is discarded by the empty catch.
                    string sExtApp = Path.Combine(c._InstallPath, "NRULAVersion.exe");
                    Process oAppProc = new Process();
                    oAppProc.StartInfo.FileName = sExtApp;
                    oAppProc.StartInfo.Arguments = "";
                    oAppProc.Start();
                }
                catch (Exception ex)
                {
                }
            }
        }

        //  -- also derived from Microsoft.ManagementConsole.HtmlView
        private class HtmlViewWithSelection : Microsoft.ManagementConsole.HtmlView
        {
            protected override void OnShow()
            {
                // Same handshake as the list view: current item and view are stored on the snap-in
                // before it is asked for result view info.
                CNDNSIMMC oEvdaNor = (CNDNSIMMC)SnapIn;
                EvdaNorNode oZalviRoNode = (EvdaNorNode)ScopeNode;
                oEvdaNor.CurrentScopePaneItem = oZalviRoNode;
                oEvdaNor.CurrentView = this;
                oEvdaNor.ScopePaneItems_GetResultViewInfo(oZalviRoNode);
                base.OnShow();
            }

            //  -- override this method to implement initial tasks
            protected override void OnInitialize(Microsoft.ManagementConsole.AsyncStatus status)
            {
                base.OnInitialize(status);
                //  -- again, subclasses may wish to test the specific derived
                //	 type of the SnapIn first before casting to the correct
                //	 extended type
                var oEvdaNor = (CNDNSIMMC)SnapIn;
                var oZalviRoNode = (EvdaNorNode)ScopeNode;
                if (oZalviRoNode == null)
                {
                    //  -- this is possible if the ScopeNode detaches from the
                    //	 tree, which is not expected in this sample
                    return;
                }
                // Matching is exact and case-sensitive; a type not listed falls to the path checks
                // in default.
                string sNodeType = oZalviRoNode.aType;
                switch (sNodeType)
                {
                    case "top_node":
                        ActionGroup oActionPane = new ActionGroup("Manage Console", "Manage Console");
                        Microsoft.ManagementConsole.Action oAdd = new Microsoft.ManagementConsole.Action("New...", "Create a new configuration server node.");
                        oAdd.Triggered += NewXmlcsAction_Triggered;
                        oActionPane.Items.Add(oAdd);
                        Microsoft.ManagementConsole.Action oChgPwd = new Microsoft.ManagementConsole.Action("Change Login/Password...", "Change Login/Password.");
                        oChgPwd.Triggered += ChangeLoginAction_Triggered;
                        oActionPane.Items.Add(oChgPwd);
                        Microsoft.ManagementConsole.Action oAbout = new Microsoft.ManagementConsole.Action("About...", "About.");
                        oAbout.Triggered += AboutAction_Triggered;
                        oActionPane.Items.Add(oAbout);
                        ActionsPaneItems.Add(oActionPane);
                        break;
                    // Configuration-server nodes get removal and backup actions.
                    case "ula_node":
                        ActionGroup oActionPane1 = new ActionGroup("Configuration Server", "Manage Configuration Server");
                        Microsoft.ManagementConsole.Action oDelete = new Microsoft.ManagementConsole.Action("Remove...", "Remove From Console.");
                        oDelete.Triggered += DeleteXmlcsAction_Triggered;
                        oActionPane1.Items.Add(oDelete);
                        Microsoft.ManagementConsole.Action oBackupConfig = new Microsoft.ManagementConsole.Action("Backup Configuration...", "Backup Configuration.");
                        oBackupConfig.Triggered += BackupConfigAction_Triggered;
                        oActionPane1.Items.Add(oBackupConfig);
                        ActionsPaneItems.Add(oActionPane1);

                        break;
                    // The three backup node types share one rule: Restore is offered only when
                    // BackupCanBeRestoredEx accepts this node's concentrator key and display name.
                    // The check runs once at initialization, so later changes are not reflected
                    // until the view is rebuilt.
                    case "backup_migration_node":
                        if (oEvdaNor.BackupCanBeRestoredEx(oZalviRoNode.aConcentratorKey, oZalviRoNode.displayname))
                        {
                            ActionGroup oActionPane2 = new ActionGroup("Backup", "Manage Backup");
                            Microsoft.ManagementConsole.Action oRestoreBackup = new Microsoft.ManagementConsole.Action("Restore...", "Restore backup.");
                            oRestoreBackup.Triggered += RestoreBackupAction_Triggered;
                            oActionPane2.Items.Add(oRestoreBackup);
                            ActionsPaneItems.Add(oActionPane2);
                        }
                        break;
                    case "backup_wizard_node":
                        if (oEvdaNor.BackupCanBeRestoredEx(oZalviRoNode.aConcentratorKey, oZalviRoNode.displayname))
                        {
                            ActionGroup oActionPane2 = new ActionGroup("Backup", "Manage Backup");
                            Microsoft.ManagementConsole.Action oRestoreBackup = new Microsoft.ManagementConsole.Action("Restore...", "Restore backup.");
                            oRestoreBackup.Triggered += RestoreBackupAction_Triggered;
                            oActionPane2.Items.Add(oRestoreBackup);
                            ActionsPaneItems.Add(oActionPane2);
                        }
                        break;
                    case "backup_manual_node":
                        if (oEvdaNor.BackupCanBeRestoredEx(oZalviRoNode.aConcentratorKey, oZalviRoNode.displayname))
                        {
                            ActionGroup oActionPane2 = new ActionGroup("Backup", "Manage Backup");
                            Microsoft.ManagementConsole.Action oRestoreBackup = new Microsoft.ManagementConsole.Action("Restore...", "Restore backup.");
                            oRestoreBackup.Triggered += RestoreBackupAction_Triggered;
                            oActionPane2.Items.Add(oRestoreBackup);
                            ActionsPaneItems.Add(oActionPane2);
                        }
                        break;
                    default:
                        // Fixed agent-key value compared against aAgentKey below; a filters node
                        // with exactly this key gets no import action.
                        string sAgentKeyXpath = "{40DC7637-31F1-46D9-B343-1A4657B9952B}";
                        // Suffix test on the parent path. For "Server1/ULA/Filters" (length 19 >
                        // 11) the last 11 characters are "ULA/Filters", so the node gets Export. A
                        // path exactly "ULA/Filters" fails the strict length check, and a null
                        // aParentPath throws NullReferenceException.
                        if (oZalviRoNode.aParentPath.Length > 11 && oZalviRoNode.aParentPath.Substring(oZalviRoNode.aParentPath.Length - 11) == "ULA/Filters")
                        {
                            Microsoft.ManagementConsole.Action oExportFilter = new Microsoft.ManagementConsole.Action("Export Filter and Parsers...", "Export Filter and Parser, then they can be restored on 'Filters Node'");
                            oExportFilter.Triggered += ExportFilterAction_Triggered;
                            ActionGroup oActionPane3 = new ActionGroup("Export", "Export");
                            oActionPane3.Items.Add(oExportFilter);
                            ActionsPaneItems.Add(oActionPane3);

                        }
                        else if (oZalviRoNode.aPath.Length > 11 && oZalviRoNode.aPath.Substring(oZalviRoNode.aPath.Length - 11) == "ULA/Filters" && oZalviRoNode.aAgentKey != sAgentKeyXpath)
                        {
                            Microsoft.ManagementConsole.Action oImportFilter = new Microsoft.ManagementConsole.Action("Import Filter and/or Parsers...", "Import Filter and/or Parsers, then they can be Exported on 'Filter Node's'");
                            oImportFilter.Triggered += ImportFilterAction_Triggered;
                            ActionGroup oActionPane3 = new ActionGroup("Import Filter", "Import Filter");
                            oActionPane3.Items.Add(oImportFilter);
                            ActionsPaneItems.Add(oActionPane3);
                        }
                        break;
                }
            }

            private void ExportFilterAction_Triggered(object sender, ActionEventArgs e)
            {
                CNDNSIMMC c = (CNDNSIMMC)SnapIn;
                // Export failures are discarded by the empty catch below.
                try
                {
                    c.OnUserExportFilter();

                }
                catch (Exception ex)
                {
                }
            }
            /// <summary>
            /// No try block here, unlike export, so an exception from UserImportFilter reaches MMC.
            /// </summary>
            private void ImportFilterAction_Triggered(object sender, ActionEventArgs e)
            {
                ((CNDNSIMMC)SnapIn).UserImportFilter();
            }

            #region Actions Handling
            /// <summary>
            /// This variant does not check the logon state and shows the dialog with its own
            /// ShowDialog rather than through the console. A non-numeric port still makes int.Parse
            /// throw.
            /// </summary>
            private void NewXmlcsAction_Triggered(object sender, ActionEventArgs e)
            {
                CNDNSIMMC c = (CNDNSIMMC)SnapIn;
                EvdaNor.NewULADlg frmule = new EvdaNor.NewULADlg();
                if (DialogResult.OK == (frmule.ShowDialog()))
                {
                    c.UserAddXMLCS(frmule.m_Name, frmule.m_IP, int.Parse(frmule.m_Port), frmule.m_SS);
                }
            }
            private void ChangeLoginAction_Triggered(object sender, ActionEventArgs e)
            {
                CNDNSIMMC c = (CNDNSIMMC)SnapIn;
                try
                {
                    c.UserChangeLoginPasword();
                }
                catch (Exception ex)
                {
                }
            }
            private void AboutAction_Triggered(object sender, ActionEventArgs e)
            {
                CNDNSIMMC c = (CNDNSIMMC)SnapIn;
                try
                {
                    string sExtApp = Path.Combine(c._InstallPath, "NRULAVersion.exe");
                    Process oAppProc = new Process();
                    oAppProc.StartInfo.FileName = sExtApp;
                    oAppProc.StartInfo.Arguments = "";
                    oAppProc.Start();
                }
                catch (Exception ex)
                {
                }
            }

            private void DeleteXmlcsAction_Triggered(object sender, ActionEventArgs e)
            {
                CNDNSIMMC c = (CNDNSIMMC)SnapIn;
                // Deletion proceeds only on Yes; the node is identified to the snap-in by its
                // concentrator key.
                if (System.Windows.Forms.DialogResult.Yes == c.ConsoleMsgBox("Are you sure you want to delete this configuration?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, "Remove Configuration"))
                {
                    EvdaNorNode node = (EvdaNorNode)base.ScopeNode;
                    c.UserDeleteXMLCS(node.aConcentratorKey);
                }
            }

            private void BackupConfigAction_Triggered(object sender, ActionEventArgs e)
            {
                CNDNSIMMC c = (CNDNSIMMC)SnapIn;
                EvdaNorNode node = (EvdaNorNode)base.ScopeNode;
                // No node data is passed; the snap-in call takes no arguments.
                c.OnUserBackupXMLCS();
            }
            private void RestoreBackupAction_Triggered(object sender, ActionEventArgs e)
            {
                try
                {
                    CNDNSIMMC c = (CNDNSIMMC)SnapIn;
                    EvdaNorNode node = (EvdaNorNode)base.ScopeNode;
                    // Passes the same key and display-name pair that BackupCanBeRestoredEx checked
                    // before this action was added. Any exception is discarded.
                    c.RestoreBackup(node.aConcentratorKey, node.displayname);
                }
                catch (Exception ex)
                {
                }
            }
            #endregion Actions Handling

        }
    }
}
