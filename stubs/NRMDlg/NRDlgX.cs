// Stand-in for the NRMDlg COM server (absent): the "please wait" box showing one of the product's
// HTML pages during long operations. Plain: it keeps the page it shows.
namespace Interop.NRMDlg
{
    public interface NRDlgX
    {
        void ShowDialog(string page);
        void HideDialog();
    }

    [System.Runtime.InteropServices.Guid("623E96DA-C18A-4850-A9F9-813070704E84")]
    public class NRDlgXClass : NRDlgX
    {
        public string Page { get; private set; }

        public void ShowDialog(string page) { Page = page; }

        public void HideDialog() { Page = null; }
    }
}
