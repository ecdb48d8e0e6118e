// Stand-in for the MMC 3.0 SDK (Microsoft.ManagementConsole.Advanced): the message box a snap-in shows
// through its console.
using System.Windows.Forms;

namespace Microsoft.ManagementConsole.Advanced
{
    public class MessageBoxParameters
    {
        public string Text { get; set; } = "";
        public string Caption { get; set; } = "";
        public MessageBoxButtons Buttons { get; set; } = MessageBoxButtons.OK;
        public MessageBoxIcon Icon { get; set; } = MessageBoxIcon.None;
    }
}
