/*
 * Adapts a ComboBox to IAutoCompleteMembers by passing the three autocomplete properties straight
 * through to the wrapped control, so AutoCompleteStringCollection can set up a ComboBox and a
 * TextBox through one interface. Reads and writes act on the live control, and the class holds no
 * state beyond that reference.
 */
using System.Windows.Forms;

namespace ZalviRo.dordelix.Gui.AutoComplete {
    public class ComboBoxIAutoCompleteMembers : IAutoCompleteMembers {

        private ComboBox control;

        public ComboBoxIAutoCompleteMembers(ComboBox control) {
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
