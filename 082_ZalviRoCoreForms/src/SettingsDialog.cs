using System;
using System.Windows.Forms;

namespace ZalviRo.Core.Forms
{
    /// <summary>
    /// A driver's configuration dialog: one labelled field a setting, in two columns, then OK and
    /// Cancel. Each field goes to its setter when it is left and what came of it is shown back;
    /// OK hands every field on, then saves.
    /// </summary>
    public abstract class SettingsDialog : Form
    {
        private readonly TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
        private readonly int fieldWidth;

        internal readonly Button OK = new Button { Text = "OK", DialogResult = DialogResult.OK };
        internal readonly Button Cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

        protected SettingsDialog(int fieldWidth)
        {
            this.fieldWidth = fieldWidth;
            AutoSize = true;
            AcceptButton = OK;
            CancelButton = Cancel;
            OK.Click += (s, e) => Save();
        }

        private event Action pushFields;

        protected void Add(string label, Control field, Func<object> push, Action show)
        {
            field.Width = fieldWidth;
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(field);
            show();
            field.Validated += (s, e) => { push(); show(); };
            pushFields += () => push();
        }

        /// <summary>Puts OK and Cancel below the fields added so far.</summary>
        protected void AddButtons()
        {
            table.Controls.Add(OK);
            table.Controls.Add(Cancel);
            Controls.Add(table);
        }

        protected abstract void SaveConfig();

        /// <summary>Hands every field to its setter, then saves the configuration (OK).</summary>
        internal void Save()
        {
            pushFields();
            SaveConfig();
        }
    }
}
