using System;
using System.IO;
using System.Diagnostics;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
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
using System.Configuration;
using System.Xml.XPath;
using EvdaNor;
using System.Security.Cryptography.X509Certificates;

using System.Web;
namespace MMCCNDNSI
{
    public class EvdaNorNode : ScopeNode
    {
        private string mvaraConcentratorKey;
        private string mvaraAgentKey;
        private string mvaraURL;
        private string mvaraKey;
        private string mvaraPath;
        private string mvaraParentPath;
        private string mvaraType;
        private string mvardisplayname;

        public IEnumerable<EvdaNorNode> getAllsNode()
        {
            return getAllsNode(false);
        }

        public IEnumerable<EvdaNorNode> getAllsNode(bool bIncludeSelf)
        {
            if (bIncludeSelf)
                yield return (EvdaNorNode)this;
            foreach (ScopeNode Itm in this.Children)
            {
                yield return (EvdaNorNode)Itm;
                foreach (EvdaNorNode ItmSub in ((EvdaNorNode)Itm).getAllsNode())
                    yield return ItmSub;
            }
        }

        public string aType
        {
            get { return mvaraType; }
            set { mvaraType = value; }
        }

        public string aParentPath
        {
            get { return mvaraParentPath; }
            set { mvaraParentPath = value; }
        }

        public string aPath
        {
            get { return mvaraPath; }
            set { mvaraPath = value; }
        }

        public string Key
        {
            get { return mvaraKey; }
            set { mvaraKey = value; }
        }

        public string aURL
        {
            get { return mvaraURL; }
            set { mvaraURL = value; }
        }

        public string aAgentKey
        {
            get { return mvaraAgentKey; }
            set { mvaraAgentKey = value; }
        }

        public string aConcentratorKey
        {
            get { return mvaraConcentratorKey; }
            set { mvaraConcentratorKey = value; }
        }


        public string displayname
        {
            get { return mvardisplayname; }
            set { mvardisplayname = value; }
        }
        public string _xmldata = "";
        protected override void OnExpand(AsyncStatus status)
        {
            SecurityIntelligenceSnapIn evdanor = (SecurityIntelligenceSnapIn)(this.SnapIn);

            evdanor.ScopeItems_Expand(this);
        }

        public void Initialize()
        {
            this.DisplayName = this.displayname;

            if (aType == "top_node")
            {
                MmcListViewDescription  v = new MmcListViewDescription();
                v.DisplayName = "Items d'accueil";
                v.ViewType = typeof(ListViewWithSelection);
                v.Options = MmcListViewOptions.SingleSelect;
                this.ViewDescriptions.Add(v);
                this.ViewDescriptions.DefaultIndex = 0; 

                this.EnabledStandardVerbs = StandardVerbs.Properties;
                return;
            }
            HtmlViewDescription htmlViewDescription = new HtmlViewDescription();
            htmlViewDescription.DisplayName = "HTMVIEW";
            htmlViewDescription.ViewType = typeof(HtmlViewWithSelection);
            htmlViewDescription.Url = new System.Uri(this.aURL);
            this.ViewDescriptions.Add(htmlViewDescription);
            this.ViewDescriptions.DefaultIndex = 0;

            this.EnabledStandardVerbs = StandardVerbs.Properties;
        }


        public string GetXpathFromKey()
        {
            XmlDocument xd = new XmlDocument();
            xd.LoadXml(mvaraKey);
            return xd.SelectSingleNode("/key/xpath").InnerText;
        }
        private class ListViewWithSelection : MmcListView
        {
            protected override void OnShow()
            {
                SecurityIntelligenceSnapIn evdanor = (SecurityIntelligenceSnapIn)(this.SnapIn);
                EvdaNorNode mmcnode = (EvdaNorNode)base.ScopeNode;
                evdanor.CurrentScopePaneItem = mmcnode;
                evdanor.CurrentView = this;
                evdanor.ScopePaneItems_GetResultViewInfo(mmcnode);
                base.OnShow();
            }

