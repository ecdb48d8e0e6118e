using System;
using System.Drawing;
using System.Windows.Forms;
using ZalviRo.MS.OData.Data.Caching;

namespace TordeNex
{
    /// <summary>
    /// Edits the caching of a query's entity: its mode and, for the timed modes, how many minutes,
    /// hours or days. OK leaves the result in CachingBehavior; the behaviour given is not changed.
    /// </summary>
    public class FormCachingBehavior : Form
    {
        private readonly ComboBox cbxMode = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(70, 12), Size = new Size(150, 21) };
        private readonly NumericUpDown edValue = new NumericUpDown { Location = new Point(70, 40), Size = new Size(80, 20), Minimum = 0, Maximum = int.MaxValue };

        public FormCachingBehavior(CachingBehavior cachingBehavior)
        {
            cbxMode.Items.AddRange(Array.ConvertAll((CachingBehaviorMode[])Enum.GetValues(typeof(CachingBehaviorMode)), m => (object)m));
            cbxMode.SelectedItem = cachingBehavior.Mode;
            edValue.Value = cachingBehavior.Value;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(64, 72), Size = new Size(75, 23) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(145, 72), Size = new Size(75, 23) };
            ok.Click += (s, e) => CachingBehavior = new CachingBehavior { Mode = (CachingBehaviorMode)cbxMode.SelectedItem, Value = (int)edValue.Value };
            Controls.Add(new Label { Text = "Caching:", Location = new Point(10, 15), AutoSize = true });
            Controls.Add(new Label { Text = "Value:", Location = new Point(10, 43), AutoSize = true });
            Controls.AddRange(new Control[] { cbxMode, edValue, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(230, 105);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "OData caching";
        }

        public CachingBehavior CachingBehavior { get; private set; }
    }
}
