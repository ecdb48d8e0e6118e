/*
 * Defines the handler signature for the model's event: sender plus ModelEventArgs.
 */
namespace ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.UI.Config
{
	internal delegate void ModelEventsHandlerDelegate(object sender, ModelEventArgs args);
}
