using System;
using System.Drawing;
using System.Windows.Forms;

namespace CustomMessageBox
{
    /// <summary>
    /// The message box that CustomMessageBoxXO shows: a plain dialog with the text, the caption,
    /// the icon and the buttons asked for; it returns the button pressed. Escape or closing the
    /// window gives Cancel when there is a Cancel button, else the last button.
    /// </summary>
    public static class RJMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
            MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
        {
            return Show(null, text, caption, buttons, icon, defaultButton, options);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
            MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
        {
            using (Form form = Build(text, caption, buttons, icon, defaultButton, options))
            {
                return form.ShowDialog(owner);
            }
        }

        /// <summary>
        /// The dialog, not yet shown.
        /// </summary>
        public static Form Build(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
            MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
        {
            var form = new Form
            {
                Text = caption ?? string.Empty,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterParent,
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = new Padding(12),
            };
            bool rightToLeft = (options & MessageBoxOptions.RtlReading) != 0;
            form.RightToLeft = rightToLeft ? RightToLeft.Yes : RightToLeft.No;

            var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, RowCount = 2 };
            Icon systemIcon = iconOf(icon);
            if (systemIcon != null)
                layout.Controls.Add(new PictureBox { Image = systemIcon.ToBitmap(), SizeMode = PictureBoxSizeMode.AutoSize }, 0, 0);
            var label = new Label { Text = text ?? string.Empty, AutoSize = true, MaximumSize = new Size(500, 0), Margin = new Padding(8) };
            if ((options & MessageBoxOptions.RightAlign) != 0)
                label.TextAlign = ContentAlignment.TopRight;
            layout.Controls.Add(label, 1, 0);

            var panel = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.LeftToRight, Anchor = AnchorStyles.Right };
            DialogResult[] results = resultsOf(buttons);
            for (int i = 0; i < results.Length; i++)
            {
                var button = new Button { Text = results[i].ToString(), DialogResult = results[i] };
                panel.Controls.Add(button);
                if (i == (int)defaultButton >> 8)
                    form.AcceptButton = button;
                if (results[i] == DialogResult.Cancel || i == results.Length - 1 && form.CancelButton == null)
                    form.CancelButton = button;
            }
            layout.Controls.Add(panel, 1, 1);
            form.Controls.Add(layout);
            return form;
        }

        private static DialogResult[] resultsOf(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore: return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case MessageBoxButtons.YesNoCancel: return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.YesNo: return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.RetryCancel: return new[] { DialogResult.Retry, DialogResult.Cancel };
                default: return new[] { DialogResult.OK };
            }
        }

        private static Icon iconOf(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Error: return SystemIcons.Error;
                case MessageBoxIcon.Question: return SystemIcons.Question;
                case MessageBoxIcon.Warning: return SystemIcons.Warning;
                case MessageBoxIcon.Information: return SystemIcons.Information;
                default: return null;
            }
        }
    }
}
