/*
 * Exposes the configuration name, a string-to-string project map and three flags for reading only,
 * plus an event for model notifications.
 */
using System.Collections.Generic;

namespace ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.UI.Config
{
	internal interface IModelRO
	{
		string ConfigurationName { get; }
		event ModelEventsHandlerDelegate ModelEventsHandler;
		IDictionary<string, string> Projects { get; }
		bool EnableIndexingSupport { get; }
		bool EnableSynonymsSupport { get; }
		bool DisableAutomaticImpersonationAccordingToCurrentUser { get; }

	}
}
