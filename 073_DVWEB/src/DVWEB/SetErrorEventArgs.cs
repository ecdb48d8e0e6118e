 /*
  * Event data carrying one error message, fixed at construction; a null argument stays null.
  */
 using System;
using System.Web.UI.WebControls;

namespace DVWEB
{
    public class SetErrorEventArgs : System.EventArgs
    {
        private readonly String _Error = String.Empty;

        public SetErrorEventArgs(String error)
        {
            _Error = error;
        }

        public String Error
        {
            get { return _Error; }
        }
    }
}
