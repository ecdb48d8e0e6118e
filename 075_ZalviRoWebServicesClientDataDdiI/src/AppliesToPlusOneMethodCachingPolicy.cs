using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Caching;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Config
{
	/// <summary>
	/// One row of the caching grid: a caching policy and the method it applies to ("(default)"
	/// for the service's default policy).
	/// </summary>
	public class AppliesToPlusOneMethodCachingPolicy
	{
		public string AppliesTo { get; set; }
		public object ExpirationParameters { get; set; }
		public int ExpirationPollFrequencyInSeconds { get; set; }
		public int MaximumElementsInCacheBeforeScavenging { get; set; }
		public OneMethodCachingPolicy.ModeEnum Mode { get; set; }
		public int NumberToRemoveWhenScavenging { get; set; }
	}
}
