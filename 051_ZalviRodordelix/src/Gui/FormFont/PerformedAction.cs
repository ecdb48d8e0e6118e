/*
 * Font changes that can be reported: increase, decrease, or restore to default or original.
 */
namespace ZalviRo.dordelix.Gui.FormFont
{
	public enum PerformedAction
	{
		FontIncreased,
		FontDecreased,
		FontRestoredToDefault,
		FontRestoredToOriginal,		
	}
}
