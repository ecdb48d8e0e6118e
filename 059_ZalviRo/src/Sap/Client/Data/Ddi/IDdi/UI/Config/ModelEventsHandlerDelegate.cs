using ZalviRo.Sap.Client.Data.Catalog;
using System;

namespace ZalviRo.Sap.Client.Data.Ddi.IDdi.UI.Config
{
	/// <summary>
	/// Type of IModelRO.ModelEventsHandler. It takes the sender and a ModelEventArgs.
	/// </summary>
	public delegate void ModelEventsHandlerDelegate(Object sender, ModelEventArgs args);
}
