/*
 * Declares one setter per connection setting, such as host, system number, message server, logon
 * group, client, language, load balancing, RFC list and options, plus SaveConfig. Every member
 * returns object, so callers get an untyped result.
 */
using ZalviRo.Sap.Client.Data;
using ZalviRo.Sap.Client.Data.Catalog;
using System.Collections.Generic;

namespace ZalviRo.Sap.Client.Data.Ddi.IDdi.UI.Config
{
	interface IController
	{
		object SetUseSapGuiConfig(bool b);
		object SetSapGuiConfig(string s);
		object SetSapLogonIniPath(string s);
		object SetHost(string host);
		/// <summary>
		/// Takes an int, matching IModelRO.SystemNumber, while the other identifiers are strings.
		/// </summary>
		object SetSystemNumber(int systemNumber);
		object SetMessageServer(string s);
		object SetLogonGroup(string s);
		object SetSid(string s);
		object SetMandt(string mandt);
		object SetLanguage(string language);
		object SetUseLoadBalancing(bool useLoadBalancing);
		object SetShowCubes(bool b);
		object SetGlobalArea(bool b);
		object SetRfcList(IList<string> lst);
		object SetOptions(OptionsEnum options);
		object SetSqlServerDDI(string sqlServerDDI);
		object SaveConfig();
	}
}
