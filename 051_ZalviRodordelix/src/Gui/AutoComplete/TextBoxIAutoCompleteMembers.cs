/*
 * Adapts a TextBox to IAutoCompleteMembers by passing the custom source, mode and source
 * properties straight through to the wrapped control, so AutoCompleteStringCollection treats it
 * like a ComboBox. Every get and set acts on the live control, and the class holds no state except
 * the reference.
 */
using System.Windows.Forms;

namespace ZalviRo.dordelix.Gui.AutoComplete {
    public class TextBoxIAutoCompleteMembers : IAutoCompleteMembers {
        TextBox control;

        public TextBoxIAutoCompleteMembers(TextBox control) {
            this.control = control;
        }

        public System.Windows.Forms.AutoCompleteStringCollection AutoCompleteCustomSource {
            get {
                return control.AutoCompleteCustomSource;
            }
            set {
                control.AutoCompleteCustomSource = value;
            }
        }

        public AutoCompleteMode AutoCompleteMode {
            get {
                return control.AutoCompleteMode;
            }
            set {
                control.AutoCompleteMode = value;
            }
        }

        public AutoCompleteSource AutoCompleteSource {
            get {
                return control.AutoCompleteSource;
            }
            set {
                control.AutoCompleteSource = value;
            }
        }
    }
}
