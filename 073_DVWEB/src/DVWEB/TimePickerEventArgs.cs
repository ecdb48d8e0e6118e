 /*
  * Event data carrying the chosen date and time D; the constructor always overwrites the
  * DateTime.Now initializer.
  */
 using System;
using System.Web.UI.WebControls;

namespace DVWEB
{
    public class TimePickerEventArgs : System.EventArgs
    {
        private readonly DateTime _D = DateTime.Now;

        public TimePickerEventArgs(DateTime d)
        {
            _D = d;
        }

        public DateTime D
        {
            get { return _D; }
        }
    }
}
