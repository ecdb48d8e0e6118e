/*
 * Declares the COM contract for menu building. It loads and saves web menus at a file path, lists
 * export output formats and MIME types, and lists the names of queries, reports and cubes found in
 * a WFV file given by its path.
 */
namespace ZalviRo.Driver.Interop
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using System.ServiceModel;
	using drv = ZalviRo.Driver.WCF;
	using ZalviRo.Driver.WCF;
	using ZalviRo.Driver.WCF.MenuBuilder;

	[ComVisible(true), Guid("668354CA-64BA-4DF9-905A-E6FF812DB5D5")]
	public interface IMenuBuilderManagement
	{
		[ComVisible(true)]
		void InitMigrationSettings(string _oldCustomIcoPath, string _customIcoPath);
		[ComVisible(true)]
		ZalviRo.Driver.WCF.MenuBuilder.ZalviRoMenu LoadWebMenu(string path);
		[ComVisible(true)]
		void SaveWebMenu(ZalviRo.Driver.WCF.MenuBuilder.ZalviRoMenu zalviroMenu, string filepath);
		[ComVisible(true)]
		ZalviRo.Driver.WCF.MenuBuilder.ZalviRoOutputFormat[] GetExportOutputFormats();
		[ComVisible(true)]
		string[] GetQueriesNames(string wfvFilePath);
		[ComVisible(true)]
		string[] GetReportsNames(string wfvFilePath);
		[ComVisible(true)]
		string[] GetCubesNames(string wfvFilePath);
		[ComVisible(true)]
		Dictionary<string, string[]> GetAllMimeTypes();
	}
}
