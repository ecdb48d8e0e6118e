/*
 * Writable view of the connection configuration. Each IModelRO property is redeclared with new to
 * add a setter, so a holder of IModel can change values that IModelRO consumers only read.
 */
using ZalviRo.Sap.Client.Data;
using ZalviRo.Sap.Client.Data.Catalog;
using System;
using System.Collections.Generic;

namespace ZalviRo.Sap.Client.Data.Ddi.IDdi.UI.Config
{
	public interface IModel : IModelRO, ICloneable
	{
		/// <summary>
		/// Because these members hide the IModelRO ones, an implementation can back both with one
		/// property or implement them separately.
		/// </summary>
		new bool UseSapGuiConfig { get; set; }
		new string SapGuiConfig { get; set; }
		new string SapLogonIniPath { get; set; }
		new string Host { get; set; }
		new int SystemNumber { get; set; }
		new string MessageServer { get; set; }
		new string LogonGroup { get; set; }
		new string Sid { get; set; }
		new string Mandt { get; set; }
		new string Language { get; set; }
		new bool UseLoadBalancing { get; set; }
		new bool ShowCubes { get; set; }
		new bool GlobalArea { get; set; }
		/// <summary>
		/// Replaces the whole list reference rather than adding items.
		/// </summary>
		new IList<string> RfcList { get; set; }
		new OptionsEnum Options { get; set; }
		new string SqlServerDDI { get; set; }
	}
}
