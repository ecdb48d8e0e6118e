/*
 * Exports one whole security table, picked by a _DBSecureTable value, as CSV text returned to the
 * caller. GetCSVTableContent opens a database context, projects each row of the chosen entity set
 * into an anonymous object, and has CsvHelper write those objects into a MemoryStream. It then
 * reads the stream back as a string. No case filters rows, so each export covers every company in
 * the table.
 */
namespace ZalviRo.Driver.WCF
{
	using ZalviRo.Driver.WCF.Secure;
	using ZalviRo.Driver.WCF.OAuth2;
	using System;
	using System.Linq;
	using System.Data.Entity;
	using ZalviRo.Security;
	using System.ServiceModel;
	using ZalviRo.OAuth2;
using CsvHelper;
using System.Data.Entity.Validation;
using ZalviRo.OAuth2.Common;
using System.IO;
using System.Linq.Expressions;

	public partial class UserManagementService : IZalviRoLogManager, ILastExports, IOAuth2Module, IFileManager, MenuBuilder.IMenuBuilderManager, IHomePage, IRSSFeeds, ISecure, IRights, IDDIs, IMenus, IProperties, ICompanies, IGroups, IUsers, IUsersGroups
	{
		/// <summary>
		/// Returns the CSV for the requested table: a header row of the projected property names,
		/// then one line per row. If no case matches tableType, nothing is written and an empty
		/// string comes back.
		/// </summary>
		public string GetCSVTableContent(_DBSecureTable tableType)
		{
			// Init runs before the database context is created, so whatever it prepares is in
			// place for the query below.
			this.Init();
			// Stays empty unless the reading step at the end of the inner using block runs.
			string csvResult = string.Empty;
			// The context must stay open until WriteRecords has finished, because the queries
			// built in each case only run when CsvHelper enumerates them.
			using (var dbUserMgtContext = new CnDBAIEntities())
			{
				// The writer and the reader share one MemoryStream. Text written through
				// streamWriter is read back by streamReader after the stream is rewound.
				using (MemoryStream memoryStream = new MemoryStream())
				using (var streamReader = new StreamReader(memoryStream))
				using (var streamWriter = new StreamWriter(memoryStream))
				using (var csvWriter = new CsvWriter(streamWriter))
				{
					// There is no default branch. An unknown enum value leaves the stream empty,
					// and the method still returns normally.
					switch (tableType)
					{
						case _DBSecureTable.DataDomainPath:
							// Projecting to an anonymous type makes Entity Framework select only
							// these columns. It also fixes the CSV header names and their order to
							// the property names, for example CompanyID first and szReserved2
							// last.
							var dataDomainPaths = dbUserMgtContext.Data_Domain_Paths.Select(data => new
							{
								CompanyID = data.CompanyID,
								User_Domain = data.User_Domain,
								Alias_DDI = data.Alias_DDI,
								Path_DDI = data.Path_DDI,
								Remarks = data.Remarks,
								dwReserved1 = data.dwReserved1,
								dwReserved2 = data.dwReserved2,
								szReserved1 = data.szReserved1,
								szReserved2 = data.szReserved2
							});

							// Enumerating the query here sends it to the database, then writes the
							// header and one record per row.
							csvWriter.WriteRecords(dataDomainPaths);
							break;
						case _DBSecureTable.DDI:
							var ddis = dbUserMgtContext.DDI.Select(data => new
							{
								Alias_DDI = data.Alias_DDI,
								CompanyID = data.CompanyID,
								AllowDA = data.AllowDA,
								Locked = data.Locked,
								NbMaxSilmultaneousUser = data.NbMaxSilmultaneousUser,
								UseUniqueIDPwd = data.UseUniqueIDPwd,
								UserID = data.UserID,
								Pwd = data.Pwd,
								AlwaysUseDDP = data.AlwaysUseDDP,
								dwReserved1 = data.dwReserved1,
								dwReserved2 = data.dwReserved2,
								szReserved1 = data.szReserved1,
								szReserved2 = data.szReserved2,
								ddiid = data.ddiid,
								SecuredConfiguration = data.SecuredConfiguration,
								RunInServerProcess = data.RunInServerProcess,
								UseWindowsProcess = data.UseWindowsProcess
							});

							csvWriter.WriteRecords(ddis);
							break;
						case _DBSecureTable.Passwords:
							// AsEnumerable loads whole Password entities into memory before
							// projecting. The Select needs this because it calls GetPassword, a
							// method LINQ to Entities cannot translate into SQL.
							var passwords = dbUserMgtContext.Passwords.AsEnumerable().Select(data => new
							{
								CompanyID = data.CompanyID,
								User_ID = data.User_ID,
								Alias_DDI = data.Alias_DDI,
								Login = data.Login,
								Password = data.GetPassword(),
								dwReserved1 = data.dwReserved1,
								dwReserved2 = data.dwReserved2,
								szReserved1 = data.szReserved1,
								szReserved2 = data.szReserved2
							});

							csvWriter.WriteRecords(passwords);
							break;
						case _DBSecureTable.UserDomainLinks:
							var userDomainLinks = dbUserMgtContext.User_Domain_Links.Select(data => new
							{
								CompanyID = data.CompanyID,
								User_Domain = data.User_Domain,
								User_ID = data.User_ID,
								dwReserved1 = data.dwReserved1,
								dwReserved2 = data.dwReserved2,
								szReserved1 = data.szReserved1,
								szReserved2 = data.szReserved2
							});
							csvWriter.WriteRecords(userDomainLinks);
							break;
						case _DBSecureTable.UserDomains:
							var userDomains = dbUserMgtContext.User_Domains.Select(data => new
							{
								CompanyID = data.CompanyID,
								User_Domain = data.User_Domain,
								Description = data.Description,
								Supervisor = data.Supervisor,
								Actived = data.Actived,
								dwReserved1 = data.dwReserved1,
								dwReserved2 = data.dwReserved2,
								szReserved1 = data.szReserved1,
								szReserved2 = data.szReserved2
							});
							csvWriter.WriteRecords(userDomains);
							break;
						case _DBSecureTable.Users:
							// Password is taken here as the stored column value, unlike the
							// Passwords case, which calls GetPassword on each loaded entity.
							var users = dbUserMgtContext.Users.Select(data => new
							{
								CompanyID = data.CompanyID,
								User_ID = data.User_ID,
								Last_Name = data.Last_Name,
								Password = data.Password,
								Actived = data.Actived,
								dwReserved1 = data.dwReserved1,
								dwReserved2 = data.dwReserved2,
								szReserved1 = data.szReserved1,
								szReserved2 = data.szReserved2
							});
							csvWriter.WriteRecords(users);
							break;
						case _DBSecureTable.Menus:
							var menus = dbUserMgtContext.Menus.Select(data => new
							{
								CompanyID = data.CompanyID,
								MenuID = data.MenuID,
								MenuPath = data.MenuPath,
								Description = data.Description,
								Type = data.Type,
								dwReserved1 = data.dwReserved1,
								dwReserved2 = data.dwReserved2,
								szReserved1 = data.szReserved1,
								szReserved2 = data.szReserved2
							});
							csvWriter.WriteRecords(menus);
							break;
						case _DBSecureTable.MenuLinks:
							var menuLinks = dbUserMgtContext.Menu_Links.Select(data => new
							{
								CompanyID = data.CompanyID,
								User_Domain = data.User_Domain,
								MenuID = data.MenuID,
								dwReserved1 = data.dwReserved1,
								dwReserved2 = data.dwReserved2,
								szReserved1 = data.szReserved1,
								szReserved2 = data.szReserved2
							});

							csvWriter.WriteRecords(menuLinks);
							break;
						case _DBSecureTable.ModelParam:
							// N_ is kept as the first column here and in the two value tables
							// below, so the rows of those three exports keep the same N_ value
							// next to CompanyID.
							var modelParams = dbUserMgtContext.ModParam.Select(data => new
							{
								N_ = data.N_,
								CompanyID = data.CompanyID,
								Model = data.Model,
								ParamName = data.ParamName,
								Description = data.Description
							});
							csvWriter.WriteRecords(modelParams);
							break;
						case _DBSecureTable.ModelParamUserValues:
							var modelParamUserValues = dbUserMgtContext.ModParamUserValue.Select(data => new
							{
								N_ = data.N_,
								CompanyID = data.CompanyID,
								User_ID = data.User_ID,
								Value = data.Value
							});
							csvWriter.WriteRecords(modelParamUserValues);
							break;
						case _DBSecureTable.ModelParamGroupValues:
							var modelParamValues = dbUserMgtContext.ModParamValue.Select(data => new
							{
								N_ = data.N_,
								CompanyID = data.CompanyID,
								User_Domain = data.User_Domain,
								Value = data.Value
							});
							csvWriter.WriteRecords(modelParamValues);
							break;
						case _DBSecureTable.Rights:
							// This projection has no CompanyID, so the Rights export is a single
							// list not split by company. The user and group right exports below do
							// carry CompanyID.
							var rights = dbUserMgtContext.Rights.Select(data => new
							{
								RightID = data.RightID,
								RightName = data.RightName,
								Description = data.Description,
								ResourcesType = data.ResourcesType
							});
							csvWriter.WriteRecords(rights);
							break;
						case _DBSecureTable.RightUserValues:
							var userRights = dbUserMgtContext.UserRights.Select(data => new
							{
								RightID = data.RightID,
								CompanyID = data.CompanyID,
								UserID = data.UserID,
								Action = data.Action,
								Resources = data.Resources,
							});
							csvWriter.WriteRecords(userRights);
							break;
						case _DBSecureTable.RightGroupValues:
							var domainRights = dbUserMgtContext.UserDomainRights.Select(data => new
							{
								RightID = data.RightID,
								CompanyID = data.CompanyID,
								UserDomain = data.UserDomain,
								Action = data.Action,
								Resources = data.Resources,
							});
							csvWriter.WriteRecords(domainRights);
							break;
					}//switch type

					// StreamWriter buffers text. Flushing pushes everything written so far into
					// the MemoryStream, so the read that follows does not miss a tail that is
					// still in the buffer.
					streamWriter.Flush();
					// After writing, the stream position is at the end. Without this rewind,
					// ReadToEnd would start there and return an empty string.
					memoryStream.Position = 0;
					// Reads the whole CSV at once. The text is stored before the using blocks
					// dispose the reader, the writers and the stream.
					csvResult = streamReader.ReadToEnd();
				}//using

			}//using db context
			// The result is a plain string, so the caller gets nothing that still depends on the
			// disposed streams or the closed context.
			return csvResult;
		}//GetCSVTableContent
	}
}
