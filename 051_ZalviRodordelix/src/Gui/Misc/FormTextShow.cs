namespace ZalviRo.dordelix.Gui.Misc
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Shows a long text in a large box where it can be read and edited; Txt gives the text as it
    /// stands when the window is closed. Links in the text call OnLinkClicked.
    /// </summary>
    public class FormTextShow : Form
    {
        private RichTextBox richTextBox;

        public FormTextShow(string txt)
        {
            richTextBox = new RichTextBox { Dock = DockStyle.Fill, DetectUrls = true, Text = txt ?? string.Empty, Name = "richTextBox" };
            richTextBox.LinkClicked += OnLinkClicked;
            Controls.Add(richTextBox);
            ClientSize = new Size(600, 200);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
        }

        public string Txt
        {
            get { return richTextBox.Text; }
        }

        protected virtual void OnLinkClicked(object sender, LinkClickedEventArgs e)
        {
        }
    }
}
