using ZalviRo.Sap.Client.Data.Catalog;

namespace ZalviRo.Sap.Client.Data.Ddi.IDdi.UI.Config
{
	/// <summary>
	/// The engine's option names for the bits of the SAP catalog options word, as the dialog's
	/// check boxes use them; each stands for the OptionsEnum bit the driver reads.
	/// </summary>
	internal static class ddiOptionsConstants
	{
		public const OptionsEnum ddiFlatCatalog = OptionsEnum.FlatCubeList;
		public const OptionsEnum ddiCacheCubeList = OptionsEnum.CacheCubeList;
		public const OptionsEnum ddiCacheCubeQueryList = OptionsEnum.CacheCubeQueryList;
		public const OptionsEnum ddiCacheCubeColumns = OptionsEnum.CacheCubeColumnsList;
		public const OptionsEnum ddiCacheCubeQueryColumns = OptionsEnum.CacheCubeQueryColumnsList;
		public const OptionsEnum ddiCacheQueryUsergroups = OptionsEnum.CacheQueryGroupsList;
		public const OptionsEnum ddiCacheQueryList = OptionsEnum.CacheSapQueryList;
		public const OptionsEnum ddiCacheQueryColumns = OptionsEnum.CacheSapQueryColumnsList;
		public const OptionsEnum ddiPersistentCacheQueryUsergroups = OptionsEnum.PersistentCacheQueryGroupsList;
		public const OptionsEnum ddiCacheRFCList = OptionsEnum.CacheRFCList;
		public const OptionsEnum ddiCacheRFCTableList = OptionsEnum.CacheRFCTableList;
		public const OptionsEnum ddiCacheRFCColumns = OptionsEnum.CacheRFCColumnsList;
		public const OptionsEnum ddiCacheAll = OptionsEnum.CacheAll;
	}
}
