/*
 * Drives a Web Forms page that creates a scheduled export task or edits a stored one, turning the
 * form into a DVExportTaskItem that is saved through DWTasks.TaskManager. Page_PreInit checks
 * licence and rights, OnInit builds the alert attribute rows, and Page_Load fills the form once
 * per visit, either from the menu item named in the query string or from the stored task.
 * OnPreRender then shows or hides destination rows by output format and fills sheet, cell and
 * write mode, while FinishClick runs validation and SaveTask assembles the item in
 * GetCurrentTaskItem. State shared across these steps lives in DWState (menu exe item, menu alias,
 * task name) and in the page ViewState exposed as WorkingState. Static page methods split a
 * browsed "/alias/folder/..." path into menu alias, shared folder id, relative path and query
 * string, both for client script and for the hidden destination fields.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Services;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Specialized;

using ZalviRo.Secure.UserManagement;

using DVBLL;
using DVWEB;
using DVWEB.UserControls;


public partial class DVWEB_Tasks_ExportTask : System.Web.UI.Page
{
  /// <summary>
  /// Control fields matched by ID to the page markup; their values survive postbacks through
  /// ViewState and post data, which GetCurrentTaskItem reads on the Finish click.
  /// </summary>
  protected Zalviro.Web.UI.Controls.ImpStyleSheet.StylePlaceHolder StylePlaceHolder1;
  protected Zalviro.Web.UI.Controls.ImpStyleSheet.Style Style1;
  protected ScriptManagerProxy ScriptManagerProxy1;
  protected NavBarControl ctrlNavBar;
  protected UpdatePanel upanGeneral;
  protected Label labGeneralTitle;
  protected Label labName;
  protected TextBox txtTaskName;
  protected Label labComment;
  protected TextBox txtComment;
  protected Label lebSourceTitle;
  protected Label labMenuAlias;
  protected Label valMenuAlias;
  protected Label labMenuItem;
  protected Label valMenuItem;
  protected TableRow SourceRelPathRow;
  protected Label labRelativePath;
  protected Label valRelativePath;
  protected TableRow SourceItemNameRow;
  protected Label labItemName;
  protected Label valItemName;
  protected UpdatePanel upanTaskParams;
  protected Table ParamSection;
  protected Label labParamTitle;
  protected ParamsControl ParamsControl1;
  protected TableRow ParamIterateRow;
  protected CheckBox chkParamIterateOn;
  protected DropDownList ddlParamIterateOn;
  protected UpdateProgress uproParams;
  protected UpdatePanel upanDest;
  protected Panel panDest;
  protected Label labDestTitle;
  protected Label labOutputFormat;
  protected OutputFormatControl CtrlOutputFormat;
  protected TableRow DirDestRow;
  protected Label labDirDest;
  protected TextBox txtDirDest;
  /// <summary>
  /// These hidden fields hold the destination split by UpdateHiddenFieldsForDest; CheckDestination
  /// refreshes them before validation and GetCurrentTaskItem uses them to build the export path and
  /// the alert URL.
  /// </summary>
  protected HiddenField outMenuAlias;
  protected HiddenField outSharedFolder;
  protected HiddenField outRelPath;
  protected HiddenField outDestQS;
  protected System.Web.UI.WebControls.Image butBrowse;
  protected TableRow FileDestRow;
  protected Label labFileDest;
  protected TextBox txtFileDest;
  protected TableRow FMTFileRow;
  protected Label labFMTFile;
  protected TextBox txtFormatFile;
  protected TableRow TableDestRow;
  protected Label labTableDest;
  protected TextBox txtTableDest;
  protected TableRow FileSuffixRow;
  protected Label labSuffix;
  protected DropDownList ddlSuffix;
  protected TableRow DBWriteModeRow;
  protected Label labWriteMode;
  protected DropDownList ddlWriteMode;
  protected TableRow ExcelSheetRow;
  protected Label labSheet;
  protected TextBox txtSheet;
  protected TableRow ExcelCellRow;
  protected Label labCell;
  protected TextBox txtCell;
  protected TableRow ExcelModeRow;
  protected Label labExcelWriteMode;
  protected DropDownList ddlExcelWriteMode;
  /// <summary>
  /// Disabled in OnPreRender when the output is ExcelPT, so the insert write mode cannot be chosen
  /// for that format.
  /// </summary>
  protected ListItem liInsertExcel;
  protected TableRow RoambiRow1;
  protected CheckBox chkAllViewsInSameSheet;
  protected TableRow RoambiRow2;
  protected CheckBox chkIncludeRowHeadings;
  protected UpdatePanel upanOutCnx;
  protected Table tabOutputCnx;
  protected Label labOutputCnxTitle;
  protected TableHeaderCell TableHeaderCell22;
  protected Label labUserID;
  protected TextBox txtUserId;
  protected Label labPwd;
  protected TextBox txtPwd;
  protected ZalviRo.Web.UI.Controls.HighlightLabel labWarningPassword;
  protected UpdateProgress uproDest;
  protected UpdatePanel upanAlert;
  protected Table TabAlert;
  protected Label labAlertTitle;
  protected CheckBox chkSendAlert;
  protected DropDownList ddlAlertType;
  protected TableRow rowWarningPwdAlert;
  protected ZalviRo.Web.UI.Controls.HighlightLabel labWarningPasswordAlert;
  protected UpdatePanel upanFail;
  protected Table TabFail;
  protected TableHeaderCell TableHeaderCell1;
  protected Label labFailTitle;
  protected CheckBox chkCriticalTask;
  protected CheckBox chkSendMailWhenFail;
  protected Table TabMail;
  protected TextBox txtMailFrom;
  protected TextBox txtMailTo;
  protected TextBox txtMailSubject;
  protected TextBox txtMailBody;
  protected CheckBox chkSendErrorEventViewer;
  protected UpdatePanel upanSave;
  protected ZalviRo.Web.UI.Controls.HighlightLabel labTaskError;
  protected ZalviRo.Web.UI.Controls.HighlightLabel highlightDDIWarning;
  protected Button butFinish;
  protected HtmlInputButton butCancel;

  /// <summary>
  /// Runs before any control work, so a user without the scheduled-task licence or the create-task
  /// right gets a 403 before the form is built; the theme is assigned here because Page.Theme can
  /// only be set during PreInit.
  /// </summary>
  protected void Page_PreInit(object sender, EventArgs e)
  {
		if(!Global.IsLicenceScheduledTasks || !DWState.DVUser.CanCreateTask)
    {
      throw new HttpException(403, Resources.Resources.PageForbidden);     
    }
    Page.Theme = DWCookie.Theme;
  }

  /// <summary>
  /// Breadcrumb entry for this page: the text is the edited task name, or the new-task title when
  /// DWState.DVTaskName is null.
  /// </summary>
  private DWMenuItems.MenuLink GetCurrentPageLink()
  {
    return new DWMenuItems.MenuLink() { URL = Request.Url.ToString(), 
      Text = DWState.DVTaskName == null ? Resources.Tasks.NewExportTaskPageTitle: DWState.DVTaskName, 
      target = "_self" };
  }

  /// <summary>
  /// MasterViewState, WorkingState and ParamControl_StateBagEvent all return this page's ViewState,
  /// so the output format stored through DWState.SetOutputFormat(WorkingState, ...) and whatever
  /// ParamsControl1 keeps share one bag that survives postbacks.
  /// </summary>
  public StateBag MasterViewState
  {
    get
    {
      return this.ViewState;
    }
  }

  public StateBag WorkingState
  {
    get
    {
      return MasterViewState;
    }
  }

  /// <summary>
  /// Answers ParamsControl1.StateBagEvent, wired in OnInit, by handing the control the page
  /// ViewState.
  /// </summary>
  public StateBag ParamControl_StateBagEvent(object sender, EventArgs e)
  {
    return WorkingState;
  }

  /// <summary>
  /// Relative path of the exported item inside its shared folder, kept in ViewState so
  /// GetCurrentTaskItem can still read it on the Finish postback. In edit mode it is only set when
  /// the exported node is a shared folder item.
  /// </summary>
  private string RelativePathExportedItem
  {
    get
    {
      return (string)ViewState["_RelativePathExportedItem"];
    }
    set
    {
      ViewState["_RelativePathExportedItem"] = value;
    }
  }

  /// <summary>
  /// Alert rows are created on every request, postbacks included, and before ViewState and post
  /// data are loaded; without this their TabRow_i_j controls would not exist to receive typed
  /// values, and the FindControl lookups in Page_Load and GetCurrentTaskItem would find nothing.
  /// </summary>
  protected override void OnInit(EventArgs e)
  {
    base.OnInit(e);
    ParamsControl1.StateBagEvent += new StateBagEventHandler(ParamControl_StateBagEvent);
    BuildAlertsSection();
  }

  /// <summary>
  /// On a postback only the session is refreshed and the method returns; everything below runs on
  /// the first request only, and later requests rely on ViewState and posted control values.
  /// </summary>
  protected void Page_Load(object sender, EventArgs e)
  {

    if (IsPostBack)
      Global.ManageNewSession(Session, Response);

    if (IsPostBack)
      return;
    // Page methods are switched on so client script can call the static [WebMethod] members at the
    // end of this class.
    ScriptManager scriptManager = (ScriptManager)Master.FindControl("ScriptManager1");
    scriptManager.EnablePageMethods = true;

    DWState.NavMenuState = DVNavMenuState.Planify;

    // Reset TaskName when a new task is created
    if (DVQS.GetDWState(Page.Request.QueryString) == null)
    {
      DWState.DVTaskName = null;
      DWState.DVScheduleName = null;
      DWState.DVLastTreeTaskItem = null;
    }

    DVUser curUser = DWState.DVUser;

    // A null task name here selects the new-task branch below; any other value selects the edit
    // branch.
    DWState.DVTaskName = DVQS.GetTaskName(Request.QueryString);

    List <DWMenuItems.MenuLink> navLinks = new List <DWMenuItems.MenuLink>();
    navLinks.Add(DWState.GetHomeRootLink());
    navLinks.Add(DWState.GetCurrentNavMenuSectionLink());
    navLinks.Add(DWState.GetTasksLink());
    navLinks.Add(GetCurrentPageLink());

    // Each link's text, URL and target are passed to ae for the nav bar, and the last link (this
    // page) gives the page title.
    var aes = (from DWMenuItems.MenuLink lnk in navLinks select new ae<string, string, string>(lnk.Text, lnk.URL, lnk.target));
    ctrlNavBar.DataSource = aes;
    ctrlNavBar.DataBind();
    this.Page.Title = DWDisplay.BuildPageTitle(aes.Last().Text);

    if (Global.DWAuthMode == DVSecurity.AuthMode.DDIAuth)
      highlightDDIWarning.Visible = true;
    // Resource Settings
    labSheet.Text = Resources.Resources.Sheet;
    labCell.Text = Resources.Resources.Cell;

    // new Export Task creation
    if (DWState.DVTaskName == null)
    {
      // The item read under "taskkey" is stored back with SetMenuExeItem so that OnPreRender and
      // GetCurrentTaskItem, which call GetMenuExeItem(Context), work on this same item.
      DVMenuExeItem item = DWState.GetMenuExeItem(Context, "taskkey");
      DWState.SetMenuExeItem(Context, item);

      DVMenu menu = curUser.GetMenu(DWState.MenuAlias);
      if (menu == null)
      {
        throw new Exception(Resources.Tasks.Task_MenuItemNotExist);
      }
      if (!menu.CanCreateExportTask)
      {
        throw new HttpException(403, Resources.Resources.PageForbidden);     
      }
      // These default topics are what GetDefaultTopicOutput reads later to propose sheet, cell and
      // write mode.
      DWState.OutputDefaultTopics = menu.GetDefaultBuilderOutputsTopics(item.Id);
      RelativePathExportedItem = DVQS.GetRelativePath(HttpContext.Current.Request.QueryString);
      DVMenuItem menuItem = menu.GetMenuItem(item.Id, RelativePathExportedItem);
      valMenuAlias.Text = menu.Description;
      valMenuItem.Text = string.Format("{0} ({1})", menuItem.Text, menuItem.Id);
      // The type test is exact (typeof(...).Equals(GetType())), so only an object whose runtime
      // type is DVMenuSharedFolderItem itself shows the relative path and item name rows.
      if (typeof(DVMenuSharedFolderItem).Equals(menuItem.GetType()))
      {
        DVMenuSharedFolderItem sharedItem = (DVMenuSharedFolderItem)menuItem;
        SourceRelPathRow.Visible = true;
        SourceItemNameRow.Visible = true;
        // For a group shared folder the first component of the relative path is dropped with
        // PathRemoveComponent(..., 0), backslashes become '/', and the parent folder text is
        // prefixed to the item text.
        if (sharedItem.IsGroupSharedFolder)
        {
          DVMenuItem parentFolder = menu.GetMenuItem(item.Id);
          valMenuItem.Text = string.Format("{0}/{1} ({2})", parentFolder.Text, menuItem.Text, menuItem.Id);
          valRelativePath.Text = DVMenuSharedFolderItem.PathRemoveComponent(RelativePathExportedItem, 0).Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
        else
        {
          valRelativePath.Text = RelativePathExportedItem;
        }
        // The DV Item
        if (typeof(DVMenuReportItem).Equals(item.GetType()) || typeof(DVMenuReportBookItem).Equals(item.GetType()))
        {
          labItemName.Text = Resources.Tasks.ReportName;
        }
        else if (typeof(DVMenuCubeItem).Equals(item.GetType()) || typeof(DVMenuCubeOlapItem).Equals(item.GetType()))
        {
          labItemName.Text = Resources.Tasks.CubeName;
        }

        valItemName.Text = item.QueryName;
      }

      // Params Update Management
      ddlParamIterateOn.Items.Clear();
      // Only parameters updated by Iterate or ModeIterateMulti can be iterated on; with none, a
      // new task hides the whole row, whereas the edit branch only disables the checkbox.
      for (int j = 0; j < item.Params.Count; j++)
      {
        if (item.Params[j].TypeUpdate == DVParamTypeUpdate.Iterate
          || item.Params[j].TypeUpdate == DVParamTypeUpdate.ModeIterateMulti)
        {
          ddlParamIterateOn.Items.Add(item.Params[j].ParamName);
        }
      }
      if (ddlParamIterateOn.Items.Count == 0)
      {
        ParamIterateRow.Visible = false;
      }

      DWOutputFormat outpuFormat;
      string outpuFormatOthers;
      // The initial output format comes from the query string and is stored in WorkingState; for
      // Roambi the stored Roambi choices are restored and the sheet box stays editable only when
      // all views go to one sheet.
      DWDisplay.GetOutputFormatFromQS(Request.QueryString, out outpuFormat, out outpuFormatOthers);
      DWState.SetOutputFormat(WorkingState, outpuFormat);
      DWState.SetOutputFormatOthers(WorkingState, outpuFormatOthers);
      if (DWState.GetOutputFormat(WorkingState) == DWOutputFormat.ExcelRoambi)
      {
        chkAllViewsInSameSheet.Checked = DWState.GetRoambiAllViewsInSameSheet();
        txtSheet.Enabled = chkAllViewsInSameSheet.Checked;
        txtSheet.Text = DWState.GetRoambiSheetDest();
        txtCell.Text = DWState.GetRoambiCellDest();
      }
    }
    else // edit task
    {
      txtTaskName.Text = DWState.DVTaskName;

      DVTaskManager taskManager = DWTasks.TaskManager;
      DVTaskItem taskItem = taskManager.GetTaskItem(DWState.DVTaskName);
      // A task the user cannot edit gives a 403; a missing task or a task of another type leaves
      // the form with only its name filled.
      if (taskItem != null && !taskItem.CanEdit())
      {
        throw new HttpException(403, Resources.Resources.PageForbidden);     
      }
      if (taskItem != null && taskItem.TaskType == DVTaskItem.TASK_EXPORT_TYPE)
      {
        txtComment.Text = taskItem.Comment;

        DVExportTaskItem exportTask = (DVExportTaskItem)taskItem;
        // GetCurrentTaskItem writes menu.Description into MenuAlias, so when GetMenu finds nothing
        // for the stored value, GetMenuByAlias is tried before giving up.
        string menuAlias = exportTask.MenuAlias;
        DVMenu menu = curUser.GetMenu(menuAlias);
        if (menu == null)
        {
          menu = curUser.GetMenuByAlias(menuAlias);
        }
        if (menu == null || menu.MenuItems == null)
        {
          throw new Exception(Resources.Tasks.Task_MenuItemNotExist);
        }
        // DWState.MenuAlias is replaced by the resolved alias so that OnPreRender and
        // GetCurrentTaskItem find the same menu through GetMenu.
        DWState.MenuAlias = menu.Alias;

        long menuItemId = exportTask.MenuItemId;
        DWState.OutputDefaultTopics = menu.GetDefaultBuilderOutputsTopics(menuItemId);
        DVMenuItem exportNode = menu.GetMenuItem(menuItemId, exportTask.RelativePath);
        if (exportNode == null)
        {
          throw new Exception(Resources.Tasks.Task_MenuItemNotExist);
        }

        // File path, item name and item type are gathered to rebuild the executable item: a shared
        // folder node takes them from the stored task, a direct menu item from its typed subclass.
        // Every case of the switch assigns visionItemType or throws, so it is always set before
        // use below.
        string itemFilePath = null;
        string visionItem = null;
        long visionItemType;
        if (exportNode.SECHLPSXItemType == SECHLPSXMenuItemType.SharedFolder)
        {
          DVMenuSharedFolderItem sharedFolderToExport = (DVMenuSharedFolderItem)exportNode;
          itemFilePath = sharedFolderToExport.GetFullFilePath(exportTask.RelativePath, true);
          visionItem = exportTask.VisionItem;
          visionItemType = exportTask.VisionItemType;
        }
        else
        {
          DVMenuExeItem exeItemToExport = (DVMenuExeItem)exportNode;
          switch (exeItemToExport.D7VEMItemType)
          {
            case DVFileItemType.Query:
              DVMenuQueryItem queryItemToExport = (DVMenuQueryItem)exeItemToExport;
              itemFilePath = queryItemToExport.FileName;
              visionItem = queryItemToExport.QueryName;
              visionItemType = (int)queryItemToExport.D7VEMItemType;
              break;
            case DVFileItemType.Report:
              DVMenuReportItem reportItemToExport = (DVMenuReportItem)exeItemToExport;
              itemFilePath = reportItemToExport.FileName;
              visionItem = reportItemToExport.QueryName;
              visionItemType = (int)reportItemToExport.D7VEMItemType;
              break;
            case DVFileItemType.Pivot:
              DVMenuPivotItem pivotItemToExport = (DVMenuPivotItem)exeItemToExport;
              itemFilePath = pivotItemToExport.FileName;
              visionItem = pivotItemToExport.QueryName;
              visionItemType = (int)pivotItemToExport.D7VEMItemType;
              break;
            case DVFileItemType.Cube:
              DVMenuCubeItem cubeItemToExport = (DVMenuCubeItem)exeItemToExport;
              itemFilePath = cubeItemToExport.FileName;
              visionItem = cubeItemToExport.QueryName;
              visionItemType = (int)cubeItemToExport.D7VEMItemType;
              break;
            case DVFileItemType.ReportBook:
              DVMenuReportBookItem reportBookItemToExport = (DVMenuReportBookItem)exeItemToExport;
              itemFilePath = reportBookItemToExport.FileName;
              visionItem = reportBookItemToExport.QueryName;
              visionItemType = (int)reportBookItemToExport.D7VEMItemType;
              break;
            case DVFileItemType.CubeOlap:
              DVMenuCubeOlapItem cubeOlapItemToExport = (DVMenuCubeOlapItem)exeItemToExport;
              itemFilePath = cubeOlapItemToExport.FileName;
              visionItem = cubeOlapItemToExport.QueryName;
              visionItemType = (int)cubeOlapItemToExport.D7VEMItemType;
              break;
            default:
              throw new Exception(Resources.Tasks.Task_WebMenuItemNotValid);
          }
        }
        // A fresh DVMenuExeItem is loaded with the user's cookie password; its Id is set to the
        // menu item id so that later GetMenuItem(exportItem.Id) calls resolve back to this node.
        DVMenuExeItem exportItem = DVMenuExeItem.GetDVMenuExeItem(curUser, DWCookie.PWD, 30,
            itemFilePath, visionItem, visionItemType.ToString());
        exportItem.Id = menuItemId;

        valMenuAlias.Text = menu.Description;
        valMenuItem.Text = string.Format("{0} ({1})", exportNode.Text, exportNode.Id);
        // Same source display as for a new task; in edit mode this is also the only place
        // RelativePathExportedItem is set.
        if (typeof(DVMenuSharedFolderItem).Equals(exportNode.GetType()))
        {
          RelativePathExportedItem = exportTask.RelativePath;
          DVMenuSharedFolderItem sharedItem = (DVMenuSharedFolderItem)exportNode;
          if (sharedItem.IsGroupSharedFolder)
          {
            DVMenuItem parentFolder = menu.GetMenuItem(exportNode.Id);
            valMenuItem.Text = string.Format("{0}/{1} ({2})", parentFolder.Text, exportNode.Text, exportNode.Id);
            valRelativePath.Text = DVMenuSharedFolderItem.PathRemoveComponent(RelativePathExportedItem, 0).Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
          }
          else
          {
            valRelativePath.Text = RelativePathExportedItem;
          }
          SourceRelPathRow.Visible = true;
          SourceItemNameRow.Visible = true;
          // The DV Item
          switch (exportItem.D7VEMItemType)
          {
            case DVFileItemType.Query:
              labItemName.Text = Resources.Tasks.QueryName;
              break;
            case DVFileItemType.Report:
            case DVFileItemType.ReportBook:
              labItemName.Text = Resources.Tasks.ReportName;
              break;
            case DVFileItemType.Pivot:
              labItemName.Text = Resources.Tasks.PivotName;
              break;
            case DVFileItemType.Cube:
            case DVFileItemType.CubeOlap:
              labItemName.Text = Resources.Tasks.CubeName;
              break;
            default:
              throw new Exception(Resources.Tasks.Task_WebMenuItemNotValid);
          }

          valItemName.Text = visionItem;
        }

        // Set the topics of the export task
        if (typeof(DVMenuSharedFolderItem).Equals(exportNode.GetType()))
        {
          // The format and topic dictionaries of the menu node are copied onto the rebuilt item so
          // that DWOutputFormatInfo.Parse, OnPreRender and GetDefaultTopicOutput see the
          // configured outputs. A Pivot node matches neither test and keeps what GetDVMenuExeItem
          // gave it.
          exportItem.HTML = ((DVMenuSharedFolderItem)exportNode).HTML;
          exportItem.PDF = ((DVMenuSharedFolderItem)exportNode).PDF;
          exportItem.XLSMCub = ((DVMenuSharedFolderItem)exportNode).XLSMCub;
          exportItem.XLSMCubFormat = ((DVMenuSharedFolderItem)exportNode).XLSMCubFormat;
          exportItem.OWCCub = ((DVMenuSharedFolderItem)exportNode).OWCCub;
          exportItem.Formats = ((DVMenuSharedFolderItem)exportNode).Formats;
          exportItem.BaseConfigFormats = ((DVMenuSharedFolderItem)exportNode).BaseConfigFormats;
          exportItem.InitialFiles = ((DVMenuSharedFolderItem)exportNode).InitialFiles;
          exportItem.Topics = ((DVMenuSharedFolderItem)exportNode).Topics;
        }
        else if (typeof(DVMenuQueryItem).Equals(exportNode.GetType())
          || typeof(DVMenuReportItem).Equals(exportNode.GetType())
          || typeof(DVMenuCubeItem).Equals(exportNode.GetType())
          || typeof(DVMenuReportBookItem).Equals(exportNode.GetType())
          || typeof(DVMenuCubeOlapItem).Equals(exportNode.GetType()))
        {
          exportItem.HTML = ((DVMenuExeItem)exportNode).HTML;
          exportItem.PDF = ((DVMenuExeItem)exportNode).PDF;
          exportItem.XLSMCub = ((DVMenuExeItem)exportNode).XLSMCub;
          exportItem.XLSMCubFormat = ((DVMenuExeItem)exportNode).XLSMCubFormat;
          exportItem.OWCCub = ((DVMenuExeItem)exportNode).OWCCub;
          exportItem.Formats = ((DVMenuExeItem)exportNode).Formats;
          exportItem.BaseConfigFormats = ((DVMenuExeItem)exportNode).BaseConfigFormats;
          exportItem.InitialFiles = ((DVMenuExeItem)exportNode).InitialFiles;
          exportItem.Topics = ((DVMenuExeItem)exportNode).Topics;
        }

        // copy params from task
        for (int j = 0; j < exportItem.Params.Count; j++)
        {
          // Stored values overlay the item's defaults; a parameter the task has no value for
          // (null) keeps the item's own value.
          string valueForJob = exportTask.GetParamValue(exportItem.Params[j].ParamName);
          if (valueForJob != null)
          {
            exportItem.Params[j].SetValue(valueForJob);
          }
        }

        // Save now to complete details of params before reloading the ParamsControl
        DWState.SetMenuExeItem(Context, exportItem);

        // Params Update Management
        ddlParamIterateOn.Items.Clear();
        for (int j = 0; j < exportItem.Params.Count; j++)
        {
          if (exportItem.Params[j].TypeUpdate == DVParamTypeUpdate.Iterate
            || exportItem.Params[j].TypeUpdate == DVParamTypeUpdate.ModeIterateMulti)
          {
            ddlParamIterateOn.Items.Add(exportItem.Params[j].ParamName);
          }
        }
        // In edit mode an empty list only disables the checkbox; otherwise a stored iterate
        // parameter is selected and its checkbox and list are enabled.
        if (ddlParamIterateOn.Items.Count == 0)
        {
          chkParamIterateOn.Enabled = false;
        }
        else if (exportTask.ParamIterate != null && exportTask.ParamIterate.Length > 0)
        {
          ddlParamIterateOn.Text = exportTask.ParamIterate;
          chkParamIterateOn.Checked = true;
          ddlParamIterateOn.Enabled = true;
        }

        // Destination Management
        if (exportTask.TableDest != null && exportTask.TableDest.Length > 0
          || exportTask.FmtFile != null && exportTask.FmtFile.Length > 0)
        {
          DWState.SetOutputFormat(WorkingState, DWOutputFormat.Others);
          DWState.SetOutputFormatOthers(WorkingState, exportTask.OutputFormat);
          txtTableDest.Text = exportTask.TableDest;
          if (exportTask.WriteMode != null)
          {
            ddlWriteMode.Text = exportTask.WriteMode;
          }
          if (exportTask.FmtFile != null)
          {
            // The format file is stored in "/alias/itemId/path" form and shown as a display path;
            // when ZalviRoPath2DisplayPath cannot resolve it, the raw stored value is shown.
            // GetCurrentTaskItem converts it back with BrowsedFile2ZalviRoPath.
            string txtFMTFileDest = ZalviRoPath2DisplayPath(exportTask.FmtFile);
            if (txtFMTFileDest != null)
            {
              txtFormatFile.Text = txtFMTFileDest;
            }
            else
            {
              txtFormatFile.Text = exportTask.FmtFile;
            }
          }
          if (exportTask.OutUser != null)
          {
            txtUserId.Text = exportTask.OutUser;
          }
          if (exportTask.OutPwd != null)
          {
            txtPwd.Text = exportTask.OutPwd;
          }
          if (txtUserId.Text != String.Empty)
          {
            labWarningPassword.Visible = true;
          }
        }
        else
        {
          // Otherwise it is a file export, and the stored export type maps back to the page
          // format; the Roambi flags are stored as 1 for checked, and an Others task whose format
          // name is Preview maps to the Preview format.
          if (exportTask.TypeExport == DVTaskExportType.PDF)
          {
            DWState.SetOutputFormat(WorkingState, DWOutputFormat.PDF);
          }
          else if (exportTask.TypeExport == DVTaskExportType.HTML)
          {
            DWState.SetOutputFormat(WorkingState, DWOutputFormat.HTML);
          }
          else if (exportTask.TypeExport == DVTaskExportType.ExcelPT)
          {
            DWState.SetOutputFormat(WorkingState, DWOutputFormat.ExcelPT);
          }
          else if (exportTask.TypeExport == DVTaskExportType.ExcelRoambi)
          {
            DWState.SetOutputFormat(WorkingState, DWOutputFormat.ExcelRoambi);
            if (exportTask.AllViewsInSameSheet == 1)
              chkAllViewsInSameSheet.Checked = true;
            else
              chkAllViewsInSameSheet.Checked = false;
            if (exportTask.IncludeRowHeadings == 1)
              chkIncludeRowHeadings.Checked = true;
            else
              chkIncludeRowHeadings.Checked = false;
          }
          else if (exportTask.TypeExport == DVTaskExportType.Others)
          {
            if (exportTask.OutputFormat == DVOutputFormatInfo.Preview)
            {
              DWState.SetOutputFormat(WorkingState, DWOutputFormat.Preview);
            }
            else
            {
              DWState.SetOutputFormat(WorkingState, DWOutputFormat.Others);
              DWState.SetOutputFormatOthers(WorkingState, exportTask.OutputFormat);
            }
          }

          // Update Destination
          ddlSuffix.SelectedValue = exportTask.OutSuffix;
          // target output relative folder path must exist - If does not exist, keep menu item alias and shared folder but no rel path
          string outMenuAlias = exportTask.OutMenuAlias;
          // Inside this block the locals outMenuAlias, outRelPath and (below) outSharedFolder hide
          // the hidden fields of the same names. With no stored alias no destination is filled in.
          if (outMenuAlias != null)
          {
            long outMenuItemId = exportTask.OutMenuItemId;
            // output relative path
            string outRelPath = exportTask.OutRelativePath;
            // Backslashes become '/' so that the '/' splitting below works on paths stored with
            // either separator.
            outRelPath = outRelPath.Replace('\\', '/');
            // target output menu alias must exist - If does not exist, keep menu item alias and item id but no rel path
            DVMenu outMenu = curUser.GetMenu(outMenuAlias);
            if (outMenu == null)
            {
              // Can have given the menu description instead of the menu alias
              outMenu = curUser.GetMenuByAlias(outMenuAlias);
            }
            if (outMenu != null)
            {
              string outputTopic = string.Empty;
              DWOutputFormat outputFormat = DWState.GetOutputFormat(WorkingState);
              // For Others the format name is mapped through BaseConfigFormats to a topic, so an
              // XLS or XLSX topic is handled like the Excel formats.
              if (outputFormat == DWOutputFormat.Others)
              {
                exportItem.BaseConfigFormats.TryGetValue(DWState.GetOutputFormatOthers(WorkingState), out outputTopic);
              }
              // query string path for Excel could have [sheet name]. We should remove it for the menu path
              string ptShortPath = outRelPath;
              bool fileBracket = false;
              // Excel destinations are stored as "[relpath/file]sheet"; only the bracket content
              // is used to find the folder. Example: "[sub/out.xlsx]Sheet1" gives ptShortPath
              // "sub/out.xlsx" and fileBracket true.
              if ((outputFormat == DWOutputFormat.ExcelPT || outputFormat == DWOutputFormat.ExcelRoambi
                || outputTopic == DVOutputFormatInfo.ExcelXLS || outputTopic == DVOutputFormatInfo.ExcelXLSX)
                && ptShortPath[0] == '[')
              {
                int endTab = ptShortPath.IndexOf(']');
                if (endTab > 0)
                {
                  // Remove [sheet name]
                  ptShortPath = ptShortPath.Substring(1, endTab - 1);
                  fileBracket = true;
                }
              }
              // The folder is looked up by id and path first, then by searching the menu items for
              // the id given as a name.
              DVMenuItem outSharedFolder = outMenu.GetMenuItem(Convert.ToInt32(outMenuItemId), ptShortPath);
              if (outSharedFolder == null)
              {
                outSharedFolder = outMenu.GetMenuItemByName(outMenu.MenuItems, outMenuItemId.ToString());
              }
              if (outSharedFolder != null && typeof(DVMenuSharedFolderItem).Equals(outSharedFolder.GetType()))
              {
                DVMenuSharedFolderItem sharedFolder = (DVMenuSharedFolderItem)outSharedFolder;
                // Subtitute the relative path for a group shared folder
                if (sharedFolder.IsGroupSharedFolder)
                {
                  // calculate the new path WITHOUT the group name
                  outRelPath = DVMenuSharedFolderItem.PathRemoveComponent(outRelPath, 0).Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                  // The leading '[' is put back after the group component is removed, so the Excel
                  // split below still sees a bracketed path.
                  if (fileBracket)
                    outRelPath = '[' + outRelPath;
                }

                // The real path where the object is located is the ini path where the group shared folder is located if it is a group shared folder
                // The final path in the group is exported just after the group
                string outMenuItemPath = sharedFolder.ItemPath;
                // The path is cut at its last '/': the folder part is appended to the shared
                // folder's ItemPath for txtDirDest, and the rest goes to txtFileDest, keeping a
                // leading '[' so OnPreRender can split the sheet off. Example:
                // "[sub/out.xlsx]Sheet1!B2" gives folder "sub" and file text
                // "[out.xlsx]Sheet1!B2".
                if (outRelPath.Length > 0)
                {
                  int sep = outRelPath.LastIndexOf('/');
                  if (sep > -1)
                  {
                    if (outputFormat == DWOutputFormat.ExcelPT || outputFormat == DWOutputFormat.ExcelRoambi
                      || outputTopic == DVOutputFormatInfo.ExcelXLS || outputTopic == DVOutputFormatInfo.ExcelXLSX)
                    {
                      if (outRelPath[0] == '[')
                      {
                        outMenuItemPath += "/" + outRelPath.Substring(1, sep - 1);
                        txtFileDest.Text = "[" + outRelPath.Substring(sep + 1);
                      }
                      else
                      {
                        outMenuItemPath += "/" + outRelPath.Substring(0, sep);
                        txtFileDest.Text = outRelPath.Substring(sep + 1);
                      }
                    }
                    else
                    {
                      outMenuItemPath += "/" + outRelPath.Substring(0, sep);
                      txtFileDest.Text = outRelPath.Substring(sep + 1);
                    }
                  }
                  else
                  {
                    txtFileDest.Text = outRelPath;
                  }
                }
                txtDirDest.Text = outMenuItemPath;
              }
            }
          }
          // Update HiddenFields
          UpdateHiddenFieldsForDest();
        }

        // manage alerts
        if (exportTask.SendAlert == 1)
        {
          DVAlertItem alert = exportTask.Alert;
          ddlAlertType.SelectedValue = alert.AlertName;
          if (ddlAlertType.SelectedValue == alert.AlertName)
          {
            chkSendAlert.Checked = true;
            ddlAlertType.Enabled = true;
            ShowSelectedAlertDetails();
            DVAlert curAlert = DWState.DVStockAlerts.AlertsList[ddlAlertType.SelectedIndex];
            for (int iAttr = 0; iAttr < curAlert.AttrNames.Length; iAttr++)
            {
              string valAlert = alert.GetAttributeValue(curAlert.AttrNames[iAttr]);
              try
              {
                // A failed TextBox lookup or cast drops to the DropDownList lookup, and a second
                // failure is ignored, so an attribute without a matching control is skipped. A
                // password attribute shows the password warning row.
                TextBox txtAttr = (TextBox)TabAlert.FindControl(string.Format("TabRow_{0}_{1}", ddlAlertType.SelectedIndex, iAttr)).FindControl("txt_" + curAlert.Name + "_" + curAlert.AttrNames[iAttr]);
                if (valAlert != null)
                {
                  txtAttr.Text = valAlert;
                }
                if (txtAttr.TextMode == TextBoxMode.Password)
                {
                  rowWarningPwdAlert.Visible = true;
                }

              }
              catch
              {
                try
                {
                  DropDownList ddlAttr = (DropDownList)TabAlert.FindControl(string.Format("TabRow_{0}_{1}", ddlAlertType.SelectedIndex, iAttr)).FindControl("ddl_" + curAlert.Name + "_" + curAlert.AttrNames[iAttr]);
                  if (valAlert != null)
                  {
                    ddlAttr.SelectedValue = valAlert;
                  }
                }
                catch
                {
                }
              }
            }
          }
        }
        else
        {
          chkSendAlert.Checked = false;
          ddlAlertType.Enabled = false;
        }

        // Failure management
        chkCriticalTask.Checked = (exportTask.FailMgt.CriticalTask == 1 ? true : false);
        chkSendMailWhenFail.Checked = (exportTask.FailMgt.SendErrorMail == 1 ? true : false);
        if (chkSendMailWhenFail.Checked)
        {
          TabMail.Visible = true;
          txtMailFrom.Text = exportTask.FailMgt.MailFrom;
          txtMailTo.Text = exportTask.FailMgt.MailTo;
          txtMailSubject.Text = exportTask.FailMgt.MailSubject;
          txtMailBody.Text = exportTask.FailMgt.MailBody;
        }
        chkSendErrorEventViewer.Checked = (exportTask.FailMgt.SendErrorToEventViewer == 1 ? true : false);
      }
    }
  }


  /// <summary>
  /// The application culture is applied before the base call, so resource strings used later in the
  /// page lifecycle follow it.
  /// </summary>
  protected override void InitializeCulture()
  {
    DWWebInfo.InitializeCulture();
    base.InitializeCulture();
  }

  /// <summary>
  /// Registers the UniqueIDs of the two update panels and the progress control, with
  /// this.ToString() as argument, so postbacks naming them pass ASP.NET event validation.
  /// </summary>
  protected override void Render(HtmlTextWriter writer)
  {
    // Needed for Postback control that begin with page_load
    Page.ClientScript.RegisterForEventValidation(upanTaskParams.UniqueID, this.ToString());
    Page.ClientScript.RegisterForEventValidation(upanDest.UniqueID, this.ToString());
    Page.ClientScript.RegisterForEventValidation(uproParams.UniqueID, this.ToString());
    base.Render(writer);
  }

  /// <summary>
  /// Runs on every request after the event handlers, so the visible rows follow any format chosen
  /// during the postback. It reads the exe item stored by Page_Load through
  /// GetMenuExeItem(Context).
  /// </summary>
  protected override void OnPreRender(EventArgs e)
  {
    base.OnPreRender(e);

    DVUser curUser = DWState.DVUser;

    uproDest.ProgressTemplate = new DWProgressTemplate2();
    uproParams.ProgressTemplate = new DWProgressTemplate2();
    ParamsControl1.UseWithMasterPage = false;
    DVMenuExeItem exportItem = DWState.GetMenuExeItem(Context);

    DVMenu menu = curUser.GetMenu(DWState.MenuAlias);
    DVMenuItem exportNode = menu.GetMenuItem(exportItem.Id);

    // Create Param Section if required
    if (exportItem.Params.Count == 0)
    {
      ParamSection.Visible = false;
    }

    // On the first request only, the format comes from the query string or, when editing, from
    // WorkingState mapped to a config name ("PDF", "HTML", "CUBXLSM", "ROAMBI", Preview or the
    // Others name); database outputs are always offered and OWC cubes only when the cookie enables
    // them. Postbacks keep what CtrlOutputFormat already holds.
    if (!IsPostBack)
    {
      // Update Output Format from config
      string fmt = DVQS.GetFormat(Request.QueryString);
      string opts = DVQS.GetOptions(Request.QueryString);

      if (DWState.DVTaskName != null)
      {
        switch (DWState.GetOutputFormat(WorkingState))
        {
          case DWOutputFormat.PDF: fmt = "PDF"; break;
          case DWOutputFormat.HTML: fmt = "HTML"; break;
          case DWOutputFormat.Others: fmt = DWState.GetOutputFormatOthers(WorkingState); break;
          case DWOutputFormat.ExcelPT: fmt = "CUBXLSM"; break;
          case DWOutputFormat.ExcelRoambi: fmt = "ROAMBI"; break;
          case DWOutputFormat.Preview: fmt = DVOutputFormatInfo.Preview; break;
        }
      }

      DWOutputFormatParseOptions parseOptions = DWOutputFormatParseOptions.None;
      if (DWCookie.OWCCubeEnabled)
      {
        parseOptions = parseOptions | DWOutputFormatParseOptions.OWCCubeEnabled;
      }
      parseOptions = parseOptions | DWOutputFormatParseOptions.IncludeDatabaseOutputs;

      CtrlOutputFormat.OutputFormatInfo = DWOutputFormatInfo.Parse(fmt, opts, exportItem, parseOptions);

    }

    // Control CtrlOutputFormat and FileSuffix
    DWOutputFormatInfo outputFormat = CtrlOutputFormat.OutputFormatInfo;
    // Excel formats show the sheet, cell and mode rows; insert mode is unavailable for ExcelPT;
    // the Roambi rows show only for Roambi, where the sheet is editable only when all views share
    // one sheet.
    string outputTopic = outputFormat.FormatName;
    bool isTopicExcelFormat = outputFormat.IsExcelFormat(exportItem); // ExcelPT or Excel
    bool ptOutput = (DWOutputFormat.ExcelPT == outputFormat.Format);
    bool roambiOutput = (DWOutputFormat.ExcelRoambi == outputFormat.Format);
    ExcelSheetRow.Visible = isTopicExcelFormat;
    ExcelCellRow.Visible = isTopicExcelFormat;
    ExcelModeRow.Visible = isTopicExcelFormat;
    liInsertExcel.Enabled = !ptOutput;
    RoambiRow1.Visible = roambiOutput;
    RoambiRow2.Visible = roambiOutput;
    labSheet.Enabled = !roambiOutput || chkAllViewsInSameSheet.Checked;
    txtSheet.Enabled = !roambiOutput || chkAllViewsInSameSheet.Checked;

    // Three layouts: a data cache update hides every destination row, a database output shows
    // table, format file, write mode and connection rows, and any other output shows folder, file
    // and suffix rows.
    bool dataCacheUpdateOutput = outputFormat.IsTabularDataCacheUpdateFormat();
    bool databaseOutput = outputFormat.IsDatabaseFormat(exportItem);
    DirDestRow.Visible = !dataCacheUpdateOutput && !databaseOutput;
    FileDestRow.Visible = !dataCacheUpdateOutput && !databaseOutput;
    FileSuffixRow.Visible = !dataCacheUpdateOutput && !databaseOutput;
    TableDestRow.Visible = !dataCacheUpdateOutput && databaseOutput;
    FMTFileRow.Visible = !dataCacheUpdateOutput && databaseOutput;
    DBWriteModeRow.Visible = !dataCacheUpdateOutput && databaseOutput;
    tabOutputCnx.Visible = !dataCacheUpdateOutput && databaseOutput;

    if (!dataCacheUpdateOutput)
    {
      if (databaseOutput)
      {
        // Write mode is enabled only without a format file, then the table text and write mode are
        // taken from the config entries for this format on every request where they exist; the
        // write mode list itself is always left disabled.
        UpdateWriteModeCapacity();
        // Update table/Keys and writemode from config
        string tableAndKeys;
        if (exportItem.InitialFiles.TryGetValue(outputTopic, out tableAndKeys))
        {
          txtTableDest.Text = tableAndKeys;
        }
        string writemode;
        if (exportItem.Topics.TryGetValue(outputTopic, out writemode)
          && writemode != String.Empty)
        {
          ddlWriteMode.SelectedValue = writemode;
        }
        // Readonly
        ddlWriteMode.Enabled = false; // readonly
      }
    }

    if (!dataCacheUpdateOutput)
    {
      // When editing, the file text is split on '!' as "[file]sheet!cell!mode". Example:
      // "[out.xlsx]Sheet1!B2!MODE" gives file "out.xlsx", sheet "Sheet1", cell "B2" and write mode
      // "MODE". After that the box holds only the file name, so later postbacks have nothing left
      // to split.
      if (isTopicExcelFormat || (DWOutputFormat.Others == outputFormat.Format && !databaseOutput))
      {
        // Update sheet/cell/... edit boxes if possible from config or task (note that in config, sheets and cell are grouped in a unique string named by outputormat)
        string sheet = String.Empty;
        string cell = String.Empty;
        string writemode = String.Empty;
        if (DWState.DVTaskName != null
          && txtFileDest.Text != String.Empty)
        {
          string[] fileTabCell = txtFileDest.Text.Split(new char[] { '!' }); // Out File can be in full path or in initial file with [Sheet!]Cell[!WriteMode]
          if (fileTabCell.Length > 0)
          {
            txtFileDest.Text = fileTabCell[0];
            if (fileTabCell[0][0] == '[')
            {
              int end = fileTabCell[0].IndexOf(']');
              if (end > 0)
              {
                sheet = fileTabCell[0].Substring(end + 1);
                txtFileDest.Text = fileTabCell[0].Substring(1, end - 1);
              }
            }
            if (fileTabCell.Length > 1)
            {
              cell = fileTabCell[1];
            }
            if (fileTabCell.Length > 2)
            {
              writemode = fileTabCell[2];
            }
          }
        }
        // Any piece still empty is taken from GetDefaultTopicOutput.
        if (sheet == String.Empty || cell == String.Empty || writemode == String.Empty)
        {
          string defaultSheet;
          string defaultCell;
          string defaultWriteMode;
          GetDefaultTopicOutput(outputTopic, exportItem, out defaultSheet, out defaultCell, out defaultWriteMode);
          if (sheet == String.Empty)
          {
            sheet = defaultSheet;
          }
          if (cell == String.Empty)
          {
            cell = defaultCell;
          }
          if (writemode == String.Empty)
          {
            writemode = defaultWriteMode;
          }
        }
        // Sheet and cell are written on the first request, or on a postback only into an empty
        // box, so user edits survive.
        if (txtSheet.Visible && sheet != String.Empty && (!IsPostBack || txtSheet.Text == String.Empty))
        {
          txtSheet.Text = sheet;
        }
        if (txtCell.Visible && cell != String.Empty && (!IsPostBack || txtCell.Text == String.Empty))
        {
          txtCell.Text = cell;
        }
        // "ERASEDATA" is shown as "ERASESHEET" in the Excel list; a value the list cannot take is
        // ignored.
        if (ddlExcelWriteMode.Visible)
        {
          try
          {
            ddlExcelWriteMode.Text = (writemode == "ERASEDATA" ? "ERASESHEET" : writemode);
          }
          catch (Exception) { }
        }
        else if (ddlWriteMode.Visible)
        {
          try
          {
            ddlWriteMode.Text = writemode;
          }
          catch (Exception) { }
        }
      }
    }

    // Without the alerts licence the whole alert panel is hidden and no alert is sent.
    if (!IsPostBack)
    {
      if (!DVLicense.IsLicenseAlerts())
      {
        chkSendAlert.Checked = false;
        upanAlert.Visible = false;
      }
    }
  }

  /// <summary>
  /// Toggles the destination panel each time its title is clicked.
  /// </summary>
  protected void DestTitleClick(object sender, EventArgs e)
  {
    if (panDest.Visible)
    {
      panDest.Visible = false;
    }
    else
    {
      panDest.Visible = true;
    }
  }

  /// <summary>
  /// Walks rows TabRow_{iAlert}_0, _1, ... until one is missing; a row is shown only when bShow is
  /// true and its Enabled flag (set from AttrVisible in BuildAlertsSection) is true. Returns false
  /// when the alert has no row 0, meaning no attributes or an index past the last alert.
  /// </summary>
  protected bool ShowAlertDetails(int iAlert, bool bShow)
  {
    int i = 0;
    TableRow row = (TableRow)TabAlert.FindControl(string.Format("TabRow_{0}_{1}", iAlert, i));
    if (row == null)
      return false;
    while (row != null)
    {
      row.Visible = bShow && row.Enabled;
      i++;
      row = (TableRow)TabAlert.FindControl(string.Format("TabRow_{0}_{1}", iAlert, i));

    }
    return true;
  }

  /// <summary>
  /// Shows the selected alert's rows and hides the others, stopping at the first index whose alert
  /// has no row 0, so alerts after an attribute-less one are left as they are.
  /// </summary>
  protected void ShowSelectedAlertDetails()
  {
    int iAlert = 0;
    while (ShowAlertDetails(iAlert, (ddlAlertType.SelectedIndex == iAlert ? true : false)))
    {
      iAlert++;
    }
  }

  /// <summary>
  /// Only the rows of the currently selected alert are shown or hidden here.
  /// </summary>
  protected void SendAlert_CheckedChanged(object sender, EventArgs e)
  {
    ddlAlertType.Enabled = chkSendAlert.Checked;
    if (chkSendAlert.Checked)
    {
      ShowAlertDetails(ddlAlertType.SelectedIndex, true);
    }
    else
    {
      ShowAlertDetails(ddlAlertType.SelectedIndex, false);
    }
  }

  /// <summary>
  /// Changing the alert type also hides the password warning shown for the previous alert's values.
  /// </summary>
  protected void OnAlertType_SelectedChanged(object sender, EventArgs e)
  {
    ShowSelectedAlertDetails();
    labWarningPasswordAlert.Visible = false;
  }

  /// <summary>
  /// Builds the task from the form: a new DVExportTaskItem when creating, or the stored task when
  /// editing, with every section then overwritten from the controls. Throws when the task is
  /// missing or not an export task.
  /// </summary>
  protected DVExportTaskItem GetCurrentTaskItem()
  {
    DVTaskManager taskManager = DWTasks.TaskManager;

    DVTaskItem taskItem = null;
    if (DWState.DVTaskName == null)
    {
      taskItem = new DVExportTaskItem();
    }
    else
    {
      taskItem = taskManager.GetTaskItem(DWState.DVTaskName);
    }
    if (taskItem == null || taskItem.TaskType != DVTaskItem.TASK_EXPORT_TYPE)
    {
      throw new Exception("The export task cannot be found !");
    }

    DVUser curUser = DWState.DVUser;

    DVExportTaskItem newExportTask = (DVExportTaskItem)taskItem;

    newExportTask.TaskName = txtTaskName.Text.Trim();
    newExportTask.Comment = txtComment.Text;
    newExportTask.TaskOwner = DWState.DVUser.User;

    DVMenu menu = curUser.GetMenu(DWState.MenuAlias);
    // The menu description, not the alias, is stored as MenuAlias; Page_Load resolves it back with
    // GetMenuByAlias.
    newExportTask.MenuAlias = menu.Description;
    DVMenuExeItem exportItem = DWState.GetMenuExeItem(Context);

    DVMenuItem exportNode = menu.GetMenuItem(exportItem.Id, RelativePathExportedItem);
    newExportTask.MenuItemId = exportItem.Id;
    // For a shared folder source the relative path and item name are stored, with the item type
    // taken from the exact runtime type; a type matching no branch leaves VisionItemType
    // unchanged.
    if (typeof(DVMenuSharedFolderItem).Equals(exportNode.GetType()))
    {
      newExportTask.RelativePath = RelativePathExportedItem;
      newExportTask.VisionItem = exportItem.QueryName;
      if (typeof(DVMenuQueryItem).Equals(exportItem.GetType()))
      {
        newExportTask.VisionItemType = (int)DVFileItemType.Query;
      }
      else if (typeof(DVMenuReportItem).Equals(exportItem.GetType()))
      {
        newExportTask.VisionItemType = (int) DVFileItemType.Report;
      }
      else if (typeof(DVMenuCubeItem).Equals(exportItem.GetType()))
      {
        newExportTask.VisionItemType = (int)DVFileItemType.Cube;
      }
      else if (typeof(DVMenuReportBookItem).Equals(exportItem.GetType()))
      {
        newExportTask.VisionItemType = (int)DVFileItemType.ReportBook;
      }
      else if (typeof(DVMenuCubeOlapItem).Equals(exportItem.GetType()))
      {
        newExportTask.VisionItemType = (int)DVFileItemType.CubeOlap;
      }
    }
    newExportTask.User = curUser.User;
    // Windows mode stores the user's groups; the other modes need the cookie password and redirect
    // to the session timeout page when it is missing, ending the response there because
    // endResponse is true.
    if (Global.DWAuthMode == DVSecurity.AuthMode.WinAuth)
    {
      List<string> groups = new List<string>();
      for (int i = 0; i < curUser.Groups.Length; i++)
        groups.Add(curUser.Groups[i]);
      newExportTask.SetWindowsAuthentication(groups);
    }
    else
    {
      if (DWCookie.PWD == null || DWCookie.PWD.Length == 0)
      {
        HttpContext.Current.Response.Redirect(Global.SessionTimeoutPage, true);
      }
      if (Global.DWAuthMode == DVSecurity.AuthMode.DDIAuth)
      {
        newExportTask.SetDDIAuthentication(DWCookie.PWD);
      }
      else if (Global.DWAuthMode == DVSecurity.AuthMode.RadiusAuth)
      {
        newExportTask.SetRadiusAuthentication(DWCookie.PWD);
      }
      else
      {
        newExportTask.SetZalviroAuthentication(DWCookie.PWD);
      }
    }

    // Parameters are cleared and rewritten from each item parameter's ValueForJob; the iterate
    // parameter is kept only when its checkbox is checked and a name is selected.
    newExportTask.ResetParams();
    for (int j = 0; j < exportItem.Params.Count; j++)
    {
      newExportTask.SetParamValue(exportItem.Params[j].ParamName, exportItem.Params[j].ValueForJob);
    }
    if (chkParamIterateOn.Checked && ddlParamIterateOn.Text.Length > 0)
    {
      newExportTask.ParamIterate = ddlParamIterateOn.Text;
    }
    else
    {
      newExportTask.ParamIterate = null;
    }

    // Control CtrlOutputFormat and FileSuffix
    DWOutputFormatInfo outputFormat = CtrlOutputFormat.OutputFormatInfo;
    // Starts at -1, so a format matching no case passes -1 to SetExportToFile; Preview is saved as
    // Others, which Page_Load maps back by the Preview format name.
    DVTaskExportType exportType = (DVTaskExportType) (-1);
    switch (outputFormat.Format)
    {
      case DWOutputFormat.PDF:
        exportType = DVTaskExportType.PDF;
        break;
      case DWOutputFormat.HTML:
        exportType = DVTaskExportType.HTML;
        break;
      case DWOutputFormat.ExcelPT:
        exportType = DVTaskExportType.ExcelPT;
        break;
      case DWOutputFormat.ExcelRoambi:
        exportType = DVTaskExportType.ExcelRoambi;
        break;
      case DWOutputFormat.Others:
      case DWOutputFormat.Preview:
        exportType = DVTaskExportType.Others;
        break;
     }
    bool dataCacheUpdateOutput = outputFormat.IsTabularDataCacheUpdateFormat();
    bool databaseOutput = outputFormat.IsDatabaseFormat(DWState.GetMenuExeItem(Context));
    // A data cache update needs only the format name; a database export takes table, format file,
    // write mode and credentials; anything else is a file export.
    if (dataCacheUpdateOutput)
    {
      newExportTask.SetExportToDataCacheUpdate(outputFormat.FormatName);
    }
    else if (databaseOutput)
    {
      string fmtfileFull = null;

      // The browsed display path is turned into "/alias/itemId/path" form (raw text when
      // unresolved), and ".fmt" is added when it has no extension, so "/m/f/load" ends as
      // ".../load.fmt".
      if (txtFormatFile.Text.Length > 0)
      {
        fmtfileFull = BrowsedFile2ZalviRoPath(txtFormatFile.Text);
        if (fmtfileFull == null)
        {
          fmtfileFull = txtFormatFile.Text;
        }
        if (Path.GetExtension(fmtfileFull) == string.Empty)
        {
          fmtfileFull = Path.ChangeExtension(fmtfileFull, ".fmt");
        }
      }

      newExportTask.SetExportToDB(outputFormat.FormatName, txtTableDest.Text, fmtfileFull, ddlWriteMode.Text, txtUserId.Text, txtPwd.Text);
    }
    else
    {
      // The trailing '/' is trimmed from the relative path before joining. A file name starting
      // with '=' gives "='" + relPath + "/" + the rest, so relPath "sub" with "=X" gives
      // "='sub/X".
      outRelPath.Value = outRelPath.Value.TrimEnd(new char[] { Path.AltDirectorySeparatorChar });
      string pathExport = string.Empty;
      if (txtFileDest.Text[0] == '=')
      {
        pathExport = "='" + outRelPath.Value + "/" + txtFileDest.Text.Substring(1);
      }
      else
      {
        // Otherwise the path is the inverse of the OnPreRender split: relPath "sub", file
        // "out.xlsx", sheet "Sheet1", cell "B2" and mode "M" give "[sub/out.xlsx]Sheet1!B2!M"; the
        // bracket is only added when the sheet box is shown, enabled and non-empty.
        bool sheetBracket = ExcelModeRow.Visible && txtSheet.Enabled && txtSheet.Text != string.Empty;
        if (sheetBracket)
        {
          pathExport = "[";
        }
        if (outRelPath.Value.Length > 0)
        {
          pathExport += outRelPath.Value + "/" + txtFileDest.Text;
        }
        else
        {
          pathExport += txtFileDest.Text;
        }
        if (sheetBracket)
        {
          pathExport += "]" + txtSheet.Text;
        }
        if (ExcelCellRow.Visible)
        {
          pathExport += "!" + txtCell.Text;
        }
        if (ExcelModeRow.Visible)
        {
          pathExport += "!" + ddlExcelWriteMode.Text;
        }
      }
      // The shared folder id is parsed from the hidden field that CheckDestination filled during
      // validation.
      newExportTask.SetExportToFile(
        (long)exportType,
        outputFormat.FormatName, 
        outMenuAlias.Value, 
        Convert.ToInt32(outSharedFolder.Value),
        pathExport, 
        ddlSuffix.Text);
      if (DWOutputFormat.ExcelRoambi == outputFormat.Format)
      {
        newExportTask.AllViewsInSameSheet = chkAllViewsInSameSheet.Checked ? 1 : 0;
        newExportTask.IncludeRowHeadings = chkIncludeRowHeadings.Checked ? 1 : 0;
      }
    }

    // The alert gets the selected alert's name, a Display.aspx URL built from the current scheme,
    // host, port and application path with URL-encoded alias and relative path, and one value per
    // attribute, read from the text box, else from the list, else empty.
    newExportTask.SendAlert = chkSendAlert.Checked ? 1 : 0;
    if (chkSendAlert.Checked)
    {
      DVAlertItem alert = new DVAlertItem();
      newExportTask.Alert = alert;
      int iAlert = ddlAlertType.SelectedIndex;
      DVAlert curAlert = DWState.DVStockAlerts.AlertsList[iAlert];
      alert.AlertName = curAlert.Name;
      string urlBase = string.Format("{0}://{1}:{2}{3}/Display.aspx?__ma={4}&__mi={5}&__rp={6}",
        Context.Request.Url.Scheme,
        Context.Request.Url.Host,
        Context.Request.Url.Port,
        Context.Request.ApplicationPath,
        HttpUtility.UrlEncode(outMenuAlias.Value),
        outSharedFolder.Value,
        HttpUtility.UrlEncode(outRelPath.Value));
      alert.UrlBase = urlBase;
      for (int iAttr = 0; iAttr < curAlert.AttrNames.Length; iAttr++)
      {
        string attrName = curAlert.AttrNames[iAttr];
        string val;
        try
        {
          TextBox txtAttr = (TextBox)TabAlert.FindControl(string.Format("TabRow_{0}_{1}", iAlert, iAttr)).FindControl("txt_" + curAlert.Name + "_" + curAlert.AttrNames[iAttr]);
          val = txtAttr.Text;
        }
        catch
        {
          try
          {
            DropDownList ddlAttr = (DropDownList)TabAlert.FindControl(string.Format("TabRow_{0}_{1}", iAlert, iAttr)).FindControl("ddl_" + curAlert.Name + "_" + curAlert.AttrNames[iAttr]);
            val = ddlAttr.SelectedValue;
          }
          catch
          {
            val = string.Empty;
          }
        }
        alert.AddAttribut(attrName, val);
      }
    }
    else
    {
      newExportTask.Alert = null;
    }

    // Failed task part
    newExportTask.FailMgt.CriticalTask = (chkCriticalTask.Checked ? 1 : 0);
    newExportTask.FailMgt.SendErrorMail = (chkSendMailWhenFail.Checked ? 1 : 0);
    if (chkSendMailWhenFail.Checked)
    {
      newExportTask.FailMgt.MailFrom = txtMailFrom.Text;
      newExportTask.FailMgt.MailTo = txtMailTo.Text;
      newExportTask.FailMgt.MailSubject = txtMailSubject.Text;
      newExportTask.FailMgt.MailBody = txtMailBody.Text;
    }
    else
    {
      newExportTask.FailMgt.MailFrom = null;
      newExportTask.FailMgt.MailTo = null;
      newExportTask.FailMgt.MailSubject = null;
      newExportTask.FailMgt.MailBody = null;
    }
    newExportTask.FailMgt.SendErrorToEventViewer = (chkSendErrorEventViewer.Checked ? 1 : 0);

    return newExportTask;
  }

  /// <summary>
  /// Valid when at least one of format file and table destination is given.
  /// </summary>
  protected void CheckFMTFile(object sender, ServerValidateEventArgs e)
  {
    if(txtFormatFile.Text == string.Empty && txtTableDest.Text == string.Empty )
    {
      e.IsValid = false;
    }
    else
    {
      e.IsValid = true;
    }
  }

  /// <summary>
  /// The hidden fields are rebuilt from the text boxes first, so the posted hidden values are
  /// replaced before the check. Invalid when the alias or shared folder did not resolve, or when
  /// the relative path or file name has a ".." segment.
  /// </summary>
  protected void CheckDestination(object sender, ServerValidateEventArgs e)
  {
    UpdateHiddenFieldsForDest();
    if (outMenuAlias.Value == string.Empty || outSharedFolder.Value == string.Empty
      || HasParentDirSegment(outRelPath.Value) || HasParentDirSegment(txtFileDest.Text))
    {
      e.IsValid = false;
    }
    else
    {
      e.IsValid = true;
    }
  }

  /// <summary>
  /// Splits on both '/' and '\\' and strips spaces plus leading '=', '[' and quote characters, so
  /// "sub/[../x" counts as having a ".." segment; null or empty input returns false.
  /// </summary>
  private static bool HasParentDirSegment(string path)
  {
    if (string.IsNullOrEmpty(path))
    {
      return false;
    }
    return path.Split(new char[] { '/', '\\' })
      .Any(seg => seg.Trim().TrimStart('=', '[', '\'').Trim() == "..");
  }

  /// <summary>
  /// IsValid reflects the validators that ran before this handler; on failure nothing is saved.
  /// </summary>
  protected void FinishClick(object sender, EventArgs e)
  {
    if(!IsValid)
    {
      return;
    }
    SaveTask(sender, e);
  }

  /// <summary>
  /// Name clashes are checked, ignoring case, only for a new task or a rename. GetCurrentTaskItem
  /// runs outside the try, so its exceptions are not turned into the error label; SaveTask receives
  /// the old name, null for a new task.
  /// </summary>
  protected void SaveTask(object sender, EventArgs e)
  {
    // Must check that the exportTask name does not exist
    string exportTaskName = txtTaskName.Text.Trim();
    if (DWState.DVTaskName == null || (DWState.DVTaskName != null && DWState.DVTaskName.ToLower() != exportTaskName.ToLower()))
    {
      if (DWTasks.TaskManager.TaskExists(exportTaskName))
      {
        labTaskError.Text = Resources.Tasks.Task_ExistTaskNameError;
        return;
      }
    }

    DVExportTaskItem newExportTask = GetCurrentTaskItem();
    try
    {
      DVTaskManager taskManager = DWTasks.TaskManager;
      taskManager.SaveTask(newExportTask, DWState.DVTaskName);
      Response.Redirect("Tasks.aspx", true);
    }
    catch (Exception ex)
    {
      labTaskError.Text = String.Format(Resources.Tasks.ErrorSavingTask, ex.Message); ;
      return;
    }

  }

  /// <summary>
  /// The write mode row is enabled only when no format file is entered.
  /// </summary>
  protected void UpdateWriteModeCapacity()
  {
    bool fmtFileFile = (txtFormatFile.Text.Length > 0);

    // Only if no format file
    DBWriteModeRow.Enabled = !fmtFileFile;
  }

  protected void ChangeFormatFile(object sender, EventArgs e)
  {
    UpdateWriteModeCapacity();
  }

  /// <summary>
  /// Clears the hidden fields, then refills them from GetExportDestInfos without falling back to
  /// the last browsed folder.
  /// </summary>
  protected void UpdateHiddenFieldsForDest()
  {
    outMenuAlias.Value = string.Empty;
    outSharedFolder.Value = string.Empty;
    outRelPath.Value = string.Empty;

    ExportDestInfos infos = GetExportDestInfos(txtDirDest.Text, txtFileDest.Text, false);
    outMenuAlias.Value = infos.menuAlias;
    outSharedFolder.Value = infos.sharedFolder;
    outRelPath.Value = infos.relPath;
    outDestQS.Value = infos.queryString;    
  }

  protected void CtrlOutputFormat_FormatChanged(object sender, EventArgs e)
  {
  }

  /// <summary>
  /// Rows are inserted before the last row of TabAlert in AlertsList order, with IDs
  /// TabRow_{alert}_{attribute}. An options string with '|' becomes a list, each option
  /// "text;value" or just text (so "Low;1|High;2" gives two items); otherwise a text box holds the
  /// default value. Rows start hidden, with Enabled carrying AttrVisible for ShowAlertDetails.
  /// </summary>
  protected void BuildAlertsSection()
  {
    DVBLL.DVAlerts alerts = DWState.DVStockAlerts;
    int rowToAdd = TabAlert.Rows.Count - 1;

    for (int i = 0; i < alerts.AlertsList.Count; i++)
    {
      ddlAlertType.Items.Add(alerts.AlertsList[i].Name);

      string[] attrNames = alerts.AlertsList[i].AttrNames;
      string[] attrDescriptions = alerts.AlertsList[i].AttrDescriptions;
      string[] attrDefaultValues = alerts.AlertsList[i].AttrDefaultValues;
      bool[] attrReadOnly = alerts.AlertsList[i].AttrReadOnly;
      bool[] attrVisible = alerts.AlertsList[i].AttrVisible;
      int[] attrTypes = alerts.AlertsList[i].AttrTypes;
      bool[] attrMultiline = alerts.AlertsList[i].AttrMultiline;
      string[] attrOptions = alerts.AlertsList[i].AttrOptions;

      for (int j = 0; j < attrNames.Length; j++)
      {
        TableRow newRow = new TableRow();
        newRow.ID = string.Format("TabRow_{0}_{1}", i, j);

        newRow.CssClass = "zalviroItem";
        newRow.Visible = false;

        // Attribut name
        TableCell labCell = new TableHeaderCell();
        newRow.Cells.Add(labCell);
        Label lab = new Label();
        lab.Text = attrDescriptions[j];
        labCell.Controls.Add(lab);

        // Attribut value with error display
        TableCell valCell = new TableCell() { };
        newRow.Cells.Add(valCell);
        string[] aOptions = attrOptions[j].Split(new char[] { '|' });
        if (aOptions.Length > 1)
        {
          DropDownList ddl = new DropDownList();
          ddl.ID = "ddl_" + alerts.AlertsList[i].Name + "_" + attrNames[j];
          foreach (string option in aOptions)
          {
            string[] aOption = option.Split(new char[] { ';' });
            ListItem li = new ListItem(aOption[0]);
            if (aOption.Length == 2)
            {
              li.Value = aOption[1];
            }
            ddl.Items.Add(li);
          }
          valCell.Controls.Add(ddl);
        }
        else
        {
          TextBox txt = new TextBox();
          txt.CssClass = "zalviroTextBox zalviroBig";
          txt.TabIndex = (short)(ddlAlertType.TabIndex + j + 1);
          txt.ID = "txt_" + alerts.AlertsList[i].Name + "_" + attrNames[j];
          txt.Text = attrDefaultValues[j];
          if (attrReadOnly[j])
          {
            txt.ReadOnly = true;
          }
          if (attrTypes[j] == (int)DVAlert.AttrType.Password)
          {
            txt.TextMode = TextBoxMode.Password;
          }
          // Multiline is applied after password mode, so an attribute flagged both ends up as a
          // multiline box.
          if (attrMultiline[j])
          {
            txt.TextMode = TextBoxMode.MultiLine;
            txt.Rows = 3;
          }
          valCell.Controls.Add(txt);
        }
        // hide/show addess
        newRow.Enabled = attrVisible[j];

        // Add row to table
        TabAlert.Rows.AddAt(rowToAdd++, newRow);
      }
    }
  }


  protected void ParamIterate_CheckedChange(object sender, EventArgs e)
  {
    // The iterate list is usable only while its checkbox is checked.
    ddlParamIterateOn.Enabled = chkParamIterateOn.Checked;
  }

  /// <summary>
  /// Fills sheet, cell and write mode from three sources in turn, later ones overriding.
  /// OutputDefaultTopics holds "sheet!cell[mode]", or a single part taken as write mode:
  /// "Sheet1!B2[X]" gives "Sheet1", "B2", "X", while "Sheet1!B2" leaves the cell empty because no
  /// '[' follows it. All outputs stay empty for a null alias.
  /// </summary>
  protected void GetDefaultTopicOutput(string OutputAlias, DVMenuExeItem curMenuExeItem, out string Sheet, out string Cell, out string WriteMode)
  {
    Sheet = Cell = WriteMode = string.Empty;

    if (OutputAlias == null)
    {
      return;
    }


    if (DWState.OutputDefaultTopics.ContainsKey(OutputAlias))
    {
      string s = DWState.OutputDefaultTopics[OutputAlias];
      string[] ss = s.Split(new char[] { '!' });
      if (ss.Length == 2)
      {
        Sheet = ss[0];
        int i = ss[1].IndexOf('[');
        if (i > 0)
        {
          int j = ss[1].IndexOf(']', i);
          if (j == ss[1].Length - 1)
          {
            Cell = ss[1].Substring(0, i);
            WriteMode = ss[1].Substring(i + 1, j - i - 1);
          }
          else
          {
            Cell = ss[1];
          }
        }
      }
      else
      {
        WriteMode = ss[0];
      }

    }

    string pptShortPath;
    if (curMenuExeItem.InitialFiles.TryGetValue(OutputAlias, out pptShortPath) && pptShortPath != string.Empty)
    {
      // Takes the text after the last ']' of the initial file as the sheet: "[a.xlsx]Data" gives
      // "Data".
      Match ptmatches = Regex.Match(pptShortPath, @"\[.*\](?<data>.+)");
      if (ptmatches.Success)
      {
        // databases can exceed config values previously set...
        Sheet = ptmatches.Groups["data"].Value;
      }
    }

    string ptTopic;
    if (curMenuExeItem.Topics.TryGetValue(OutputAlias, out ptTopic) && ptTopic != string.Empty)
    {
      // A topic such as "B2[X]" overrides cell with "B2" and write mode with "X".
      Match ptmatches = Regex.Match(ptTopic, @"(?<cell>.+)\[(?<mode>.+)\]");
      if (ptmatches.Success)
      {
        // databases can exceed config values previously set...
        Cell = ptmatches.Groups["cell"].Value;
        WriteMode = ptmatches.Groups["mode"].Value;
      }
    }
  }

  protected void chkAllViewsInSameSheet_CheckedChanged(object sender, EventArgs e)
  {
    // The Roambi choice is stored in DWState as soon as it changes.
    DWState.SetRoambiAllViewsInSameSheet(chkAllViewsInSameSheet.Checked);
  }

  /// <summary>
  /// Turns a display path "/alias/folder.../file" into "/alias/itemId/relPath". The relative path
  /// starts at the index derived from how much GetSharedFolderFromPath shortened trimmed, and for a
  /// group shared folder the part just before that index is kept as its first component. Returns
  /// null when the menu or folder cannot be resolved.
  /// </summary>
  protected string BrowsedFile2ZalviRoPath(string wpPath)
  {
    string zalviroPath = null;

    string[] splin = wpPath.Substring(1).Split(new char[] { '/' });
    if (splin.Length > 0)
    {
      DVUser user = DWState.DVUser;
      string malias = splin[0];
      DVMenu m = user.GetMenu(malias);
      if (m != null)
      {
        DVMenuItem item = null;
        string[] trimmed = splin.Skip(1).ToArray();
        item = m.GetSharedFolderFromPath(m.MenuItems, ref trimmed);
        if (item != null)
        {
          string outMenuItemId = item.Id.ToString();
          bool bIsGroupSharedFolder = ((DVMenuSharedFolderItem)item).IsGroupSharedFolder;
          int removedByGetSharedFolderFromPath = (splin.Length - trimmed.Length + 1);
          string gpRelPath = string.Empty;
          if (bIsGroupSharedFolder)
          {
            gpRelPath = splin[removedByGetSharedFolderFromPath - 1] + Path.AltDirectorySeparatorChar;
          }
          string outRelPath = string.Empty;
          while (removedByGetSharedFolderFromPath < splin.Length)
          {
            outRelPath += splin[removedByGetSharedFolderFromPath++];
            if (removedByGetSharedFolderFromPath < splin.Length)
            {
              outRelPath += Path.AltDirectorySeparatorChar;
            }
          }
          outRelPath = gpRelPath + outRelPath;
          // Builds "/alias/itemId/relPath". ZalviRoPath2DisplayPath reads this back with splin[1] as
          // the alias, splin[2] as the id and splin[3] as the first path part.
          zalviroPath = "/" + malias + "/" + outMenuItemId + "/" + outRelPath;
        }
      }
    }
    return zalviroPath;
  }

  protected string ZalviRoPath2DisplayPath(string zalviroPath)
  {
    string wpPath = null;

    string[] splin = zalviroPath.Split(new char[] { '/' });
    int filecomponents = splin.Length;
    // More than 3 parts are needed: an empty part before the leading '/', then alias, id and at
    // least one path part. Shorter or unresolved input returns null.
    if (filecomponents > 3)
    {
      DVMenu m = DWState.DVUser.GetMenu(splin[1]);
      if (m != null)
      {
        DVMenuItem item = m.GetMenuItem(Convert.ToInt32(splin[2]), splin[3]);
        if (item != null
          && typeof(DVMenuSharedFolderItem).Equals(item.GetType()))
        {
          DVMenuSharedFolderItem outSharedFolder = (DVMenuSharedFolderItem)item;
          wpPath = outSharedFolder.ItemPath;
          // A group shared folder path carries its group component in splin[3], so copying starts
          // one part later; "/m/7/sub/f.fmt" for a plain folder gives ItemPath + "/sub/f.fmt".
          int start = outSharedFolder.IsGroupSharedFolder ? 4 : 3;
          for (int i = start; i < filecomponents; i++)
          {
              wpPath += "/" + splin[i];
          }
        }
      }
    }
    return wpPath;
  }

  /// <summary>
  /// Called from client script to remember the last browsed folder, which GetExportDestInfos uses
  /// when asked to fall back to it.
  /// </summary>
  [WebMethod]
  public static void SetLastDirDestBrowsed(string path)
  {
    DWState.LastDirDestExportTask = path;
  }

  /// <summary>
  /// Splits a browsed folder into menu alias, shared folder id and relative path (for a group
  /// shared folder prefixed with the part before the folder's remaining path), then builds a
  /// Display query string for the file in it. The result may be partly filled: the alias is set
  /// even when the menu is unknown, and a failure while building the query string leaves that field
  /// unset.
  /// </summary>
  [WebMethod]
  public static ExportDestInfos GetExportDestInfos(string dirDest, string fileDest, bool bLastDirIfNoDest)
  {
    ExportDestInfos outputDestInfos = new ExportDestInfos();
    if (dirDest.Length == 0)
    {
      if (bLastDirIfNoDest && DWState.LastDirDestExportTask != null)
        dirDest = DWState.LastDirDestExportTask;
    }
    if (dirDest.Length == 0)
    {
      return outputDestInfos;
    }
    string[] splin = dirDest.Substring(1).Split(new char[] { '/' });
    if (splin.Length == 0)
    {
      return outputDestInfos;
    }
    DVUser curUser = DWState.DVUser;
    outputDestInfos.menuAlias = splin[0];
    DVMenu m = curUser.GetMenu(outputDestInfos.menuAlias);
    if (m == null)
    {
      return outputDestInfos;
    }
    DVMenuItem item = null;
    string[] trimmed = splin.Skip(1).ToArray();
    item = m.GetSharedFolderFromPath(m.MenuItems, ref trimmed);
    if (item != null)
    {
      outputDestInfos.sharedFolder = item.Id.ToString();
      bool bIsGroupSharedFolder = ((DVMenuSharedFolderItem)item).IsGroupSharedFolder;
      int removedByGetSharedFolderFromPath = (splin.Length - trimmed.Length + 1);
      if (bIsGroupSharedFolder)
      {
        outputDestInfos.relPath = splin[removedByGetSharedFolderFromPath - 1] + Path.AltDirectorySeparatorChar;
      }
      string outRelPath = string.Empty;
      while (removedByGetSharedFolderFromPath < splin.Length)
      {
        outRelPath += splin[removedByGetSharedFolderFromPath++];
        if (removedByGetSharedFolderFromPath < splin.Length)
        {
          outRelPath += Path.AltDirectorySeparatorChar;
        }
      }
      outputDestInfos.relPath += outRelPath;

      try
      {
        DVFileItem fi = new DVFileItem();
        fi.Type = DVFileItemType.Other;
        fi.RelPath = string.Empty;
        if (outRelPath.Length > 0)
        {
          fi.RelPath = outRelPath + Path.AltDirectorySeparatorChar;
        }
        fi.RelPath += fileDest;
        fi.FileName = fileDest;
        fi.ItemPath = item.ItemPath + Path.AltDirectorySeparatorChar + fi.RelPath;

        NameValueCollection qsParams = new NameValueCollection();
        string clientFilePath;
        DWDisplay.BuildURLShortcut(string.Empty, m, item, fi, null, false, DWShortcutMode.Standard, null, ref qsParams, out clientFilePath);

        outputDestInfos.queryString = DVQS.BuildQS(qsParams);
      }
      catch (Exception)
      { }
    }
    return outputDestInfos;
  }

  protected void SendMailWhenFail_CheckedChanged(object sender, EventArgs e)
  {
    if (chkSendMailWhenFail.Checked)
    {
      TabMail.Visible = true;
    }
    else
    {
      TabMail.Visible = false;
    }
  }

  /// <summary>
  /// Same split as GetExportDestInfos, but the input names a format file: the last part becomes the
  /// file name and every earlier part ends with '/', so relPath keeps a trailing '/' and excludes
  /// the file.
  /// </summary>
  [WebMethod]
  public static ExportDestInfos GetExportFMTInfos(string zalviroFMTPath)
  {
    ExportDestInfos outputDestInfos = new ExportDestInfos();
    if (zalviroFMTPath.Length == 0)
    {
      return outputDestInfos;
    }
    string[] splin = zalviroFMTPath.Substring(1).Split(new char[] { '/' });
    if (splin.Length == 0)
    {
      return outputDestInfos;
    }
    DVUser curUser = DWState.DVUser;
    outputDestInfos.menuAlias = splin[0];
    DVMenu m = curUser.GetMenu(outputDestInfos.menuAlias);
    if (m == null)
    {
      return outputDestInfos;
    }
    DVMenuItem item = null;
    string[] trimmed = splin.Skip(1).ToArray();
    item = m.GetSharedFolderFromPath(m.MenuItems, ref trimmed);
    if (item != null)
    {
      outputDestInfos.sharedFolder = item.Id.ToString();
      bool bIsGroupSharedFolder = ((DVMenuSharedFolderItem)item).IsGroupSharedFolder;
      int removedByGetSharedFolderFromPath = (splin.Length - trimmed.Length + 1);
      if (bIsGroupSharedFolder)
      {
        outputDestInfos.relPath = splin[removedByGetSharedFolderFromPath - 1] + Path.AltDirectorySeparatorChar;
      }
      string outRelPath = string.Empty;
      string fileDest = string.Empty;
      while (removedByGetSharedFolderFromPath < splin.Length)
      {
        // Every part but the last gets a trailing '/'; the last part is the file name.
        if (removedByGetSharedFolderFromPath < splin.Length - 1)
        {
          outRelPath += splin[removedByGetSharedFolderFromPath];
          outRelPath += Path.AltDirectorySeparatorChar;
        }
        else
        {
          fileDest = splin[removedByGetSharedFolderFromPath];
        }
        removedByGetSharedFolderFromPath++;
      }
      outputDestInfos.relPath += outRelPath;

      try
      {
        DVFileItem fi = new DVFileItem();
        fi.Type = DVFileItemType.Other;
        fi.RelPath = string.Empty;
        if (outRelPath.Length > 0)
        {
          fi.RelPath = outRelPath;
        }
        fi.FileName = fileDest;
        fi.ItemPath = item.ItemPath + Path.AltDirectorySeparatorChar + fi.RelPath;

        NameValueCollection qsParams = new NameValueCollection();
        string clientFilePath;
        DWDisplay.BuildURLShortcut(string.Empty, m, item, fi, null, false, DWShortcutMode.Standard, null, ref qsParams, out clientFilePath);

        outputDestInfos.queryString = DVQS.BuildQS(qsParams);
      }
      catch (Exception)
      { }
    }
    return outputDestInfos;
  }
}
