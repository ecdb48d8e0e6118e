/*
 * Imports scheduled tasks and jobs from an uploaded XML file, moving the user through an info
 * panel, the upload form and a results panel. The upload is decoded according to its byte-order
 * mark and parsed. It is then rewritten so every job is owned by the current user and, where the
 * credentials fit that user, they are replaced with credentials for the site's active sign-in
 * mode. The task manager prepares the XML, and further checks list jobs whose credentials,
 * database passwords, project files or run profiles need attention. With no findings, the XML is
 * imported at once; otherwise it waits in encrypted view state until the user confirms on the
 * results panel.
 */
using System;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text;

using static DVWEB.DWMenuItems;

using DVBLL;
using DVWEB;
using Resources;

public partial class DVWEB_Tasks_ImportTasks : System.Web.UI.Page
{
    #region Attributes
    /// <summary>
    /// Key of the view-state entry that holds the prepared XML between the results panel and
    /// ClickFinishImport.
    /// </summary>
    private static string _XMLTasksImport = "_XMLTasksImport";
    #endregion

    #region Properties

    protected string XMLTasksImport
    {

        get
        {
            // Returns null when nothing is pending, which ClickFinishImport treats as nothing to
            // import.
            return ViewState[_XMLTasksImport] as string;
        }
        set
        {
            ViewState[_XMLTasksImport] = value;
        }
    }
    #endregion

    #region Privates methods
    private DWMenuItems.MenuLink GetCurrentPageLink()
    {
        DWMenuItems.MenuLink link = new DWMenuItems.MenuLink();
        // AbsolutePath leaves out the query string, so the breadcrumb link points at the bare
        // page.
        link.URL = Request.Url.AbsolutePath;
        link.Text = Resources.Tasks.TASKS_ImportTasks;
        link.target = "_self";
        return link;
    }

    /// <summary>
    /// Quotes a string as an XPath 1.0 literal, which has no escape character. Single quotes are
    /// used unless the value contains one, then double quotes; a value with both is split into a
    /// concat call. For a'b"c, the Replace gives a',"'",'b"c and the result is
    /// concat('a',"'",'b"c'). A null value becomes the empty literal.
    /// </summary>
    private static string ToXPathLiteral(string value)
    {
        if (value == null)
            return "''";
        if (!value.Contains("'"))
            return "'" + value + "'";
        if (!value.Contains("\""))
            return "\"" + value + "\"";
        return "concat('" + value.Replace("'", "',\"'\",'") + "')";
    }

    #endregion

    #region override Methods

