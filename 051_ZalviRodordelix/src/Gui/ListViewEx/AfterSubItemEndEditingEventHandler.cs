/*
 * Event signature for after a list view sub-item's edit ends.
 */
using System.Windows.Forms;

namespace ZalviRo.dordelix.Gui.ListViewEx
{
	public delegate void AfterSubItemEndEditingEventHandler(object sender, AfterSubItemEndEditingEventArgs e);
}
