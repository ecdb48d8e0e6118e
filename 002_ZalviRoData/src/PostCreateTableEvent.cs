/*
 * Event handler signature taking a sender and PostCreateTableEventArgs.
 */
namespace ZalviRo.Data
{
	public delegate void PostCreateTableEvent(object sender, PostCreateTableEventArgs e);
}
