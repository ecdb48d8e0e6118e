using ZalviRo.TabularData.Metadata;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Metadata
{
	/// <summary>
	/// A parameters entity that also knows which project it belongs to.
	/// </summary>
	public interface IParametersEntity : ZalviRo.TabularData.Metadata.IParametersEntity
	{
		/// <summary>
		/// Path to project that contains this entity.
		/// </summary>
		string ProjectPath { get; }
	}
}