            protected override void OnInitialize(AsyncStatus status)
            {
                base.OnInitialize(status);
                SecurityIntelligenceSnapIn evdanor = (SecurityIntelligenceSnapIn)(this.SnapIn);
                EvdaNorNode mmcnode = (EvdaNorNode)(this.ScopeNode);

                if (mmcnode == null)
                    return;

                switch (mmcnode.aType)
                {
                    case "top_node":
                        {
                            ActionGroup aGroup = new ActionGroup("Manage Console", "Manage Console");
                            Microsoft.ManagementConsole.Action aAction = new Microsoft.ManagementConsole.Action("New...", "Create a new configuration server node.");
                            aAction.Triggered += new Microsoft.ManagementConsole.Action.ActionEventHandler(NewXmlcsAction_Triggered);
                            aGroup.Items.Add(aAction);
                            Microsoft.ManagementConsole.Action bAction = new Microsoft.ManagementConsole.Action("Change Login/Password...", "Change Login/Password.");
                            bAction.Triggered += new Microsoft.ManagementConsole.Action.ActionEventHandler(ChangeLoginAction_Triggered);
                            aGroup.Items.Add(bAction);
                            Microsoft.ManagementConsole.Action cAction = new Microsoft.ManagementConsole.Action("About...", "About.");
                            cAction.Triggered += new Microsoft.ManagementConsole.Action.ActionEventHandler(AboutAction_Triggered);
                            aGroup.Items.Add(cAction);
                            this.ActionsPaneItems.Add(aGroup);


                        }
                        break;

                }

            }
            private void NewXmlcsAction_Triggered(object sender, ActionEventArgs e)
            {
                SecurityIntelligenceSnapIn evdanor = (SecurityIntelligenceSnapIn)(this.SnapIn);
                if (!evdanor.EnsureLoggedOn())
                    return;


                NewULADlg frm = new NewULADlg();
                if (DialogResult.OK == evdanor.Console.ShowDialog(frm))
                {
                    evdanor.UserAddXMLCS(frm.m_Name, frm.m_IP, int.Parse(frm.m_Port), frm.m_SS);
                }

            }
            private void ChangeLoginAction_Triggered(object sender, ActionEventArgs e)
            {
                SecurityIntelligenceSnapIn evdanor = (SecurityIntelligenceSnapIn)(this.SnapIn);
                if (!evdanor.EnsureLoggedOn())
                    return;

                try
                {
                    evdanor.UserChangeLoginPasword();
                }
                catch
                {
                };
            }
            private void AboutAction_Triggered(object sender, ActionEventArgs e)
            {
                SecurityIntelligenceSnapIn evdanor = (SecurityIntelligenceSnapIn)(this.SnapIn);

                try
                {
                    string Fname = Path.Combine(evdanor._InstallPath, "NRULAVersion.exe");
                    Process npp = new Process();
                    npp.StartInfo.FileName = Fname;
                    npp.StartInfo.Arguments = "";
                    npp.Start();
                }
                catch (Exception ex)
                {
                }
            }

        }
        private class HtmlViewWithSelection : HtmlView
        {
            protected override void OnShow()
            {
                SecurityIntelligenceSnapIn evdanor = (SecurityIntelligenceSnapIn)(this.SnapIn);
                EvdaNorNode mmcnode = (EvdaNorNode)base.ScopeNode;
                evdanor.CurrentScopePaneItem = mmcnode;
                evdanor.CurrentView = this;
                evdanor.ScopePaneItems_GetResultViewInfo(mmcnode);
                base.OnShow();
            }

