using System;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Config
{
	/// <summary>
	/// Type of IModelRO.ModelEventsHandler: the model raises it after each change.
	/// </summary>
	public delegate void ModelEventsHandlerDelegate(object sender, Events.ModelEventArgs args);

	/// <summary>
	/// Read-only view of one web-service driver configuration, as the View shows it.
	/// </summary>
	public interface IModelRO : ICloneable
	{
		string ConfigurationName { get; }
		ModelEventsHandlerDelegate ModelEventsHandler { get; set; }
		string URL { get; }
		ZalviRo.Web.Services.Client.CredentialsTypeEnum CredentialsType { get; }
		string WindowsDomain { get; }
		string WindowsPass { get; }
		string WindowsUser { get; }
		LoginParameterAutoUpdateInfo UserParameterAutoUpdateInfo { get; }
		LoginParameterAutoUpdateInfo PasswordParameterAutoUpdateInfo { get; }
		bool EnableSQL2005DataSetSupport { get; }
		bool SapMode { get; }
		string SapClientId { get; }
		IDdi.Caching.OneServiceCachingPolicies CachingPolicies { get; }
		bool SapR3Mode { get; }
		bool M3Mode { get; }
		string LastM3WSHtmlPage { get; }
		int DefaultArraySize { get; }
		int Timeout { get; }
		string SqlServerDDI { get; }
		DefaultArraySizeByMethod DefaultArraySizeByMethod { get; }
	}
}
