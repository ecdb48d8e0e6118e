/*
 * Event signature for list view sub-item events, carrying SubItemEventArgs.
 */
namespace ZalviRo.dordelix.Gui.ListViewEx
{
	public delegate void SubItemEventHandler(object sender, SubItemEventArgs e);
}
