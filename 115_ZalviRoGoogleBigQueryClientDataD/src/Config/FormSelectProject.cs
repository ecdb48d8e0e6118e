/*
 * Modal dialog that lists project ids taken from the rows of a ProjectsDatatable and reports the
 * chosen one through SelectedProject. OK copies the list box's text into SelectedProject before
 * closing. Cancel closes without setting it, so it stays null.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ZalviRo.Google.BigQuery.Schema;

namespace ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.UI.Config {
    public partial class FormSelectProject : Form {
        public string SelectedProject { get; private set; }

        public FormSelectProject() {
            InitializeComponent();
        }

        public FormSelectProject(ProjectsDatatable projects)
            : this() {
            { 
                //set the icon
                System.Resources.ResourceManager ci = new System.Resources.ResourceManager(typeof(View));
                // The icon is read from the resources of the View type rather than this form's
                // own.
                this.Icon = ((System.Drawing.Icon)(ci.GetObject("$this.Icon")));
            }
            foreach (DataRow dr in projects.Rows) {
                listBox1.Items.Add(dr[Misc.ProjectIdColumnName]);
            }
        }

        private void IDOK_Click(object sender, EventArgs e) {
            // The OK button carries DialogResult.OK, so ShowDialog reports OK after this Close and
            // the caller can then read SelectedProject.
            SelectedProject = listBox1.Text;
            Close();
        }

        private void IDCANCEL_Click(object sender, EventArgs e) {
            Close();
        }

        private void listBox1_MouseDoubleClick(object sender, MouseEventArgs e) {
        }

        private void FormSelectProject_Load(object sender, EventArgs e) {
            CenterToParent();
        }
    }
}
