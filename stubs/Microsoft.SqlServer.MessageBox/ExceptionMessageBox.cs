// Stand-in for Microsoft.SqlServer.MessageBox (the SQL Server "exception message box",
// Microsoft.ExceptionMessageBox.dll), which no registry serves. It holds only the members that
// ZalviRo.dordelix.Gui.Misc.MSExceptionMessageBox and its twin in 082 call, and shows a plain
// Windows Forms message box; the "don't show again" check box is kept in the registry value named.
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Microsoft.SqlServer.MessageBox
{
    public enum ExceptionMessageBoxButtons { OK, OKCancel, AbortRetryIgnore, YesNoCancel, YesNo, RetryCancel }
    public enum ExceptionMessageBoxSymbol { None, Information, Warning, Error, Question }
    public enum ExceptionMessageBoxDefaultButton { Button1, Button2, Button3 }
    [Flags] public enum ExceptionMessageBoxOptions { None = 0, RightAlign = 1, RtlReading = 2 }

    public class ExceptionMessageBox
    {
        public ExceptionMessageBox() : this((string)null) { }
        public ExceptionMessageBox(Exception exception) : this(exception, ExceptionMessageBoxButtons.OK) { }
        public ExceptionMessageBox(string text) : this(text, null) { }
        public ExceptionMessageBox(Exception exception, ExceptionMessageBoxButtons buttons) : this(exception, buttons, ExceptionMessageBoxSymbol.Error) { }
        public ExceptionMessageBox(string text, string caption) : this(text, caption, ExceptionMessageBoxButtons.OK) { }
        public ExceptionMessageBox(Exception exception, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol) : this(exception, buttons, symbol, ExceptionMessageBoxDefaultButton.Button1) { }
        public ExceptionMessageBox(string text, string caption, ExceptionMessageBoxButtons buttons) : this(text, caption, buttons, ExceptionMessageBoxSymbol.None) { }
        public ExceptionMessageBox(Exception exception, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol, ExceptionMessageBoxDefaultButton defaultButton) : this(exception, buttons, symbol, defaultButton, ExceptionMessageBoxOptions.None) { }
        public ExceptionMessageBox(string text, string caption, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol) : this(text, caption, buttons, symbol, ExceptionMessageBoxDefaultButton.Button1) { }
        public ExceptionMessageBox(Exception exception, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol, ExceptionMessageBoxDefaultButton defaultButton, ExceptionMessageBoxOptions options)
            : this(exception?.Message, exception?.Source, buttons, symbol, defaultButton, options) { Message = exception; }
        public ExceptionMessageBox(string text, string caption, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol, ExceptionMessageBoxDefaultButton defaultButton) : this(text, caption, buttons, symbol, defaultButton, ExceptionMessageBoxOptions.None) { }
        public ExceptionMessageBox(string text, string caption, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol, ExceptionMessageBoxDefaultButton defaultButton, ExceptionMessageBoxOptions options)
        {
            Text = text; Caption = caption; Buttons = buttons; Symbol = symbol; DefaultButton = defaultButton; Options = options;
        }

        public Exception Message { get; set; }
        public string Text { get; set; }
        public string Caption { get; set; }
        public ExceptionMessageBoxButtons Buttons { get; set; }
        public ExceptionMessageBoxSymbol Symbol { get; set; }
        public ExceptionMessageBoxDefaultButton DefaultButton { get; set; }
        public ExceptionMessageBoxOptions Options { get; set; }
        public bool UseOwnerFont { get; set; }
        public bool ShowCheckBox { get; set; }
        public bool IsCheckBoxChecked { get; set; }
        public string CheckBoxText { get; set; }
        public RegistryKey CheckBoxRegistryKey { get; set; }
        public string CheckBoxRegistryValue { get; set; }
        public bool CheckBoxRegistryMeansDoNotShowDialog { get; set; }
        public DialogResult DefaultDialogResult { get; set; }

        public DialogResult Show(IWin32Window owner)
        {
            if (ShowCheckBox && CheckBoxRegistryMeansDoNotShowDialog && CheckBoxRegistryKey != null && CheckBoxRegistryValue != null
                && CheckBoxRegistryKey.GetValue(CheckBoxRegistryValue) != null)
            {
                return DefaultDialogResult;
            }
            var icon = Symbol == ExceptionMessageBoxSymbol.Error ? MessageBoxIcon.Error
                : Symbol == ExceptionMessageBoxSymbol.Warning ? MessageBoxIcon.Warning
                : Symbol == ExceptionMessageBoxSymbol.Question ? MessageBoxIcon.Question
                : Symbol == ExceptionMessageBoxSymbol.Information ? MessageBoxIcon.Information : MessageBoxIcon.None;
            var result = System.Windows.Forms.MessageBox.Show(owner, Text, Caption, (MessageBoxButtons)Buttons, icon, (MessageBoxDefaultButton)((int)DefaultButton << 8));
            if (ShowCheckBox && IsCheckBoxChecked && CheckBoxRegistryKey != null && CheckBoxRegistryValue != null)
            {
                CheckBoxRegistryKey.SetValue(CheckBoxRegistryValue, 1);
            }
            return result;
        }
    }
}
