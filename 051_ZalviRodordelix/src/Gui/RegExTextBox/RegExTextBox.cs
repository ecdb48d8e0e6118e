namespace ZalviRo.dordelix.Gui.RegExTextBox
{
    using System.ComponentModel;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;

    /// <summary>
    /// A text box whose text is checked against a regular expression: Valid tells whether the
    /// whole text matches; the owner decides what to do with a text that does not.
    /// </summary>
    public class RegExTextBox : TextBox
    {
        private string regularExpression = ".*";

        [DefaultValue(".*")]
        public string RegularExpression
        {
            get { return regularExpression; }
            set { regularExpression = value ?? ".*"; }
        }

        [Browsable(false)]
        public bool Valid
        {
            get { return Regex.IsMatch(Text, regularExpression); }
        }
    }
}
