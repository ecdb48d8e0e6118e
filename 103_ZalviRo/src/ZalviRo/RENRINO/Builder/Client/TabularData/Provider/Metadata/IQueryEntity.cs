/*
 * Entity kind for a query, carrying the path of its project.
 */
using ZalviRo.TabularData.Metadata;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Metadata
{
	public interface IQueryEntity : IEntity
	{
		string ProjectPath { get; }
	}
}
