/*
 * Exposes one shared WCF service object that stores and reads the log port number in the machine
 * registry, writes scheduler events through an NLog logger, and keeps each user's five most recent
 * exports and displayed documents per company in an Entity Framework context. It also checks
 * OAuth2 authorization requests and manages OAuth2 clients through CnDOAuth2Bll, and runs file and
 * directory operations on paths that may contain environment variables. Because
 * InstanceContextMode.Single is set, one instance serves every call, so its fields are shared
 * across all clients. Most logging, history and file methods call Init before their try block, and
 * the OAuth2 methods do not. Failures inside the try blocks are rethrown as FaultException
 * carrying only a message string.
 */
using ZalviRo.Core.Strings;
using ZalviRo.Configuration;
using ZalviRo.Core;
using ZalviRo.Core.Win32;
using ZalviRo.DataFormat.Converters;
using ZalviRo.Driver.WCF.MenuBuilder;
using ZalviRo.Driver.WCF.OAuth2;
using ZalviRo.Driver.WCF.Secure;
using CsvHelper;
using CsvHelper.Configuration;
using NLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using ZalviRo.RENRINO.Project;
using ZalviRo.OAuth2.Bll;
using ZalviRo.OAuth2.Common.Messages.Requests;
using ZalviRo.OAuth2.Common;
using ZalviRo.OAuth2.Dto.CnDBAI;
using ZalviRo.Core.Exceptions;
using ZalviRo.OAuth2.Bll.Exceptions;
using System.Xml.Linq;

