/*
 * Lets the user resize a form's fonts with Ctrl and the numeric keypad +, -, * and / keys, and can
 * keep each size in the current user's registry. An instance installs itself as an
 * application-wide message filter. The first paint message seen while a form is active snapshots
 * that form's fonts and loads any saved ones, and later key-down messages change the sizes. Three
 * per-form stores are shared by these paths: the fonts at first paint, used by /; the fonts at
 * first resize, used by *; and the set of forms already initialized. Each change raises
 * OnFontChanged and then writes the font as XML under a key built from RegistryPrefix and the
 * form's type name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using ZalviRo.Core.Forms.Drawing;
using Microsoft.Win32;

namespace ZalviRo.Core.Forms.FormFont
{
  /// <summary>
  /// FormFontModifier is a class used to modify the sizes of the fonts of all
  /// the contols on a form, for display.
  /// 
  /// To use this class, you must create an instance of this class for EACH form
  /// or control that you want to use this manager on (typically an instance
  /// on the "booting up" of each form). This instance should be instantiated on the OnLoad() or
  /// OnShown() or OnStart() or other pre-KeyPress-enabled stage of each form.
  /// 
  /// The constructor registers the instance with Application.AddMessageFilter, and
  /// Application.RemoveMessageFilter is called when the form is closed.
  /// </summary>
  public class FormFontModifier : IMessageFilter
  {
    /// <summary>
    /// Default for RegistryPrefix; each escaped backslash is one separator, giving three subkey
    /// levels under Software.
    /// </summary>
    public const string DefaultRegistryPrefix = "DataSet\\ZalviRo\\FormFonts";
    /// <summary>
    /// The form this instance was created for: unless _applyToAllForms is set, shortcuts act only
    /// while it is active, and its closing ends all filtering.
    /// </summary>
    private readonly Form _F;
    private readonly bool _applyToAllForms;
    /// <summary>
    /// Consulted only for _F; other forms reached through _applyToAllForms follow the type map or
    /// their own interface.
    /// </summary>
    private readonly bool _saveToRegistry;

    /// <summary>
    /// Called when the font of a form/control changes.
    /// </summary>
    public event OnFontChangedEventHandler OnFontChanged;

    /// <summary>
    /// Specifies by how much should we increment/decrement the font.
    /// </summary>
    public float EmSizeDelta { get; set; } = 0.5f;

    /// <summary>
    /// Specifies under what registry SUBKEY path we save information.
    /// The complete path looks like
    /// HKEY_CURRENT_USER\Software\DataSet\ZalviRo\FormFonts\FullTypeNameOfForm...
    ///                           ^^^^^^^^^^^^^^^^^^^^^^
    /// This value is the RegistryPrefix Property
    /// </summary>
    public string RegistryPrefix { get; set; } = DefaultRegistryPrefix;

    /// <summary>
    /// Used to customize if and/or how we should save font-size on the registry.
    /// <para>
    /// The dictionary maps the types full name to a FormFontSizeBehavior.<br></br>
    /// FormFontSizeBehavior is a bit-fields flag which indicates whether we
    /// should somehow control the visualization of the Font of this instance.<br></br>
    /// It could be that the instance specifically disables saving to the registry
    /// (by default, ExceptionMessageBox is thus disabled)
    /// </para>
    /// </summary>
    public IDictionary<string, FormFontSizeBehavior> mapTypeFullNameToBehavior { get; private set; }
       = new Dictionary<string, FormFontSizeBehavior>
       {
         // ExceptionMessageBoxForm interferes with control key stuffs so we
         // shouldn't save its font to the registry.
         { "Microsoft.SqlServer.MessageBox.ExceptionMessageBoxForm", FormFontSizeBehavior.NeverSaveToRegistry }
       };

    /// <summary>
    /// When true, CTRL+ , CTRL- , CTRL* ... are ignored while the active form is maximized.
    /// When false, the active form is de-maximized during the font-size change and
    /// maximized again afterwards.
    /// </summary>
    public bool DisableIfFormIsMaximized { get; set; }

    /// <summary>
    /// AddMessageFilter hooks the calling thread's message loop, so this must run on the UI thread;
    /// no fonts are read here, they are captured later on paint or on the first resize.
    /// </summary>
    public FormFontModifier(Form f, bool applyToAllForms = false, bool saveToRegistry = true)
    {
      _F = f;
      _applyToAllForms = applyToAllForms;
      _saveToRegistry = saveToRegistry;
      Application.AddMessageFilter(this);

      // Subscribing here ties the filter's lifetime to this one form, whatever other forms it also
      // serves.
      f.FormClosed += FormClosed;
    }

    /// <summary>
    /// Stops filtering and drops disposed forms from the default snapshots and the initialized set;
    /// the list is built first because a dictionary cannot be changed while it is being enumerated.
    /// </summary>
    public void FormClosed(object sender, FormClosedEventArgs e)
    {
      Application.RemoveMessageFilter(this);
      var toRemove = new List<Form>();
      foreach (var kvp in mapFormsToDefaultFont)
      {
        try
        {
          if (kvp.Key.IsDisposed)
          {
            toRemove.Add(kvp.Key);
          }
        }
        catch (Exception)
        {
          // A form whose disposed state cannot even be read is dropped as well.
          toRemove.Add(kvp.Key);
        }
      }
      foreach (var kvp in toRemove)
      {
        mapFormsToDefaultFont.Remove(kvp);
        hashInitializedForms.Remove(kvp);
      }
    }

    /// <summary>
    /// Fonts as they were when the form was first painted while active, before registry values are
    /// applied; the / key returns to these.
    /// </summary>
    private Dictionary<Form, FormAndControlsWithDifferentFontFromParent> mapFormsToOriginalFont = new Dictionary<Form, FormAndControlsWithDifferentFontFromParent>();
    /// <summary>
    /// Fonts as they were at the form's first resize, so after any registry values; the * key
    /// returns to these, and their control keys are the controls that get resized.
    /// </summary>
    private Dictionary<Form, FormAndControlsWithDifferentFontFromParent> mapFormsToDefaultFont = new Dictionary<Form, FormAndControlsWithDifferentFontFromParent>();
    /// <summary>
    /// Forms whose saved fonts have already been loaded, so a form is initialized once however
    /// often it repaints.
    /// </summary>
    private HashSet<Form> hashInitializedForms = new HashSet<Form>();

    /// <summary>
    /// Returns true only for a handled shortcut, which swallows that key press; every other
    /// message, paints included, passes on to its target.
    /// </summary>
    public bool PreFilterMessage(ref Message m)
    {
      const int WM_PAINT = 0x000F;
      const int WM_KEYDOWN = 0x0100;
      switch (m.Msg)
      {
        case WM_PAINT:
          {
            // The painted window need not be the active form: any paint acts as a trigger to
            // initialize whichever form is active at that moment.
            var active = Form.ActiveForm;
            if(active != null && !hashInitializedForms.Contains(active))
            {
              // Marked before loading, so that later paints, including those caused by the font
              // changes below, do not load again.
              hashInitializedForms.Add(active);
              if (!mapFormsToOriginalFont.ContainsKey(active) && active.Font != null)
              {
                mapFormsToOriginalFont[active] = FormAndControlsWithDifferentFontFromParent.FromForm(active);
              }
              // The form's own font is loaded first, then the font of each control that held its
              // own font at snapshot time; controls that inherit their font follow the form
              // through the ambient Font property.
              LoadFromRegistry(active, null);
              foreach (var key in mapFormsToOriginalFont[active].MapControlsWithDifferentFontFromParentToDefaultFont.Keys)
              {
                LoadFromRegistry(active, key);
              }
            }
          }
          break;
        case WM_KEYDOWN:
          {
            // WParam carries the virtual key code; Add, Subtract, Multiply and Divide are the
            // numeric keypad keys, not the main keyboard ones.
            var k = (Keys)(m.WParam.ToInt32());
            // Equality with Keys.Control means Ctrl alone, so Ctrl+Shift or Ctrl+Alt combinations
            // do not match.
            if((_applyToAllForms || _F == Form.ActiveForm) && Control.ModifierKeys == Keys.Control)
            {
              switch (k)
              {
                case Keys.Add:
                case Keys.Subtract:
                case Keys.Multiply:
                case Keys.Divide:
                  {
                    var formActive = Form.ActiveForm;
                    if(null != formActive)
                    {
                      if (!IsIgnored(formActive))
                      {
                        Font defaultOrOriginal = null;
                        // The first resize of a form snapshots its current fonts as the defaults
                        // that * returns to.
                        if (!mapFormsToDefaultFont.TryGetValue(formActive, out var savedFonts))
                        {
                          // The CTRL+[] shortcuts have never been added to this form, we have
                          // to bind them.
                          defaultOrOriginal = formActive.Font;
                          mapFormsToDefaultFont[formActive] = FormAndControlsWithDifferentFontFromParent.FromForm(formActive);
                        }
                        else
                        {
                          // Later presses reuse that first snapshot, so repeated changes do not
                          // move the * target.
                          defaultOrOriginal = savedFonts.DefaultOrOriginalFont;
                        }
                        // Minimized forms are skipped, and the key press is then left unconsumed.
                        if(  defaultOrOriginal != null
                          && formActive.WindowState != FormWindowState.Minimized
                        )
                        {
                          bool wasMaximized = false;
                          try
                          {
                            if (formActive.WindowState == FormWindowState.Maximized)
                            {
                              if(DisableIfFormIsMaximized)
                              {
                                // This break leaves the outer key switch by way of the finally
                                // block, so the key press is not consumed and reaches the form.
                                break;
                              }
                              wasMaximized = true;
                              // Leaves the maximized state while the fonts change; the finally
                              // block maximizes the form again even if a font change throws.
                              formActive.WindowState = FormWindowState.Normal;
                            }
                            switch (k)
                            {
                              case Keys.Add:
                                // Null stands for the form itself. Controls come from the default
                                // snapshot, so a control created later is resized only if it
                                // inherits its font. A form implementing IFormFontModifierBehavior
                                // can exclude each control.
                                IncreaseFont(formActive, null);
                                foreach (var ctrl in mapFormsToDefaultFont[formActive].MapControlsWithDifferentFontFromParentToDefaultFont.Keys)
                                {
                                  bool manageFont = true;
                                  if (formActive is IFormFontModifierBehavior formBehavior)
                                  {
                                    manageFont = formBehavior.ShouldManageControlFont(ctrl);
                                  }
                                  if (manageFont)
                                  {
                                    IncreaseFont(formActive, ctrl);
                                  }
                                }
                                break;
                              case Keys.Subtract:
                                DecreaseFont(formActive, null);
                                foreach (var ctrl in mapFormsToDefaultFont[formActive].MapControlsWithDifferentFontFromParentToDefaultFont.Keys)
                                {
                                  bool manageFont = true;
                                  if (formActive is IFormFontModifierBehavior formBehavior)
                                  {
                                    manageFont = formBehavior.ShouldManageControlFont(ctrl);
                                  }
                                  if (manageFont)
                                  {
                                    DecreaseFont(formActive, ctrl);
                                  }
                                }
                                break;
                              case Keys.Multiply:
                                RestoreDefaultFont(formActive, null);
                                foreach (var ctrl in mapFormsToDefaultFont[formActive].MapControlsWithDifferentFontFromParentToDefaultFont.Keys)
                                {
                                  bool manageFont = true;
                                  if (formActive is IFormFontModifierBehavior formBehavior)
                                  {
                                    manageFont = formBehavior.ShouldManageControlFont(ctrl);
                                  }
                                  if (manageFont)
                                  {
                                    RestoreDefaultFont(formActive, ctrl);
                                  }
                                }
                                break;
                              case Keys.Divide:
                                RestoreOriginalFont(formActive, null);
                                // Without a paint-time snapshot there is nothing to restore for
                                // the controls, and the form call above has already returned with
                                // no change.
                                if (!mapFormsToOriginalFont.TryGetValue(formActive, out var originalFonts))
                                {
                                  break;
                                }
                                foreach (var ctrl in originalFonts.MapControlsWithDifferentFontFromParentToDefaultFont.Keys)
                                {
                                  bool manageFont = true;
                                  if (formActive is IFormFontModifierBehavior formBehavior)
                                  {
                                    manageFont = formBehavior.ShouldManageControlFont(ctrl);
                                  }
                                  if (manageFont)
                                  {
                                    RestoreOriginalFont(formActive, ctrl);
                                  }
                                }
                                break;
                            }
                          }
                          finally
                          {
                            if(wasMaximized)
                            {
                              formActive.WindowState = FormWindowState.Maximized;
                            }
                          }
                          // Reached for every handled shortcut on a non-minimized form, even when
                          // no font changed, for example when a decrease is blocked at the minimum
                          // size.
                          return true;
                        }
                      }
                    } // if null != formActive
                  }
                  break;
              }
            }
          }
          break;
      }
      return false;
    }

    /// <summary>
    /// Builds a new Font because Font is immutable; the size is always expressed in points with
    /// character set 0. Example: 8.25 with EmSizeDelta 0.5 becomes 8.75. The event fires before the
    /// registry write.
    /// </summary>
    private void IncreaseFont(Form f, Control ctrl)
    {
      var C = (ctrl == null) ? f : ctrl;
      var prevFont = C.Font;
      C.Font = new Font(
        C.Font.Name, C.Font.Size + EmSizeDelta
      , C.Font.Style, GraphicsUnit.Point, 0);
      if (OnFontChanged != null)
      {
        OnFontChanged(this,
          new FontChangedEventArgs
          {
            Form = f
          , Ctrl = ctrl
          , PerformedAction = PerformedAction.FontIncreased
          , Font = C.Font
          , PreviousFont = prevFont
          });
      }
      SaveToRegistry(f, ctrl);
    }

    private void DecreaseFont(Form f, Control ctrl)
    {
      var C = (ctrl == null) ? f : ctrl;
      var prevFont = C.Font;
      // Sizes at or below 5 are left alone, with no event and no registry write; a size just above
      // 5 can still drop under it, for example 5.25 minus 0.5 gives 4.75.
      if (C.Font.Size > 5.0f)
      {
        C.Font = new Font(
          C.Font.Name, C.Font.Size - EmSizeDelta
          , C.Font.Style, GraphicsUnit.Point, 0);
        if (OnFontChanged != null)
        {
          OnFontChanged(this,
            new FontChangedEventArgs
            {
              Form = f
            , Ctrl = ctrl
            , PerformedAction = PerformedAction.FontDecreased
            , Font = C.Font
            , PreviousFont = prevFont
            });
        }
        SaveToRegistry(f, ctrl);
      }
    }

    /// <summary>
    /// The form needs an entry in mapFormsToDefaultFont, and ctrl must be one of its keys, or the
    /// indexer throws; the key handler creates that entry before calling here and takes ctrl from
    /// that same entry.
    /// </summary>
    private void RestoreDefaultFont(Form f, Control ctrl)
    {
      var C = (ctrl == null) ? f : ctrl;
      var prevFont = C.Font;
      Font font;
      if (ctrl == null)
      {
        font = mapFormsToDefaultFont[f].DefaultOrOriginalFont;
      }
      else
      {
        font = mapFormsToDefaultFont[f].MapControlsWithDifferentFontFromParentToDefaultFont[ctrl];
      }
      C.Font = font;
      if (OnFontChanged != null)
      {
        OnFontChanged(this,
          new FontChangedEventArgs
          {
            Form = f
          , Ctrl = ctrl
          , PerformedAction = PerformedAction.FontRestoredToDefault
          , Font = C.Font
          , PreviousFont = prevFont
          });
      }
      SaveToRegistry(f, ctrl);
    }

    /// <summary>
    /// Unlike RestoreDefaultFont, a missing form or control entry ends the call quietly instead of
    /// throwing, and raises no event.
    /// </summary>
    private void RestoreOriginalFont(Form f, Control ctrl)
    {
      var C = (ctrl == null) ? f : ctrl;
      var prevFont = C.Font;
      Font font;
      // Nothing is restored if the form was never painted while active, since the
      // original map is filled only on WM_PAINT.
      if (!mapFormsToOriginalFont.TryGetValue(f, out var original))
      {
        return;
      }
      if (ctrl == null)
      {
        font = original.DefaultOrOriginalFont;
      }
      else if (!original.MapControlsWithDifferentFontFromParentToDefaultFont.TryGetValue(ctrl, out font))
      {
        return;
      }
      C.Font = font;
      if (OnFontChanged != null)
      {
        OnFontChanged(this,
          new FontChangedEventArgs
          {
            Form = f
          , Ctrl = ctrl
          , PerformedAction = PerformedAction.FontRestoredToOriginal
          , Font = C.Font
          , PreviousFont = prevFont
          });
      }
      SaveToRegistry(f, ctrl);
    }

    /// <summary>
    /// The Ignore flag in the type map is checked first, and the interface is asked only if the
    /// form is not already ignored, so either source can exclude a form but neither can bring it
    /// back.
    /// </summary>
    private bool IsIgnored(Form f)
    {
      var ignored = false;
      var fullTypeName = f.GetType().FullName;
      if (mapTypeFullNameToBehavior.TryGetValue(fullTypeName, out var behavior))
      {
        ignored = (FormFontSizeBehavior.Ignore & behavior) == FormFontSizeBehavior.Ignore;
      }
      if (!ignored && f is IFormFontModifierBehavior formBehavior)
      {
        ignored = !formBehavior.ShouldManageFont();
      }
      return ignored;
    }

    /// <summary>
    /// Gates both saving and loading. Precedence: _F with saveToRegistry false never saves; next, a
    /// form implementing IFormFontModifierBehavior decides alone, overriding the type map; next,
    /// the NeverSaveToRegistry flag decides; unmapped types do save.
    /// </summary>
    private bool ShouldSaveToRegistry(Form f, Control ctrl)
    {
      var fullTypeName = f.GetType().FullName;
      bool shouldSave;
      if ((f == _F) && !_saveToRegistry)
      {
        shouldSave = false;
      }
      else if (f is IFormFontModifierBehavior formBehavior)
      {
        shouldSave = formBehavior.ShouldSaveToRegistry();
      }
      else
      {
        if (!mapTypeFullNameToBehavior.TryGetValue(fullTypeName, out var behavior))
        {
          shouldSave = true;
        }
        else
        {
          shouldSave = (behavior & FormFontSizeBehavior.NeverSaveToRegistry) != FormFontSizeBehavior.NeverSaveToRegistry;
        }
      }
      return shouldSave;
    }

    /// <summary>
    /// A null from the interface falls back to the form's full type name, so all forms of one type
    /// share a registry key.
    /// </summary>
    private string GetRegistryKeyPartialPath(Form f, Control ctrl)
    {
      var fullTypeName = (f is IFormFontModifierBehavior formBehavior) ? formBehavior.GetRegistryKeyPartialPath() : null;
      if(fullTypeName == null)
      {
        fullTypeName = f.GetType().FullName;
      }
      return fullTypeName;
    }

    private string buildRegistryPath(string typeFullName, Control ctrl)
    {
      // Path.Combine joins with a backslash, which is also the registry separator, e.g.
      // Software\DataSet\ZalviRo\FormFonts\MyApp.MainForm.
      string path = Path.Combine("Software", RegistryPrefix, typeFullName);
      // Path.Combine with an empty control Name returns the path unchanged, so such a control
      // would share the form's key.
      if (ctrl != null)
      {
        path = Path.Combine(path, ctrl.Name);
      }
      return path;
    }

    /// <summary>
    /// Writes the font as XML into the key's unnamed default value, creating the key path if it is
    /// missing; every change writes again, so the stored value follows the latest font.
    /// </summary>
    private void SaveToRegistry(Form f, Control ctrl)
    {
      try
      {
        var C = (ctrl == null) ? f : ctrl;
        if (ShouldSaveToRegistry(f, ctrl))
        {
          var partial = GetRegistryKeyPartialPath(f, ctrl);
          var path = buildRegistryPath(partial, ctrl);

          using (var key = Registry.CurrentUser.CreateSubKey(path))
          {
            key.SetValue(null, GetFontAsXml(C.Font));
          }
        }
      }
      catch (Exception)
      {
        // Silently ignore the registry-related error, it's better than crashing...
      }
    }

    /// <summary>
    /// Reads the value SaveToRegistry wrote. A missing key or value leaves the font untouched and
    /// raises nothing. Unreadable XML throws inside the try and is dropped the same way. A
    /// successful load reports FontRestoredToDefault.
    /// </summary>
    private void LoadFromRegistry(Form f, Control ctrl)
    {
      try
      {
        var C = (ctrl == null) ? f : ctrl;
        var prevFont = C.Font;
        if (ShouldSaveToRegistry(f, ctrl))
        {
          var partial = GetRegistryKeyPartialPath(f, ctrl);
          var path = buildRegistryPath(partial, ctrl);
          // Opened read-only, so loading never creates keys.
          using (var key = Registry.CurrentUser.OpenSubKey(path, false))
          {
            if (key == null)
            {
              return;
            }

            object value = key.GetValue(null);
            if (value == null)
            {
              return;
            }
            string s = value.ToString();
            C.Font = GetFontFromXml(s);
            if (OnFontChanged != null)
            {
              OnFontChanged(this,
                new FontChangedEventArgs
                {
                  Form = f
                , Ctrl = ctrl
                , PerformedAction = PerformedAction.FontRestoredToDefault
                , Font = C.Font
                , PreviousFont = prevFont
                });
            }
          }
        }
      }
      catch (Exception)
      {
        // Silently ignore the registry-related error, it's better than crashing...
      }
    }

    /// <summary>
    /// The Font is stored through the XmlSerializableFont surrogate, which keeps the family name,
    /// unit, size and style.
    /// </summary>
    private static string GetFontAsXml(Font font)
    {
      var surrogate = XmlSerializableFont.FromFont(font);
      var stream = new MemoryStream();
      var ser = new XmlSerializer(typeof(XmlSerializableFont));
      ser.Serialize(stream, surrogate);
      // Serialize leaves the stream position at the end, so it is rewound before the text is read
      // back.
      stream.Seek(0, SeekOrigin.Begin);
      return new StreamReader(stream).ReadToEnd();
    }

    private static Font GetFontFromXml(string s)
    {
      var ser = new XmlSerializer(typeof(XmlSerializableFont));
      var tr = new StringReader(s);
      var deserialized = (XmlSerializableFont)ser.Deserialize(tr);
      return deserialized.ToFont();
    }

    /// <summary>
    /// Code-driven equivalent of Ctrl and keypad + for any form. It skips the key checks, IsIgnored
    /// and the window-state handling. It still snapshots defaults on first use and saves each
    /// change.
    /// </summary>
    public void INCREASE(Form f)
    {
      FormAndControlsWithDifferentFontFromParent savedFonts;
      if (!mapFormsToDefaultFont.TryGetValue(f, out savedFonts))
      {
        mapFormsToDefaultFont[f] = FormAndControlsWithDifferentFontFromParent.FromForm(f);
      }
      IncreaseFont(f, null);
      foreach (var ctrl in mapFormsToDefaultFont[f].MapControlsWithDifferentFontFromParentToDefaultFont.Keys)
      {
        bool manageFont = true;
        if (f is IFormFontModifierBehavior formBehavior)
        {
          manageFont = formBehavior.ShouldManageControlFont(ctrl);
        }
        if (manageFont)
        {
          IncreaseFont(f, ctrl);
        }
      }
    }

    /// <summary>
    /// Mirror of INCREASE using DecreaseFont, so the minimum-size rule applies to each font
    /// separately: a form at 5 stays while a control at 9 shrinks to 8.5.
    /// </summary>
    public void DECREASE(Form f)
    {
      FormAndControlsWithDifferentFontFromParent savedFonts;
      if (!mapFormsToDefaultFont.TryGetValue(f, out savedFonts))
      {
        mapFormsToDefaultFont[f] = FormAndControlsWithDifferentFontFromParent.FromForm(f);
      }
      DecreaseFont(f, null);
      foreach (var ctrl in mapFormsToDefaultFont[f].MapControlsWithDifferentFontFromParentToDefaultFont.Keys)
      {
        bool manageFont = true;
        if (f is IFormFontModifierBehavior formBehavior)
        {
          manageFont = formBehavior.ShouldManageControlFont(ctrl);
        }
        if (manageFont)
        {
          DecreaseFont(f, ctrl);
        }
      }
    }
  }
}
