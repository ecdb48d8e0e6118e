/*
 * Event signature for font changes, carrying FontChangedEventArgs.
 */
namespace ZalviRo.dordelix.Gui.FormFont
{
	public delegate void OnFontChangedEventHandler(object sender, FontChangedEventArgs args);
}
