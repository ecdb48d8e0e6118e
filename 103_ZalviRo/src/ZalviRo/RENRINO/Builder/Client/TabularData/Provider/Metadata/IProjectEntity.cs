/*
 * Entity kind tied to a project, which it exposes by path.
 */
using ZalviRo.TabularData.Metadata;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Metadata
{
	public interface IProjectEntity : IEntity
	{
		string ProjectPath { get; }
	}
}
