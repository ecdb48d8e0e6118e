using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.SqlServer.MessageBox;
using Microsoft.Win32;

namespace ZalviRo.Core.Forms.Exceptions
{
  /// <summary>
  /// MSExceptionMessageBox (also named the Microsoft Exception Message Box), which
  /// always uses the font of its owner.
  /// </summary>
  public class MSExceptionMessageBox : ExceptionMessageBox
  {
    /// <summary>
    /// Used as Software\&lt;prefix&gt;\&lt;dialog type full name&gt; under HKEY_CURRENT_USER by the
    /// Type overload below.
    /// </summary>
    public const string DefaultRegistryPrefix = "DataSet\\ZalviRo\\ExceptionMessageBox";
    /// <summary>
    /// The prefix path of the key in which the CheckBox value will be saved.
    /// 
    /// The CheckBox value defines "never show this dialog", or "doit", or something
    /// like that :-)
    /// </summary>
    public string RegistryPrefix { get; set; } = DefaultRegistryPrefix;

    public MSExceptionMessageBox() : base()
    {
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(Exception exception) : base (exception)
    {
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(string text) : base(text)
    {
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(Exception exception, ExceptionMessageBoxButtons buttons) : base(exception, buttons)
    {
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(string text, string caption) : base(text, caption)
    {
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(Exception exception, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol) : base(exception, buttons, symbol)
    {
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(string text, string caption, ExceptionMessageBoxButtons buttons) : base(text, caption, buttons)
    {
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(Exception exception, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol, ExceptionMessageBoxDefaultButton defaultButton) : base(exception, buttons, symbol, defaultButton)
    {
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(string text, string caption, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol) : base(text, caption, buttons, symbol)
    {
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(Exception exception, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol, ExceptionMessageBoxDefaultButton defaultButton, ExceptionMessageBoxOptions options) : base(exception, buttons, symbol, defaultButton, options)
    {
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(string text, string caption, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol, ExceptionMessageBoxDefaultButton defaultButton) : base(text, caption, buttons, symbol, defaultButton)
    {
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(string text, string caption, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol, ExceptionMessageBoxDefaultButton defaultButton, ExceptionMessageBoxOptions options) : base(text, caption, buttons, symbol, defaultButton, options)
    {
      UseOwnerFont = true;
    }

    /// <summary>
    /// Shows the check box checked by default; the registry key is created under HKEY_CURRENT_USER
    /// if missing, and is not disposed here.
    /// </summary>
    public void SetCheckBoxRegistryMeansAlwaysShowDialogOrNot(string text, DialogResult defaultDialogResult, string registryPath = null, string registryKey = null, bool checkBoxRegistryMeansDoNotShowDialog = false)
    {
      ShowCheckBox = true;
      IsCheckBoxChecked = true;
      CheckBoxText = text;
      if (registryPath != null)
      {
        // CreateSubKey opens the key if it exists, so repeated calls on the same path are
        // harmless.
        CheckBoxRegistryKey = Registry.CurrentUser.CreateSubKey(registryPath);
      }
      if (registryKey != null)
      {
        CheckBoxRegistryValue = registryKey;
      }
      // Beware that this property actually means "if the value of the key (checkbox) exists or not"
      CheckBoxRegistryMeansDoNotShowDialog = checkBoxRegistryMeansDoNotShowDialog; 
      // Returned by ShowDialog when the stored check box state suppresses the dialog.
      DefaultDialogResult = defaultDialogResult;
    }

    /// <summary>
    /// Define a checkbox to let the user decide to NEVER show again this dialog box.
    /// By default, the checkbox will be checked, meaning the user does not want to see this dialog
    /// anymore.
    /// </summary>
    /// <param name="text">The text to display at the right of the checkbox</param>
    /// <param name="defaultDialogResult">The result of the ShowDialog operation if the checkbox existed and was checked</param>
    /// <param name="typeOfDialog">The type of the instance of dialog that is being created, we'll use its FullName as the registry path</param>
    /// <param name="registryKey">The value name to hold our on/off boolean value</param>
    /// <param name="checkBoxRegistryMeansDoNotShowDialog">True if the existence of the registry value (in the specified path) makes the dialog box disappear one shown. False (default) to simply show the dialog.</param>
    public void SetCheckBoxRegistryMeansAlwaysShowDialogOrNot(string text, DialogResult defaultDialogResult, System.Type typeOfDialog, string registryKey = null, bool checkBoxRegistryMeansDoNotShowDialog = false)
    {
      // typeOfDialog must be non-null; its FullName forms the last part of the registry path.
      SetCheckBoxRegistryMeansAlwaysShowDialogOrNot(text, defaultDialogResult, Path.Combine("Software", RegistryPrefix, typeOfDialog.FullName), registryKey, checkBoxRegistryMeansDoNotShowDialog);
    }
  }
}