            protected override void OnInitialize(AsyncStatus status)
            {
                base.OnInitialize(status);
                SecurityIntelligenceSnapIn evdanor = (SecurityIntelligenceSnapIn)(this.SnapIn);
                EvdaNorNode mmcnode = (EvdaNorNode)(base.ScopeNode);

                if (mmcnode == null)
                    return;

                switch (mmcnode.aType)
                {
                    case "top_node":
                        {
                            ActionGroup aGroup = new ActionGroup("Manage Console", "Manage Console");
                            Microsoft.ManagementConsole.Action aAction = new Microsoft.ManagementConsole.Action("New...", "Create a new configuration server node.");
                            aAction.Triggered += new Microsoft.ManagementConsole.Action.ActionEventHandler(NewXmlcsAction_Triggered);
                            aGroup.Items.Add(aAction);
                            Microsoft.ManagementConsole.Action bAction = new Microsoft.ManagementConsole.Action("Change Login/Password...", "Change Login/Password.");
                            bAction.Triggered += new Microsoft.ManagementConsole.Action.ActionEventHandler(ChangeLoginAction_Triggered);
                            aGroup.Items.Add(bAction);
                            Microsoft.ManagementConsole.Action cAction = new Microsoft.ManagementConsole.Action("About...", "About.");
                            cAction.Triggered += new Microsoft.ManagementConsole.Action.ActionEventHandler(AboutAction_Triggered);
                            aGroup.Items.Add(cAction);
                            this.ActionsPaneItems.Add(aGroup);


                        }
                        break;
                    case "ula_node":
                        {
                            ActionGroup aGroup = new ActionGroup("Configuration Server", "Manage Configuration Server");

                            Microsoft.ManagementConsole.Action dAction = new Microsoft.ManagementConsole.Action("Remove...", "Remove From Console.");
                            dAction.Triggered += new Microsoft.ManagementConsole.Action.ActionEventHandler(DeleteXmlcsAction_Triggered);
                            aGroup.Items.Add(dAction);


                            Microsoft.ManagementConsole.Action eAction = new Microsoft.ManagementConsole.Action("Backup Configuration...", "Backup Configuration.");
                            eAction.Triggered += new Microsoft.ManagementConsole.Action.ActionEventHandler(BackupConfigAction_Triggered);
                            aGroup.Items.Add(eAction);

                            this.ActionsPaneItems.Add(aGroup);
                        }
                        break;

                    case "backup_migration_node":
                    case "backup_wizard_node":
                    case "backup_manual_node":
                        {
                            if (evdanor.BackupCanBeRestoredEx(mmcnode.aConcentratorKey, mmcnode.displayname))
                            {

                                ActionGroup aGroup = new ActionGroup("Backup", "Manage Backup");

                                Microsoft.ManagementConsole.Action aAction = new Microsoft.ManagementConsole.Action("Restore...", "Restore backup.");
                                aAction.Triggered += new Microsoft.ManagementConsole.Action.ActionEventHandler(RestoreBackupAction_Triggered);
                                aGroup.Items.Add(aAction);
                                this.ActionsPaneItems.Add(aGroup);
                            }

                        }
                        break;

                    default:
                        {
                            if (mmcnode.aParentPath.Length > 11 &&
                                mmcnode.aParentPath.Substring(mmcnode.aParentPath.Length - 11) == "ULA/Filters")
                            {
                                //export filter actions
                                Microsoft.ManagementConsole.Action eAction = new Microsoft.ManagementConsole.Action("Export Filter and Parsers...", "Export Filter and Parser, then they can be restored on 'Filters Node'");
                                eAction.Triggered += new Microsoft.ManagementConsole.Action.ActionEventHandler(ExportFilterAction_Triggered);
                                ActionGroup agGroup = new ActionGroup("Export", "Export");
                                agGroup.Items.Add(eAction);
                                this.ActionsPaneItems.Add(agGroup);
                            }
                            else
                            {
                                if (mmcnode.aPath.Length > 11 &&
                                    mmcnode.aPath.Substring(mmcnode.aPath.Length - 11) == "ULA/Filters" &&
                                    mmcnode.aAgentKey != "{40DC7637-31F1-46D9-B343-1A4657B9952B}")
                                {
                                    //import filter actions
                                    Microsoft.ManagementConsole.Action eAction = new Microsoft.ManagementConsole.Action("Import Filter and/or Parsers...", "Import Filter and/or Parsers, then they can be Exported on 'Filter Node's'");
                                    eAction.Triggered += new Microsoft.ManagementConsole.Action.ActionEventHandler(ImportFilterAction_Triggered);
                                    ActionGroup agGroup = new ActionGroup("Import Filter", "Import Filter");
                                    agGroup.Items.Add(eAction);
                                    this.ActionsPaneItems.Add(agGroup);
                                }
                            }
                            break;
                        }
                }
            }

