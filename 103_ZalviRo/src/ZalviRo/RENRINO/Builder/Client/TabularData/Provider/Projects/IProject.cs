/*
 * Disposable project surface that pairs d7vnrtEXLib collection, export, print and login members
 * with GetQuery, which returns a disposable IQuery by name. RowsProvider opens a project through
 * IProjectProvider inside a using block and calls only GetQuery on it. It keeps the returned query
 * after the project itself is disposed.
 */
using System;
using System.Data.Common;
using d7vnrtEXLib;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Projects
{
	public interface IProject : IDisposable
	{
		void Close();
		ZalviRoCubeItemsXO Cubes { get; }
		void Export(object pProjectItem, object pExportInfos);
		ZalviRoExportHtmlInfosXO ExportHtmlInfos { get; }
		ZalviRoExportOutputInfosXO ExportOutputInfos { get; }
		ZalviRoMetaDataXO GetMetaData();
		object GetSetOption(tagZalviRoProjectGetSetOptions option, object infoData, object extra);
		string Name { get; }
		string NameOut { get; }
		void Open(string pszFileName);
		void Open2(object Variant);
		ZalviRoParametersXO Parameters { get; }
		ZalviRoPivotItemsXO Pivots { get; }
		ZalviRoPrintInfosXO PrintInfos { get; }
		ZalviRoQueryItemsXO Queries { get; }
		ZalviRoReportItemsXO Reports { get; }
		string RunCommand(string pszAlias, string pszCommand);
		void SaveAs(string FileName);
		void SetLogin(string pszAlias, string pszUserId, string pszPswd);
		void SetLoginEx(string pszAlias, string pszUserId, string pszPswd, string pszNTUserId);
		void d7Print(object pProjectItem, ZalviRoPrintInfosXO pPrintInfos);
		DateTime LastModificationTimeUTC { get; }
		bool WasModifiedSinceLoaded();
		IQuery GetQuery(string queryName);
	}
}
