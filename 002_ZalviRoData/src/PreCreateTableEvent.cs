/*
 * Event handler signature taking a sender and PreCreateTableEventArgs.
 */
namespace ZalviRo.Data
{
	public delegate void PreCreateTableEvent(object sender, PreCreateTableEventArgs e);
}
