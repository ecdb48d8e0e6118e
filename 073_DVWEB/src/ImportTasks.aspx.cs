using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using System.IO;
using System.Linq;

using DVWEB;
using DVBLL;
using DVWEB.DWMenuItems;
using Resources;
using DVWEB.DWScheduler;
using DataDynamicsSchedValidator.Shared;

using ZalviRo.Web.UI.Controls;

public partial class DVWEB_Tasks_ImportTasks : System.Web.UI.Page
{
	static string _XMLTasksImport = "_XMLTasksImport";
	/// <summary>
	/// Prepared XML held between the summary panel and the final import, and null when nothing is
	/// pending.
	/// </summary>
	protected string XMLTasksImport
	{
		get { return ViewState[_XMLTasksImport] as string; }
		set { ViewState[_XMLTasksImport] = value; }
	}

	//create just the link for the current page
	private MenuLink GetCurrentPageLink()
	{
		MenuLink CurrentPageLink = new MenuLink()
		{
			URL = Request.Url.AbsolutePath,
			Text = Resources.Tasks.TASKS_ImportTasks,
			target = "_self"
		};

		return CurrentPageLink;
	}

	#region Events

	protected void Page_PreInit(object sender, EventArgs e)
	{
		// Only the administrator check applies to every request. The licence check runs in
		// Page_Load on the first load only.
		if (!DWState.DVUser.IsAdministrator)
			throw new HttpException(403, Resources.Resources.PageForbidden);

		Page.Theme = DWCookie.Theme;
		Page.ViewStateEncryptionMode = System.Web.UI.ViewStateEncryptionMode.Always;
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

	protected void Page_Load(object sender, System.EventArgs e)
	{
		if (IsPostBack)
		{
			//place here code to execute when V Web postback occurs
			Global.ManageNewSession(Session, Response);
			return;
		}

		//Modify pages access by V Web menu and navbar
		if (!DWState.DVUser.IsAdministrator || !Global.IsLicenceScheduledTasks)
		{
			// endResponse true ends the request, so the rest of Page_Load runs only for licensed
			// administrators.
			Response.Redirect("Default.aspx", true);
		}
		DWState.NavMenuState = DVNavMenuState.Planify;

		IEnumerable<h<String, String, String>> navEntities =
			from lnk in new List<MenuLink> { DWState.GetHomeRootLink(""), DWState.GetCurrentNavMenuSectionLink(""), GetCurrentPageLink() }
			select new h<String, String, String>(lnk.Text, lnk.URL, lnk.target);
		ctrlNavBar.DataSource = navEntities;
		ctrlNavBar.DataBind();

		//initialize the page title
		this.Page.Title = DWDisplay.BuildPageTitle(navEntities.Last().Text);
	}
	#endregion

	#region Import Infos

	protected void ClickInfosContinue(Object sender, EventArgs e)
	{
		panImportTasksInfos.Visible = false;
		panImportTasks.Visible = true;
	}

	protected void ClickBackImportTasks(Object sender, EventArgs e)
	{
		panImportTasksInfos.Visible = true;
		panImportTasks.Visible = false;
	}
	protected void ClickCancel(Object sender, EventArgs e)
	{
		Response.Redirect("Planify.aspx", true);
	}

	#endregion

	#region Import Tasks

	/// <summary>
	/// Joins inner texts with commas and no spaces, so jobs A and B give "A,B". An empty list gives
	/// an empty string, which callers treat as nothing to report.
	/// </summary>
	protected string FormatListNodeNames(XmlNodeList list)
	{
		string nodeNamesList = "";
		if (list.Count > 0)
		{
			nodeNamesList = list.Item(0).InnerText;

			for (int i = 1; i < list.Count; i++)
			{
				nodeNamesList += "," + list.Item(i).InnerText;
			}
		}

		return nodeNamesList;
	}

	protected void ClickImportTasks(Object sender, EventArgs e)
	{
		labError.Visible = false;
		string tName;
		XmlNodeList jobNodes;
		string nodeNamesList;

		try
		{
			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, DTDs or external entities referenced by the uploaded file are not
			// fetched.
			xmlDoc.XmlResolver = null;
			string xmlString = string.Empty;

			//verify the file is valid and is an xml file
			if (XMLFileUpload.HasFile)
			{
				try
				{
					// A leading 0xFF 0xFE is the UTF-16 little-endian byte order mark. The decoded
					// text then starts with U+FEFF, which Substring(1) drops before LoadXml. A
					// UTF-8 file, with or without its mark, is read as UTF-8; any other file is
					// decoded with the system default code page. A one-byte file throws here and
					// gets the no-XML message.
					if (XMLFileUpload.FileBytes[0] == 0xFF &&
						XMLFileUpload.FileBytes[1] == 0xFE)
					{
						xmlString = Encoding.Unicode.GetString(XMLFileUpload.FileBytes);
						xmlString = xmlString.Substring(1);
					}
					else if (XMLFileUpload.FileBytes.Length >= 3 && XMLFileUpload.FileBytes[0] == 0xEF &&
						XMLFileUpload.FileBytes[1] == 0xBB && XMLFileUpload.FileBytes[2] == 0xBF)
					{
						xmlString = Encoding.UTF8.GetString(XMLFileUpload.FileBytes, 3, XMLFileUpload.FileBytes.Length - 3);
					}
					else
					{
						try
						{
							xmlString = new UTF8Encoding(false, true).GetString(XMLFileUpload.FileBytes);
						}
						catch (ArgumentException)
						{
							xmlString = Encoding.Default.GetString(XMLFileUpload.FileBytes);
						}
					}
					xmlDoc.LoadXml(xmlString);
				}
				catch (Exception)
				{
					labError.Visible = true;
					labError.Text = HttpUtility.HtmlEncode(Resources.Tasks.ImportTasks_NoXMLFile);
					return;
				}
			}
			else
			{
				labError.Visible = true;
				labError.Text = HttpUtility.HtmlEncode(Resources.Tasks.ImportTasks_NoXMLFile);
				return;
			}

			//convert to string before return all results
			string strXMLTask;
			// strXMLTask keeps the uploaded XML, indented, as it was before the owner, alias and
			// authentication edits below. Both versions go to PrepareXMLTasksToImport.
			XmlWriterSettings xWriteSettings = new XmlWriterSettings();
			xWriteSettings.Indent = true;
			using (StringWriter sw = new StringWriter())
			using (XmlWriter xw = XmlWriter.Create(sw, xWriteSettings))
			{
				xmlDoc.Save(xw);
				strXMLTask = sw.ToString();
			}

			//add the owner field to all the jobs if it doesnt exist
			DVUser usr = DWState.DVUser;
			// Every job gets the importing user as owner, replacing any owner already in the file.
			foreach (XmlNode node in xmlDoc.SelectNodes("scheduler/jobs/job"))
			{
				XmlNode nodeOwner = node.SelectSingleNode("owner");
				if (nodeOwner == null)
				{
					nodeOwner = xmlDoc.CreateNode(XmlNodeType.Element, "owner", null);
					node.AppendChild(nodeOwner);
				}
				nodeOwner.InnerText = DWState.DVUser.User;
			}

			//convert as always to the alias of the menu if we have only the ID
			foreach (XmlNode node in xmlDoc.SelectNodes("scheduler/jobs/job[type='export']/menualias"))
			{
				string menuAlias = node.InnerText;
				long menuID;
				// Only values that parse as a whole number are looked up. When a menu is found its
				// description replaces the value, otherwise the value is kept.
				if (long.TryParse(menuAlias, out menuID))
				{
					DVMenu menuInfo = usr.GetMenuByAlias(menuAlias);
					if (menuInfo != null)
						node.InnerText = menuInfo.Description;
				}
			}

			//Handling of Tasks Owners, the preserve auth flag indicate if will ignore all the passwords
			//to login, or will include the correct password information to login. When the flag is not 
			//included will set the correct password
			if (chkPreserveAuth.Checked)
			{
				(xmlDoc.SelectSingleNode("scheduler") as XmlElement)?.SetAttribute("preserveAuth", "true");
			}
			else
			{
				// Without preserveAuth, authentication is rebuilt for the importing user.
				// Membership mode uses the user's groups, while credential and Radius modes use
				// the password from the cookie. In other modes this node stays null.
				XmlNode notTasksNode = null;
				if (Global.DWAuthMode == DVSecurity.AuthMode.MembershipDB)
				{
					notTasksNode = xmlDoc.CreateNode(XmlNodeType.Element, "wauthgroups", null);
					for (int i = 0; i < usr.Groups.Length; i++)
					{
						XmlNode xnGroup = xmlDoc.CreateNode(XmlNodeType.Element, "groupname", null);
						xnGroup.InnerText = usr.Groups[i];
						notTasksNode.AppendChild(xnGroup);
					}
				}
				else if (Global.DWAuthMode == DVSecurity.AuthMode.Credential || Global.DWAuthMode == DVSecurity.AuthMode.Radius)
				{
					string userPass = DWCookie.PWD;
					// Nothing can be written into the jobs without a password, so the user is sent
					// to the session timeout page.
					if (userPass == null || userPass.Length == 0)
					{
						Global.RedirectToSessionTimeoutPage(HttpContext.Current.Response);
					}

					notTasksNode = xmlDoc.CreateNode(XmlNodeType.Element, "password", null);
					notTasksNode.InnerText = userPass;
				}

				// Every authentication child is removed first, so each export job ends with
				// exactly one set for the importing user. The Clone calls give each job its own
				// copy, since one node cannot have two parents.
				foreach (XmlNode node in xmlDoc.SelectNodes("scheduler/jobs/job[type='export']"))
				{
					XmlNode nodeUser = node.SelectSingleNode("user");
					nodeUser.InnerText = usr.User;

					//just remove all the authentication nodes possibilities
					if (node.SelectSingleNode("wauthgroups") != null)
					{
						node.RemoveChild(node.SelectSingleNode("wauthgroups"));
					}
					if (node.SelectSingleNode("password") != null)
					{
						node.RemoveChild(node.SelectSingleNode("password"));
					}
					if (node.SelectSingleNode("ddimode") != null)
					{
						node.RemoveChild(node.SelectSingleNode("ddimode"));
					}
					if (node.SelectSingleNode("radiusmode") != null)
					{
						node.RemoveChild(node.SelectSingleNode("radiusmode"));
					}
					
					//insert the authentication node
					if (Global.DWAuthMode == DVSecurity.AuthMode.MembershipDB)
					{
						//insert the notTasksNode after the userNode
						node.InsertAfter(notTasksNode.Clone(), nodeUser);
					}
					else if (Global.DWAuthMode == DVSecurity.AuthMode.Credential)
					{
						//insert the notTasksNode after the userNode    
						node.InsertAfter(notTasksNode.Clone(), nodeUser);
					}
					else if (Global.DWAuthMode == DVSecurity.AuthMode.Radius)
					{
						//insert the notTasksNode after the userNode    
						node.InsertAfter(notTasksNode.Clone(), nodeUser);

						//Add the Radius Mode Node
						XmlNode newNode = xmlDoc.CreateNode(XmlNodeType.Element, "ddimode", null);
						// This is also inserted right after user, so the order becomes user,
						// ddimode, then the password node added above.
						node.InsertAfter(newNode, nodeUser);
					}
					else if (Global.DWAuthMode == DVSecurity.AuthMode.SSO)
					{
					    //Add the SSO Node
					    XmlNode newNode = xmlDoc.CreateNode(XmlNodeType.Element, "ddimode", null);
					    // SSO gets only the empty ddimode element, with no password or groups.
					    node.InsertAfter(newNode, nodeUser);
					}
				}
			}

			//prepare the tasks or schedule
			//DVWeb address must be absolute otherwise will not work due to Export tasks
			int convertPaths = chkConvertPaths.Checked ? 1 : 0;
			int overwriteTasks = chkOverwriteTasks.Checked ? 1 : 0;
			string DVWebAddress = String.Format("{0}://{1}:{2}{3}/Display.aspx", HttpContext.Current.Request.Url.Scheme, HttpContext.Current.Request.Url.Host, HttpContext.Current.Request.Url.Port, HttpContext.Current.Request.ApplicationPath);

			DVTaskManager tm = DWTasks.TaskManager;
			string xmlInfo = xmlDoc.InnerXml;
			// xmlInfo goes in by ref and comes back as the prepared document that is reloaded
			// below. strInfo is only traced.
			string strInfo = tm.PrepareXMLTasksToImport(strXMLTask, ref xmlInfo, DVWebAddress, overwriteTasks, convertPaths);

			HttpContext.Current.Trace.Write("Tasks and Schedules Import: ", strInfo);

			xmlDoc.LoadXml(xmlInfo);

			//Steps to display the next page
			string txtTasks = string.Empty;

			//1) we need to verify if we have the export task with **AuthDB** that is not going to have the database password

			//get all the export task with the password and outpwd not empty, at this moment we insert empty in the password and the output
			//even we try to get all the information from the profile, sometimes all the proper information will not be at the profile level
			//we will reset the password and that's it
			if (xmlDoc.SelectNodes("scheduler/jobs/job[type='export']/outpwd").Count > 0)
			{
				// A job is listed whenever it has an outpwd element, whatever its value.
				tName = "scheduler/jobs/job[type='export' and outpwd]/jobname";
				XmlNodeList nodeList = xmlDoc.SelectNodes(tName);
				nodeNamesList = FormatListNodeNames(nodeList);

				if (nodeNamesList.Length > 0)
				{
					string txt = Resources.Tasks.ImportTasksRes_AuthDB;
					txtTasks += txt.Replace("%1", nodeNamesList);
				}
			}

			//2) Verify the format of the Web Form Viewer is valids
			tName = "scheduler/jobs/job[type='export']";
			jobNodes = xmlDoc.SelectNodes(tName);
			nodeNamesList = FormatListNodeNamesForInvalidWFV(jobNodes);

			//if we have something is because the selected format is not valid for web form viewer
			if (nodeNamesList.Length > 0)
			{
				string txt = Resources.Tasks.ImportTasksRes_BuilderPath;
				txtTasks += txt.Replace("%1", nodeNamesList);
			}

			//3) Verify the Run as profile of a task
			if (xmlDoc.SelectNodes("scheduler/tasks/task/accountinformation").Count > 0)
			{
				tName = "scheduler/tasks/task[accountinformation]/taskname";
				jobNodes = xmlDoc.SelectNodes(tName);
				nodeNamesList = FormatListNodeNames(jobNodes);

				if (nodeNamesList.Length > 0)
				{
					string txt = Resources.Tasks.ImportTasksRes_ProfileRun;
					txtTasks += txt.Replace("%1", nodeNamesList);
				}
			}

			//4) Verify the Password and set empty if the selected password is a Reset
			if (xmlDoc.SelectNodes("scheduler/jobs/job[type='export' and password='#reset#']").Count > 0)
			{
				// The selected nodes are jobname elements, so ../password reaches the same job's
				// password, which is blanked below.
				tName = "scheduler/jobs/job[type='export' and password='#reset#']/jobname";
				jobNodes = xmlDoc.SelectNodes(tName);
				nodeNamesList = FormatListNodeNames(jobNodes);

				if (nodeNamesList.Length > 0)
				{
					string txt = Resources.Tasks.ImportTasksRes_ExportTaskPasswordReset;
					txtTasks += txt.Replace("%1", nodeNamesList);
				}

				//set empty
				foreach (XmlNode node in jobNodes)
				{
					node.SelectSingleNode("../password").InnerText = "";
				}
			}

			//5) Verify the Output Password and set empty if the selected password is a Reset
			if (xmlDoc.SelectNodes("scheduler/jobs/job[type='export' and outpwd='#reset#']").Count > 0)
			{
				tName = "scheduler/jobs/job[type='export' and outpwd='#reset#']/jobname";
				jobNodes = xmlDoc.SelectNodes(tName);
				nodeNamesList = FormatListNodeNames(jobNodes);

				if (nodeNamesList.Length > 0)
				{
					string txt = Resources.Tasks.ImportTasksRes_ExportTaskOutPwdReset;
					txtTasks += txt.Replace("%1", nodeNamesList);
				}

				//set empty
				foreach (XmlNode node in jobNodes)
				{
					node.SelectSingleNode("../outpwd").InnerText = "";
				}
			}

			//6) Verify the Schedule Password and set empty if the selected password is a Reset
			if (xmlDoc.SelectNodes("scheduler/tasks/task[password='#reset#']").Count > 0)
			{
				tName = "scheduler/tasks/task[password='#reset#']/taskname";
				jobNodes = xmlDoc.SelectNodes(tName);
				nodeNamesList = FormatListNodeNames(jobNodes);

				if (nodeNamesList.Length > 0)
				{
					string txt = Resources.Tasks.ImportTasksRes_SchedulePasswordReset;
					txtTasks += txt.Replace("%1", nodeNamesList);
				}

				//set empty
				foreach (XmlNode node in jobNodes)
				{
					node.SelectSingleNode("../password").InnerText = "";
				}

			}

			//depending on the result we will continue
			if (txtTasks.Length > 0)
			{
				// Any warning stops the import here. The edited XML, with reset markers already
				// blanked, stays in ViewState until the user confirms with Finish.
				XMLTasksImport = xmlDoc.InnerXml;
				labResImportTasks.Text = txtTasks;

				panImportTasks.Visible = false;
				panResImport.Visible = true;
			}
			else
			{
				strInfo = tm.ImportXMLTasks(xmlDoc.InnerXml);
				HttpContext.Current.Trace.Write("Tasks and Schedules Import: ", strInfo);

				Response.Redirect("Schedules.aspx", true);
			}
		}
		catch (Exception ex)
		{
			labError.Visible = true;
			string txt = string.Format("{0} : {1}", Resources.Resources.Error, ex.Message);

			// Converting to ASCII turns characters outside ASCII into '?' before the text is HTML
			// encoded for the label.
			ASCIIEncoding ascii = new ASCIIEncoding();
			byte[] from = Encoding.UTF8.GetBytes(txt);

			byte[] asciibytes = Encoding.Convert(Encoding.UTF8, Encoding.ASCII, from);
			string resultString = ascii.GetString(asciibytes);

			labError.Text = HttpUtility.HtmlEncode(resultString);
		}
	}

	#endregion

	#region Finish Import Tasks

	protected void ClickBackFinishTasks(Object sender, EventArgs e)
	{
		// Clearing the pending XML means a later Finish imports nothing.
		XMLTasksImport = null;
		labResImportTasks.Text = "";

		panImportTasks.Visible = true;
		panResImport.Visible = false;
	}

	protected void ClickFinishImport(Object sender, EventArgs e)
	{
		try
		{
			string strInfo;
			// With no pending XML, Finish only redirects.
			if (XMLTasksImport != null)
			{
				strInfo = DWTasks.TaskManager.ImportXMLTasks(XMLTasksImport);
				HttpContext.Current.Trace.Write("Tasks and Schedules Import: ", strInfo);
			}

			Response.Redirect("Schedules.aspx", true);
		}
		catch (Exception ex)
		{
			labError.Visible = true;
			labError.Text = HttpUtility.HtmlEncode(Resources.Resources.Error + " : " + ex.Message);
		}
	}
	#endregion
}
