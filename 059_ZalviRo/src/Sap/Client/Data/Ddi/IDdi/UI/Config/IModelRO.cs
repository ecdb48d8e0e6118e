/*
 * Read-only view of a named connection configuration. It exposes logon and server settings, the
 * RFC list and options, a settable event handler and a SaveConfig action.
 */
using ZalviRo.Sap.Client.Data.Catalog;
using System;
using System.Collections.Generic;

namespace ZalviRo.Sap.Client.Data.Ddi.IDdi.UI.Config
{
	public interface IModelRO : ICloneable
	{
		string ConfigurationName { get; }
		/// <summary>
		/// This is the only settable member here, so read-only consumers can still attach a handler
		/// for model events.
		/// </summary>
		ModelEventsHandlerDelegate ModelEventsHandler { get; set; }
		bool UseSapGuiConfig { get; }
		string SapGuiConfig { get; }
		string SapLogonIniPath { get; }
		string Host { get; }
		int SystemNumber { get; }
		string MessageServer { get; }
		string LogonGroup { get; }
		string Sid { get; }
		string Mandt { get; }
		string Language { get; }
		bool UseLoadBalancing { get; }
		bool ShowCubes { get; }
		bool GlobalArea { get; }
		IList<string> RfcList { get; }
		OptionsEnum Options { get; }
		string SqlServerDDI { get; }
		/// <summary>
		/// Declared here so that even a read-only holder can persist the current values.
		/// </summary>
		void SaveConfig();
	}
}
