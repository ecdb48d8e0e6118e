 /*
  * Event data holding an unsigned page number, fixed at construction.
  */
 using System;

namespace DVWEB
{
    public class NavBarEventArgs : System.EventArgs
    {
        private readonly UInt32 _NumPage;

        public NavBarEventArgs(UInt32 NumPage)
        {
            _NumPage = NumPage;
        }

        public UInt32 NumPage
        {
            get { return _NumPage; }
        }
    }
}
