using System.Windows.Forms;

namespace EvdaNor
{
    public partial class BrowserEvent : UserControl
    {
        public BrowserEvent()
        {
            InitializeComponent();
        }
    }
}
