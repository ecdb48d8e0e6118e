using d7vnrtEXLib;
using SECHLPSXLib;

namespace ZalviRo.SechlpSX.OData
{
	/// <summary>
	/// Holds information about the generated OData URI for a given project item
	/// </summary>
	internal class D7ProjectItemODataInfo : D7ProjectItemODataInfoXO, ID7ProjectItemODataInfo
	{
		/// <summary>
		/// A default instance leaves every field at zero, false or null, which the callers return
		/// to mean the item is not published over OData.
		/// </summary>
		public int			CacheDelay { get; internal set; }
		public int			CacheDelayUnit { get; internal set; }
		public int			CacheMode { get; internal set; }
		public bool			Enabled { get; internal set; }
		public bool			GlobalCache { get; internal set; }
		public string		ODataUrl { get; internal set; }
	}

}
