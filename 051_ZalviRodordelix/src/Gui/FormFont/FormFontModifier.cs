/*
 * Lets users resize form fonts from the keyboard and remembers the chosen fonts per user in the
 * registry. Registered as an application message filter, it handles WM_PAINT by taking a one-time
 * snapshot of the active form's fonts and applying any saved ones. It handles Ctrl with
 * numeric-keypad +, -, * or / by growing, shrinking or restoring the fonts of the form and of the
 * controls recorded in its snapshot. Each change raises OnFontChanged and is written back as XML
 * under HKCU\Software. Closing the form passed to the constructor unregisters the filter.
 */
using ZalviRo.dordelix.Gui.Misc;
using ZalviRo.dordelix.IO;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace ZalviRo.dordelix.Gui.FormFont {
    public class FormFontModifier : IMessageFilter {
        /// <summary>
        /// Raised after each keyboard font change and after a saved font is applied at first paint.
        /// </summary>
        public event OnFontChangedEventHandler OnFontChanged;

        /// <summary>
        /// Points added or removed per keystroke; with 0.5, a 9 pt font becomes 9.5 pt after one
        /// Ctrl+Add.
        /// </summary>
        public float EmSizeDelta { get; set; }
        public const string DefaultRegistryPrefix = @"DataSet\ZalviRo\FormFonts";
        /// <summary>
        /// Forms are loaded at their first paint, so a prefix changed later makes saves go to a
        /// different key than the one those loads read.
        /// </summary>
        public string RegistryPrefix { get; set; }

        /// <summary>
        /// The Ignore flag blocks key handling for that form type. NeverSaveToRegistry blocks both
        /// loading and saving unless the form implements IFormFontModifierBehavior, which then
        /// decides instead.
        /// </summary>
        public IDictionary<string, FormFontSizeBehavior> mapTypeFullNameToBehavior { get; private set; }
        /// <summary>
        /// When true, zoom keys on a maximized form pass through untouched. Otherwise the form is
        /// set to Normal while its fonts change and is maximized again afterwards.
        /// </summary>
        public bool DisableIfFormIsMaximized { get; set; }

        /// <summary>
        /// The form whose closing removes the filter, and the only form handled when
        /// applyToAllForms is false.
        /// </summary>
        Form F;
        bool applyToAllForms = false;
        bool saveToRegistry = false;

        /// <summary>
        /// Fonts captured at a form's first paint, before LoadFromRegistry applies the saved ones;
        /// Ctrl+Divide returns to these.
        /// </summary>
        Dictionary<Form, FormAndControlsWithDifferentFontFromParent> mapFormsToOriginalFont =
            new Dictionary<Form, FormAndControlsWithDifferentFontFromParent>();

        /// <summary>
        /// Fonts captured at the first handled zoom key, so they already include fonts loaded from
        /// the registry. Ctrl+Multiply returns to these, and the per-control loops for +, - and *
        /// walk its controls.
        /// </summary>
        Dictionary<Form, FormAndControlsWithDifferentFontFromParent> mapFormsToDefaultFont =
            new Dictionary<Form, FormAndControlsWithDifferentFontFromParent>();

        /// <summary>
        /// Forms that already had their snapshot and registry load; an entry here stops the
        /// WM_PAINT branch from doing either again.
        /// </summary>
        private HashSet<Form> hashInitializedForms = new HashSet<Form>();

        /// <summary>
        /// The constructor registers the filter at once, hooks only f's FormClosed, and seeds the
        /// type map with one form type whose fonts are never persisted.
        /// </summary>
        public FormFontModifier(Form f, bool applyToAllForms = false, bool saveToRegistry = true) {
            EmSizeDelta = 0.5f;
            RegistryPrefix = DefaultRegistryPrefix;
            mapTypeFullNameToBehavior = new Dictionary<string, FormFontSizeBehavior> { 
                { "Microsoft.SqlServer.MessageBox.ExceptionMessageBoxForm", FormFontSizeBehavior.NeverSaveToRegistry}
            };

            F = f;
            this.applyToAllForms = applyToAllForms;
            this.saveToRegistry = saveToRegistry;
            Application.AddMessageFilter(this);
            f.FormClosed += FormClosed;
        }

        /// <summary>
        /// Runs when F closes. It removes the filter, so no form is handled after that, then drops
        /// disposed forms from the default snapshot and the initialized set. Keys are collected
        /// first because removing from a Dictionary while enumerating it throws, and a form whose
        /// IsDisposed check throws is treated as gone.
        /// </summary>
        public void FormClosed(object sender, FormClosedEventArgs e) {
            Application.RemoveMessageFilter(this);
            var lstKeyToDelete = new List<Form>();
            foreach (var form in mapFormsToDefaultFont.Keys) {
                try {
                    if (form.IsDisposed)
                        lstKeyToDelete.Add(form);
                } catch (Exception) {
                    lstKeyToDelete.Add(form);
                }
            }

            foreach (var f in lstKeyToDelete) {
                mapFormsToDefaultFont.Remove(f);
                hashInitializedForms.Remove(f);
            }

            var count = mapFormsToDefaultFont.Keys.Count;
        }

        public bool PreFilterMessage(ref Message m) {

            const int WM_KEYDOWN = 0x100;
            const int WM_PAINT = 15;

            switch (m.Msg) {

                case WM_PAINT: {
                        // Uses whichever form is active rather than the window the paint message
                        // targets, so a form is set up on the first paint of any window while that
                        // form is active.
                        Form f = Form.ActiveForm;
                        if (f != null) {
                            if (!hashInitializedForms.Contains(f)) {
                                hashInitializedForms.Add(f);
                                // The snapshot is taken before LoadFromRegistry so Ctrl+Divide can
                                // undo saved fonts, and the controls it lists are the ones whose
                                // saved fonts get loaded.
                                if (!mapFormsToOriginalFont.ContainsKey(f) && f.Font != null) {
                                    mapFormsToOriginalFont[f] = FormAndControlsWithDifferentFontFromParent.FromForm(f);
                                }
                                LoadFromRegistry(f, null);
                                foreach (var ctrl in mapFormsToOriginalFont[f].MapControlsWithDifferentFontFromParentToDefaultFont.Keys) {
                                    LoadFromRegistry(f, ctrl);
                                }
                            }
                        }
                    }
                    break;

                case WM_KEYDOWN: {

                        IntPtr wparam = m.WParam;
                        // For WM_KEYDOWN, WParam carries the virtual-key code, which the Keys
                        // values match.
                        Keys key = (Keys)wparam.ToInt32();

                        if (applyToAllForms || this.F == Form.ActiveForm) {

                            // This is an equality test, not a flag test, so nothing happens when
                            // Shift or Alt is held along with Ctrl.
                            if (Control.ModifierKeys == Keys.Control) {

                                // These four are the numeric keypad keys, not the + and - on the
                                // main keyboard.
                                if (key == Keys.Add || key == Keys.Subtract || key == Keys.Multiply || key == Keys.Divide) {
                                    Form f = Form.ActiveForm;
                                    if (f != null && !IsIgnored(f)) {

                                        Font defaultFontForForm = null;
                                        FormAndControlsWithDifferentFontFromParent formAndControlsWithDifferentFontFromParent;
                                        // The default snapshot is made on the first zoom key for
                                        // this form, and later keys reuse it.
                                        if (!mapFormsToDefaultFont.TryGetValue(f, out formAndControlsWithDifferentFontFromParent)) {
                                            defaultFontForForm = f.Font;
                                            mapFormsToDefaultFont[f] = FormAndControlsWithDifferentFontFromParent.FromForm(f);
                                        } else {
                                            defaultFontForForm = formAndControlsWithDifferentFontFromParent.DefaultOrOriginalFont;
                                        }

                                        if (defaultFontForForm != null) {

                                            // A minimized form is skipped; the key falls through
                                            // to return false and reaches the form as usual.
                                            if (f.WindowState != FormWindowState.Minimized) {
                                                bool isMaximized = false;

                                                try {

                                                    // Returning here runs the finally block with
                                                    // isMaximized still false, so the window state is
                                                    // left alone.
                                                    if (f.WindowState == FormWindowState.Maximized) {
                                                        if (DisableIfFormIsMaximized)
                                                            return false;
                                                        isMaximized = true;
                                                        f.WindowState = FormWindowState.Normal;
                                                    }

                                                    if (key == Keys.Add) {
                                                        IncreaseFont(f, null);
                                                        foreach (var ctrl in mapFormsToDefaultFont[f].MapControlsWithDifferentFontFromParentToDefaultFont.Keys) {
                                                            // The form itself is always changed, and each
                                                            // recorded control is changed unless the form
                                                            // implements IFormFontModifierBehavior and declines
                                                            // that control.
                                                            if (!(f is IFormFontModifierBehavior) || (f as IFormFontModifierBehavior).ShouldManageControlFont(ctrl)) {
                                                                IncreaseFont(f, ctrl);
                                                            }
                                                        }
                                                    } else if (key == Keys.Subtract) {
                                                        DecreaseFont(f, null);
                                                        foreach (var ctrl in mapFormsToDefaultFont[f].MapControlsWithDifferentFontFromParentToDefaultFont.Keys) {
                                                            if (!(f is IFormFontModifierBehavior) || (f as IFormFontModifierBehavior).ShouldManageControlFont(ctrl)) {
                                                                DecreaseFont(f, ctrl);
                                                            }
                                                        }
                                                    } else if (key == Keys.Multiply) {
                                                        RestoreDefaultFont(f, null);
                                                        foreach (var ctrl in mapFormsToDefaultFont[f].MapControlsWithDifferentFontFromParentToDefaultFont.Keys) {
                                                            if (!(f is IFormFontModifierBehavior) || (f as IFormFontModifierBehavior).ShouldManageControlFont(ctrl)) {
                                                                RestoreDefaultFont(f, ctrl);
                                                            }
                                                        }
                                                    } else if (key == Keys.Divide) {
                                                        // Divide walks the first-paint snapshot, which
                                                        // exists only once the form has been painted through
                                                        // this filter.
                                                        RestoreOriginalFont(f, null);
                                                        foreach (var ctrl in mapFormsToOriginalFont[f].MapControlsWithDifferentFontFromParentToDefaultFont.Keys) {
                                                            if (!(f is IFormFontModifierBehavior) || (f as IFormFontModifierBehavior).ShouldManageControlFont(ctrl)) {
                                                                RestoreOriginalFont(f, ctrl);
                                                            }
                                                        }
                                                    }

                                                } finally {
                                                    // The form is maximized again even when a font
                                                    // change threw.
                                                    if (isMaximized)
                                                        f.WindowState = FormWindowState.Maximized;
                                                }

                                                // Returning true consumes the key, so the focused
                                                // control never receives it.
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Builds a new font with the same name and style and a size raised by EmSizeDelta in
        /// points, for example 9 to 9.5, with no upper limit. A null ctrl means the form itself.
        /// The event fires after the new font is assigned, and then the font is saved.
        /// </summary>
        void IncreaseFont(Form f, Control ctrl) {
            var c = ctrl == null ? f : ctrl;
            var previousFont = c.Font;
            c.Font = new Font(c.Font.Name, c.Font.Size + EmSizeDelta, c.Font.Style, GraphicsUnit.Point, 0);
            if (OnFontChanged != null)
                OnFontChanged(this, new FontChangedEventArgs {
                    Form = f,
                    Ctrl = ctrl,
                    PerformedAction = PerformedAction.FontIncreased,
                    Font = c.Font,
                    PreviousFont = previousFont
                });
            SaveToRegistry(f, ctrl);
        }

        /// <summary>
        /// Shrinks only while the size is above 5, so with a delta of 0.5 a 5.25 pt font becomes
        /// 4.75 pt and then stays. When nothing changes, no event is raised and nothing is saved.
        /// </summary>
        void DecreaseFont(Form f, Control ctrl) {
            var c = ctrl == null ? f : ctrl;
            var previousFont = c.Font;
            if (c.Font.Size > 5f) {
                c.Font = new Font(c.Font.Name, c.Font.Size - EmSizeDelta, c.Font.Style, GraphicsUnit.Point, 0);
                if (OnFontChanged != null)
                    OnFontChanged(this, new FontChangedEventArgs {
                        Form = f,
                        Ctrl = ctrl,
                        PerformedAction = PerformedAction.FontDecreased,
                        Font = c.Font,
                        PreviousFont = previousFont
                    });
                SaveToRegistry(f, ctrl);
            }
        }

        /// <summary>
        /// Assigns the font from the default snapshot for the form or the given control, then saves
        /// it, so later loads apply this font; the stored value is overwritten, not removed.
        /// </summary>
        void RestoreDefaultFont(Form f, Control ctrl) {
            var c = ctrl == null ? f : ctrl;
            var previousFont = c.Font;
            Font fontBackup;
            if (ctrl == null) {
                fontBackup = mapFormsToDefaultFont[f].DefaultOrOriginalFont;
            } else {
                fontBackup = mapFormsToDefaultFont[f].MapControlsWithDifferentFontFromParentToDefaultFont[ctrl];
            }

            c.Font = fontBackup;
            if (OnFontChanged != null)
                OnFontChanged(this, new FontChangedEventArgs {
                    Form = f,
                    Ctrl = ctrl,
                    PerformedAction = PerformedAction.FontRestoredToDefault,
                    Font = c.Font,
                    PreviousFont = previousFont
                });
            SaveToRegistry(f, ctrl);
        }

        /// <summary>
        /// Works like RestoreDefaultFont but uses the first-paint snapshot, so fonts loaded from
        /// the registry are undone and the pre-load font overwrites the saved value.
        /// </summary>
        void RestoreOriginalFont(Form f, Control ctrl) {
            var c = ctrl == null ? f : ctrl;
            var previousFont = c.Font;
            Font fontBackup;
            if (ctrl == null) {
                fontBackup = mapFormsToOriginalFont[f].DefaultOrOriginalFont;
            } else {
                fontBackup = mapFormsToOriginalFont[f].MapControlsWithDifferentFontFromParentToDefaultFont[ctrl];
            }

            c.Font = fontBackup;
            if (OnFontChanged != null)
                OnFontChanged(this, new FontChangedEventArgs {
                    Form = f,
                    Ctrl = ctrl,
                    PerformedAction = PerformedAction.FontRestoredToOriginal,
                    Font = c.Font,
                    PreviousFont = previousFont
                });
            SaveToRegistry(f, ctrl);
        }

        /// <summary>
        /// A type-name entry with the Ignore flag wins. Otherwise a form implementing
        /// IFormFontModifierBehavior is ignored when ShouldManageFont returns false. This check
        /// governs key handling only, not the registry load at first paint.
        /// </summary>
        bool IsIgnored(Form f) {
            bool ignore;
            var typeFullName = f.GetType().FullName;
            FormFontSizeBehavior behavior;
            if (!mapTypeFullNameToBehavior.TryGetValue(typeFullName, out behavior)) {
                ignore = false;
            } else {
                ignore = (behavior & FormFontSizeBehavior.Ignore) == FormFontSizeBehavior.Ignore;
            }
            if (!ignore && f is IFormFontModifierBehavior) {
                ignore = !(f as IFormFontModifierBehavior).ShouldManageFont();
            }
            return ignore;
        }

        /// <summary>
        /// When the form implements IFormFontModifierBehavior, its answer decides outright and the
        /// type-name map is not consulted. Types missing from the map default to true, and the same
        /// answer gates loading as well as saving.
        /// </summary>
        bool ShouldSaveToRegistry(Form f, Control ctrl) {
            var typeFullName = f.GetType().FullName;
            bool shouldSaveToRegistry;
            if (f is IFormFontModifierBehavior) {
                shouldSaveToRegistry = (f as IFormFontModifierBehavior).ShouldSaveToRegistry();
            } else {
                FormFontSizeBehavior behavior;
                if (!mapTypeFullNameToBehavior.TryGetValue(typeFullName, out behavior)) {
                    shouldSaveToRegistry = true;
                } else {
                    shouldSaveToRegistry = !((behavior & FormFontSizeBehavior.NeverSaveToRegistry)
                        == FormFontSizeBehavior.NeverSaveToRegistry);
                }
            }
            return shouldSaveToRegistry;
        }

        /// <summary>
        /// The form may supply its own key segment. A null answer falls back to the type full name,
        /// so every instance of that form type shares the same saved fonts.
        /// </summary>
        string GetRegistryKeyPartialPath(Form f, Control ctrl) {
            string path;
            if (f is IFormFontModifierBehavior) {
                path = (f as IFormFontModifierBehavior).GetRegistryKeyPartialPath();
            } else {
                path = null;
            }
            if (path == null) {
                path = f.GetType().FullName;
            }
            return path;
        }

        /// <summary>
        /// Examples are Software\DataSet\ZalviRo\FormFonts\MyApp.MainForm for the form and the same
        /// key plus \grid1 for a control named grid1. Path.Combine drops an empty Name, so an
        /// unnamed control shares the form's key.
        /// </summary>
        string buildRegistryPath(string typeFullName, Control ctrl) {
            var path = Path.Combine("Software", RegistryPrefix, typeFullName);
            if (ctrl != null) {
                path = Path.Combine(path, ctrl.Name);
            }
            return path;
        }

        /// <summary>
        /// Writes the font's XML into the key's default value and creates the key if needed. Any
        /// failure is swallowed, so a zoom key never throws from here.
        /// </summary>
        void SaveToRegistry(Form f, Control ctrl) {
            try {
                var c = ctrl == null ? f : ctrl;
                if (ShouldSaveToRegistry(f, ctrl)) {
                    var registryKeyPartialPath = GetRegistryKeyPartialPath(f, ctrl);
                    var registryPath = buildRegistryPath(registryKeyPartialPath, ctrl);
                    using (var key = Registry.CurrentUser.CreateSubKey(registryPath)) {
                        key.SetValue(null, GetFontAsXml(c.Font));
                    }
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Opens the key read-only and leaves the font unchanged when the key or the value is
        /// missing or the XML cannot be read, since exceptions are swallowed. A successful load
        /// raises OnFontChanged with FontRestoredToDefault.
        /// </summary>
        void LoadFromRegistry(Form f, Control ctrl) {
            try {
                var c = ctrl == null ? f : ctrl;
                var previousFont = c.Font;

                if (ShouldSaveToRegistry(f, ctrl)) {
                    var registryKeyPartialPath = GetRegistryKeyPartialPath(f, ctrl);
                    var registryPath = buildRegistryPath(registryKeyPartialPath, ctrl);
                    using (var key = Registry.CurrentUser.OpenSubKey(registryPath)) {

                        if (key == null) {
                            return;
                        }

                        var valueAsObject = key.GetValue(null);
                        if (valueAsObject == null) {
                            return;
                        }

                        var value = valueAsObject.ToString();
                        c.Font = GetFontFromXml(value);

                        if (OnFontChanged != null)
                            OnFontChanged(this, new FontChangedEventArgs {
                                Form = f,
                                Ctrl = ctrl,
                                PerformedAction = PerformedAction.FontRestoredToDefault,
                                Font = c.Font,
                                PreviousFont = previousFont
                            });
                    }
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Serializes through XmlSerializableFont into a memory stream, then rewinds the stream so
        /// the whole document is read back as a string.
        /// </summary>
        static string GetFontAsXml(Font font) {
            var obj = XmlSerializableFont.FromFont(font);
            var ms = new MemoryStream();
            var xmlSerializer = new XmlSerializer(typeof(XmlSerializableFont));
            xmlSerializer.Serialize(ms, obj);
            ms.Seek(0, SeekOrigin.Begin);
            return Streams.GetStringFromStream(ms);
        }
        /// <summary>
        /// The inverse of GetFontAsXml: parses the XML into an XmlSerializableFont and builds the
        /// Font from it, throwing on malformed input.
        /// </summary>
        static Font GetFontFromXml(string s) {
            var xmlSerializer = new XmlSerializer(typeof(XmlSerializableFont));
            TextReader sr = new StringReader(s);
            var obj = (XmlSerializableFont)xmlSerializer.Deserialize(sr);
            return obj.ToFont();
        }

    }
}
