using System.IO;
using System.Linq;
using System.Windows.Forms;
using CyvoVio;
using d7vnrtEXLib;
using Xunit;

namespace Backend.Tests
{
    // The dialogs of 129 on a project of the engine stand-in (stubs/d7vnrtEXLib); run under Xvfb.
    [Collection("Windows Forms")] // libgdiplus under Mono is not thread-safe: one window at a time
    public class DesktopToolsTests
    {
        private static IZalviRoProject OpenProject()
        {
            string path = Path.Combine(Path.GetTempPath(), "DesktopToolsTests.wfv");
            File.WriteAllText(path, "<project database=\"x.db\"><query name=\"Customers\"><sql>SELECT 1</sql>"
                + "<parameter name=\"country\" type=\"string\">FR</parameter><parameter name=\"since\" type=\"date\">2000-01-01</parameter></query>"
                + "<query name=\"Orders\"><sql>SELECT 2</sql></query></project>");
            IZalviRoProject project = new CnDvnrtEXO().GetProject();
            project.Open2(path);
            return project;
        }

        [Fact]
        public void ParametersDialogWritesTheEditedValueIntoTheParameter()
        {
            IZalviRoProject project = OpenProject();
            using (var dlg = new ParametersDialog { m_oParameters = project.Queries["Customers"][0] })
            {
                dlg.Show();
                ListViewItem row = dlg.ListView1.Items.Cast<ListViewItem>().Single(i => i.Text == "since");
                Assert.Equal(new[] { "since", "Date", "2000-01-01", "2000-01-01" }, row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
                row.Selected = true;
                dlg.edValue.Focus();
                dlg.edValue.Text = "2010-05-01";
                dlg.ListView1.Focus();
                Assert.Equal("2010-05-01", row.SubItems[3].Text);
            }
            Assert.Equal("2010-05-01", project.Queries["Customers"][0]["since"].Value);
        }

        [Fact]
        public void PrintDialogIteratesOnTheProjectsQueriesOrTheItemsParameters()
        {
            IZalviRoProject project = OpenProject();
            using (var dlg = new CyvoVio.PrintDialog { m_oProject = project, m_oPrjItem = project.Queries["Customers"] })
            {
                dlg.Show();
                Assert.Equal("Query", dlg.gboxItemInfos.Text);
                dlg.CbxIterateOn.SelectedIndex = 2;
                Assert.Equal(new object[] { "Customers", "Orders" }, dlg.cbxIterateFrom.Items.Cast<object>());
                dlg.CbxIterateOn.SelectedIndex = 1;
                Assert.Equal(new object[] { "country", "since" }, dlg.cbxIterateFrom.Items.Cast<object>());
                Assert.False(dlg.OK_Button.Enabled);
            }
        }

        [Fact]
        public void ExportOutputDialogOpensWhenNoOutputAliasIsRegistered()
        {
            IZalviRoProject project = OpenProject();
            using (var dlg = new ExportOutputDialog { m_oProject = project, m_oPrjItem = project.Queries["Customers"] })
            {
                dlg.Show();
                Assert.Equal("Sheet1", dlg.edSheet.Text); // set after the aliases are listed
            }
        }

        [Fact]
        public void ChangingTheScriptModeTurnsMailOff()
        {
            var infos = new CScriptInfos();
            infos.SetStatusPrint();
            infos.m_bSendMail = true;
            infos.SetStatusPrint();
            Assert.True(infos.m_bSendMail);
            infos.SetStatusExportHtml();
            Assert.False(infos.m_bSendMail);
        }
    }
}
