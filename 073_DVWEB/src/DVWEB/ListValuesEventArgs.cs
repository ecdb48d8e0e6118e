 /*
  * Event data with a parameter number and the indices selected for it, both fixed at construction;
  * the array is stored as passed, not copied.
  */
 using System;
using System.Web.UI.WebControls;

namespace DVWEB
{
    public class ListValuesEventArgs : System.EventArgs
    {
        private readonly Int32 _ParamNum = -1;
        private readonly Int32[] _SelectedIndices = new Int32[0];

        public ListValuesEventArgs(Int32 ParamNum, Int32[] SelectedIndices)
        {
            _ParamNum = ParamNum;
            _SelectedIndices = SelectedIndices;
        }

        public Int32 ParamNum
        {
            get { return _ParamNum; }
        }

        public Int32[] SelectedIndices
        {
            get { return _SelectedIndices; }
        }
    }
}
