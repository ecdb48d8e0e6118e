/*
 * Hands out projects by path; RowsProvider disposes each project it gets.
 */
using ZalviRo.TabularData.Data;
using ZalviRo.TabularData.Metadata;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Projects
{
	internal interface IProjectProvider
	{
		IProject GetProject(string projectPath);
	}
}
