/*
 * Manages right definitions and their per-user assignments through Entity Framework contexts,
 * exposed as WCF service operations on this partial class. Private helpers look up Rights rows by
 * name or ID. Each public operation calls Init, opens its own context, turns the company name into
 * a CompanyID, and then reads or changes UserRights rows keyed by company, user and right ID. When
 * bTraceLEO is set, most write operations send a LEO secure event describing the change and a LEO
 * secure error if it fails. Failures are rethrown as FaultException with a message built by
 * GetInnerExceptionsMessage.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ServiceModel;
using System.Linq;
using System.IO;
using System.ServiceModel.Channels;
using ZalviRo.LEO;
using ZalviRo.Driver.WCF.Secure;
using System.Data.Entity;

namespace ZalviRo.Driver.WCF
{
    public partial class UserManagementService : IZalviRoLogManager, ZalviRo.Driver.WCF.Secure.ILastExports, ZalviRo.Driver.WCF.OAuth2.IOAuth2Module, IFileManager, ZalviRo.Driver.WCF.MenuBuilder.IMenuBuilderManager, ZalviRo.Driver.WCF.Secure.IHomePage, ZalviRo.Driver.WCF.Secure.IRSSFeeds, ZalviRo.Driver.WCF.Secure.ISecure, ZalviRo.Driver.WCF.Secure.IRights, ZalviRo.Driver.WCF.Secure.IDDIs, ZalviRo.Driver.WCF.Secure.IMenus, ZalviRo.Driver.WCF.Secure.IProperties, ZalviRo.Driver.WCF.Secure.ICompanies, ZalviRo.Driver.WCF.Secure.IGroups, ZalviRo.Driver.WCF.Secure.IUsers, ZalviRo.Driver.WCF.Secure.IUsersGroups
    {
        #region Rights

        /// <summary>
        /// Returns the first Rights row whose RightName matches, or null when none does; it never
        /// throws for a missing name, so callers must handle null themselves.
        /// </summary>
        private Rights GetRightData(CnDBAIEntities context, string rightName)
        {
            return (context.Rights.Where (data => data.RightName == rightName)).FirstOrDefault();
        }

        /// <summary>
        /// Same lookup keyed by RightID, returning null when no row matches; RightIDExists turns
        /// that null into false.
        /// </summary>
        private Rights GetRightData(CnDBAIEntities context, int rightID)
        {
            return (context.Rights.Where (data => data.RightID == rightID)).FirstOrDefault();
        }

        /// <summary>
        /// Returns the ID of the right with this name, creating the row if it is missing. With
        /// bFailIfExists false it is a get-or-create; with true, an existing name is an error. The
        /// company argument plays no part in the lookup or the new row, so right definitions are
        /// shared across companies.
        /// </summary>
        private int GetCreateRight (CnDBAIEntities context, string company, string rightName, string rightDesc, string rightResType, bool bFailIfExists)
        {
            Rights right;

            // Rights are matched by name only, so a second right with the same name is never
            // created through this path.
            right = (context.Rights.Where(data => data.RightName == rightName)).FirstOrDefault();
            if (right != null)
            {
                // AddNewRight passes true, so a duplicate name stops before any insert; its catch
                // block rewraps this fault, so the RightAlreadyExists code does not reach the
                // caller.
                if (bFailIfExists)
                {
					throw new FaultException ("This right already exists!", new FaultCode("RightAlreadyExists"));
                }
                return right.RightID;
            }

            // Only name, description and resource-type string are set; RightID is left for the
            // database to assign.
            right = new Rights();
            right.RightName = rightName;
            right.Description = rightDesc;
            right.ResourcesType = rightResType;
            // Add returns the entity it tracks, so the same object receives the generated key
            // after saving.
            right = context.Rights.Add(right);

            // RightID comes from the table's identity column (RestoreRight switches
            // IDENTITY_INSERT for it), so it is only valid after SaveChanges has inserted the row.
            context.SaveChanges();
            return right.RightID;
        }

        /// <summary>
        /// Unlike GetRightData, this throws a FaultException naming the missing right. Name-based
        /// operations call it before touching UserRights, so an unknown name aborts them before any
        /// change is made.
        /// </summary>
        private int GetRightID(CnDBAIEntities context, string rightName)
        {
            Rights right;

            right = (context.Rights.Where(data => data.RightName == rightName)).FirstOrDefault();
            if (right == null)
            {
                throw new FaultException("Right not found! (" + rightName + ")");
            }
            return right.RightID;
        }

        /// <summary>
        /// Reverse lookup from ID to name, throwing when the ID is unknown; SetUserRightByID uses
        /// it only to build the LEO trace text.
        /// </summary>
        private string GetRightName(CnDBAIEntities context, int rightID)
        {
            Rights right;
            right = (context.Rights.Where(data => data.RightID == rightID)).FirstOrDefault();
            if (right == null)
            {
                throw new FaultException("Right ID not found! (" + rightID.ToString() + ")");
            }
            return right.RightName;
        }

        /// <summary>
        /// Lists every right definition. The company argument is ignored and the query has no
        /// filter, so all Rights rows are returned.
        /// </summary>
        public ZalviRo.Driver.WCF.Secure.ZalviRoRightInfos_wcf[] GetAllRights(string company)
        {
            // Init runs outside the try, so an exception it raises is not wrapped by the catch
            // below.
            Init();
            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    var q = from data in db.Rights
                            select data;
                    List<ZalviRoRightInfos_wcf> ret = new List<ZalviRoRightInfos_wcf>();
                    foreach (Rights rightData in q)
                    {
                        ZalviRoRightInfos_wcf info = new ZalviRoRightInfos_wcf();

                        info.RightID = rightData.RightID;
                        info.RightName = rightData.RightName;
                        info.Description = rightData.Description;
                        info.ResourcesTypeStr = rightData.ResourcesType;
                        // ResourcesType is stored as one string wrapped in a leading and trailing
                        // character. Substring drops those two, then the text is split on commas
                        // and each piece is trimmed. Example: "(A, B)" gives "A, B", then ["A", "
                        // B"], then ["A", "B"]. A stored value shorter than two characters makes
                        // Substring throw, and the catch turns that into a fault.
                        info.ResourcesType = rightData.ResourcesType.
                            Substring(1, rightData.ResourcesType.Length - 2).Split(',').Select(x => x.Trim()).ToArray();
                        ret.Add(info);
                    }
                    return ret.ToArray();
                }
            }
            catch (Exception e)
            {
                // Any exception is reported with the current method and type names passed to
                // GetInnerExceptionsMessage, so the fault message identifies which operation
                // failed.
                throw new FaultException(GetInnerExceptionsMessage(e,
                             System.Reflection.MethodBase.GetCurrentMethod().Name,
                             System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Returns one right definition looked up by name. GetRightData yields null for an unknown
        /// name; the dereference below then throws, and the catch reports it as a fault instead of
        /// returning null.
        /// </summary>
        public ZalviRo.Driver.WCF.Secure.ZalviRoRightInfos_wcf GetRightInfos(string company, string rightName)
        {
            Init();
            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    Rights rightData;

                    rightData = GetRightData(db, rightName);
                    return (new ZalviRoRightInfos_wcf
                    {
                        RightID = rightData.RightID,
                        RightName = rightData.RightName,
                        Description = rightData.Description,
                        ResourcesTypeStr = rightData.ResourcesType,
                        ResourcesType = rightData.ResourcesType.
                            Substring(1, rightData.ResourcesType.Length - 2).Split(',')
                    });
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e,
                                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                                        System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Reports whether a right with this ID exists; a missing ID returns false rather than
        /// faulting.
        /// </summary>
        public bool RightIDExists(string company, int rightID)
        {
            Init();
            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    return GetRightData(db, rightID) != null;
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e,
                                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                                        System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// ID-based twin of GetRightInfos, with the same untrimmed resource-type split and the same
        /// fault on an unknown ID.
        /// </summary>
        public ZalviRo.Driver.WCF.Secure.ZalviRoRightInfos_wcf GetRightInfosByID(string company, int rightID)
        {
            Init();
            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    Rights rightData;

                    rightData = GetRightData(db, rightID);
                    return (new ZalviRoRightInfos_wcf
                    {
                        RightID = rightData.RightID,
                        RightName = rightData.RightName,
                        Description = rightData.Description,
                        ResourcesTypeStr = rightData.ResourcesType,
                        ResourcesType = rightData.ResourcesType.
                            Substring(1, rightData.ResourcesType.Length - 2).Split(',')
                    });
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e,
                                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                                        System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

         /// <summary>
         /// Creates a new right definition and fails if the name is already taken.
         /// </summary>
         public void AddNewRight(string company, string rightName, string description, string resType)
        { 
            Init();
            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    // The Create event is sent before the insert is tried, so a failed creation
                    // produces both this event and the error event from the catch block.
                    if (bTraceLEO)
                    {
                        SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Create, SecureLeoXmlEvent.SecureItemType.Right,
                                   rightName, "Right/Create/" + rightName);
                    }
                    // bFailIfExists is true so an existing name raises a fault; the returned ID is
                    // not used.
                    GetCreateRight (db, company, rightName, description, resType, true);
                }
            }
            catch (Exception e)
            {
                string errMsg = GetInnerExceptionsMessage (e,
                                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                                        System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

                // The error event reuses the same "Right/Create/<name>" path as the success event
                // so the two can be matched.
                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Create, SecureLeoXmlEvent.SecureItemType.Right,
                                   rightName, errMsg, "Right/Create/" + rightName);
                }
                throw new FaultException(errMsg);
            }
        }

        /// <summary>
        /// Re-inserts a right definition with a caller-chosen RightID instead of a generated one.
        /// It uses a separate context and entity type that map to the same [dbo].[Rights] table,
        /// and it sends no LEO events.
        /// </summary>
        public void RestoreRight(string company, int rightID,
            string rightName, string rightDesc, string rightResType)
        {
            Init();
            // CnDBAIEntitiesInsertIdentity and RightII are used so that RightID can be written
            // explicitly on insert, which the normal context leaves to the database.
            using (CnDBAIEntitiesInsertIdentity db = new CnDBAIEntitiesInsertIdentity())
            {
                // Database.BeginTransaction keeps one connection open, so the SET command, the
                // insert and the second SET all run on the same SQL Server session, which
                // IDENTITY_INSERT requires.
                using (var dbTransaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        // Without IDENTITY_INSERT ON, SQL Server rejects an explicit value for the
                        // identity column. A RightID that is already used makes the insert fail
                        // and sends control to the rollback.
                        db.Database.ExecuteSqlCommand("SET IDENTITY_INSERT [dbo].[Rights] ON");
                        RightII rightData = new RightII();
                        rightData.RightID = rightID;
                        rightData.RightName = rightName;
                        rightData.Description = rightDesc;
                        rightData.ResourcesType = rightResType;
                        rightData = db.RightIIs.Add(rightData);
                        db.SaveChanges();
                        // The setting is turned off again before commit because SQL Server allows
                        // it on only one table per session.
                        db.Database.ExecuteSqlCommand("SET IDENTITY_INSERT [dbo].[Rights] OFF");
                        dbTransaction.Commit();
                    }
                    catch (Exception e)
                    {
                        // Rollback undoes the insert on any failure; the exception is then
                        // rewrapped like the other operations.
                        dbTransaction.Rollback();
                        throw new FaultException(GetInnerExceptionsMessage(e,
                            System.Reflection.MethodBase.GetCurrentMethod().Name,
                            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Lists every user-right assignment for one company. Each result carries the company name
        /// as passed in, the user ID as ItemID, and the right name read through the Rights
        /// navigation property.
        /// </summary>
        public ZalviRo.Driver.WCF.Secure.ZalviRoRight_wcf[] GetAllUsersRights(string company)
        {
            Init();
            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    // GetCompanyID turns the company name into the CompanyID that scopes every
                    // UserRights query in this file.
                    int companyID = GetCompanyID(db, company);
                    var q = from data in db.UserRights
                            where data.CompanyID == companyID 
                            select data;

                    List<ZalviRoRight_wcf> ret = new List<ZalviRoRight_wcf>();
                    foreach (UserRights userData in q)
                    {
                        ZalviRoRight_wcf rightInfos = new ZalviRoRight_wcf();

                        rightInfos.RightID = userData.RightID;
                        rightInfos.RightName = userData.Rights.RightName;
                        rightInfos.Company = company;
                        rightInfos.ItemID = userData.UserID;
                        rightInfos.Action = userData.Action;
                        rightInfos.ResourcesStr = userData.Resources;
                        // Assignment resources are a plain comma-separated string, with no
                        // surrounding characters stripped and no trimming, unlike right resource
                        // types. Example: "r1,r2" gives ["r1", "r2"]; an empty string gives one
                        // empty element.
                        rightInfos.Resources = userData.Resources.Split(',');

                        ret.Add(rightInfos);
                    }
                    return (ret.ToArray());
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e,
                            System.Reflection.MethodBase.GetCurrentMethod().Name,
                            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Lists the assignments of one user within one company, mapped the same way as
        /// GetAllUsersRights.
        /// </summary>
        public ZalviRo.Driver.WCF.Secure.ZalviRoRight_wcf[] GetUserAllRights(string company, string user)
        {
            Init();
            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(db, company);
                    // CheckUserExists is called before the query for every per-user operation in
                    // this file, so user validation happens before any UserRights row is read or
                    // changed.
                    CheckUserExists(db, companyID, user);
                    var q = from data in db.UserRights
                            where ((data.CompanyID == companyID) &&
                                (data.UserID == user))
                            select data;

                    List<ZalviRoRight_wcf> ret = new List<ZalviRoRight_wcf>();
                    foreach (UserRights userData in q)
                    {
                        ZalviRoRight_wcf rightInfos = new ZalviRoRight_wcf();

                        rightInfos.RightID = userData.RightID;
                        rightInfos.RightName = userData.Rights.RightName;
                        rightInfos.Company = company;
                        rightInfos.ItemID = userData.UserID;
                        rightInfos.Action = userData.Action;
                        rightInfos.ResourcesStr = userData.Resources;
                        rightInfos.Resources = userData.Resources.Split(',');

                        ret.Add(rightInfos);
                    }
                    return (ret.ToArray());                
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage (e,
                            System.Reflection.MethodBase.GetCurrentMethod().Name,
                            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Reports whether the user holds the right with this ID in this company. An unknown right
        /// ID returns false, since no name lookup is done.
        /// </summary>
        public bool UserRightByIDIsDefined(string company, string user, int rightID)
        {
            Init();
            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(db, company);
                    CheckUserExists(db, companyID, user);
                    UserRights userData;
                    userData = (from data in db.UserRights
                                where ((data.CompanyID == companyID) &&
                                     (data.UserID == user) &&
                                     (data.RightID == rightID))
                                select data).FirstOrDefault();
                    return userData != null;
                }                
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e,
                            System.Reflection.MethodBase.GetCurrentMethod().Name,
                            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Returns the user's assignment for one right ID, or faults when the user does not hold
        /// it.
        /// </summary>
        public ZalviRo.Driver.WCF.Secure.ZalviRoRight_wcf GetUserRightByID(string company, string user, int rightID)
        {
            Init();
            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(db, company);
                    CheckUserExists(db, companyID, user);
                    UserRights userData;
                    userData = (from data in db.UserRights
                                where ((data.CompanyID == companyID) &&
                                     (data.UserID == user) &&
                                     (data.RightID == rightID))
                                select data).FirstOrDefault();
                    if (userData != null)
                    {
                        return (new ZalviRoRight_wcf()
                        {
                            RightID = userData.RightID,
                            RightName = userData.Rights.RightName,
                            Company = company,
                            ItemID = userData.UserID,
                            Action = userData.Action,
                            ResourcesStr = userData.Resources,
                            Resources = userData.Resources.Split(',')
                        });
                    }
                    // This throw sits inside the try, so the catch below rewraps it. The caller
                    // receives the fault built from GetInnerExceptionsMessage, not this
                    // RightNotFound code.
                    throw new FaultException("Right not found!", new FaultCode("RightNotFound"));
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e,
                            System.Reflection.MethodBase.GetCurrentMethod().Name,
                            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Name-based twin of GetUserRightByID. The name is resolved to an ID first.
        /// </summary>
        public ZalviRo.Driver.WCF.Secure.ZalviRoRight_wcf GetUserRight(string company, string user, string rightName)
        {
            Init();
            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(db, company);
                    CheckUserExists(db, companyID, user);
                    // An unknown right name faults here with "Right not found! (name)", while a
                    // known right the user does not hold faults further down; both reach the
                    // caller rewrapped.
                    int rightID = GetRightID(db, rightName);
                    UserRights userData = (from data in db.UserRights
                                           where ((data.CompanyID == companyID) &&
                                                (data.UserID == user) &&
                                                (data.RightID == rightID))
                                           select data).FirstOrDefault();
                    if (userData != null)
                    {
                        return (new ZalviRoRight_wcf()
                        {
                            RightID = userData.RightID,
                            RightName = userData.Rights.RightName,
                            Company = company,
                            ItemID = userData.UserID,
                            Action = userData.Action,
                            ResourcesStr = userData.Resources,
                            Resources = userData.Resources.Split(',')
                        });
                    }
                    throw new FaultException("Right not found!", new FaultCode("RightNotFound"));
                }
            }
            catch (Exception e)
            {
                throw new FaultException(GetInnerExceptionsMessage(e,
                             System.Reflection.MethodBase.GetCurrentMethod().Name,
                             System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Upserts one assignment by right name: it updates Action and Resources if the user
        /// already holds the right and inserts a new row otherwise.
        /// </summary>
        public void SetUserRight(string company, string user, string rightName,
                                     string rightAction, string rightResources)
        {
            Init();
            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    // The Update event is sent before the company, user and right are validated,
                    // so a request that then fails also logs an error event with the same
                    // "Right/Set/<name>" path.
                    if (bTraceLEO)
                    {
                        SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.User,
                                   user, "Right/Set/" + rightName);
                    }
                    int companyID = GetCompanyID(db, company);
                    CheckUserExists(db, companyID, user);
                    int rightID = GetRightID(db, rightName);
                    UserRights userData = (from data in db.UserRights
                                           where ((data.CompanyID == companyID) &&
                                                (data.UserID == user) &&
                                                (data.RightID == rightID))
                                           select data).FirstOrDefault();
                    // No existing row means a new UserRights is created with its three key fields
                    // and added; an existing row is kept and only its payload changes.
                    if (userData == null)
                    {
                        userData = new UserRights();
                        userData.RightID = rightID;
                        userData.CompanyID = companyID;
                        userData.UserID = user;
                        db.UserRights.Add(userData);
                    }
                    // Action and Resources are assigned on both paths, so an existing row is
                    // overwritten. Resources is stored exactly as given; readers split it on
                    // commas.
                    userData.Action = rightAction;
                    userData.Resources = rightResources;

                    // One SaveChanges issues either the insert or the update.
                    db.SaveChanges();
                }
            }
            catch (Exception e)
            {
                string errMsg = GetInnerExceptionsMessage(e,
                            System.Reflection.MethodBase.GetCurrentMethod().Name,
                            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.User,
                                   user, errMsg, "Right/Set/" + rightName);
                }
                throw new FaultException(errMsg);
            }
        }

        /// <summary>
        /// ID-based twin of SetUserRight with the same upsert logic.
        /// </summary>
        public void SetUserRightByID(string company, string user, int rightID,
                                     string rightAction, string rightResources)
        {
            Init();
            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(db, company);
                    CheckUserExists(db, companyID, user);
                    // Tracing here runs after company and user validation. GetRightName throws for
                    // an unknown ID, so when tracing is on an unknown ID faults before any write;
                    // when tracing is off the ID is not looked up by this method.
                    if (bTraceLEO)
                    {
                        SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.User,
                                   user, "Right/Set/" + GetRightName(db, rightID));
                    }
                    UserRights userData = (from data in db.UserRights
                                           where ((data.CompanyID == companyID) &&
                                                (data.UserID == user) &&
                                                (data.RightID == rightID))
                                           select data).FirstOrDefault();
                    if (userData == null)
                    {
                        userData = new UserRights();
                        userData.RightID = rightID;
                        userData.CompanyID = companyID;
                        userData.UserID = user;
                        db.UserRights.Add(userData);
                    }
                    userData.Action = rightAction;
                    userData.Resources = rightResources;
                    db.SaveChanges();
                }
            }
            catch (Exception e)
            {
                string errMsg = GetInnerExceptionsMessage(e,
                            System.Reflection.MethodBase.GetCurrentMethod().Name,
                            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    // The error path uses the numeric ID, because the name may be the very lookup
                    // that failed.
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.User,
                                   user, errMsg, "Right/Set/" + rightID.ToString());
                }
                throw new FaultException(errMsg);
            }
        }

        /// <summary>
        /// Replaces the user's whole set of assignments in this company with the given array. Every
        /// existing row is deleted, one row is added for each entry, and a single SaveChanges
        /// commits both.
        /// </summary>
        public void SetUserRights(string company, string user, ZalviRo.Driver.WCF.Secure.ZalviRoRight_wcf[] rights)
        {
            Init();
            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(db, company);
                    CheckUserExists(db, companyID, user);

                    // q is a deferred query. It is read by the tracing block and then handed to
                    // RemoveRange, both before any change is saved, so both see the old rows.
                    var q = from data in db.UserRights
                            where ((data.CompanyID == companyID) &&
                                   (data.UserID == user))
                            select data;

                    if (bTraceLEO)
                    {
                        // The old names come from stored rows and the new names from the request;
                        // removed and added names are the two set differences between them.
                        var oldRightsNames = q.Select(x => x.Rights.RightName);
                        var newRightsNames = rights.Select(x => x.RightName);
                        var removedRightsNames = oldRightsNames.Except(newRightsNames);
                        var addedRightsNames = newRightsNames.Except(oldRightsNames);
                        var userRightsFullDesc = rights.Select(x => x.RightName + "/" + String.Join(",", x.Resources));
                        // Names present both before and after are candidates for a change. A
                        // candidate counts as changed only when its stored "Name/Resources" string
                        // differs from every "Name/joined resources" string in the request, so a
                        // change of Action alone is not reported.
                        var updtRightsNames = oldRightsNames.Except(removedRightsNames).Except(addedRightsNames);
                        var updtRights = q.Where (x => updtRightsNames.Contains(x.Rights.RightName) &&
                            !userRightsFullDesc.Contains(x.Rights.RightName + "/" + x.Resources)).Select(x => x.Rights.RightName);
                        // Example: stored A "x,y" and B "z"; request A ["x","y"] and C ["w"].
                        // Removed is B, added is C, candidate is A, and "A/x,y" matches the
                        // request. The result is ["Right/Delete/B", "Right/Add/C"]. ToArray forces
                        // evaluation here, before the rows are removed.
                        string[] leoOperations = (removedRightsNames.Select(x => "Right/Delete/" + x).
                                              Union(addedRightsNames.Select(x => "Right/Add/" + x)).
                                              Union(updtRights.Select(x => "Right/Change/" + x))).ToArray();
                        // No event is sent when the new set matches the old one by name and
                        // resources.
                        if (leoOperations.Length > 0)
                        {
                            SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.User,
                                   user, String.Join(";", leoOperations));
                        }
                    }
                    if (q != null)
                    {
                        // RemoveRange only marks the old rows as deleted; nothing reaches the
                        // database until SaveChanges below.
                        db.UserRights.RemoveRange(q);
                    }
                    foreach (ZalviRoRight_wcf rightInfos in rights.ToList())
                    {
                        // GetRightID throws for an unknown name. That happens before SaveChanges,
                        // so neither the deletions nor the earlier additions are written and the
                        // user's rights stay unchanged.
                        int rightID = GetRightID(db, rightInfos.RightName);
                        UserRights userData = new UserRights();
                        userData.RightID = rightID;
                        userData.CompanyID = companyID;
                        userData.UserID = user;
                        userData.Action = rightInfos.Action;
                        // Resources are joined with commas, the same separator the read operations
                        // split on. Example: ["r1","r2"] is stored as "r1,r2".
                        userData.Resources = String.Join(",", rightInfos.Resources);
                        db.UserRights.Add(userData);
                    }
                    // A single SaveChanges applies every deletion and insertion at once.
                    db.SaveChanges();
                }
            }
            catch (Exception e)
            {
                string errMsg = GetInnerExceptionsMessage(e,
                            System.Reflection.MethodBase.GetCurrentMethod().Name,
                            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.User,
                                   user, errMsg, "Right/Set");
                }
                throw new FaultException(errMsg);
            }
        }

        /// <summary>
        /// Removes one assignment by right name and returns true if a row was deleted. An unknown
        /// right name faults instead of returning false.
        /// </summary>
        public bool RemoveUserRight(string company, string user, string rightName)
        {
            int companyID;
            int rightID;

            Init();
            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    companyID = GetCompanyID(db, company);
                    CheckUserExists(db, companyID, user);
                    // The right name must exist in Rights even when the user does not hold it;
                    // otherwise GetRightID faults.
                    rightID = GetRightID(db, rightName);
                    UserRights userData;
                    userData = (from data in db.UserRights
                                where ((data.CompanyID == companyID) &&
                                     (data.UserID == user) &&
                                     (data.RightID == rightID))
                                select data).FirstOrDefault();
                    // The Delete event is sent only when a row exists, so a false result produces
                    // no event.
                    if (userData != null)
                    {
                        if (bTraceLEO)
                        {
                            SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.User,
                                       user, "Right/Delete/" + rightName);
                        }
                        db.UserRights.Remove(userData);
                        db.SaveChanges();
                        return true;
                    }
                    // False means the right exists but this user does not hold it in this company.
                    return false;
                }
            }
            catch (Exception e)
            {
                string errMsg = GetInnerExceptionsMessage(e,
                           System.Reflection.MethodBase.GetCurrentMethod().Name,
                           System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.User,
                                   user, errMsg, "Right/Delete/" + rightName);
                }
                throw new FaultException(errMsg);
            }
        }

        /// <summary>
        /// ID-based removal. An unknown right ID simply returns false, since no name lookup is
        /// done.
        /// </summary>
        public bool RemoveUserRightByID(string company, string user, int rightID)
        {
            int companyID;

            Init();
            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    companyID = GetCompanyID(db, company);
                    CheckUserExists(db, companyID, user);
                    UserRights userData;
                    userData = (from data in db.UserRights
                                where ((data.CompanyID == companyID) &&
                                     (data.UserID == user) &&
                                     (data.RightID == rightID))
                                select data).FirstOrDefault();
                    if (userData != null)
                    {
                        if (bTraceLEO)
                        {
                            // The right name for the event comes from the row's Rights navigation
                            // property, so it is read before the row is removed.
                            SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update,
                                               SecureLeoXmlEvent.SecureItemType.User, user,
                                               "Right/Delete/" + userData.Rights.RightName);
                        }
                        db.UserRights.Remove(userData);
                        db.SaveChanges();
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                string errMsg = GetInnerExceptionsMessage(e,
                           System.Reflection.MethodBase.GetCurrentMethod().Name,
                           System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    // The error event path ends at "Right/Delete/" with no right name.
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.User,user, errMsg, "Right/Delete/");
                }
                throw new FaultException(errMsg);
            }
        }

        /// <summary>
        /// Deletes every assignment the user holds in this company.
        /// </summary>
        public void ResetUserRights(string company, string user)
        {
            int companyID;
            Init();
            try
            {
                using (CnDBAIEntities db = new CnDBAIEntities())
                {
                    companyID = GetCompanyID(db, company);
                    CheckUserExists(db, companyID, user);
                    if (bTraceLEO)
                    {
                        // The Reset event is sent before any rows are loaded, so it is logged even
                        // when the user holds no rights.
                        SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update, SecureLeoXmlEvent.SecureItemType.User,
                                   user, "Right/Reset");
                    }
                    var q = from data in db.UserRights
                            where ((data.CompanyID == companyID) &&
                                (data.UserID == user))
                            select data;
                    // Each row is marked for removal while the query is enumerated; zero rows
                    // leave nothing to delete.
                    foreach (UserRights userData in q)
                    {
                        db.UserRights.Remove(userData);
                    }
                    // One SaveChanges deletes all marked rows together.
                    db.SaveChanges();
                }
            }
            catch (Exception e)
            {
                string errMsg = GetInnerExceptionsMessage(e,
                           System.Reflection.MethodBase.GetCurrentMethod().Name,
                           System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
                if (bTraceLEO)
                {
                    SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.Update,
                                  SecureLeoXmlEvent.SecureItemType.User,user, errMsg, "Right/Reset");
                }
                throw new FaultException(errMsg);
            }
        }

        #endregion

    }
}
