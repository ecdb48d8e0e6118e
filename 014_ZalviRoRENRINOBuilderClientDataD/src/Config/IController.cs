/*
 * Declares the operations for editing a configuration: projects keyed by alias, two support flags,
 * and saving.
 */
using System.Collections.Generic;

namespace ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.UI.Config
{
	internal interface IController
	{
		/// <summary>
		/// Each call returns an untyped object; the interface gives it no fixed meaning.
		/// </summary>
		object SetProjects(IDictionary<string, string> map);
		object AddProject(string projectPath, bool disableAutomaticImpersonationAccordingToCurrentUser);
		object RemoveProject(string alias);
		object ModifyAlias(string alias, string newAlias);
		object ModifyProjectPath(string alias, string newProjectPath);

		object SetEnableIndexingSupport(bool b);
		object SetEnableSynonymsSupport(bool b);
		object SaveConfig();
	}
}
