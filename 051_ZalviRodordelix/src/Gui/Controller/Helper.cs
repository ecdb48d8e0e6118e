namespace ZalviRo.dordelix.Gui.Controller
{
    using System;
    using System.Globalization;
    using System.Windows.Forms;

    /// <summary>
    /// Hands the value of an edited control to a controller setter (a dialog's Validating and
    /// CheckedChanged handlers). A setter that throws leaves the model as it was: the message goes
    /// to the error provider beside the control and, when asked, to a message box over the owner.
    /// </summary>
    public static class Helper
    {
        public static bool SetProperty(IWin32Window owner, Control control, Func<string, object> setter, ErrorProvider errorProvider, bool showMessage = true)
        {
            return set(owner, control, () => setter(control.Text), errorProvider, showMessage);
        }

        public static bool SetProperty(IWin32Window owner, Control control, Func<int, object> setter, ErrorProvider errorProvider, bool showMessage = true)
        {
            return set(owner, control, () => setter(int.Parse(control.Text.Trim(), CultureInfo.CurrentCulture)), errorProvider, showMessage);
        }

        /// <summary>
        /// A check box gives its Checked state; another control its text read as a boolean.
        /// </summary>
        public static bool SetProperty(IWin32Window owner, Control control, Func<bool, object> setter, ErrorProvider errorProvider, bool showMessage = true)
        {
            var checkBox = control as CheckBox;
            return set(owner, control, () => setter(checkBox != null ? checkBox.Checked : bool.Parse(control.Text.Trim())), errorProvider, showMessage);
        }

        private static bool set(IWin32Window owner, Control control, Action action, ErrorProvider errorProvider, bool showMessage)
        {
            try
            {
                action();
                errorProvider?.SetError(control, string.Empty);
                return true;
            }
            catch (Exception ex)
            {
                var msg = ZalviRoExceptionBase.GetMessage(ex, 5);
                errorProvider?.SetError(control, msg);
                if (showMessage)
                {
                    MessageBox.Show(owner, msg, (owner as Form)?.Text ?? string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return false;
            }
        }
    }
}
