using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using ZalviRo.Driver.WCF.Secure;

namespace ZalviRo.Driver.WCF
{
    /// <summary>
    /// The IUsers reads that no other piece of the service holds: the users of a company, one user,
    /// whether a user is an administrator, users lacking a data-source login, and the user
    /// descriptions with their groups.
    /// </summary>
    public partial class UserManagementService
    {
        private static ZalviRoUser_wcf GetZalviRoUser(string company, Users userObj)
        {
            return new ZalviRoUser_wcf
            {
                UserName = userObj.User_ID,
                UserCompany = company,
                UserLastName = userObj.Last_Name,
                UserPwd = userObj.Password,
                IsActive = userObj.Actived.GetValueOrDefault(),
                IsCal = (userObj.dwReserved1.GetValueOrDefault() & ZALVIRO_USER_CAL) == ZALVIRO_USER_CAL,
                IsWebBuilderUser = (userObj.dwReserved1.GetValueOrDefault() & ZALVIRO_WEBBUILDER_USER) == ZALVIRO_WEBBUILDER_USER
            };
        }

        public ZalviRoUser_wcf[] GetUsers(string company)
        {
            Init();

            try
            {
                using (CnDBAIEntities dbCntx = new CnDBAIEntities())
                {
                    int iCompanyid = GetCompanyID(dbCntx, company);

                    return dbCntx.Users
                                 .Where(data => data.CompanyID == iCompanyid)
                                 .OrderBy(data => data.User_ID)
                                 .ToList()
                                 .Select(data => GetZalviRoUser(company, data))
                                 .ToArray();
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        public ZalviRoUser_wcf GetUser(string company, string user)
        {
            Init();

            try
            {
                using (CnDBAIEntities dbCntx = new CnDBAIEntities())
                {
                    int iCompanyid = GetCompanyID(dbCntx, company);

                    Users userObj = dbCntx.Users
                                     .Where(data => data.CompanyID == iCompanyid && data.User_ID == user)
                                     .FirstOrDefault();
                    if (userObj == null)
                    {
                        throw new FaultException("This user doesn't exist!", new FaultCode("UserDoesNotExist"));
                    }

                    return GetZalviRoUser(company, userObj);
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// A user is an administrator when one of the active groups he belongs to is a
        /// supervisor group.
        /// </summary>
        public bool IsUserAdmin(string company, string user)
        {
            Init();

            try
            {
                using (CnDBAIEntities dbCntx = new CnDBAIEntities())
                {
                    int iCompanyid = GetCompanyID(dbCntx, company);

                    return dbCntx.User_Domain_Links
                                 .Join(dbCntx.User_Domains,
                                       lnk => new { lnk.CompanyID, lnk.User_Domain },
                                       grp => new { grp.CompanyID, grp.User_Domain },
                                       (lnk, grp) => new { lnk, grp })
                                 .Any(data => data.lnk.CompanyID == iCompanyid && data.lnk.User_ID == user
                                              && data.grp.Supervisor == true && data.grp.Actived != false);
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Users that reach a data source (through the DDI paths of their groups) which asks a
        /// login of each user (not one shared ID/password) and that have no login stored for it.
        /// </summary>
        public string[] GetUsersWithNoPassForReachableDataSource(string company)
        {
            Init();

            try
            {
                using (CnDBAIEntities dbCntx = new CnDBAIEntities())
                {
                    int iCompanyid = GetCompanyID(dbCntx, company);

                    var perUserDDIs = dbCntx.User_Domain_Links
                                            .Where(lnk => lnk.CompanyID == iCompanyid)
                                            .Join(dbCntx.Data_Domain_Paths.Where(path => path.CompanyID == iCompanyid),
                                                  lnk => lnk.User_Domain, path => path.User_Domain,
                                                  (lnk, path) => new { lnk.User_ID, path.Alias_DDI })
                                            .Join(dbCntx.DDI.Where(ddi => ddi.CompanyID == iCompanyid && ddi.UseUniqueIDPwd != true),
                                                  data => data.Alias_DDI, ddi => ddi.Alias_DDI,
                                                  (data, ddi) => data)
                                            .Distinct()
                                            .ToList();

                    var logins = dbCntx.Passwords
                                       .Where(pwd => pwd.CompanyID == iCompanyid)
                                       .Select(pwd => new { pwd.User_ID, pwd.Alias_DDI })
                                       .ToList();

                    return perUserDDIs.Where(data => !logins.Any(pwd => string.Equals(pwd.User_ID, data.User_ID, StringComparison.CurrentCultureIgnoreCase)
                                                                        && string.Equals(pwd.Alias_DDI, data.Alias_DDI, StringComparison.CurrentCultureIgnoreCase)))
                                      .Select(data => data.User_ID)
                                      .Distinct(StringComparer.CurrentCultureIgnoreCase)
                                      .OrderBy(user => user)
                                      .ToArray();
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        public List<ZalviRoUserExt> GetUsersDescriptions(string company)
        {
            Init();

            try
            {
                using (CnDBAIEntities dbCntx = new CnDBAIEntities())
                {
                    int iCompanyid = GetCompanyID(dbCntx, company);

                    var links = dbCntx.User_Domain_Links
                                      .Where(data => data.CompanyID == iCompanyid)
                                      .OrderBy(data => data.User_Domain)
                                      .ToList();

                    return dbCntx.Users
                                 .Where(data => data.CompanyID == iCompanyid)
                                 .OrderBy(data => data.User_ID)
                                 .ToList()
                                 .Select(data =>
                                 {
                                     var user = GetZalviRoUser(company, data);
                                     return new ZalviRoUserExt
                                     {
                                         UserID = user.UserName,
                                         UserName = user.UserLastName,
                                         UserPwd = user.UserPwd,
                                         IsActive = user.IsActive,
                                         IsCal = user.IsCal,
                                         IsWebBuilderUser = user.IsWebBuilderUser,
                                         Groups = links.Where(lnk => lnk.User_ID == data.User_ID).Select(lnk => lnk.User_Domain).ToList()
                                     };
                                 })
                                 .ToList();
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }
    }
}