    protected void Page_PreInit(Object sender, EventArgs e)
    {
        // Only administrators get past PreInit; the licence is checked in Page_Load on the first
        // load.
        if (!DWState.DVUser.IsAdministrator)
        {
            throw new HttpException(403, Resources.Resources.PageForbidden);
        }
        this.Page.Theme = DWCookie.Theme;
        // View state is always encrypted because XMLTasksImport keeps the prepared XML there, and
        // that XML can hold password elements.
        this.Page.ViewStateEncryptionMode = ViewStateEncryptionMode.Always;
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);        
    }

    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }
    #endregion

    #region Events Handlers

    protected void Page_Load(object sender, System.EventArgs e)
    {
        if (IsPostBack)
        {
            Global.ManageNewSession(Session, Response);
        }
        else
        {
            // On the first request, a user without the scheduled-task licence is sent to
            // Default.aspx instead of seeing the import form.
            if (!DWState.DVUser.IsAdministrator || !Global.IsLicenceScheduledTasks)
            {
                Response.Redirect("Default.aspx", true);
            }
            else
            {

                DWState.NavMenuState = DVWEB.DVNavMenuState.Planify;

                List<MenuLink> lm = new List<MenuLink>();
                lm.Add(DWState.GetHomeRootLink(""));
                lm.Add(DWState.GetCurrentNavMenuSectionLink(""));
                lm.Add(GetCurrentPageLink());

                var NavPath = lm.Select(lnk => new { lnk.Text, lnk.URL, lnk.target });

                ctrlNavBar.DataSource = NavPath;
                ctrlNavBar.DataBind();
                Page.Title = DWDisplay.BuildPageTitle(NavPath.Last().Text);
            }
        }
    }

    #endregion

    #region Controls Handlers

    /// <summary>
    /// The info panel and the upload panel replace each other; Back reverses the switch.
    /// </summary>
    protected void ClickInfosContinue(System.Object sender, System.EventArgs e)
    {
        panImportTasksInfos.Visible = false;
        panImportTasks.Visible = true;

    }

    protected void ClickBackImportTasks(System.Object sender, System.EventArgs e)
    {
        panImportTasksInfos.Visible = true;
        panImportTasks.Visible = false;
    }

    protected void ClickCancel(System.Object sender, System.EventArgs e)
    {
        Response.Redirect("Planify.aspx", true);
    }

    /// <summary>
    /// Joins the nodes' InnerText with commas and no spaces; an empty list gives an empty string,
    /// which the callers test by its length.
    /// </summary>
    protected string FormatListNodeNames(XmlNodeList list)
    {
        string s = "";
        if (list.Count > 0)
        {
            s = list.Item(0).InnerText;
            for (int i = 1; i < list.Count; i++)
                s = s + "," + list.Item(i).InnerText;
        }
        return s;
    }

    /// <summary>
    /// Builds a comma list of export jobs whose project file cannot be found. The menu is looked up
    /// by description and then by alias, the item by its numeric id, and the file name is taken
    /// according to the item's exact type. Any failed step adds the job and moves on to the next,
    /// so each job appears at most once.
    /// </summary>
    protected string FormatListNodeNamesForInvalidWFV(XmlNodeList list)
    {
        string s = "";
        for (int i = 0; i < list.Count; i++)
        {
            XmlNode currentNode = list.Item(i);

            // A job without one of these children makes InnerText throw, and a non-numeric id
            // makes Convert.ToInt64 throw; both end in the catch of ClickImportTasks.
            string jobname = currentNode.SelectSingleNode("jobname").InnerText;
            string menualias = currentNode.SelectSingleNode("menualias").InnerText;
            string menuitemid = currentNode.SelectSingleNode("menuitemid").InnerText;

            // Check VISION project path
            // Search if VISION schedule menu exist
            DVMenu menu = DWState.DVUser.DVMenus.FindByDescription(menualias); ;
            // Description is tried first because ClickImportTasks has already replaced known
            // export aliases with descriptions; an alias that was not replaced still resolves
            // through the second lookup.
            if (menu == null)
                menu = DWState.DVUser.DVMenus.FindByAlias(menualias);

            if (menu == null)
            {
                s = s + ((s.Length > 0) ? "," : "") + jobname;
                continue;
            }

            DVMenuItem menuitems = menu.GetMenuItem(Convert.ToInt64(menuitemid), null);
            if (menuitems == null) {
                s = s + ((s.Length > 0) ? "," : "") + jobname;
                continue;
            }

            string s_FileName = string.Empty;
            // GetType is compared for equality, so a subclass of these item types matches no
            // branch.
            if (menuitems.GetType() == typeof(DVMenuQueryItem))
            {
                s_FileName = ((DVMenuQueryItem)menuitems).FileName;
            }
            else if (menuitems.GetType() == typeof(DVMenuReportItem))
            {
                s_FileName = ((DVMenuReportItem)menuitems).FileName;
            }
            else if (menuitems.GetType() == typeof(DVMenuReportBookItem))
            {
                s_FileName = ((DVMenuReportBookItem)menuitems).FileName;
            }
            else if (menuitems.GetType() == typeof(DVMenuCubeItem))
            {
                s_FileName = ((DVMenuCubeItem)menuitems).FileName;
            }
			else if (menuitems.GetType() == typeof(DVMenuCubeOlapItem))
            {
                s_FileName = ((DVMenuCubeOlapItem)menuitems).FileName;
            }
            else if (menuitems.GetType() == typeof(DVMenuPivotItem))
            {
                s_FileName = ((DVMenuPivotItem)menuitems).FileName;
            }
            else if (menuitems.GetType() == typeof(DVMenuSharedFolderItem))
            {
                // In the ticket HK_3286 : 
                // the private menu item is considered valid if a vision project is present in the XML Node
                if (currentNode.SelectSingleNode("visionproject") != null)
                {
                    // For shared-folder items, a visionproject element in the job gives the file
                    // directly.
                    s_FileName = currentNode.SelectSingleNode("visionproject").InnerText;
                }
                // If there is no vision project it- will searching for the file to test the validity of the schedule menu.
                else
                {
                    DVMenuSharedFolderItem dvMSFI = (DVMenuSharedFolderItem)menuitems;
                    if (currentNode.SelectSingleNode("relativepath") != null)
                    {
                        string s_RelativePath = currentNode.SelectSingleNode("relativepath").InnerText;
                        // Otherwise, the shared-folder item turns the job's relative path into a
                        // full file path.
                        s_FileName = dvMSFI.GetFullFilePath(s_RelativePath, true);
                    }
                }
            }
            // Check if VISION project exist
            if (FileManager.FileExists(Environment.ExpandEnvironmentVariables(s_FileName)) == false)
            {
                // Environment variables in the stored path, such as %TEMP%, are expanded before
                // the existence check.
                s = s + ((s.Length > 0) ? "," : "") + jobname;
                continue;
            }
        }
        return s;
    }

    protected void ClickImportTasks(System.Object sender, System.EventArgs e)
    {
        labError.Visible = false;
        XmlDocument xmlSchedulerDocument;
        if (XMLFileUpload.HasFile)
        {
            try
            {
                xmlSchedulerDocument = new XmlDocument();
                // With no resolver, the parser does not fetch external DTDs or entities while it
                // loads the upload.
                xmlSchedulerDocument.XmlResolver = null;

                // Bytes FF FE mark UTF-16 little-endian text. Decoding keeps the mark as the first
                // character, so Substring(1) drops it before parsing.
                string strXMLFile;

                // check for preamble (BOM) : write the first 2 bytes
                if (XMLFileUpload.FileBytes[0] == 0xFF && XMLFileUpload.FileBytes[1] == 0xFE)
                {
                    // get encoding from preamble
                    strXMLFile = System.Text.Encoding.Unicode.GetString(XMLFileUpload.FileBytes);
                    // remove preamble
                    strXMLFile = strXMLFile.Substring(1);
                }
                else if (XMLFileUpload.FileBytes.Length >= 3 && XMLFileUpload.FileBytes[0] == 0xEF
                    && XMLFileUpload.FileBytes[1] == 0xBB && XMLFileUpload.FileBytes[2] == 0xBF)
                {
                    // A UTF-8 mark (EF BB BF) is skipped by decoding from byte 3 onward.
                    strXMLFile = System.Text.Encoding.UTF8.GetString(XMLFileUpload.FileBytes, 3, XMLFileUpload.FileBytes.Length - 3);
                }
                else
                {
                    try
                    {
                        // Without a mark, the bytes are first read as strict UTF-8, which throws
                        // on invalid sequences (DecoderFallbackException is an ArgumentException).
                        // Such files are then read with the system's default code page.
                        strXMLFile = new UTF8Encoding(false, true).GetString(XMLFileUpload.FileBytes);
                    }
                    catch (ArgumentException)
                    {
                        strXMLFile = System.Text.Encoding.Default.GetString(XMLFileUpload.FileBytes);
                    }
                }

                xmlSchedulerDocument.LoadXml(strXMLFile);
            }
            catch (Exception)
            {
                // Any decoding or parsing error, including an index error on a one-byte file, ends
                // in the same no-XML message.
                labError.Visible = true;
                labError.Text = System.Web.HttpUtility.HtmlEncode(Resources.Tasks.ImportTasks_NoXMLFile);
                return;
            }

        }
        else
        {
            labError.Visible = true;
            labError.Text = System.Web.HttpUtility.HtmlEncode(Resources.Tasks.ImportTasks_NoXMLFile);
            return;
        }

        try
        {

            DVUser objUser = DWState.DVUser;
            string taskProcessXML;

            // The XML is captured before any rewrite; it is later passed to
            // PrepareXMLTasksToImport next to the rewritten copy.
            taskProcessXML = xmlSchedulerDocument.InnerXml;

            // Modification of the owner to prevent another one
            XmlNodeList jobList = xmlSchedulerDocument.SelectNodes("scheduler/jobs/job");
            // Each job gets an owner element set to the current user; the element is created when
            // it is missing.
            foreach (XmlNode jobNode in jobList)
            {
                XmlNode ownerNode = jobNode.SelectSingleNode("owner");
                if (ownerNode == null)
                {
                    ownerNode = xmlSchedulerDocument.CreateNode(XmlNodeType.Element, "owner", null);
                    jobNode.AppendChild(ownerNode);
                }
                ownerNode.InnerText = DWState.DVUser.User;
            }

            {
                // For export jobs, a menu alias the current user knows is replaced by that menu's
                // description.
                XmlNodeList exportMenus = xmlSchedulerDocument.SelectNodes("scheduler/jobs/job[type='export']/menualias");

                foreach (XmlNode menuNode in exportMenus)
                {
                    string menuName = menuNode.InnerText;
                    DVMenu menu = objUser.DVMenus.FindByAlias(menuName);
                    if (menu != null)
                    {
                        menuNode.InnerText = menu.Description;
                    }
                }
            }

            // Check user authentification mode
            XmlNodeList userNodes = xmlSchedulerDocument.SelectNodes("tasks/task/visioninfos/user");
            // The tasks/visioninfos path is tried first; the export jobs' user elements are used
            // only when it finds none.
            if (userNodes.Count == 0)
            {
                userNodes = xmlSchedulerDocument.SelectNodes("scheduler/jobs/job[type='export']/user");
            }

            Dictionary<string, string> dictionaryUsers = 
                new Dictionary<string, string>();
            // Duplicate names count once, so a file whose jobs all name the same user gives
            // nbUsers 1.
            foreach (XmlNode userNode in userNodes)
            {
                string userName = userNode.InnerText;
                if (!dictionaryUsers.ContainsKey(userName))
                    dictionaryUsers.Add(userName, userName);
            }
            int nbUsers = dictionaryUsers.Count;

            foreach(XmlNode userNode in userNodes)
            {
                // The credentials sit beside the user element, so the parent is the node that gets
                // edited.
                XmlNode exportNode = userNode.SelectSingleNode("..");
                XmlNode userNameNode = exportNode.SelectSingleNode("user");
                // Windows is the default mode; a password child marks the password-based mode, and
                // wauthgroups keeps Windows.
                DVSecurity.AuthMode DWAuthMode = DVSecurity.AuthMode.Windows;
                if(exportNode.SelectSingleNode("password")!=null)
                {
                    DWAuthMode = DVSecurity.AuthMode.ZALVIRO;    
                }
                else if(exportNode.SelectSingleNode("wauthgroups")!=null)
                {
                    DWAuthMode = DVSecurity.AuthMode.Windows;
                }
                
                // Credentials are replaced when the file has a single distinct user, or when the
                // job names the current user under the site's active mode. Example: with users a
                // and b, a job for the current user a that carries wauthgroups is rewritten only
                // if the site runs in Windows mode.
                if(nbUsers == 1 || (userNameNode.InnerText == objUser.User 
                    && DWAuthMode == Global.DWAuthMode))
                {

                    userNameNode.InnerText = DWState.DVUser.User;

                    // The old credential children are removed before new ones are added, so a job
                    // never carries both kinds.
                    if(exportNode.SelectSingleNode("wauthgroups")!=null)
                    {
                      // delete all groups
                      exportNode.RemoveChild(exportNode.SelectSingleNode("wauthgroups"));
                    }
                    else if(exportNode.SelectSingleNode("password")!=null)
                    {
                        // remove password
                        exportNode.RemoveChild(exportNode.SelectSingleNode("password"));

                        // remove ddi flag
                        if(exportNode.SelectSingleNode("ddimode")!=null)
                        {
                            exportNode.RemoveChild(exportNode.SelectSingleNode("ddimode"));
                        }

                        // remove radius flag
                        if(exportNode.SelectSingleNode("radiusmode")!=null)
                        {
                            exportNode.RemoveChild(exportNode.SelectSingleNode("radiusmode"));
                        }
                    }

                    // The new credentials follow the active mode: group names for Windows, a
                    // radiusmode flag for RADIUS, and otherwise the cookie password, plus a
                    // ddimode flag in DDI mode. Each is inserted right after the user element.
                    if(Global.DWAuthMode == DVSecurity.AuthMode.Windows)
                    {
                        // add user groups
                        XmlNode groupsNode = xmlSchedulerDocument.CreateNode(XmlNodeType.Element, "wauthgroups", null);
                        exportNode.InsertAfter(groupsNode, userNameNode);

                        for (int k = 0; k < objUser.Groups.Length; k++)
                        {
                            //<wauthgroups><groupname>1</groupname><groupname>2</groupname></wauthgroups>
                            XmlNode subNode = xmlSchedulerDocument.CreateNode(XmlNodeType.Element, "groupname", null);
                            subNode.InnerText = objUser.Groups[k];
                            groupsNode.AppendChild(subNode);
                        }
                    }
                    else if (Global.DWAuthMode == DVSecurity.AuthMode.RADIUS)
                    {
                        XmlNode radiusNode = xmlSchedulerDocument.CreateNode(XmlNodeType.Element, "radiusmode", null);
                        exportNode.InsertAfter(radiusNode, userNameNode);
                    }
                    else 
                    {
                        // The password is taken from the cookie; when it is empty, the user is
                        // sent to the session timeout page.
                        string password = DWCookie.PWD;
                        if (password == null || password.Length == 0)
                            Global.RedirectToSessionTimeoutPage(HttpContext.Current.Response);

                        XmlNode passwordNode = xmlSchedulerDocument.CreateNode(XmlNodeType.Element, "password", null);
                        passwordNode.InnerText = password;
                        exportNode.InsertAfter(passwordNode, userNameNode);

                        if (Global.DWAuthMode == DVSecurity.AuthMode.DDI)
                        {
                            XmlNode ddiModeNode = xmlSchedulerDocument.CreateNode(XmlNodeType.Element, "ddimode", null);
                            exportNode.InsertAfter(ddiModeNode, passwordNode);
                        }
                    }
                }
            }

            // The two checkbox choices are passed to the task manager as 1 or 0.
            int i_ConvertPath = chkConvertPaths.Checked ? 1 : 0;
            int i_IncrementNameOfTask = chkOverwriteTasks.Checked ? 1 : 0;

            string url = string.Format("{0}://{1}:{2}{3}/Display.aspx", Context.Request.Url.Scheme, 
                Context.Request.Url.Host, Context.Request.Url.Port, Context.Request.ApplicationPath);

            DVTaskManager tm = DWTasks.TaskManager;

            string preparedXML = xmlSchedulerDocument.InnerXml;

            // preparedXML is passed by ref and replaced with the manager's prepared form; the
            // returned string is only written to the trace.
            string verif = tm.PrepareXMLTasksToImport(taskProcessXML, ref preparedXML,
                url, i_IncrementNameOfTask, i_ConvertPath);

            HttpContext.Current.Trace.Write("Tasks and Schedules Import: ", verif);

            // The remaining checks run on the prepared XML, not on the upload as received.
            xmlSchedulerDocument.LoadXml(preparedXML);

            string isError = "";
            string jobNames;

            // With several distinct users, the check lists export jobs whose user is not the
            // current one, or that still carry the other mode's credential element. In Windows
            // mode, the query reads job[type='export' and (user!=<quoted user> or
            // password)]/jobname.
            if(nbUsers>1)
            {              
                string xPath    = "scheduler/jobs/job[type='export' and (user!=";
                xPath += ToXPathLiteral(objUser.User);
                if(Global.DWAuthMode == DVSecurity.AuthMode.Windows)
                {
                    xPath += " or password)]/jobname";
                }
                else
                {
                    xPath += " or wauthgroups)]/jobname";
                }

                XmlNodeList nodeList = xmlSchedulerDocument.SelectNodes(xPath);

                jobNames = FormatListNodeNames(nodeList);

                if (jobNames.Length > 0)
                {
                    // Double if because nodelist has to be computed just one time
                    string message = Resources.Tasks.ImportTasksRes_Auth;
                    isError += message.Replace("%1", jobNames);
                }
            }

            // Export jobs carrying an outpwd element are listed with a database-password message.
            bool containsDBPassword = 
                xmlSchedulerDocument.SelectNodes("scheduler/jobs/job[type='export']/outpwd").Count>0;
            if(containsDBPassword)
            {
                string xPath    = "scheduler/jobs/job[type='export' and outpwd]/jobname";
                    
                XmlNodeList nodeList = xmlSchedulerDocument.SelectNodes(xPath);

                jobNames = FormatListNodeNames(nodeList);

                if(jobNames.Length>0)
                {
                    string message = Resources.Tasks.ImportTasksRes_AuthDB;
                    isError += message.Replace("%1", jobNames);
                }
            }

            // Check for invalid WFV path 
            string xPath_AllExportJob = "scheduler/jobs/job[type='export']";

            XmlNodeList nodeList_AllExportJob = xmlSchedulerDocument.SelectNodes(xPath_AllExportJob);
            // Every export job is checked for a missing project file.
            jobNames = FormatListNodeNamesForInvalidWFV(nodeList_AllExportJob);
            if (jobNames.Length > 0)
            {
                string message = Resources.Tasks.ImportTasksRes_BuilderPath;
                message = message.Replace("%1", jobNames);
                isError += message;
            }


            // Tasks with account information are listed with the run-profile message.
            containsDBPassword =
                xmlSchedulerDocument.SelectNodes("scheduler/tasks/task/accountinformation").Count > 0;
            if (containsDBPassword)
            {
                string xPath = "scheduler/tasks/task[accountinformation]/taskname";

                nodeList_AllExportJob = xmlSchedulerDocument.SelectNodes(xPath);

                jobNames = FormatListNodeNames(nodeList_AllExportJob);

                if (jobNames.Length > 0)
                {
                    string message = Resources.Tasks.ImportTasksRes_ProfileRun;
                    isError += message.Replace("%1", jobNames);
                }
            }

            // Any finding stops the direct import: the prepared XML waits in view state and the
            // results panel shows the messages, so the user can confirm or go back.
            if(isError.Length>0)
            {
                XMLTasksImport = xmlSchedulerDocument.InnerXml;
                
                labResImportTasks.Text = isError;

                panImportTasks.Visible = false;
                panResImport.Visible = true;
            }
            else
            {
                // With no findings, the prepared XML is imported at once and the user goes to the
                // schedules list.
                verif = tm.ImportXMLTasks(xmlSchedulerDocument.InnerXml);
                HttpContext.Current.Trace.Write("Tasks and Schedules Import: ", verif);

                Response.Redirect("Schedules.aspx", true);
            }
         }
        catch (System.Exception error)
        {
            labError.Visible = true;
            string s = String.Format("{0} : {1}", Resources.Resources.Error, error.Message);
            // The message is converted to ASCII, which turns every non-ASCII character into '?',
            // and is then HTML-encoded for the label.
            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] data = ASCIIEncoding.UTF8.GetBytes(s);
            byte[] asciiBytes = ASCIIEncoding.Convert(ASCIIEncoding.UTF8, ASCIIEncoding.ASCII, data);
            string result = ascii.GetString(asciiBytes);
            labError.Text = System.Web.HttpUtility.HtmlEncode(result);
        }
    }

    protected void ClickBackFinishTasks(System.Object sender, System.EventArgs e)
    {
        // Going back drops the pending XML, so a later Finish imports nothing.
        XMLTasksImport = null;
        labResImportTasks.Text = "";
        panImportTasks.Visible = true;
        panResImport.Visible = false;
    }

    protected void ClickFinishImport(System.Object sender, System.EventArgs e)
    {
        try
        {
            // Null means nothing is pending, as after ClickBackFinishTasks; the user is still
            // redirected to the schedules list.
            if (XMLTasksImport != null)
            {
                DVTaskManager tm = DWTasks.TaskManager;

                string verif = tm.ImportXMLTasks(XMLTasksImport);
                HttpContext.Current.Trace.Write("Tasks and Schedules Import: ", verif);
            }

            Response.Redirect("Schedules.aspx", true);
        }
        catch (System.Exception error)
        {
            labError.Visible = true;
            labError.Text = System.Web.HttpUtility.HtmlEncode(Resources.Resources.Error + " : " + error.Message);
        }
    }

    #endregion

}
