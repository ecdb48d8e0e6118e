/*
 * Holds one parameter as an edit form shows it: its id, name and title, its data, update and
 * selection types, its raw and display values, and flags for editing, ignoring, hiding the first
 * column and showing the picker buttons.
 */
using DVBLL;

namespace DVWEB
{
    public class DWOneParam
    {
        public string ParamId { get; set; }
        public string ParamName { get; set; }
        public string Title { get; set; }
        public DVParamDataType DataType { get; set; }
        public DVParamTypeUpdate TypeUpdate { get; set; }
        public DVParamSelectionType SelType { get; set; }
        public bool bEdit { get; set; }
        public bool bIgnore { get; set; }
        public bool bHideFirstColumn { get; set; }
        public string rawValue { get; set; }
        public string dispValue { get; set; }
        public bool bCalButton { get; set; }
        public bool bListButton { get; set; }
        public bool bValueIsIGNORE { get; set; }
    }
}
