namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Config
{
	/// <summary>
	/// Writable settings: each member repeats the IModelRO one with a setter.
	/// </summary>
	public interface IModel : IModelRO
	{
		new string URL { get; set; }
		new ZalviRo.Web.Services.Client.CredentialsTypeEnum CredentialsType { get; set; }
		new string WindowsDomain { get; set; }
		new string WindowsPass { get; set; }
		new string WindowsUser { get; set; }
		new LoginParameterAutoUpdateInfo UserParameterAutoUpdateInfo { get; set; }
		new LoginParameterAutoUpdateInfo PasswordParameterAutoUpdateInfo { get; set; }
		new bool EnableSQL2005DataSetSupport { get; set; }
		new bool SapMode { get; set; }
		new string SapClientId { get; set; }
		new IDdi.Caching.OneServiceCachingPolicies CachingPolicies { get; set; }
		new bool SapR3Mode { get; set; }
		new bool M3Mode { get; set; }
		new string LastM3WSHtmlPage { get; set; }
		new int DefaultArraySize { get; set; }
		new int Timeout { get; set; }
		new string SqlServerDDI { get; set; }
		new DefaultArraySizeByMethod DefaultArraySizeByMethod { get; set; }
		void SaveConfig();
	}
}
