/*
 * The three WinForms auto-complete properties, so auto-completion can be set on any control that
 * implements them.
 */
using System.Windows.Forms;

namespace ZalviRo.dordelix.Gui.AutoComplete
{
    public interface IAutoCompleteMembers
    {
        System.Windows.Forms.AutoCompleteStringCollection AutoCompleteCustomSource { get; set; }
        AutoCompleteMode AutoCompleteMode { get; set; }
        AutoCompleteSource AutoCompleteSource { get; set; }
    }
}
