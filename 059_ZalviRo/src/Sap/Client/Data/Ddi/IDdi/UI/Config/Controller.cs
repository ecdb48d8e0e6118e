/*
 * Passes each edit from the configuration editor on to an IModel, one setter per setting, and
 * keeps no state of its own beyond that model. Every method returns null. Some text setters trim
 * their input before storing it. SetShowCubes and SetGlobalArea keep a boolean property and its
 * Options flag in step, and SaveConfig asks the model to write itself.
 */
namespace ZalviRo.Sap.Client.Data.Ddi.IDdi.UI.Config {
	using System.Collections.Generic;
	using ZalviRo.Data.Ddi.IDdi;
	using ZalviRo.Sap.Client.Data.Catalog;

	public class Controller : IController {
		private IModel model;

		public Controller(IModel model) {
			this.model = model;
		}

		#region IController Members

		public object SetUseSapGuiConfig(bool b) {
			model.UseSapGuiConfig = b;
			return null;
		}

		public object SetSapGuiConfig(string s) {
			model.SapGuiConfig = s;
			return null;
		}

		public object SetSapLogonIniPath(string s) {
			model.SapLogonIniPath = s;
			return null;
		}

		public object SetMessageServer(string s) {
			model.MessageServer = s;
			return null;
		}

		public object SetLogonGroup(string s) {
			model.LogonGroup = s;
			return null;
		}

		public object SetSid(string s) {
			model.Sid = s;
			return null;
		}

		public object SetHost(string host) {
			// Host, Language, Mandt and SqlServerDDI are trimmed, so a null argument throws
			// NullReferenceException here. The other text setters store the value unchanged.
			model.Host = host.Trim();
			return null;
		}

		public object SetLanguage(string language) {
			model.Language = language.Trim();
			return null;
		}

		public object SetMandt(string mandt) {
			model.Mandt = mandt.Trim();
			return null;
		}

		public object SetSystemNumber(int systemNumber) {
			model.SystemNumber = systemNumber;
			return null;
		}
		public object SetUseLoadBalancing(bool useLoadBalancing) {
			model.UseLoadBalancing = useLoadBalancing;
			return null;
		}

		#region options
		public object SetShowCubes(bool b) {
			model.ShowCubes = b;
			// The boolean is stored first and the flag second, so listeners on the model see
			// ShowCubesChanged and then OptionsChanged. True ORs the bit in; false clears only
			// that bit with AND NOT and leaves the other flags as they were.
			if(b) {
				model.Options |= OptionsEnum.ShowCubes;
			} else {
				model.Options &= ~OptionsEnum.ShowCubes;
			}
			return null;
		}
		#pragma warning disable 618
		public object SetGlobalArea(bool b) {
			model.GlobalArea = b;
			if(b) {
				model.Options |= OptionsEnum.GlobalArea;
			} else {
				model.Options &= ~OptionsEnum.GlobalArea;
			}
			return null;
		}
		#pragma warning restore 618
		#endregion

		public object SetRfcList(IList<string> lst) {
			// copy into a List to be sure that it is a List
			var lstNew = new List<string>();
			// The model receives a list owned by this call, so later edits to the caller's list do
			// not reach it. A null lst throws ArgumentNullException from AddRange.
			lstNew.AddRange(lst);
			model.RfcList = lstNew;
			return null;
		}

		public object SetOptions(OptionsEnum options) {
			// Replaces every flag at once and does not touch the ShowCubes or GlobalArea
			// properties.
			model.Options = options;
			return null;
		}

		public object SetSqlServerDDI(string sqlServerDDI) {
			model.SqlServerDDI = sqlServerDDI.Trim();
			return null;
		}

		public object SaveConfig() {
			model.SaveConfig();
			return null;
		}

		#endregion
	}

}