            private void ExportFilterAction_Triggered(object sender, ActionEventArgs e)
            {
                SecurityIntelligenceSnapIn evdanor = (SecurityIntelligenceSnapIn)(this.SnapIn);

                try
                {
                    evdanor.OnUserExportFilter();
                }
                catch
                {
                }
            }


            private void ImportFilterAction_Triggered(object sender, ActionEventArgs e)
            {
                SecurityIntelligenceSnapIn evdanor = (SecurityIntelligenceSnapIn)(this.SnapIn);

                evdanor.UserImportFilter();

            }
            private void NewXmlcsAction_Triggered(object sender, ActionEventArgs e)
            {
                SecurityIntelligenceSnapIn evdanor = (SecurityIntelligenceSnapIn)(this.SnapIn);

                NewULADlg frm = new NewULADlg();
                if (DialogResult.OK == frm.ShowDialog())
                {
                    evdanor.UserAddXMLCS(frm.m_Name, frm.m_IP, int.Parse(frm.m_Port), frm.m_SS);
                }

            }

            private void ChangeLoginAction_Triggered(object sender, ActionEventArgs e)
            {
                SecurityIntelligenceSnapIn evdanor = (SecurityIntelligenceSnapIn)(this.SnapIn);

                try
                {
                    evdanor.UserChangeLoginPasword();
                }
                catch
                {
                };
            }

            private void AboutAction_Triggered(object sender, ActionEventArgs e)
            {
                SecurityIntelligenceSnapIn evdanor = (SecurityIntelligenceSnapIn)(this.SnapIn);

                try
                {
                    string Fname = Path.Combine(evdanor._InstallPath, "NRULAVersion.exe");
                    Process npp = new Process();
                    npp.StartInfo.FileName = Fname;
                    npp.StartInfo.Arguments = "";
                    npp.Start();
                }
                catch (Exception ex)
                {
                }
            }
            private void DeleteXmlcsAction_Triggered(object sender, ActionEventArgs e)
            {
                SecurityIntelligenceSnapIn evdanor = (SecurityIntelligenceSnapIn)(this.SnapIn);
                if (evdanor.ConsoleMsgBox("Are you sure you want to delete this configuration?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, "Remove Configuration") == DialogResult.Yes)
                {
                    EvdaNorNode mn = (EvdaNorNode)(this.ScopeNode);
                    evdanor.UserDeleteXMLCS(mn.aConcentratorKey);
                }
            }

            private void BackupConfigAction_Triggered(object sender, ActionEventArgs e)
            {
                SecurityIntelligenceSnapIn evdanor = (SecurityIntelligenceSnapIn)(this.SnapIn);
                EvdaNorNode mn = (EvdaNorNode)(this.ScopeNode);
                evdanor.OnUserBackupXMLCS();
            }
            private void RestoreBackupAction_Triggered(object sender, ActionEventArgs e)
            {
                try
                {
                    SecurityIntelligenceSnapIn evdanor = (SecurityIntelligenceSnapIn)(this.SnapIn);
                    EvdaNorNode mn = (EvdaNorNode)(this.ScopeNode);
                    evdanor.RestoreBackup(mn.aConcentratorKey, mn.displayname);
                }
                catch
                {
                }

            }
        }
    }
}
