// README example: opens the parameters dialog of 129 (CyvoVio.ParametersDialog) on the
// parameters of a query of a project opened by the engine stand-in (stubs/d7vnrtEXLib), then
// prints the values the dialog left in the project and saves it. Each argument name=value is typed
// into the dialog (row selected, value entered, field left) and the dialog closed; with no
// argument the dialog waits for the user.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CyvoVio;
using d7vnrtEXLib;
using Microsoft.VisualBasic.CompilerServices;
using ZalviRo.RENRINO.Project;

namespace ParametersExample
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            string path = Path.Combine(Path.GetTempPath(), "ParametersExample.wfv");
            File.WriteAllText(path,
                "<project database=\"sales.db\" alias=\"SALES\">\n" +
                "  <query name=\"Customers\">\n" +
                "    <sql>SELECT id, name FROM customer WHERE country = @country AND born &gt;= @since</sql>\n" +
                "    <parameter name=\"country\" type=\"string\">FR</parameter>\n" +
                "    <parameter name=\"since\" type=\"date\">2000-01-01</parameter>\n" +
                "  </query>\n" +
                "</project>\n");
            Console.WriteLine("queries: " + string.Join(", ", WFVProject.GetQueriesNames(path)));

            IZalviRoProject project = new CnDvnrtEXO().GetProject();
            project.Open2(path);
            var dlg = new ParametersDialog();
            // As DlgInfosBase reads them: the item's Parameters, given the dialog's window.
            dlg.m_oParameters = NewLateBinding.LateGet(project.Queries["Customers"], null, "Parameters", new object[] { dlg.Handle }, null, null, null);
            if (args.Length > 0)
                dlg.Shown += (s, e) => TypeValues(dlg, args);
            dlg.ShowDialog();

            foreach (IZalviRoParameter p in project.Queries["Customers"][0])
                Console.WriteLine(p.Name + " = " + p.Value);
            project.SaveAs(path);
            Console.WriteLine("saved " + path);
            return 0;
        }

        private static void TypeValues(ParametersDialog dlg, string[] args)
        {
            var list = (ListView)dlg.Controls["ListView1"];
            var edValue = (TextBox)dlg.Controls["edValue"];
            foreach (string arg in args)
            {
                string[] nv = arg.Split(new[] { '=' }, 2);
                ListViewItem row = list.Items.Cast<ListViewItem>().First(i => i.Text == nv[0]);
                list.SelectedItems.Clear();
                row.Selected = true;
                edValue.Focus();
                edValue.Text = nv[1];
                list.Focus();
                Console.WriteLine("dialog row: " + string.Join(" | ", row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text)));
            }
            dlg.Close();
        }
    }
}
