/*
 * Extends the WinForms autocomplete string list so a TextBox's or ComboBox's suggestions are kept
 * between runs in the current user's registry. An instance is wired to its control through
 * IAutoCompleteMembers, loads the saved strings while it is constructed, and writes the control's
 * custom source back as XML on Save or Dispose. The registry key comes from the control's chain of
 * parents and the value name from the control's Name. The static Init, Save and TrySave do the
 * same load and store for any collection given a key path and value name, and a null path makes
 * each registry step a no-op.
 */
using ZalviRo.dordelix.Gui.Misc;
using ZalviRo.Core.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace ZalviRo.dordelix.Gui.AutoComplete {
    public class AutoCompleteStringCollection : System.Windows.Forms.AutoCompleteStringCollection, IDisposable {
        /// <summary>
        /// When true, each Add also writes the value to the key's default value, even when Add
        /// skipped it as a duplicate.
        /// </summary>
        public bool SaveLastAdded = false;
        /// <summary>
        /// Relative to HKCU\Software; buildPath starts every key it builds with this prefix.
        /// </summary>
        public const string registryPrefix = @"DataSet\ZalviRo\AutoComplete";
        /// <summary>
        /// path is the key below HKCU\Software, or null to keep the list in memory only; entry
        /// names the registry value that holds the serialized list.
        /// </summary>
        string path, entry;
        IAutoCompleteMembers iAutoCompleteMembers;
        bool _disposed;

        public AutoCompleteStringCollection(IAutoCompleteMembers iAutoCompleteMembers, string path, string entry) {
            init(iAutoCompleteMembers, path, entry);
        }

        /// <summary>
        /// extraPathComponent is inserted between registryPrefix and the parent chain, so one
        /// control can keep several separate lists.
        /// </summary>
        public AutoCompleteStringCollection(TextBox ctrl, string extraPathComponent) {
            var p = buildPath(ctrl, extraPathComponent);
            IAutoCompleteMembers iAutoCompleteMembers = new TextBoxIAutoCompleteMembers(ctrl);
            init(iAutoCompleteMembers, p, ctrl.Name);
        }
        public AutoCompleteStringCollection(TextBox ctrl) {
            var p = buildPath(ctrl, null);
            IAutoCompleteMembers iAutoCompleteMembers = new TextBoxIAutoCompleteMembers(ctrl);
            init(iAutoCompleteMembers, p, ctrl.Name);
        }

        /// <summary>
        /// With persist false the path is null, so nothing is loaded, and Save, Dispose and
        /// SaveLastAdded write nothing.
        /// </summary>
        public AutoCompleteStringCollection(TextBox ctrl, bool persist) {
            string p;
            if (persist) {
                p = buildPath(ctrl, null);
            } else {
                p = null;
            }
            IAutoCompleteMembers iAutoCompleteMembers = new TextBoxIAutoCompleteMembers(ctrl);
            init(iAutoCompleteMembers, p, ctrl.Name);
        }

        public AutoCompleteStringCollection(ComboBox ctrl, string extraPathComponent) {
            var p = buildPath(ctrl, extraPathComponent);
            IAutoCompleteMembers iAutoCompleteMembers = new ComboBoxIAutoCompleteMembers(ctrl);
            init(iAutoCompleteMembers, p, ctrl.Name);
        }
        public AutoCompleteStringCollection(ComboBox ctrl) {
            var p = buildPath(ctrl, null);
            IAutoCompleteMembers iAutoCompleteMembers = new ComboBoxIAutoCompleteMembers(ctrl);
            init(iAutoCompleteMembers, p, ctrl.Name);
        }

        public AutoCompleteStringCollection(ComboBox ctrl, bool persist) {
            string p;
            if (persist) {
                p = buildPath(ctrl, null);
            } else {
                p = null;
            }
            IAutoCompleteMembers iAutoCompleteMembers = new ComboBoxIAutoCompleteMembers(ctrl);
            init(iAutoCompleteMembers, p, ctrl.Name);
        }

        public void Save() {
            this.save();
        }

        /// <summary>
        /// Any exception from the registry or from the serializer turns into false.
        /// </summary>
        public bool TrySave() {
            try {
                this.Save();
            } catch (Exception) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the base index of the new string, or -1 when Contains already finds it. This
        /// method hides the base Add, so calls made through a reference typed as the base
        /// collection skip the duplicate check.
        /// </summary>
        public int Add(string value) {
            int ret;
            if (!this.Contains(value))
                ret = base.Add(value);
            else
                ret = -1;
            if (this.SaveLastAdded) {
                this.saveLastAdded(value);
            }
            return ret;
        }

        /// <summary>
        /// Saves through TrySave, so a failed write is swallowed, and the _disposed flag keeps a
        /// second Dispose from saving again.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (_disposed) {
                return;
            }
            if (disposing) {
                TrySave();
            }
            _disposed = true;
        }

        public void Dispose() {
            Dispose(true);
        }

        /// <summary>
        /// path and entry are stored before anything reads them. Init loads the saved strings into
        /// this collection before it becomes the control's custom source, so the control starts out
        /// with the saved suggestions.
        /// </summary>
        private void init(IAutoCompleteMembers iAutoCompleteMembers, string path, string entry) {
            this.path = path;
            this.entry = entry;
            Init(this, path, entry);
            this.iAutoCompleteMembers = iAutoCompleteMembers;
            iAutoCompleteMembers.AutoCompleteSource = AutoCompleteSource.CustomSource;
            iAutoCompleteMembers.AutoCompleteCustomSource = this;
            iAutoCompleteMembers.AutoCompleteMode = AutoCompleteMode.Suggest;
        }

        /// <summary>
        /// Persists the control's current custom source rather than this instance, so a source
        /// assigned to the control later is what gets saved.
        /// </summary>
        private void save() {
            save(this.iAutoCompleteMembers.AutoCompleteCustomSource, this.path, this.entry);
        }

        private void saveLastAdded(string value) {
            var coll = this.iAutoCompleteMembers.AutoCompleteCustomSource;
            saveLastAdded(value, coll, this.path, this.entry);
        }

        /// <summary>
        /// Walks upward from the control's parent and puts each name in front of the path built so
        /// far, so the control itself is left out because its Name is the entry. With extra
        /// "Search", a box in panel1 on MyApp.MainForm maps to
        /// DataSet\ZalviRo\AutoComplete\Search\MyApp.MainForm\panel1. A control with no parent
        /// yields the prefix followed by a trailing backslash.
        /// </summary>
        private static string buildPath(Control ctrl, string extraPathComponent) {
            ctrl = ctrl.Parent;
            var path = string.Empty;
            while (ctrl != null) {
                string sName;
                var parent = ctrl.Parent;
                if (parent == null) {
                    // The top-level container is named by its type full name, since its Name may
                    // not be set; e.g. DataSet\ZalviRo\AutoComplete\MyApp.MainForm\panel1.
                    sName = ctrl.GetType().FullName;
                } else {
                    sName = ctrl.Name;
                }
                if (string.Empty == path) {
                    path = sName;
                } else {
                    path = sName + "\\" + path;
                }

                ctrl = parent;
            }
            if (extraPathComponent != null) {
                path = extraPathComponent + "\\" + path;
            }

            path = registryPrefix + "\\" + path;
            return path;
        }

        /// <summary>
        /// Collections of any other type are skipped without an error.
        /// </summary>
        public static void Save(System.Windows.Forms.AutoCompleteStringCollection autoCompleteCustomSource) {
            if (autoCompleteCustomSource is ZalviRo.dordelix.Gui.AutoComplete.AutoCompleteStringCollection) {
                ((ZalviRo.dordelix.Gui.AutoComplete.AutoCompleteStringCollection)autoCompleteCustomSource).Save();
            }
        }

        public static bool TrySave(System.Windows.Forms.AutoCompleteStringCollection autoCompleteCustomSource) {
            try {
                Save(autoCompleteCustomSource);
            } catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads the saved list and appends it. An unreadable value gives null and adds nothing,
        /// and a null path gives an empty list.
        /// </summary>
        public static void Init(System.Windows.Forms.AutoCompleteStringCollection autoCompleteCustomSource, string path, string entry) {
            var autocomplete = load(autoCompleteCustomSource, path, entry);
            if (autocomplete != null) {
                addStrings(autocomplete, autoCompleteCustomSource);
            }
        }

        public static void Save(System.Windows.Forms.AutoCompleteStringCollection autoCompleteCustomSource, string path, string entry) {
            save(autoCompleteCustomSource, path, entry);
        }

        public static bool TrySave(System.Windows.Forms.AutoCompleteStringCollection autoCompleteCustomSource, string path, string entry) {
            try {
                Save(autoCompleteCustomSource, path, entry);
            } catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The strings are copied into a plain collection of the base type before serializing,
        /// because the serializer is built for that exact type. A null path returns before anything
        /// is done, a null source writes nothing, and the key is created when it is missing.
        /// </summary>
        static void save(System.Windows.Forms.AutoCompleteStringCollection autoCompleteCustomSource, string path, string entry) {
            using (new WaitCursor()) {
                if (path == null) {
                    return;
                }

                if (autoCompleteCustomSource != null) {

                    var xmlSerializer = new XmlSerializer(typeof(System.Windows.Forms.AutoCompleteStringCollection));
                    var plain = new System.Windows.Forms.AutoCompleteStringCollection();
                    addStrings(autoCompleteCustomSource, plain);
                    var sb = new StringBuilder();
                    var textWriter = new StringWriter(sb);
                    xmlSerializer.Serialize(textWriter, plain);

                    using (var key = Registry.CurrentUser.CreateSubKey(Path.Combine("Software", path))) {
                        key.SetValue(entry, sb.ToString());
                    }

                }
            }

        }

        /// <summary>
        /// Stores value as the key's unnamed default value and leaves the serialized list under
        /// entry unchanged.
        /// </summary>
        static void saveLastAdded(string value, System.Windows.Forms.AutoCompleteStringCollection autoCompleteCustomSource, string path, string entry) {
            using (new WaitCursor()) {
                if (path == null) {
                    return;
                }

                using (var key = Registry.CurrentUser.CreateSubKey(Path.Combine("Software", path))) {
                    key.SetValue(null, value);
                }


            }
        }

        /// <summary>
        /// CreateSubKey also creates the key on a first read. A missing value makes GetValue return
        /// null and ToString throw, which lands in the same catch as bad XML: the value is deleted,
        /// any failure of that delete is ignored, and null is returned.
        /// </summary>
        static System.Windows.Forms.AutoCompleteStringCollection load(System.Windows.Forms.AutoCompleteStringCollection autoCompleteCustomSource, string path, string entry) {
            using (new WaitCursor()) {
                if (path == null) {
                    return new System.Windows.Forms.AutoCompleteStringCollection();
                }

                using (var key = Registry.CurrentUser.CreateSubKey(Path.Combine("Software", path))) {
                    try {
                        var valueAsString = key.GetValue(entry).ToString();
                        var xmlSerializer = new XmlSerializer(typeof(System.Windows.Forms.AutoCompleteStringCollection));
                        TextReader tr = new StringReader(valueAsString);
                        return (System.Windows.Forms.AutoCompleteStringCollection)xmlSerializer.Deserialize(tr);
                    } catch (Exception) {
                        try {
                            key.DeleteValue(entry);
                        } catch (Exception) {
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Copies every string in source order through the base AddRange, which does not skip
        /// duplicates.
        /// </summary>
        static void addStrings(System.Windows.Forms.AutoCompleteStringCollection src, System.Windows.Forms.AutoCompleteStringCollection target) {

            var query =
               from obberex in src.Cast<string>()
               select obberex;

            target.AddRange(query.ToArray());
        }
    }

}
