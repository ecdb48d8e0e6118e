using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Caching;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Config
{
	/// <summary>
	/// Hands the View's edits to the model. The model's getters return copies, so a policy edit
	/// changes a copy and sets it back.
	/// </summary>
	internal class Controller : IController
	{
		private IModel model;

		public Controller(IModel model)
		{
			this.model = model;
		}

		public void SetURL(string url) { model.URL = url; }
		public void SetCredentialType(ZalviRo.Web.Services.Client.CredentialsTypeEnum credentialsType) { model.CredentialsType = credentialsType; }
		public void SetWindowsUser(string user) { model.WindowsUser = user; }
		public void SetWindowsPass(string pass) { model.WindowsPass = pass; }
		public void SetWindowsDomain(string domain) { model.WindowsDomain = domain; }
		public void SetUserParameterAutoUpdateInfo(LoginParameterAutoUpdateInfo info) { model.UserParameterAutoUpdateInfo = info; }
		public void SetPasswordParameterAutoUpdateInfo(LoginParameterAutoUpdateInfo info) { model.PasswordParameterAutoUpdateInfo = info; }
		public void SetEnableSQL2005DataSetSupport(bool enable) { model.EnableSQL2005DataSetSupport = enable; }
		public void SetSapMode(bool sapMode) { model.SapMode = sapMode; }
		public void SetSapClientId(string sapClientId) { model.SapClientId = sapClientId; }
		public void SetSapR3Mode(bool sapR3Mode) { model.SapR3Mode = sapR3Mode; }
		public void SetM3Mode(bool m3Mode) { model.M3Mode = m3Mode; }
		public void SetLastM3WSHtmlPage(string page) { model.LastM3WSHtmlPage = page; }
		public void SetDefaultArraySize(int size) { model.DefaultArraySize = size; }
		public void SetTimeout(int timeout) { model.Timeout = timeout; }
		public void SetSqlServerDDI(string sqlServerDDI) { model.SqlServerDDI = sqlServerDDI; }
		public void SetDefaultArraySizeByMethod(DefaultArraySizeByMethod sizes) { model.DefaultArraySizeByMethod = sizes; }

		public void SetDefaultCachingPolicy(OneMethodCachingPolicy policy)
		{
			OneServiceCachingPolicies policies = model.CachingPolicies;
			policies.DefaultCachingPolicy = policy;
			model.CachingPolicies = policies;
		}

		public void SetMethodCachingPolicy(string methodName, OneMethodCachingPolicy policy)
		{
			OneServiceCachingPolicies policies = model.CachingPolicies;
			policies[methodName] = policy;
			model.CachingPolicies = policies;
		}

		public void RemoveCachingPolicy(string methodName)
		{
			OneServiceCachingPolicies policies = model.CachingPolicies;
			if (policies.Remove(methodName))
				model.CachingPolicies = policies;
		}

		public void SaveConfig() { model.SaveConfig(); }
	}

	/// <summary>
	/// The controller the View holds while it fills its controls: the change handlers those
	/// fills raise reach no model.
	/// </summary>
	internal class DummyController : IController
	{
		public void SetURL(string url) { }
		public void SetCredentialType(ZalviRo.Web.Services.Client.CredentialsTypeEnum credentialsType) { }
		public void SetWindowsUser(string user) { }
		public void SetWindowsPass(string pass) { }
		public void SetWindowsDomain(string domain) { }
		public void SetUserParameterAutoUpdateInfo(LoginParameterAutoUpdateInfo info) { }
		public void SetPasswordParameterAutoUpdateInfo(LoginParameterAutoUpdateInfo info) { }
		public void SetEnableSQL2005DataSetSupport(bool enable) { }
		public void SetSapMode(bool sapMode) { }
		public void SetSapClientId(string sapClientId) { }
		public void SetSapR3Mode(bool sapR3Mode) { }
		public void SetM3Mode(bool m3Mode) { }
		public void SetLastM3WSHtmlPage(string page) { }
		public void SetDefaultArraySize(int size) { }
		public void SetTimeout(int timeout) { }
		public void SetSqlServerDDI(string sqlServerDDI) { }
		public void SetDefaultArraySizeByMethod(DefaultArraySizeByMethod sizes) { }
		public void SetDefaultCachingPolicy(OneMethodCachingPolicy policy) { }
		public void SetMethodCachingPolicy(string methodName, OneMethodCachingPolicy policy) { }
		public void RemoveCachingPolicy(string methodName) { }
		public void SaveConfig() { }
	}
}
