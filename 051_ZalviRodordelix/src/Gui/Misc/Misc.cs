/*
 * Small WinForms helpers, mostly independent of each other: a lazy walk over a control tree, an
 * exception message box that always starts with a fixed registry prefix and the owner's font, a
 * reader for a key's pressed/toggled state, a font wrapper that keeps only XML-friendly fields, a
 * form binding a DataGridView to one table of a DataSet plus a read-only variant, MessageBox
 * shortcuts, and a cancellation exception carrying an int. The grid form builds its grid in the
 * base constructor, so every derived or chained constructor can use dataGridView1 immediately.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.SqlServer.MessageBox;
using System.Xml.Serialization;
using System.Data;
using Microsoft.Win32;

namespace ZalviRo.dordelix.Gui.Misc
{
  public class EnumControls
  {
    /// <summary>
    /// Depth-first pre-order, produced lazily: each child is yielded before its own descendants, so
    /// Form{Panel{Button}, Label} yields Panel, Button, Label. The root itself is not yielded, and
    /// each nesting level adds one nested iterator.
    /// </summary>
    public static IEnumerable<Control> GetControls(Control ctrl)
    {
      foreach (Control child in ctrl.Controls)
      {
        yield return child;
        foreach (Control c in GetControls(child))
        {
          yield return c;
        }
      }
    }
  }

  public class MSExceptionMessageBox : ExceptionMessageBox
  {
    /// <summary>
    /// Relative path; the Type overload places it under "Software" and appends the dialog type's
    /// full name, e.g. Software\DataSet\ZalviRo\ExceptionMessageBox\My.Namespace.MyDialog under
    /// HKEY_CURRENT_USER.
    /// </summary>
    public const string DefaultRegistryPrefix = @"DataSet\ZalviRo\ExceptionMessageBox";

    public string RegistryPrefix { get; set; }

    /// <summary>
    /// Each constructor runs the matching base constructor first, then applies the same two
    /// defaults, so every overload starts with the default prefix and the owner's font.
    /// </summary>
    public MSExceptionMessageBox()
    {
      RegistryPrefix = DefaultRegistryPrefix;
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(Exception exception)
      : base(exception)
    {
      RegistryPrefix = DefaultRegistryPrefix;
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(string text)
      : base(text)
    {
      RegistryPrefix = DefaultRegistryPrefix;
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(Exception exception, ExceptionMessageBoxButtons buttons)
      : base(exception, buttons)
    {
      RegistryPrefix = DefaultRegistryPrefix;
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(string text, string caption)
      : base(text, caption)
    {
      RegistryPrefix = DefaultRegistryPrefix;
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(Exception exception, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol)
      : base(exception, buttons, symbol)
    {
      RegistryPrefix = DefaultRegistryPrefix;
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(string text, string caption, ExceptionMessageBoxButtons buttons)
      : base(text, caption, buttons)
    {
      RegistryPrefix = DefaultRegistryPrefix;
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(Exception exception, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol, ExceptionMessageBoxDefaultButton defaultButton)
      : base(exception, buttons, symbol, defaultButton)
    {
      RegistryPrefix = DefaultRegistryPrefix;
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(string text, string caption, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol)
      : base(text, caption, buttons, symbol)
    {
      RegistryPrefix = DefaultRegistryPrefix;
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(Exception exception, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol, ExceptionMessageBoxDefaultButton defaultButton, ExceptionMessageBoxOptions options)
      : base(exception, buttons, symbol, defaultButton, options)
    {
      RegistryPrefix = DefaultRegistryPrefix;
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(string text, string caption, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol, ExceptionMessageBoxDefaultButton defaultButton)
      : base(text, caption, buttons, symbol, defaultButton)
    {
      RegistryPrefix = DefaultRegistryPrefix;
      UseOwnerFont = true;
    }

    public MSExceptionMessageBox(string text, string caption, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol, ExceptionMessageBoxDefaultButton defaultButton, ExceptionMessageBoxOptions options)
      : base(text, caption, buttons, symbol, defaultButton, options)
    {
      RegistryPrefix = DefaultRegistryPrefix;
      UseOwnerFont = true;
    }

    /// <summary>
    /// Turns on the checkbox, pre-checked, with the given text. CreateSubKey opens or creates the
    /// path under HKEY_CURRENT_USER. A null registryPath or registryKey leaves the corresponding
    /// base setting as it was, while the flag and default result are always overwritten.
    /// </summary>
    public void SetCheckBoxRegistryMeansAlwaysShowDialogOrNot(string text, DialogResult defaultDialogResult, string registryPath = null, string registryKey = null, bool checkBoxRegistryMeansDoNotShowDialog = false)
    {
      ShowCheckBox = true;
      IsCheckBoxChecked = true;
      CheckBoxText = text;
      if (registryPath != null)
      {
        CheckBoxRegistryKey = Registry.CurrentUser.CreateSubKey(registryPath);
      }
      if (registryKey != null)
      {
        CheckBoxRegistryValue = registryKey;
      }
      CheckBoxRegistryMeansDoNotShowDialog = checkBoxRegistryMeansDoNotShowDialog;
      DefaultDialogResult = defaultDialogResult;
    }

    public void SetCheckBoxRegistryMeansAlwaysShowDialogOrNot(string text, DialogResult defaultDialogResult, Type typeOfDialog, string registryKey = null, bool checkBoxRegistryMeansDoNotShowDialog = false)
    {
      // RegistryPrefix is read at call time, so changing it beforehand changes the key used;
      // typeOfDialog must not be null because its FullName is read.
      SetCheckBoxRegistryMeansAlwaysShowDialogOrNot(text, defaultDialogResult, Path.Combine("Software", RegistryPrefix, typeOfDialog.FullName), registryKey, checkBoxRegistryMeansDoNotShowDialog);
    }
  }

  /// <summary>
  /// State information for a given Key
  /// </summary>
  /// <example>
  /// This sample shows how to call the <see cref="KeyStateInfo.GetKeyState"/> method.
  /// <code>
  /// <![CDATA[
  /// using System;
  /// using System.Collections.Generic;
  /// using System.Linq;
  /// using System.Windows.Forms;
  /// 
  /// namespace ZalviRo.MA.Gui.StarterNewVersion
  /// {
  ///     public partial class StarterForm
  ///     {
  ///         public StarterForm()
  ///         {
  ///             this.KeyDown += this.OnKeyPressedEventHandler;
  ///         }
  /// 
  ///         private void OnKeyPressedEventHandler(object sender, KeyEventArgs e)
  ///         {
  ///             var key = KeyStateInfo.GetKeyState(Keys.NumLock);
  ///             listBoxLog.Items.Add(key.IsPressed);
  ///             LogController.WriteInfo(key.IsPressed);
  /// 
  ///             key = KeyStateInfo.GetKeyState(Keys.CapsLock);
  ///             listBoxLog.Items.Add(key.IsPressed);
  ///             LogController.WriteInfo(key.IsPressed);
  ///         }
  ///     }
  /// }
  /// 
  /// ]]>
  /// </code>
  /// </example>
  public class KeyStateInfo
  {
    #region Key states
    [DllImport("user32")]
    private static extern short GetKeyState(int vKey);
    #endregion

    /// <summary>
    /// The native call returns a short; BitConverter gives its bytes in machine order, which is
    /// little-endian on x86/x64, so state[0] is the low byte and state[1] the high byte.
    /// </summary>
    public static KeyStateInfo GetKeyState(Keys key)
    {
      // Retrieve the key state.
      byte[] state = BitConverter.GetBytes(GetKeyState((int)key));

      // The local named ispressed tests the low bit and istoggled tests the high byte, but they
      // are passed to the constructor in swapped positions. So IsToggled ends up with the low bit
      // and IsPressed with the high-byte test.
      bool ispressed = (state[0] & 1) != 0;

      // Worked example: Caps Lock on and not held gives 0x0001, bytes [0x01, 0x00], so IsPressed
      // is false and IsToggled is true. Held down while on gives 0xFF81, bytes [0x81, 0xFF], so
      // both are true.
      bool istoggled = state[1] > 0;

      // Return the current state.
      return new KeyStateInfo(key, istoggled, ispressed);
    }

    /// <summary>
    /// The Key this state applies to
    /// </summary>
    public Keys Key { get; private set; }

    /// <summary>
    /// Is the key pressed or up?
    /// </summary>
    public bool IsPressed { get; private set; }

    /// <summary>
    /// Has the key been toggled an odd number of times
    /// </summary>
    public bool IsToggled { get; private set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="key">Key this state applies to.</param>
    /// <param name="ispressed">Key is pressed or up.</param>
    /// <param name="istoggled">Key has been toggled an odd number of times.</param>
    public KeyStateInfo(Keys key, bool ispressed, bool istoggled)
    {
      // Parameter order is key, pressed, toggled; GetKeyState relies on that order when it passes
      // its locals.
      Key = key;
      IsPressed = ispressed;
      IsToggled = istoggled;
    }

    /// <summary>
    /// A new instance on every read, with Keys.None and both flags false.
    /// </summary>
    public static KeyStateInfo Default
    {
      get
      {
        return new KeyStateInfo(Keys.None, false, false);
      }
    }
  }

  /// <summary>
  /// A font serializable to XML.
  /// </summary>
  public class XmlSerializableFont
  {
    public string FontFamily { get; set; }

    public GraphicsUnit GraphicsUnit { get; set; }

    public float Size { get; set; }

    public FontStyle Style { get; set; }

    private XmlSerializableFont() { }

    /// <summary>
    /// Creates a new instance from a Font object.
    /// </summary>
    /// <param name="f"></param>
    public XmlSerializableFont(Font f)
    {
      // Only the family name, unit, size and style are kept, so any other detail of the source
      // Font is lost on a round trip.
      FontFamily = f.FontFamily.Name;
      GraphicsUnit = f.Unit;
      Size = f.Size;
      Style = f.Style;
    }

    /// <summary>
    /// Creates a new instance from a Font object.
    /// </summary>
    /// <param name="f"></param>
    public static XmlSerializableFont FromFont(Font f)
    {
      return new XmlSerializableFont(f);
    }

    public Font ToFont()
    {
      // Each call creates a new Font that the caller owns and should dispose.
      return new Font(FontFamily, Size, Style, GraphicsUnit);
    }
  }

  /// <summary>
  /// The same grid form with the grid set to read-only after the base constructor has bound the
  /// data.
  /// </summary>
  public class FormDataTableGridViewRO : FormDataTableGridView
  {
    private System.ComponentModel.IContainer components = null;

    public FormDataTableGridViewRO()
    {
      // The base parameterless constructor has already created dataGridView1. This class's own
      // InitializeComponent is not called here, so components stays null and Dispose skips it.
      GetDataGridView().ReadOnly = true;
    }

    public FormDataTableGridViewRO(DataSet ds, string tableName)
      : base(ds, tableName)
    {
      // The private InitializeComponent of this class only creates the components container; the
      // grid itself comes from the base class.
      InitializeComponent();
      GetDataGridView().ReadOnly = true;
    }

    public FormDataTableGridViewRO(DataTable dt)
      : base(dt)
    {
      InitializeComponent();
      GetDataGridView().ReadOnly = true;
    }

    public FormDataTableGridViewRO(DataTable dt, bool copy)
      : base(dt, copy)
    {
      InitializeComponent();
      GetDataGridView().ReadOnly = true;
    }

    public FormDataTableGridViewRO(IDataReader reader)
      : base(reader)
    {
      InitializeComponent();
      GetDataGridView().ReadOnly = true;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }
  }

  public class FormDataTableGridView : Form
  {
    /// <summary>
    /// The DataSet currently bound to the grid; each init call replaces it.
    /// </summary>
    protected DataSet ds;

    private System.ComponentModel.IContainer components = null;

    protected System.Windows.Forms.DataGridView dataGridView1;

    public DataGridView GetDataGridView()
    {
      return dataGridView1;
    }

    public FormDataTableGridView()
    {
      InitializeComponent();
      // Copying cells to the clipboard always includes the column header text.
      dataGridView1.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
    }

    public FormDataTableGridView(DataSet ds, string tableName)
      : this()
    {
      Init(ds, tableName);
    }

    public void Init(DataTable dt, bool copy)
    {
      init(dt, copy);
    }

    public void Init(DataSet ds, string tableName, bool copy = false)
    {
      init(ds, tableName, copy);
    }

    /// <summary>
    /// The grid's DataSource is the whole DataSet and its DataMember selects the table, so
    /// tableName must name a table in ds. The form title becomes the table name.
    /// </summary>
    private void init(DataSet ds, string tableName, bool copy)
    {
      if (copy)
      {
        throw new NotImplementedException();
      }
      this.ds = ds;
      dataGridView1.DataSource = ds;
      dataGridView1.DataMember = tableName;
      Text = tableName;
    }

    /// <summary>
    /// Three cases. With copy, a detached copy is wrapped in a new DataSet, so grid edits leave the
    /// caller's table untouched. Without copy, a table with no DataSet is added to a new one, which
    /// is allowed only because it has no owner yet. Otherwise the table's existing DataSet is
    /// reused and bound as is.
    /// </summary>
    private void init(DataTable dt, bool copy)
    {
      if (copy)
      {
        dt = dt.Copy();
        ds = new DataSet();
        ds.Tables.Add(dt);
      }
      else
      {
        if (dt.DataSet == null)
        {
          ds = new DataSet();
          ds.Tables.Add(dt);
        }
        else
        {
          ds = dt.DataSet;
        }
      }
      dataGridView1.DataSource = ds;
      dataGridView1.DataMember = dt.TableName;
      Text = dt.TableName;
    }

    public FormDataTableGridView(DataTable dt)
      : this()
    {
      init(dt, false);
    }

    public FormDataTableGridView(DataTable dt, bool copy)
      : this()
    {
      init(dt, copy);
    }

    public FormDataTableGridView(IDataReader reader)
      : this()
    {
      // The reader is consumed into a fresh table; if Load fails, the bare throw rethrows the
      // original exception and the form is left without a bound table.
      DataTable dt = new DataTable();
      try
      {
        dt.Load(reader);
      }
      catch (Exception)
      {
        dt.GetErrors();
        throw;
      }
      init(dt, false);
    }

    /// <summary>
    /// Rebinding for an already-built form; without copy, edits in the grid go straight into the
    /// caller's table.
    /// </summary>
    public void SetDataTable(DataTable dt)
    {
      SetDataTable(dt, false);
    }

    public void SetDataTable(DataTable dt, bool copy)
    {
      init(dt, copy);
    }

    /// <summary>
    /// Verwendete Ressourcen bereinigen.
    /// </summary>
    /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
    protected override void Dispose(bool disposing)
    {
      // Disposes the designer container, if any, before the base form releases the grid and its
      // other controls.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Vom Windows Form-Designer generierter Code

    /// <summary>
    /// Erforderliche Methode für die Designerunterstützung.
    /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
    /// </summary>
    private void InitializeComponent()
    {
      this.dataGridView1 = new System.Windows.Forms.DataGridView();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
      this.SuspendLayout();
      // 
      // dataGridView1
      // 
      this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView1.Location = new System.Drawing.Point(3, 3);
      this.dataGridView1.Name = "dataGridView1";
      this.dataGridView1.RowTemplate.Height = 24;
      this.dataGridView1.Size = new System.Drawing.Size(634, 319);
      this.dataGridView1.TabIndex = 0;
      // 
      // FormDataTableGridView
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(638, 322);
      this.Controls.Add(this.dataGridView1);
      this.Name = "FormDataTableGridView";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
      this.Text = "FormDataTableGridView";
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
      this.ResumeLayout(false);
    }

    #endregion
  }

  /// <summary>
  /// Thin shortcuts over System.Windows.Forms.MessageBox that fill in the caption and defaults.
  /// </summary>
  public static class MessageBox2
  {
    public static DialogResult Show(Control ctrl, string text, MessageBoxButtons buttons,
        MessageBoxIcon icon)
    {
      // ctrl is both the owner window and the caption source, so it must not be null, and its Text
      // becomes the box's title.
      return System.Windows.Forms.MessageBox.Show(ctrl, text, ctrl.Text, buttons, icon);
    }

    public static DialogResult Show(string text, MessageBoxButtons buttons,
        MessageBoxIcon icon)
    {
      // No owner window is passed, and the caption is empty.
      return System.Windows.Forms.MessageBox.Show(text, string.Empty, buttons, icon);
    }

    public static DialogResult Show(string text, MessageBoxIcon icon)
    {
      return Show(text, MessageBoxButtons.OK, icon);
    }

    public static DialogResult Show(Control ctrl, string text, MessageBoxIcon icon)
    {
      return Show(ctrl, text, MessageBoxButtons.OK, icon);
    }

    public static DialogResult Show(Control ctrl, string text)
    {
      // Defaults to an OK button with the Information icon.
      return Show(ctrl, text, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }
  }

  /// <summary>
  /// Dialog was canceled by the user.
  /// </summary>
  public class CanceledByUserException : Exception
  {
    /// <summary>
    /// Extra integer for the catcher; it stays 0 when the parameterless constructor is used.
    /// Neither constructor passes a message to Exception.
    /// </summary>
    public int Hint { get; set; }

    public CanceledByUserException()
    {
    }

    public CanceledByUserException(int hint)
    {
      Hint = hint;
    }
  }

}
