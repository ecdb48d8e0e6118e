/*
 * Event signature for the end of editing a list view sub-item.
 */
using System.Windows.Forms;

namespace ZalviRo.dordelix.Gui.ListViewEx
{
	public delegate void SubItemEndEditingEventHandler(object sender, SubItemEndEditingEventArgs e);
}
