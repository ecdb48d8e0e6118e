using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Caching;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Config
{
	/// <summary>
	/// What the View's handlers ask of the model: one setter per edited setting, the caching
	/// policy edits and SaveConfig.
	/// </summary>
	internal interface IController
	{
		void SetURL(string url);
		void SetCredentialType(ZalviRo.Web.Services.Client.CredentialsTypeEnum credentialsType);
		void SetWindowsUser(string user);
		void SetWindowsPass(string pass);
		void SetWindowsDomain(string domain);
		void SetUserParameterAutoUpdateInfo(LoginParameterAutoUpdateInfo info);
		void SetPasswordParameterAutoUpdateInfo(LoginParameterAutoUpdateInfo info);
		void SetEnableSQL2005DataSetSupport(bool enable);
		void SetSapMode(bool sapMode);
		void SetSapClientId(string sapClientId);
		void SetSapR3Mode(bool sapR3Mode);
		void SetM3Mode(bool m3Mode);
		void SetLastM3WSHtmlPage(string page);
		void SetDefaultArraySize(int size);
		void SetTimeout(int timeout);
		void SetSqlServerDDI(string sqlServerDDI);
		void SetDefaultArraySizeByMethod(DefaultArraySizeByMethod sizes);
		void SetDefaultCachingPolicy(OneMethodCachingPolicy policy);
		void SetMethodCachingPolicy(string methodName, OneMethodCachingPolicy policy);
		void RemoveCachingPolicy(string methodName);
		void SaveConfig();
	}
}
