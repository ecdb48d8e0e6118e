/*
 * Extends the read-only model with setters for the same settings, redeclaring each property with
 * new, and adds a save operation.
 */
using System.Collections.Generic;

namespace ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.UI.Config
{
	internal interface IModel : IModelRO
	{
		new IDictionary<string, string> Projects { get; set; }
		new bool EnableIndexingSupport { get; set; }
		new bool EnableSynonymsSupport { get; set; }
		new bool DisableAutomaticImpersonationAccordingToCurrentUser { get; set; }
		void SaveConfig();
	}
}
