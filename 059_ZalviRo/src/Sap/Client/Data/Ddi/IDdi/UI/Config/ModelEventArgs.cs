/*
 * Tells a ModelEventsHandler which setting of the Model changed, or that the configuration was
 * saved. The parameterless constructor leaves EventType at Zero.
 */
namespace ZalviRo.Sap.Client.Data.Ddi.IDdi.UI.Config {

	public class ModelEventArgs {

		public ModelEventArgs() {
		}

		public ModelEventArgs(EventTypeEnum eventType) {
			EventType = eventType;
		}

		// -----------------------------------------------------------

		public enum EventTypeEnum {
			Zero = 0,

			UseSapGuiConfigChanged,
			SapGuiConfigChanged,
			SapLogonIniPathChanged,
			HostChanged,
			SystemNumberChanged,
			MessageServerChanged,
			LogonGroupChanged,
			SidChanged,
			MandtChanged,
			UseLoadBalancingChanged,
			LanguageChanged,
			SqlServerDDIChanged,
			ShowCubesChanged,
#pragma warning disable 618
			GlobalAreaChanged,
#pragma warning restore 618
			RfcListChanged,
			OptionsChanged,

			/// <summary>
			/// ConfigSaved is pinned at 10000, away from the property-change values. Those count up
			/// from 1 in declaration order, so UseSapGuiConfigChanged is 1 and OptionsChanged is
			/// 16. Inserting a member earlier in the list shifts all the numbers after it.
			/// </summary>
			ConfigSaved = 1000 * 10
		}

		public EventTypeEnum EventType {
			get;
			set;
		}
	}

}