namespace ZalviRo.Driver.WCF
{
    [ServiceBehavior(InstanceContextMode=InstanceContextMode.Single)]
    public partial class UserManagementService : IZalviRoLogManager, ILastExports, IOAuth2Module, IFileManager, IMenuBuilderManager,
                                            IHomePage, IRSSFeeds, ISecure, IRights, IDDIs, IMenus, IProperties, ICompanies, IGroups, IUsers, IUsersGroups
    {
        /// <summary>
        /// Registry path under HKEY_LOCAL_MACHINE that holds both the written log port and the
        /// predefined log port values.
        /// </summary>
        public const string ZalviRoDriverDataAccessDriverKey = @"SOFTWARE\DataSet\ZalviRo Data Access Driver";
        private const string ZalviRoLogPortEntry = @"ZalviRoLogPort";
        private const string PredefinedZalviRoLogPortEntry = @"PredefinedZalviRoLogPort";

        private bool _WebMenuWrappersDllIsLoaded = false;
        protected bool bMigrate = false;
        protected string oldCustomIcoPath;
        protected string customIcoPath;

        #region WMU

        /// <summary>
        /// Sets the search path for DLLs.
        /// </summary>
        /// <param name="lpPathName">The directory to be added to the search path.</param>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool SetDllDirectory(string lpPathName);

        /// <summary>
        /// Retreives the current search path for DLLs.
        /// </summary>
        /// <param name="bufsize">The buffer size.</param>
        /// <param name="buf">The buffer where to put the current search path directory.</param>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern int GetDllDirectory(int bufsize, System.Text.StringBuilder buf);

        /// <summary>
        /// Imported with the Unicode character set and SetLastError, so Marshal.GetLastWin32Error
        /// can report why a load returned a zero handle.
        /// </summary>
        [DllImport("kernel32",
            SetLastError = true, CharSet = CharSet.Unicode)]
        static extern IntPtr LoadLibrary(String librayName);

        /// <summary>
        /// Native wrapper entry point using cdecl; the returned BSTR is converted to a managed
        /// string, and the marshaler frees the native copy.
        /// </summary>
        [DllImport("zalviroWebMenuWrapper.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
        static extern string ExportMenuToXMLFile(string wmuFilePath, string xmlFilePath);
        [DllImport("zalviroWebMenuWrapper.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
        static extern string MenuXMLToWMUFile(string xmlFilePath, string wmuFilePath);
        /// <summary>
        /// Takes no arguments and returns the wrapper's initialization result as a long.
        /// </summary>
        [DllImport("zalviroWebMenuWrapper.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern long InitD7WMU32();
        /// <summary>
        /// Returns a BSTR list from the wrapper, marshaled the same way as ExportMenuToXMLFile.
        /// </summary>
        [DllImport("zalviroWebMenuWrapper.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
        static extern string GetAvailableOutputs();
        #endregion WMU

        /// <summary>
        /// CreateSubKey opens the key for writing and creates it if it is absent, so the first
        /// write needs no setup step.
        /// </summary>
        public static void WriteZalviRoLogPort(int? port)
        {
            using (var key = global::Microsoft.Win32.Registry.LocalMachine.CreateSubKey(ZalviRoDriverDataAccessDriverKey))
            {
                if (port != null)
                {
                    // Stored as a DWORD so that ReadZalviRoLogPort can unbox it directly with an
                    // (int) cast.
                    key.SetValue(ZalviRoLogPortEntry, port.Value, global::Microsoft.Win32.RegistryValueKind.DWord);
                }
                else
                {
                    // Passing false means that deleting a value that is already absent does not
                    // throw, so clearing the port twice is harmless.
                    key.DeleteValue(ZalviRoLogPortEntry, false);
                }
            }
        }

        /// <summary>
        /// Opens the key read-only; a missing key and a missing value are handled the same way. For
        /// example, with throwIfNotFound false and no value present, the method returns null.
        /// </summary>
        public static int? ReadZalviRoLogPort(bool throwIfNotFound=true)
        {
            // The using statement wraps the whole if block, and a null key is allowed because
            // using skips Dispose on null.
            using (var key = global::Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ZalviRoDriverDataAccessDriverKey, false))
            if (key != null)
            {
                var portObj = key.GetValue(ZalviRoLogPortEntry);
                if (portObj != null)
                {
                    // The unboxing cast works only for a boxed int, which is what a DWORD value
                    // reads back as; a value of another registry kind would throw
                    // InvalidCastException.
                    return (int)portObj;
                }
            }

            if (throwIfNotFound)
            {
                // A missing port is reported as the service not running, because the port value is
                // read as the sign of a live service.
                throw new Exception("The ZalviRo Driver Service is not running (could not find the port number in the registry).");
            }

            return null;
        }

        /// <summary>
        /// Reads a separate registry value from WriteZalviRoLogPort's and never throws when it is
        /// absent; it returns null instead.
        /// </summary>
        public static int? ReadPredefinedZalviRoLogPort()
        {
            var key = global::Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ZalviRoDriverDataAccessDriverKey, false);
            if (key != null)
            {
                var portObj = key.GetValue(PredefinedZalviRoLogPortEntry);
                if (portObj != null)
                {
                    // Same unboxing rule as ReadZalviRoLogPort: the value must be a DWORD.
                    return (int)portObj;
                }
            }
            return null;
        }
#region Logging
        /// <summary>
        /// Reads a value from an INI-style file into retVal and returns the number of characters
        /// copied; no CharSet is given, so strings are marshaled as ANSI.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(
            string section,
            string key,
            string def,
            StringBuilder retVal,
            int size,
            string filePath);

#endregion

        #region ZalviRoLogManager
        /// <summary>
        /// LogSchedulerInfo
        /// </summary>
        public void LogSchedulerInfo(string sourceItem, int eventID)
        {
            // Init runs outside the try block, so an exception it raises is not turned into a
            // FaultException by this method's catch.
            Init();

            try
            {
                string eventMessage;
                // TryGetValue leaves eventMessage null for an unknown eventID, and the next line
                // then falls back to NOEVENTMESSAGE.
                dicEvtMessages.TryGetValue(eventID, out eventMessage);
                var eventInfo = new LogEventInfo(LogLevel.Info, D7Tasks_Logger.Name, eventMessage ?? NOEVENTMESSAGE);
                // The event ID and source item are attached as event properties rather than put
                // into the message, so logger layouts and targets can read them on their own.
                eventInfo.Properties.Add("eventid", eventID.ToString());
                eventInfo.Properties.Add("sourceitem", sourceItem);
                D7Tasks_Logger.Info(eventInfo);
            }
            catch (Exception ex)
            {
                // Only the message reaches the client; the exception type and stack trace are
                // dropped.
                throw new FaultException(ex.Message);
            }

        }

        /// <summary>
        /// LogSchedulerError
        /// </summary>
        public void LogSchedulerError(string sourceItem, int eventID, string errMessage)
        {
            // Init is outside the try block here too, as in LogSchedulerInfo.
            Init();

            try
            {


                string eventMessage;
                dicEvtMessages.TryGetValue(eventID, out eventMessage);
                // A known event text is used as a format string with errMessage as {0}. For
                // example, the text "Task failed: {0}" with "disk full" gives "Task failed: disk
                // full". An unknown ID logs errMessage unchanged. Braces in the text that are not
                // valid placeholders make string.Format throw, and the catch below turns that into
                // a fault.
                var eventInfo = new LogEventInfo(LogLevel.Error, D7Tasks_Logger.Name, eventMessage != null ? string.Format(eventMessage, errMessage) : errMessage);
                eventInfo.Properties.Add("eventid", eventID.ToString());
                eventInfo.Properties.Add("sourceitem", sourceItem);
                D7Tasks_Logger.Error(eventInfo);

            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }
#endregion

      

#region ILastExports

        /// <summary>
        /// Returns at most five entries for the company and user, newest first, and an empty array
        /// when there are none.
        /// </summary>
        public ZalviRoExport[] GetLastExports(string company, string UserID)
        {
            Init();
    
            try
            {
                int companyID;
                using (var ctx = new CnDBAIEntities())
                {
                    // The company name is turned into its ID by GetCompanyID, using the same
                    // context as the query that follows.
                    companyID = GetCompanyID(ctx, company);
                    // Take(5) comes after the descending sort, so the query selects the five
                    // newest rows and not an arbitrary five.
                    var lasts = (from data in ctx.LastExports.Where(data => data.companyID == companyID && data.user == UserID)
                                 orderby data.dtExport descending
                                 select data).Take(5);
                    var res = new List<ZalviRoExport>();
                    // Enumerating runs the query, so it must stay inside the using block while the
                    // context is still open.
                    foreach (var last in lasts)
                    {
                        res.Add(new ZalviRoExport()
                                    {
                                        LastQueryString=last.lastQueryString,
                                        Title= last.title,
                                        ItemType=last.typeItem,
                                        ExportDateTime=last.dtExport
                                    });
                    }
                    return res.ToArray();
                }
            }
            catch (Exception ex)
            {
                // The method and type names are passed so the fault text shows which operation
                // failed.
                throw new FaultException(GetInnerExceptionsMessage(ex,
                                                                   MethodBase.GetCurrentMethod().Name,
                                                                   MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
            
        }

        /// <summary>
        /// Inserts or updates one history row keyed by company, user and baseQS, keeping at most
        /// five rows per user and company.
        /// </summary>
        public void UpdateLastExport(string company, string userID, string queryString, string baseQS, string title, DateTime dateExport, string typeExport)
        {
            Init();
            try
            {
                int companyID;
                using (var ctx = new CnDBAIEntities())
                {
                    companyID = GetCompanyID(ctx, company);
                    // Matching is on baseQS, not on the full query string. Two exports of the same
                    // base with different parameters therefore share one row, and only
                    // lastQueryString changes.
                    var last = ctx.LastExports.Where(data => data.companyID == companyID && data.user == userID && data.baseQueryString == baseQS).FirstOrDefault();
                    if (last == null)
                    {
                        last = new LastExports();
                        last.companyID = companyID;
                        last.user = userID;
                        last.baseQueryString = baseQS;
                        // The new row is only added to the context. The count of other rows is run
                        // against the database and excludes baseQS, so the unsaved row is not
                        // counted among them.
                        ctx.LastExports.Add(last);
                        // Sorted oldest first, so First() below picks the least recently exported
                        // entry.
                        var others = (from data in ctx.LastExports.Where(data => data.companyID==companyID && data.user==userID && data.baseQueryString != baseQS)
                                     orderby data.dtExport
                                     select data);
                        // Example: a user has five entries and exports a sixth base query. The
                        // oldest of the five is removed and five rows remain after saving. If more
                        // than five already exist, only one is removed per call.
                        if (others.Count() >= 5)
                        {
                            ctx.LastExports.Remove(others.First());
                        }
                    }
                    // These fields are set for both new and existing rows, so exporting again
                    // refreshes the date and moves the entry to the top of GetLastExports.
                    last.lastQueryString = queryString;
                    last.title = title;
                    last.dtExport = dateExport;
                    last.typeItem = typeExport;
                    // A single SaveChanges commits the insert, the removal and the updates
                    // together.
                    ctx.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex,
                                                                   MethodBase.GetCurrentMethod().Name,
                                                                   MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
            
        }

#endregion
#region DocWizard
        /// <summary>
        /// Same pattern as GetLastExports, but over LastDocuments sorted by dtDisplay, newest
        /// first, limited to five.
        /// </summary>
        public CnDWPFile[] GetLastDisplayFiles(string company, string UserID)
        {
            Init();
            
            try
            {
                int companyID;
                using (var ctx = new CnDBAIEntities())
                {
                    companyID = GetCompanyID(ctx, company);
                    var lasts = (from data in ctx.LastDocuments.Where(data => data.companyID == companyID && data.user == UserID)
                                 orderby data.dtDisplay descending
                                 select data).Take(5);
                    var res = new List<CnDWPFile>();
                    foreach (var last in lasts)
                    {
                        res.Add(new CnDWPFile()
                        {
                            QueryString = last.queryString,
                            Title = last.title,
                            FileType = last.fileType,
                            DispDateTime =last.dtDisplay
                        });
                    }
                    return res.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex,
                                                                   MethodBase.GetCurrentMethod().Name,
                                                                   MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Same five-entry history as UpdateLastExport, but the key is the full queryString, and
        /// the dateExport argument is stored as dtDisplay.
        /// </summary>
        public void UpdateLastDisplayFile(string company, string userID, string queryString, string title, DateTime dateExport, string typeFile)
        {
            Init();
            try
            {
                int companyID;
                using (var ctx = new CnDBAIEntities())
                {
                    companyID = GetCompanyID(ctx, company);
                    // Each distinct full query string gets its own row, so reopening the same
                    // document updates its row instead of adding a new one.
                    var last = ctx.LastDocuments.Where(data => data.companyID == companyID && data.user == userID && data.queryString==queryString).FirstOrDefault();
                    if (last == null)
                    {
                        last = new LastDocuments();
                        last.companyID = companyID;
                        last.user = userID;
                        last.queryString = queryString;
                        ctx.LastDocuments.Add(last);
                        // Sorted by dtDisplay ascending, so the oldest displayed document is
                        // removed when the cap is reached.
                        var others = (from data in ctx.LastDocuments.Where(data => data.companyID == companyID && data.user == userID && data.queryString != queryString)
                                      orderby data.dtDisplay
                                      select data);
                        if (others.Count() >= 5)
                        {
                            ctx.LastDocuments.Remove(others.First());
                        }
                    }
                    last.queryString = queryString;
                    last.title = title;
                    last.dtDisplay = dateExport;
                    last.fileType = typeFile;
                    ctx.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex,
                                                                   MethodBase.GetCurrentMethod().Name,
                                                                   MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }
#endregion

#region OAuth2
        /// <summary>
        /// Copies the incoming request into the Bll's AuthorizeRequest, verifies it, then copies it
        /// back into the reply type, which adds IsNativeAppRedirectUri.
        /// </summary>
        public OAuth2AuthRequestData VerifyAuthorizationRequestParameters(OAuth2AuthRequest authRequestParams)
        {
            OAuth2AuthRequestData stAuthRequestData;
            try
            {
                ICnDBAIOAuth2Bll bll = new CnDOAuth2Bll();

                var authRequestData = new AuthorizeRequest
                {
                    client_id = authRequestParams.client_id,
                    access_type = authRequestParams.access_type,
                    redirect_uri = authRequestParams.redirect_uri,
                    scope = authRequestParams.scope,
                    response_type = authRequestParams.response_type,
                    prompt = authRequestParams.prompt,
                    approval_prompt = authRequestParams.approval_prompt,
                    state = authRequestParams.state,
                    hint = authRequestParams.hint,
                    min_alv = authRequestParams.min_alv,
                    code_challenge = authRequestParams.code_challenge,
                    code_challenge_method = authRequestParams.code_challenge_method
                };

                // Verification reports rejection by throwing. The reply is built from
                // authRequestData after this call, so it reflects that object's state after
                // verification.
                bll.VerifyCnDBAIOAuth2AuthRequestParams(authRequestData, true);

                stAuthRequestData = new OAuth2AuthRequestData
                {
                    ClientId = authRequestData.client_id,
                    AccessType = authRequestData.access_type,
                    RedirectUri = authRequestData.redirect_uri,
                    IsNativeAppRedirectUri = authRequestData.IsNativeAppRedirectUri(),
                    Scope = authRequestData.scope,
                    ResponseType = authRequestData.response_type,
                    Prompt = authRequestData.prompt,
                    ApprovalPrompt = authRequestData.approval_prompt,
                    State = authRequestData.state,
                    Hint = authRequestData.hint,
                    MinAlv = authRequestData.min_alv,
                    CodeChallenge = authRequestData.code_challenge,
                    CodeChallengeMethod = authRequestData.code_challenge_method
                };
            }
            catch (BllException ex)
            {
                // For a BllException the client receives only the name of ex.Type, not the
                // exception message.
                throw new FaultException(ex.Type.ToString());
            }
            catch (Exception ex)
            {
                // Other exceptions are written in full to the debugger output, while the client
                // receives only the result of GetLastInnerExceptionMessage.
                Kernel.OutputDebugString("An exception has occured in UserManagementService::VerifyAuthorizationRequestParameters(): " + GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().DeclaringType.Name));
                throw new FaultException(GetLastInnerExceptionMessage(ex));
            }

            return stAuthRequestData;
        }

        /// <summary>
        /// Combines the login data (user, mode, password, client ID and secret) with the request
        /// already verified by VerifyAuthorizationRequestParameters, and returns the issued tokens.
        /// </summary>
        public OAuth2AuthUserData AuthorizeAfterLogin(OAuth2AuthRequestData stAuthRequestData)
        {
            OAuth2AuthUserData stAuthUserData;
            try
            {
                ICnDOAuth2Bll bll = new CnDOAuth2Bll();

                OAuth2AuthorizationRequestData authorizationRequestData = new OAuth2AuthorizationRequestData
                {
                    UserId = stAuthRequestData.UserId,
                    AuthMode = stAuthRequestData.AuthMode,
                    Password = stAuthRequestData.Password,
                    ClientId = stAuthRequestData.ClientId,
                    ClientSecret = stAuthRequestData.ClientSecret,

                    // Fields of OAuth2AuthRequestData
                    AccessType = stAuthRequestData.AccessType,
                    RedirectUri = stAuthRequestData.RedirectUri,
                    Scope = stAuthRequestData.Scope,
                    ResponseType = stAuthRequestData.ResponseType,
                    Prompt = stAuthRequestData.Prompt,
                    ApprovalPrompt = stAuthRequestData.ApprovalPrompt,
                    State = stAuthRequestData.State,
                    Hint = stAuthRequestData.Hint,
                    MinAlv = stAuthRequestData.MinAlv,
                    CodeChallenge = stAuthRequestData.CodeChallenge,
                    CodeChallengeMethod = stAuthRequestData.CodeChallengeMethod
                };

                // The null and true arguments are passed to the Bll unchanged.
                var authUserData = bll.AuthorizeAfterLogin(authorizationRequestData, null, true);

                // AccessToken is converted with ToNonSecureString because the reply type carries
                // it as a plain string; the other token fields are copied as they are.
                stAuthUserData = new OAuth2AuthUserData
                {
                    CreationTimeUtc = authUserData.CreationTimeUtc,
                    UserId = authUserData.UserId,
                    Password = authUserData.Password,
                    ClientId = authUserData.ClientId,
                    TokenType = authUserData.TokenType,
                    AccessToken = authUserData.AccessToken.ToNonSecureString(),
                    RefreshToken = authUserData.RefreshToken,
                    Scope = authUserData.Scope,
                    ExpiresIn = authUserData.ExpiresIn,
                    IdToken = authUserData.IdToken,
                };
            }
            catch (Exception ex)
            {
                Kernel.OutputDebugString("An exception has occured in UserManagementService::AuthorizeAfterLogin(): " + GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().DeclaringType.Name));
                throw new FaultException(GetLastInnerExceptionMessage(ex));
            }

            return stAuthUserData;
        }

        /// <summary>
        /// Completing without a fault means the Bll check raised nothing for this client and
        /// origin; any exception it throws becomes a fault.
        /// </summary>
        public void VerifyJavascriptOrigin(string clientID, string origin)
        {
            try
            {
                new CnDOAuth2Bll().VerifyCnDBAIOAuth2JavascriptOrigin(clientID, origin, true);
            }
            catch (Exception ex)
            {
                Kernel.OutputDebugString("An exception has occured in UserManagementService::VerifyJavascriptOrigin(): " + GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().DeclaringType.Name));
                throw new FaultException(GetLastInnerExceptionMessage(ex));
            }
        }

        /// <summary>
        /// Builds one credentials entry per client, turning its redirect URI and JavaScript origin
        /// collections into plain string lists.
        /// </summary>
        public List<OAuth2ClientCredentials> GetClientsDescriptions()
        {
            try
            {
                var returnList = new List<OAuth2ClientCredentials>();

                foreach (OAuth2_ClientDto clientDto in new CnDOAuth2Bll().GetAllClientIDs())
                {
                    OAuth2ClientCredentials stOAuth2ClientCredentials = new OAuth2ClientCredentials
                    {
                        Name = clientDto.Name,
                        ClientID = clientDto.Client,
                        CreationDate = clientDto.CreationDate,
                        AuthorizedRedirectURIs = clientDto.OAuth2_RedirectUris.Select(x => x.RedirectUri).ToList(),
                        AuthorizedJSOrigins = clientDto.OAuth2_JSOrigins.Select(x => x.JSOrigin).ToList()
                    };

                    returnList.Add(stOAuth2ClientCredentials);
                }

                return returnList;
            }
            catch (Exception ex)
            {
                Kernel.OutputDebugString("An exception has occured in UserManagementService::GetClientsDescriptions(): " + GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().DeclaringType.Name));
                throw new FaultException(GetLastInnerExceptionMessage(ex));
            }
        }

        /// <summary>
        /// Removal is handled entirely by the Bll; failures are logged to the debugger and returned
        /// as a fault.
        /// </summary>
        public void DeleteClientID(string clientID)
        {
            try
            {
                new CnDOAuth2Bll().DeleteClientID(clientID);
            }
            catch (Exception ex)
            {
                Kernel.OutputDebugString("An exception has occured in UserManagementService::DeleteClientID(): " + GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().DeclaringType.Name));
                throw new FaultException(GetLastInnerExceptionMessage(ex));
            }
        }

        /// <summary>
        /// Fills in a missing client ID and secret, registers the client, then allows the "token"
        /// grant type and response type for it.
        /// </summary>
        public void AddNewClientID(OAuth2ClientCredentials clientCredentials)
        {
            try
            {
                ICnDBAIOAuth2Bll bll = new CnDOAuth2Bll();

                // Only null is replaced, not an empty string; the ID comes from this class's
                // wrapper method, while the secret comes from the Bll directly.
                if (clientCredentials.ClientID == null)
                {
                    clientCredentials.ClientID = GetNewOAuth2RENRINOClientID();
                }

                if (clientCredentials.Secret == null)
                {
                    clientCredentials.Secret = bll.GetNewOAuth2RENRINOClientSecret();
                }

                bll.AddNewClientID(clientCredentials.ClientID, clientCredentials.Name, clientCredentials.Secret, clientCredentials.CreationDate, clientCredentials.AuthorizedRedirectURIs, clientCredentials.AuthorizedJSOrigins);

                // These run after AddNewClientID with the same ID, so every client created here
                // accepts "token" as both grant type and response type.
                bll.AllowClientGrantType(clientCredentials.ClientID, "token");
                bll.AllowClientResponseType(clientCredentials.ClientID, "token");
            }
            catch (Exception ex)
            {
                Kernel.OutputDebugString("An exception has occured in UserManagementService::AddNewClientID(): " + GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().DeclaringType.Name));
                throw new FaultException(GetLastInnerExceptionMessage(ex));
            }
        }

        /// <summary>
        /// Only the name, redirect URIs and JavaScript origins are passed, so this call cannot
        /// change the secret or the creation date.
        /// </summary>
        public void UpdateClientID(string clientID, OAuth2ClientCredentials clientCredentials)
        {
            try
            {
                new CnDOAuth2Bll().UpdateClientID(clientID, clientCredentials.Name, clientCredentials.AuthorizedRedirectURIs,clientCredentials.AuthorizedJSOrigins);
            }
            catch (Exception ex)
            {
                Kernel.OutputDebugString("An exception has occured in UserManagementService::UpdateClientID(): " + GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().DeclaringType.Name));
                throw new FaultException(GetLastInnerExceptionMessage(ex));
            }
        }

        /// <summary>
        /// Lets clients obtain a new ID before registering, and AddNewClientID uses it when no ID
        /// is supplied.
        /// </summary>
        public string GetNewOAuth2RENRINOClientID()
        {
            try
            {
                return new CnDOAuth2Bll().GetNewOAuth2RENRINOClientID();
            }
            catch (Exception ex)
            {
                Kernel.OutputDebugString("An exception has occured in UserManagementService::UpdateClientID(): " + GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().DeclaringType.Name));
                throw new FaultException(GetLastInnerExceptionMessage(ex));
            }
        }

        /// <summary>
        /// Creates one default client with fixed redirect URI and origins, and does so only when no
        /// clients exist yet.
        /// </summary>
        public void CreateOAuth2ClientIDForSSD()
        {
            try
            {
                ICnDBAIOAuth2Bll bll = new CnDOAuth2Bll();

                // Only do this job at the very beginning
                if (bll.GetAllClientIDs().Count > 0)
                {
                    return;
                }

                var redirectUris = new List<string>();
                redirectUris.Add("https://portal.example/app/oauth20.htm");

                var javascriptOrigins = new List<string>();
                javascriptOrigins.Add("https://portal.example");
                javascriptOrigins.Add("https://www.portal.example");

                // The secret is generated inline and handed only to the Bll; this method neither
                // returns nor stores it.
                string clientID = bll.GetNewOAuth2RENRINOClientID();
                // DateTime.Now records local time, not UTC, as the creation date.
                bll.AddNewClientID(clientID, "ClientID for Self Service Dashboard", bll.GetNewOAuth2RENRINOClientSecret(), DateTime.Now, redirectUris, javascriptOrigins);

                bll.AllowClientGrantType(clientID, "token");
                bll.AllowClientResponseType(clientID, "token");
            }
            catch (Exception ex)
            {
                Kernel.OutputDebugString("An exception has occured in UserManagementService::UpdateClientID(): " + GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().DeclaringType.Name));
                throw new FaultException(GetLastInnerExceptionMessage(ex));
            }
        }
#endregion
#region IFileManager
        /// <summary>
        /// File.Exists returns false instead of throwing for invalid or inaccessible paths, so the
        /// catch mostly handles failures from variable expansion.
        /// </summary>
        public bool FileExists(string path)
        {
            Init();
            try
            {
                // Variables are expanded with the service process's environment, not the caller's.
                // For example, %TEMP% becomes the service account's temp folder, and a null path
                // throws ArgumentNullException, which is returned as a fault.
                path = System.Environment.ExpandEnvironmentVariables(path);
                return File.Exists(path);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        public bool DirectoryExists(string path)
        {
            Init();
            try
            {
                path = System.Environment.ExpandEnvironmentVariables(path);
                return Directory.Exists(path);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        /// <summary>
        /// A directory is moved whole. A file can have its source extension added to the
        /// destination when the two extensions differ.
        /// </summary>
        public void Move(string srcPath, string dstPath, bool bAddExtension)
        {
            Init();
            try
            {
                srcPath = System.Environment.ExpandEnvironmentVariables(srcPath);
                dstPath = System.Environment.ExpandEnvironmentVariables(dstPath);

                // This calls the public DirectoryExists, which runs Init again and expands the
                // already expanded path a second time.
                if (DirectoryExists(srcPath))
                {
                    Directory.Move(srcPath, dstPath);
                }
                else
                {
                    var extension = Path.GetExtension(srcPath);
                    // Examples: "a.csv" to "b" with bAddExtension true becomes "b.csv"; to "b.CSV"
                    // it stays "b.CSV" because the comparison ignores case; with bAddExtension
                    // false the destination is used as given.
                    if (bAddExtension == false || String.Compare(extension, Path.GetExtension(dstPath), true) == 0)
                    {
                        // File.Move throws if the destination file already exists, and the caller
                        // then receives a fault.
                        File.Move(srcPath, dstPath);
                    }
                    else
                    {
                        File.Move(srcPath, dstPath + extension);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        public void DeleteFile(string path)
        {
            Init();
            try
            {
                path = System.Environment.ExpandEnvironmentVariables(path);
                // A missing file in an existing directory is not an error for File.Delete.
                File.Delete(path);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        public void DeleteDirectory(string path, bool bRecursive)
        {
            Init();
            try
            {
                path = System.Environment.ExpandEnvironmentVariables(path);
                // With bRecursive false, a directory that is not empty makes Directory.Delete
                // throw IOException, which is returned as a fault.
                Directory.Delete(path, bRecursive);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        public void CreateDirectory(string path)
        {

            Init();
            try
            {
                path = System.Environment.ExpandEnvironmentVariables(path);
                // An existing directory is reported as an error instead of being accepted
                // silently; Directory.CreateDirectory also creates any missing parent directories.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                else
                {
                    throw new IOException("A directory with the same name already exists.", 82);
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }

        }
        /// <summary>
        /// Despite its name, this does not make the path absolute. It expands variables and, by
        /// default, creates the parent directory, so relative paths stay relative to the service's
        /// current directory.
        /// </summary>
        private string GetFullPathFilePath(string filePath, bool bMakeSureDirExists = true)
        {
            filePath = System.Environment.ExpandEnvironmentVariables(filePath);
            var directoryName = Path.GetDirectoryName(filePath);
            if (bMakeSureDirExists && !Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
            return filePath;
        }
        public void SaveFileJSON(string filePath, string content)
        {
            Init();

            try
            {
                // The parent directory is created before the file is opened, so saving into a new
                // folder works in one call.
                filePath = GetFullPathFilePath(filePath);
                var converter = new XmlConverter();
                // FileMode.Create truncates an existing file, so the new content replaces the old
                // file completely.
                using (var convertedReader = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    // The content is written through XmlConverter with DataFormatType.Json as the
                    // target format.
                    converter.WriteTo(convertedReader, content, DataFormatType.Json);
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }
        public void SaveFileWFV(string filePath, byte[] binaryContent)
        {
            Init();

            try
            {
                filePath = GetFullPathFilePath(filePath);
                // Validation happens before the file is opened, so invalid content leaves an
                // existing file unchanged, although its parent directory may already have been
                // created.
                if (WFVProject.IsValid(binaryContent) == false)
                {
                    // Thrown with its default message, which becomes the fault text.
                    throw new InvalidDataException();
                }
                using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    fileStream.Write(binaryContent, 0, binaryContent.Length);
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }
        public void SaveFileText(string filePath, string content)
        {
            // Unlike the other save methods, this one has no try block, so exceptions leave it
            // without being turned into a FaultException.
            Init();

            filePath = GetFullPathFilePath(filePath);

            // Disposing the StreamWriter flushes it and closes the file; by default it writes
            // UTF-8 without a byte order mark.
            using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            using (var writer = new StreamWriter(fileStream))
            {
                writer.Write(content);
            }
        }
#endregion
    }
}
