using System;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Config.Events
{
	/// <summary>
	/// Carries only the kind of change; the new value is read back from the model.
	/// </summary>
	public class ModelEventArgs : EventArgs
	{
		public ModelEventArgs(EventTypeEnum eventType)
		{
			EventType = eventType;
		}

		public EventTypeEnum EventType { get; private set; }

		public enum EventTypeEnum
		{
			Zero = 0,
			UrlChanged,
			CredentialsTypeChanged,
			WindowsDomainChanged,
			WindowsPasswordChanged,
			WindowsUserChanged,
			UserParameterAutoUpdateInfosChanged,
			PasswordParameterAutoUpdateInfosChanged,
			EnableSQL2005DataSetSupportChanged,
			SapModeChanged,
			SapClientIdChanged,
			CachingPoliciesChanged,
			SapR3ModeChanged,
			M3ModeChanged,
			LastM3WSHtmlPageChanged,
			DefaultArraySizeChanged,
			TimeoutChanged,
			SqlServerDDIChanged,
			DefaultArraySizeByMethodChanged,
			ConfigSaved
		}
	}
}
