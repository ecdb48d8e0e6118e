/*
 * Code-behind of the page that creates or edits a scheduled export task. PreInit refuses users
 * without the licence or the right to create tasks. The first load either starts a new task from
 * the item a previous page left in DWState, or loads a saved task, rebuilds its exported item and
 * refills the form. OnPreRender shows the destination rows that fit the chosen output format and
 * fills sheet, cell and write-mode defaults. On Finish, GetCurrentTaskItem turns the form into a
 * DVExportTaskItem and SaveTask stores it. View state keeps the task name, the item's relative
 * path and the output format. The static web methods resolve typed or browsed folder paths into a
 * menu alias, a shared folder id and a relative path.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Web.UI.Controls.ImpStyleSheet;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Script.Serialization;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System.Web.Services;
using System.Collections.Specialized;

using DVBLL;
using DVWEB;

public partial class DVWEB_Tasks_ExportTask : Page
{
    /// <summary>
    /// PAge_PreInit
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {  
        // Both checks run before any other page work, so a refused user gets a 403 before the task
        // or menu data is touched.
        if (!Global.IsLicenceScheduledTasks || !DWState.DVUser.CanCreateTask)
            throw new HttpException(403, Resources.Resources.PageForbidden);

        // ASP.NET only lets Page.Theme be set during PreInit; a later assignment throws.
        Page.Theme = DWCookie.Theme;
    }

    /// <summary>
    /// The first load: the task named in the query string (null for a new task of the item the parameters page left
    /// under "taskkey") and the project path of that item under its shared folder; a saved task fills the form.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Postbacks keep the posted form as it is; the task is read and the form filled only once.
        if (IsPostBack)
            return;
        // A null name means a new task.
        DWState.DVTaskName = DVQS.GetTaskName(Context.Request.QueryString);
        // For a new task this relative path is the one that is kept. When editing a shared-folder
        // item, it is replaced below by the path stored in the task.
        RelativePathExportedItem = DVQS.GetRelativePath(Context.Request.QueryString);
        // the engine's default sheet, cell and write mode of each output are not kept here: none
        DWState.OutputDefaultTopics = new Dictionary<string, string>();
        // A new task has nothing to refill: CurrentMenuExeItem is what the previous page stored
        // under the key "taskkey", because TaskName is still null.
        if (DWState.DVTaskName == null)
            return;

        // edit task
        DVUser curUser = DWState.DVUser;
        txtTaskName.Text = DWState.DVTaskName;
        // A saved task that this user may not edit gives a 403. A missing task, or one of another
        // type, leaves the form with only the typed name.
        DVTaskItem taskItem = DWTasks.TaskManager.GetTaskItem(DWState.DVTaskName);
        if (taskItem != null && !taskItem.CanEdit())
            throw new HttpException(403, Resources.Resources.PageForbidden);
        if (taskItem == null || taskItem.TaskType != DVTaskItem.TASK_EXPORT_TYPE)
            return;
        // The TASK_EXPORT_TYPE check above is what allows this cast to go through.
        DVExportTaskItem exportTask = (DVExportTaskItem)taskItem;
        // saved under the same name (SaveTask), the exported item kept under it (CurrentMenuExeItem)
        TaskName = exportTask.TaskName;
        txtComment.Text = exportTask.Comment;
        // Both the menu and the item within it are looked up for the current user. A menu or item
        // the user can no longer reach stops the page with Task_MenuItemNotExist.
        DVMenu menu = curUser.GetMenu(exportTask.MenuAlias);
        DVMenuItem exportNode = menu == null ? null : menu.GetMenuItem(exportTask.MenuItemId, exportTask.RelativePath);
        if (exportNode == null)
            throw new Exception(Resources.Tasks.Task_MenuItemNotExist);
        // OnPreRender and GetCurrentTaskItem find the menu again through DWState.MenuAlias, so it
        // must be set before those run.
        DWState.MenuAlias = menu.Alias;

        // the exported item as the engine reads it: a project's query of a shared folder, or the menu's own item
        DVMenuExeItem exportItem;
        // For a shared folder, the stored relative path first gives a file item. The saved vision
        // item name and type inside it give the item to export. A failure at either step throws
        // Task_WebMenuItemNotValid.
        if (exportNode is DVMenuSharedFolderItem)
        {
            DVMenuSharedFolderItem sharedItem = (DVMenuSharedFolderItem)exportNode;
            RelativePathExportedItem = exportTask.RelativePath;
            DVFileItem wfv = sharedItem.GetFileItem(curUser, exportTask.RelativePath);
            DVFileItem visionItem = wfv == null ? null : sharedItem.GetFileItemFromWFV(curUser, wfv, exportTask.VisionItem, exportTask.VisionItemType);
            if (visionItem == null)
                throw new Exception(Resources.Tasks.Task_WebMenuItemNotValid);
            exportItem = (DVMenuExeItem)sharedItem.GetDVMenuExeItem(curUser, DWCookie.PWD, 30, visionItem);
        }
        else
        {
            // Parameter values are set on the object returned by Clone, with its parameter list
            // rebuilt, rather than on the menu's own item.
            exportItem = ((DVMenuExeItem)exportNode).Clone();
            exportItem.BuildParamsList(null, curUser, DWCookie.PWD, 30, true, true);
        }
        // The Id is forced to the task's menu item id, because OnPreRender and GetCurrentTaskItem
        // look the menu item up by this Id.
        exportItem.Id = exportTask.MenuItemId;

        // copy params from task
        foreach (DVParam param in exportItem.Params)
        {
            // Names are matched with ordinal ==. Parameters missing from the task keep the values
            // BuildParamsList gave them. Task values with no matching parameter are dropped.
            DVTaskParam valueForJob = exportTask.Params.Find(p => p.Name == param.ParamName);
            if (valueForJob != null)
                param.SetValue(valueForJob.Value);
        }
        // The item is stored under "taskkey" + TaskName. TaskName was set just above, so the key
        // matches the one the getter builds on later requests.
        CurrentMenuExeItem = exportItem;

        // Destination Management: a table, or a file of a shared folder ("[folder/file]sheet!cell!mode" for Excel,
        // which OnPreRender splits into the file, sheet, cell and write mode)
        if (!string.IsNullOrEmpty(exportTask.TableDest) || !string.IsNullOrEmpty(exportTask.FmtFile))
        {
            // A table or format-file destination is a database export: the format is recorded as
            // Others, with the saved format name.
            DWState.SetOutputFormat(WorkingState, DWOutputFormat.Others);
            DWState.SetOutputFormatOthers(WorkingState, exportTask.OutputFormat);
            txtTableDest.Text = exportTask.TableDest;
            if (exportTask.WriteMode != null)
                ddlWriteMode.Text = exportTask.WriteMode;
            if (exportTask.FmtFile != null)
            {
                // This turns the stored "/menu/folderId/..." path back into the folder path the
                // user browsed. An empty result, for an unknown menu or folder or too few
                // segments, falls back to the raw stored text.
                string txtFMTFileDest = ZalviRoPath2DisplayPath(exportTask.FmtFile);
                txtFormatFile.Text = string.IsNullOrEmpty(txtFMTFileDest) ? exportTask.FmtFile : txtFMTFileDest;
            }
            txtUserId.Text = exportTask.OutUser ?? string.Empty;
            txtPwd.Text = exportTask.OutPwd ?? string.Empty;
            // The password warning shows only when a user id was stored.
            labWarningPassword.Visible = txtUserId.Text != string.Empty;
        }
        else
        {
            // The export type decides the format. Only the Roambi type restores its two options.
            // Preview is recognised by the OutputFormat string, because GetCurrentTaskItem saves
            // it as OtherFormat. Any other case is Others with the stored format name.
            if (exportTask.TypeExport == DVTaskExportType.Pdf)
                DWState.SetOutputFormat(WorkingState, DWOutputFormat.PDF);
            else if (exportTask.TypeExport == DVTaskExportType.Html)
                DWState.SetOutputFormat(WorkingState, DWOutputFormat.HTML);
            else if (exportTask.TypeExport == DVTaskExportType.ExcelPT)
                DWState.SetOutputFormat(WorkingState, DWOutputFormat.ExcelPT);
            else if (exportTask.TypeExport == DVTaskExportType.ExcelRoambi)
            {
                DWState.SetOutputFormat(WorkingState, DWOutputFormat.ExcelRoambi);
                chkAllViewsInSameSheet.Checked = exportTask.AllViewsInSameSheet == 1;
                chkIncludeRowHeadings.Checked = exportTask.IncludeRowHeadings == 1;
            }
            else if (exportTask.OutputFormat == DVOutputFormatInfo.Preview)
                DWState.SetOutputFormat(WorkingState, DWOutputFormat.Preview);
            else
            {
                DWState.SetOutputFormat(WorkingState, DWOutputFormat.Others);
                DWState.SetOutputFormatOthers(WorkingState, exportTask.OutputFormat);
            }

            // Update Destination
            ddlSuffix.SelectedValue = exportTask.Suffix;
            // The output folder is found from the stored alias and shared folder id. If either is
            // missing, the destination fields stay empty.
            DVMenu outMenu = exportTask.OutMenuAlias == null ? null : curUser.GetMenu(exportTask.OutMenuAlias);
            DVMenuItem outSharedFolder = outMenu == null ? null : outMenu.GetMenuItem(exportTask.OutSharedFolderId);
            if (outSharedFolder is DVMenuSharedFolderItem && exportTask.FileDest != null)
            {
                // the folder as the destination field names it: the menu, then the folders down to the shared folder
                string outMenuItemPath = "/" + outMenu.Alias + string.Concat(outMenu.GetMenuItemPath(outSharedFolder.Id).Select(i => "/" + i.Text));
                bool fileBracket = exportTask.FileDest.StartsWith("[");
                string outRelPath = fileBracket ? exportTask.FileDest.Substring(1) : exportTask.FileDest;
                int sep = outRelPath.LastIndexOf('/');
                if (sep > -1)
                    outMenuItemPath += "/" + outRelPath.Substring(0, sep);
                // The bracket is put back so that OnPreRender can recognise the sheet part and
                // split it off.
                txtFileDest.Text = (fileBracket ? "[" : "") + outRelPath.Substring(sep + 1);
                txtDirDest.Text = outMenuItemPath;
            }
            // Update HiddenFields
            UpdateHiddenFieldsForDest();
        }

        // Failure management (the alert is not refilled: alerts are refused as the licence answers, OnPreRender)
        chkCriticalTask.Checked = exportTask.FailMgt.CriticalTask == 1;
        // The mail fields are refilled and their table shown only when failure mail was enabled.
        // Otherwise they stay hidden and empty.
        chkSendMailWhenFail.Checked = exportTask.FailMgt.SendErrorMail == 1;
        if (chkSendMailWhenFail.Checked)
        {
            TabMail.Visible = true;
            txtMailFrom.Text = exportTask.FailMgt.MailFrom;
            txtMailTo.Text = exportTask.FailMgt.MailTo;
            txtMailSubject.Text = exportTask.FailMgt.MailSubject;
            txtMailBody.Text = exportTask.FailMgt.MailBody;
        }
        chkSendErrorEventViewer.Checked = exportTask.FailMgt.SendErrorToEventViewer == 1;
    }

    /// <summary>
    /// Builds a link to this same URL, titled with the task name, or with the new-task title when
    /// there is no name.
    /// </summary>
    private DWMenuItems.MenuLink GetCurrentPageLink()
    {
        DWMenuItems.MenuLink link = new DWMenuItems.MenuLink();
        link.URL = Request.Url.ToString();
        link.Text = DWState.DVTaskName == null ? Resources.Tasks.NewExportTaskPageTitle : DWState.DVTaskName;
        link.target = "_self";
        return link;
    }

    /// <summary>
    /// Both properties return the page's own ViewState. The output format that DWState stores
    /// through WorkingState therefore lives in this page's view state and survives postbacks.
    /// </summary>
    public StateBag MasterViewState { get { return ViewState; } }
    public StateBag WorkingState { get { return this.MasterViewState; } }

    /// <summary>
    /// Wired to ParamsControl1 in OnInit, so the parameters control keeps its state in the same bag
    /// as this page.
    /// </summary>
    public StateBag ParamControl_StateBagEvent(object sender, EventArgs e)
    {
        return WorkingState;
    }

    /// <summary>
    /// Survives postbacks so that GetCurrentTaskItem can find the exported menu item again and save
    /// the path with the task.
    /// </summary>
    private string RelativePathExportedItem
    {
        get { return (string)(ViewState["_RelativePathExportedItem"]); }
        set { ViewState["_RelativePathExportedItem"] = value; }
    }

    /// <summary>
    /// The name the task was loaded under, and null for a new task. SaveTask uses it to decide
    /// whether to check for a name clash, and passes it on when saving. It is also part of the
    /// session key of the exported item.
    /// </summary>
    private string TaskName
    {
        get { return (string)(ViewState["_Taskname"]); }
        set { ViewState["_Taskname"] = value; }
    }

    private DVMenuExeItem CurrentMenuExeItem
    {
        get
        {
            // The key has to be the one Page_Load or the previous page used. When nothing is
            // stored under it, every read throws, which stops OnPreRender and saving.
            DVMenuExeItem menuExeItem = DWState.GetMenuExeItem(Context, "taskkey" + TaskName);
            if (menuExeItem == null)
            {
                throw new Exception("The exported item is no longer available. Please reopen it and try again.");
            }
            return menuExeItem;
        }

        set
        {
            DWState.SetMenuExeItem(Context, "taskkey" + TaskName, value);
        }
    }

    /// <summary>
    /// Executes the OnInit event.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        // The base call comes first so that the page's own init runs before the handler is wired.
        base.OnInit(e);

        ParamsControl1.StateBagEvent += new StateBagEventHandler(ParamControl_StateBagEvent);

        // The alert rows are built on every request, postbacks included, and during init. This way
        // controls with the same IDs exist before view state and posted values are restored into
        // them. GetCurrentTaskItem reads them back by those IDs.
        BuildAlertsSection();
    }

    protected override void InitializeCulture()
    {
        // Sets the request culture before the base call, so resources resolve in the user's
        // language.
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    protected override void Render(HtmlTextWriter writer)
    {
        // Registers each update panel's UniqueID with this page's name as the argument.
        // Client-side postbacks that target these panels with that argument then pass event
        // validation. ASP.NET accepts this registration only during Render.
        Page.ClientScript.RegisterForEventValidation(upanTaskParams.UniqueID, this.ToString());
        Page.ClientScript.RegisterForEventValidation(upanDest.UniqueID, this.ToString());
        Page.ClientScript.RegisterForEventValidation(uproParams.UniqueID, this.ToString());

        base.Render(writer);
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);

        DVBLL.DVUser user = DWState.DVUser;

        //Set ProgressTemplate
        uproDest.ProgressTemplate = new DWProgressTemplate2();
        // Both update progress indicators get a template instance on every request.
        uproParams.ProgressTemplate = new DWProgressTemplate2();

        ParamsControl1.UseWithMasterPage = false;

        // Throws when the exported item is no longer in session, before any format logic runs.
        DVMenuExeItem exeItem = CurrentMenuExeItem;

        // The menu item is looked up through the same DWState.MenuAlias and item Id that Page_Load
        // set.
        var menuitem = user.GetMenu(DWState.MenuAlias).GetMenuItem(exeItem.Id);

        var sechelpMenuItemType = menuitem.SECHLPSXItemType;

        // An item without parameters hides the whole parameter section.
        if (exeItem.Params.Count == 0)
        {
            this.ParamSection.Visible = false;
        }

        // Only the first load sets the format control. On postbacks it keeps the value it had,
        // including the user's changes.
        if (!IsPostBack)
        {
            //Task Export
            string format = DVQS.GetFormat(Request.QueryString);
            string options = DVQS.GetOptions(Request.QueryString);

            // When editing, the format saved in view state by Page_Load replaces the one from the
            // query string.
            if (DWState.DVTaskName != null)   // Edit a task (back call)
            {
                // Get Back, Back Export Format State
                switch (DWState.GetOutputFormat(this.WorkingState))
                {
                    case DWOutputFormat.PDF:
                        format = "PDF";
                        break;

                    case DWOutputFormat.HTML:
                        format = "HTML";
                        break;

                    case DWOutputFormat.Others:
                        format = DWState.GetOutputFormatOthers(this.WorkingState);
                        break;

                    case DWOutputFormat.ExcelPT:
                        format = "CUBXLSM";
                        break;

                    case DWOutputFormat.ExcelRoambi:
                        format = "ROAMBI";
                        break;

                    case DWOutputFormat.Preview:
                        format = DVOutputFormatInfo.Preview;
                        break;
                }

            }

            DWOutputFormatParseOptions parseOptions = DWOutputFormatParseOptions.None;
            if (DWCookie.OWCCubeEnabled)
            {
                parseOptions |= DWOutputFormatParseOptions.OWCCubeEnabled;
            }
            parseOptions |= DWOutputFormatParseOptions.IncludeDatabaseOutputs;
            // Database outputs are always offered; the OWC cube option only when its cookie flag
            // is on.
            this.CtrlOutputFormat.OutputFormatInfo = DWOutputFormatInfo.Parse(format, options, exeItem, parseOptions);

        }

        DWOutputFormatInfo outputFormatInfo = CtrlOutputFormat.OutputFormatInfo;
        string formatName = outputFormatInfo.FormatName;

        bool excelFormat = outputFormatInfo.IsExcelFormat(exeItem);
        bool excelwsFormat = DWOutputFormat.ExcelPT == outputFormatInfo.Format;
        bool roambiFormat = DWOutputFormat.ExcelRoambi == outputFormatInfo.Format;

        // The sheet, cell and mode rows are shown only for an Excel output.
        ExcelSheetRow.Visible = excelFormat;
        ExcelCellRow.Visible = excelFormat;
        ExcelModeRow.Visible = excelFormat;
        // The insert-into-Excel choice is disabled for the ExcelPT format.
        liInsertExcel.Enabled = !excelwsFormat;

        RoambiRow1.Visible = roambiFormat;
        RoambiRow2.Visible = roambiFormat;

        // With Roambi, the sheet name is used only when all views go into one sheet.
        labSheet.Enabled = (!roambiFormat || chkAllViewsInSameSheet.Checked);
        txtSheet.Enabled = (!roambiFormat || chkAllViewsInSameSheet.Checked);

        bool tabularDataCacheUpdateFormat = outputFormatInfo.IsTabularDataCacheUpdateFormat();
        bool databaseFormat = outputFormatInfo.IsDatabaseFormat(exeItem);

        // The destination has three cases. A data-cache update shows no destination rows. A
        // database format shows the table, format-file, write-mode and connection rows. Any other
        // format shows the folder, file and suffix rows.
        this.DirDestRow.Visible = !tabularDataCacheUpdateFormat && !databaseFormat;
        this.FileDestRow.Visible = !tabularDataCacheUpdateFormat && !databaseFormat;
        this.FileSuffixRow.Visible = !tabularDataCacheUpdateFormat && !databaseFormat;

        this.TableDestRow.Visible = !tabularDataCacheUpdateFormat && databaseFormat;
        this.FMTFileRow.Visible = !tabularDataCacheUpdateFormat && databaseFormat;
        this.DBWriteModeRow.Visible = !tabularDataCacheUpdateFormat && databaseFormat;
        this.tabOutputCnx.Visible = !tabularDataCacheUpdateFormat && databaseFormat;

        if (!tabularDataCacheUpdateFormat && databaseFormat)
        {
            // The write-mode row is disabled as soon as a format file is given.
            this.UpdateWriteModeCapacity();

            var dbTableName = string.Empty;
            // Whenever the item defines an initial file for this format, it replaces the table
            // field on every render.
            if (exeItem.InitialFiles.TryGetValue(formatName, out dbTableName))
            {
                this.txtTableDest.Text = dbTableName;
            }

            // A write mode stored in the item's topics is selected. An empty one leaves the list
            // as it is. The list is then disabled either way.
            if (exeItem.Topics.TryGetValue(formatName, out string memorizedWriteMode) && memorizedWriteMode != string.Empty)
            {
                this.ddlWriteMode.SelectedValue = memorizedWriteMode;
            }

            this.ddlWriteMode.Enabled = false;
        }

        if (!tabularDataCacheUpdateFormat)
        {

            // && binds tighter than ||. The block runs for an Excel format, or for Others that is
            // not a database format.
            if (excelFormat || DWOutputFormat.Others == outputFormatInfo.Format &&
                !databaseFormat)
            {
                string defaultSheet = string.Empty;
                string defaultCell = string.Empty;
                string defaultWriteMode = string.Empty;

                // Only an edited task splits its file field. Example: "[r.xlsx]Data!B2!APPEND"
                // gives parts "[r.xlsx]Data", "B2" and "APPEND". The ']' at index 6 yields the
                // sheet "Data" and the file "r.xlsx". The cell is "B2" and the mode "APPEND".
                if (DWState.DVTaskName != null)
                {
                    if (txtFileDest.Text != string.Empty)
                    {
                        string[] parts;
                        parts = (txtFileDest.Text.Split('!'));

                        if (parts.Length > 0)
                        {
                            // The file box is overwritten with the text before the first '!'.
                            // Later requests therefore find no '!' left to split.
                            txtFileDest.Text = parts[0];
                            if (parts[0][0] == '[')
                            {
                                int closeCrocodile;
                                closeCrocodile = parts[0].IndexOf(']');
                                if (closeCrocodile > 0)
                                {
                                    defaultSheet = parts[0].Substring(closeCrocodile + 1);
                                    txtFileDest.Text = parts[0].Substring(1, closeCrocodile - 1);
                                }
                            }

                            if (parts.Length > 1)
                            {
                                defaultCell = parts[1];
                            }
                            if (parts.Length > 2)
                            {
                                defaultWriteMode = parts[2];
                            }
                        }
                    }
                }

                // Only the pieces still empty after the split are taken from the item's default
                // topics, so a value stored in the task wins.
                if (defaultSheet == string.Empty || defaultCell == string.Empty || defaultWriteMode == string.Empty)
                {
                    GetDefaultTopicOutput(formatName, exeItem, out string sheet, out string cell, out string writeMode);
                    if (defaultSheet == string.Empty) defaultSheet = sheet;
                    if (defaultCell == string.Empty) defaultCell = cell;
                    if (defaultWriteMode == string.Empty) defaultWriteMode = writeMode;
                }

                // On the first load the defaults always replace the boxes. On postbacks they only
                // fill boxes the user left empty.
                if (txtSheet.Visible && defaultSheet != string.Empty && (!IsPostBack || txtSheet.Text == string.Empty))
                {
                    txtSheet.Text = defaultSheet;
                }
                if (txtCell.Visible && defaultCell != string.Empty && (!IsPostBack || txtCell.Text == string.Empty))
                {
                    txtCell.Text = defaultCell;
                }

                if (ddlExcelWriteMode.Visible)
                {
                    try
                    {
                        // ERASEDATA has no entry in the Excel list, so it is shown as ERASESHEET.
                        // Setting a value that is not in a list throws
                        // ArgumentOutOfRangeException. The empty catch keeps the current selection
                        // in that case.
                        ddlExcelWriteMode.Text = (defaultWriteMode == "ERASEDATA") ? "ERASESHEET" : defaultWriteMode;
                    }
                    catch (Exception)
                    {
                    }
                }
                else 
                if (ddlWriteMode.Visible)
                {
                    try
                    {
                        ddlWriteMode.Text = (defaultWriteMode == "ERASEDATA") ? "ERASEDATA" : defaultWriteMode;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        // Without the alerts licence, the alert is unchecked and its panel hidden on the first
        // load. That state then survives postbacks through view state.
        if (!IsPostBack && !DVLicense.IsLicenseAlerts())
        {
            chkSendAlert.Checked = false;
            upanAlert.Visible = false;
        }


    }

    protected void DestTitleClick(object sender, EventArgs e)
    {
        // Each click flips the destination panel between shown and hidden.
        if (panDest.Visible)
            panDest.Visible = false;
        else
            panDest.Visible = true;
    }

    protected bool ShowAlertDetails(int iAlert, bool bShow)
    {
        TableRow row;
        int j = 0;
        // Rows are found by ID "TabRow_{alert}_{attribute}", the IDs BuildAlertsSection gives
        // them. The method returns false when the alert has no row 0.
        row = (TableRow)TabAlert.FindControl(String.Format("TabRow_{0}_{1}", iAlert, j));
        if (row == null)
        {
            return false;
        }
        while (row != null)
        {
            // A row is shown only when asked to and when its attribute is visible.
            // BuildAlertsSection stores that visibility in row.Enabled.
            row.Visible = bShow && row.Enabled;
            j++;
            row = (TableRow)TabAlert.FindControl(String.Format("TabRow_{0}_{1}", iAlert, j));
        }
        return true;
    }

    protected void ShowSelectedAlertDetails()
    {
        // Example with index 1 selected: the rows of alert 0 are hidden, those of alert 1 shown,
        // and those of alert 2 hidden. The loop ends at the first alert index that has no row 0.
        for (int i = 0; ShowAlertDetails(i, ddlAlertType.SelectedIndex == i); i++)
        {
            // nothing in this loop
        }
    }

    private void UpdateEmailParameters()
    {
        // Only the alert at index 2 of the list has its fields adjusted, and only while alerts are
        // on. The controls are found by their fixed IDs.
        if (chkSendAlert.Checked && ddlAlertType.SelectedIndex == 2)
        {
            TextBox t_Description = (TextBox)(TabAlert.FindControl("txt_e-mail_Description"));
            TextBox t_Destination = (TextBox)(TabAlert.FindControl("txt_e-mail_Attached"));
            DropDownList ddl_Compression = (DropDownList)TabAlert.FindControl("ddl_e-mail_Compression");

            // For HTML, an empty description becomes "=Hyperlink()" and an attachment of
            // "=Destination()" is cleared. For other formats the reverse applies: "=Hyperlink()"
            // is cleared, the attachment is set to "=Destination()" and enabled, and compression
            // is enabled. The comparisons ignore case and surrounding spaces.
            if (CtrlOutputFormat.OutputFormatInfo.Format == DWOutputFormat.HTML)
            {
                if ((t_Description?.Text ?? string.Empty).Trim().ToLower() == string.Empty)
                {
                    t_Description.Text = "=Hyperlink()";
                }
                
                if (t_Destination != null)
                {
                    if ((t_Destination.Text?.Trim() ?? string.Empty).ToLower() == "=destination()")
                    {
                        t_Destination.Text = string.Empty;
                    }
                }
            }
            else
            {
                if ((t_Description?.Text ?? string.Empty).Trim().ToLower() == "=hyperlink()")
                {
                    t_Description.Text = string.Empty;
                }
                if (t_Destination != null)
                {
                    t_Destination.Text = "=Destination()";
                    t_Destination.Enabled = true;
                }
                
                if (ddl_Compression != null)
                {
                    ddl_Compression.Enabled = true;
                }
            }
        }
    }

    protected void SendAlert_CheckedChanged(object sender, EventArgs e)
    {
        // The alert-type list follows the checkbox. Only the rows of the selected alert are shown
        // or hidden; the rows of the other alerts stay as they were.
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

    protected void OnAlertType_SelectedChanged(object sender, EventArgs e)
    {
        ShowSelectedAlertDetails();
        UpdateEmailParameters();
        // Changing the type hides the password warning shown for the alert.
        labWarningPasswordAlert.Visible = false;
    }

    ///<summary>
    ///Constructs the current export task. The task is saved in the caller
    ///</summary>
    ///<returns>The corresponding DVExportTaskItem</returns>
    protected DVExportTaskItem GetCurrentTaskItem()
    {
        // A new task starts empty. An edited one is loaded by name and modified in place, so any
        // stored value this form does not set is kept.
        DVTaskManager taskMgr = DWTasks.TaskManager;
        DVTaskItem taskItem = null; ;
        if (DWState.DVTaskName == null)
            taskItem = new DVExportTaskItem();
        else
            taskItem = taskMgr.GetTaskItem(DWState.DVTaskName);

        if (taskItem == null ||
            taskItem.TaskType != DVTaskItem.TASK_EXPORT_TYPE)
            throw new Exception("The export task cannot be found !");

        DVUser user = DWState.DVUser;
        DVExportTaskItem exTaskItem = (DVExportTaskItem)taskItem;

        // The name is trimmed, as SaveTask trims it when checking for a clash.
        exTaskItem.TaskName = this.txtTaskName.Text.Trim();
        exTaskItem.Comment = this.txtComment.Text;
        exTaskItem.TaskOwner = DWState.DVUser.User;

        DVMenu menu = user.GetMenu(DWState.MenuAlias);
        // The menu is found again from DWState.MenuAlias, which Page_Load set when editing.
        exTaskItem.MenuAlias = menu.Description;

        DVMenuExeItem curMenuExeItem = CurrentMenuExeItem;

        // The id and the view-state relative path locate the menu item. Its exact type decides
        // whether the shared-folder fields are recorded.
        DVMenuItem curMenuItem = menu.GetMenuItem(curMenuExeItem.Id, this.RelativePathExportedItem);

        exTaskItem.MenuItemId = curMenuExeItem.Id;
        // Exact type equality is used, not "is", so a subclass of DVMenuSharedFolderItem does not
        // match here.
        if (typeof(DVMenuSharedFolderItem).Equals(curMenuItem.GetType()))
        {
            exTaskItem.RelativePath = RelativePathExportedItem;
            exTaskItem.VisionItem = curMenuExeItem.QueryName;
            // The vision item type also follows the exact class of the exported item. Any other
            // class leaves VisionItemType as it was.
            if (typeof(DVMenuQueryItem).Equals(curMenuExeItem.GetType()))
            {
                exTaskItem.VisionItemType = DVFileItemType.Query;
            }
            else if (typeof(DVMenuReportItem).Equals(curMenuExeItem.GetType()))
            {
                exTaskItem.VisionItemType = DVFileItemType.Report;
            }
            else if (typeof(DVMenuCubeItem).Equals(curMenuExeItem.GetType()))
            {
                exTaskItem.VisionItemType = DVFileItemType.Cube;
            }
            else if (typeof(DVMenuReportBookItem).Equals(curMenuExeItem.GetType()))
            {
                exTaskItem.VisionItemType = DVFileItemType.ReportBook;
            }
            else if (typeof(DVMenuCubeOlapItem).Equals(curMenuExeItem.GetType()))
            {
                exTaskItem.VisionItemType = DVFileItemType.CubeOlap;
            }
        }

        exTaskItem.User = user.User;
        // Windows authentication stores the user's groups. Every other mode needs the password
        // from the cookie.
        if (Global.DWAuthMode == DVSecurity.AuthMode.Windows)
        {
            List<string> lstGroups = new List<string>();
            for (int i = 0; i < user.Groups.Length; i++)
                lstGroups.Add(user.Groups[i]);
            exTaskItem.SetWindowsAuthentication(lstGroups);

        }
        else
        {
            if (DWCookie.PWD == null || DWCookie.PWD.Length == 0)
            {
                // An empty password sends the user to the session-timeout page. Redirect with true
                // ends the response, so the null return is not normally reached.
                HttpContext.Current.Response.Redirect(Global.SessionTimeoutPage, true);
                return null;
            }

            if (Global.DWAuthMode == DVSecurity.AuthMode.DDILogin)
                exTaskItem.SetDDIAuthentication(DWCookie.PWD);
            else if (Global.DWAuthMode == DVSecurity.AuthMode.Radius)
                exTaskItem.SetRadiusAuthentication(DWCookie.PWD);
            else
                exTaskItem.SetZalviroAuthentication(DWCookie.PWD);
        }
        // Parameters are reset first, so a parameter the item no longer has is not carried over
        // from the stored task. Each value is saved as ValueForJob.
        exTaskItem.ResetParams();
        for (int i = 0; i < curMenuExeItem.Params.Count; i++)
        {
            exTaskItem.SetParamValue(curMenuExeItem.Params[i].ParamName, curMenuExeItem.Params[i].ValueForJob);
        }

        // Iteration is saved only when its box is checked and a parameter is chosen. Otherwise it
        // is cleared.
        if (chkParamIterateOn.Checked && ddlParamIterateOn.Text.Length > 0)
        {
            exTaskItem.ParamIterate = ddlParamIterateOn.Text;
        }
        else
        {
            exTaskItem.ParamIterate = null;
        }
        

        DWOutputFormatInfo curFormat = CtrlOutputFormat.OutputFormatInfo;
        // -1 stays when the format matches no case. The value is used only by SetExportToFile.
        DVTaskExportType exportType = ((DVTaskExportType)(-1));

        switch (curFormat.Format)
        {
            case DWOutputFormat.PDF:
                exportType = DVTaskExportType.Pdf;
                break;

            case DWOutputFormat.HTML:
                exportType = DVTaskExportType.Html;
                break;

            case DWOutputFormat.ExcelPT:
                exportType = DVTaskExportType.ExcelPT;
                break;

            case DWOutputFormat.ExcelRoambi:
                exportType = DVTaskExportType.ExcelRoambi;
                break;

            case DWOutputFormat.Others:
            // Preview is saved as OtherFormat. Page_Load tells it apart through the OutputFormat
            // string.
            case DWOutputFormat.Preview:
                exportType = DVTaskExportType.OtherFormat;
                break;
        }

        {
            bool tabularDataCacheUpdateFormat = curFormat.IsTabularDataCacheUpdateFormat();
            bool databaseFormat = curFormat.IsDatabaseFormat(curMenuExeItem);

            // A task has exactly one destination: a data-cache update, a database table, or a file
            // in a shared folder.
            if (tabularDataCacheUpdateFormat)
            {
                exTaskItem.SetExportToDataCacheUpdate(curFormat.FormatName);
            }
            else if (databaseFormat)
            {
                string FMTFilePath = null;
                if (txtFormatFile.Text.Length > 0)
                {
                    //first get ZalviRo path if browse case
                    FMTFilePath = BrowsedFile2ZalviRoPath(txtFormatFile.Text);
                    if (FMTFilePath == null)
                    {
                        FMTFilePath = txtFormatFile.Text;
                    }

                    //now manage fmt extension when not provided
                    if (Path.GetExtension(FMTFilePath) == string.Empty)
                    {
                        FMTFilePath = Path.ChangeExtension(FMTFilePath, "fmt");
                    }
                }

                exTaskItem.SetExportToDB(curFormat.FormatName,
                                        this.txtTableDest.Text,
                                        FMTFilePath,
                                        this.ddlWriteMode.Text,
                                        this.txtUserId.Text,
                                        this.txtPwd.Text);
            }
            else
            {
                // Trailing slashes are trimmed so the joins below never produce "//".
                this.outRelPath.Value = this.outRelPath.Value.TrimEnd('/');

                string fileDest = String.Empty;
                // A file name starting with '=' is saved as a formula. Example: relative path
                // "sub" and "=Name()" give "='sub/Name()", with no sheet, cell or mode.
                if (txtFileDest.Text[0] == '=')
                {
                    fileDest = "='" + this.outRelPath.Value + "/" + txtFileDest.Text.Substring(1);
                }
                else
                {
                    // Example with the sheet in use: "sub", "r.xlsx", sheet "Data", cell "B2" and
                    // mode "APPEND" give "[sub/r.xlsx]Data!B2!APPEND". This is the form Page_Load
                    // and OnPreRender split apart.
                    bool useExcelXLSX = ExcelModeRow.Visible && this.txtSheet.Enabled && this.txtSheet.Text != string.Empty;
                    if (useExcelXLSX)
                    {
                        fileDest = "[";
                    }

                    if (this.outRelPath.Value.Length > 0)
                    {
                        fileDest = fileDest + this.outRelPath.Value + "/" + txtFileDest.Text;
                    }
                    else
                    {
                        fileDest += txtFileDest.Text;
                    }

                    if (useExcelXLSX)
                    {
                        fileDest = fileDest + "]" + this.txtSheet.Text;
                    }

                    if (this.ExcelCellRow.Visible)
                        fileDest = fileDest + "!" + this.txtCell.Text;

                    if (this.ExcelModeRow.Visible)
                        fileDest = fileDest + "!" + this.ddlExcelWriteMode.Text;
                }

                // An empty folder id would make Convert.ToInt32 throw. On the Finish path,
                // CheckDestination rejects that case first.
                exTaskItem.SetExportToFile((long)exportType, curFormat.FormatName, this.outMenuAlias.Value,
                                             Convert.ToInt32(this.outSharedFolder.Value),
                                             fileDest, this.ddlSuffix.Text);

                // The two Roambi flags are written only for the Roambi format. Other formats leave
                // the values already stored.
                if (DWOutputFormat.ExcelRoambi == curFormat.Format)
                {
                    exTaskItem.AllViewsInSameSheet = chkAllViewsInSameSheet.Checked ? 1 : 0;
                    exTaskItem.IncludeRowHeadings = chkIncludeRowHeadings.Checked ? 1 : 0;
                }
            }

        }

        exTaskItem.SendAlert = chkSendAlert.Checked ? 1 : 0;

        if (chkSendAlert.Checked)
        {
            DVAlertItem anAlert = new DVAlertItem();
            exTaskItem.Alert = anAlert;
            int alertIdx = ddlAlertType.SelectedIndex;
            // The selected index addresses DVStockAlerts.AlertsList directly, because
            // BuildAlertsSection filled the list in the same order.
            DVAlert alert = DWState.DVStockAlerts.AlertsList[alertIdx];
            anAlert.AlertName = alert.Name;
            // The base URL points to Display.aspx on the same scheme, host, port and application
            // path. Its query string carries the URL-encoded menu alias, the folder id and the
            // encoded relative path of the destination.
            String urlbase = String.Format(
                "{0}://{1}:{2}{3}/Display.aspx?__ma={4}&__mi={5}&__rp={6}",
                Context.Request.Url.Scheme,
                Context.Request.Url.Host,
                Context.Request.Url.Port,
                Context.Request.ApplicationPath,
                HttpUtility.UrlEncode(outMenuAlias.Value),
                outSharedFolder.Value,
                HttpUtility.UrlEncode(outRelPath.Value));
            anAlert.UrlBase = urlbase;

            {
                string key;
                string value;
                for (int i = 0; i < alert.AttrNames.Length; ++i)
                {
                    key = alert.AttrNames[i];
                    try
                    {
                        // Each attribute is read from its text box, else from its dropdown, else
                        // set to empty. A missing control throws NullReferenceException. A control
                        // of the other kind throws InvalidCastException. Either one falls through
                        // to the next try.
                        value = ((TextBox)(TabAlert.FindControl(String.Format("TabRow_{0}_{1}", alertIdx, i)).FindControl("txt_" + alert.Name + "_" + alert.AttrNames[i]))).Text;

                    }
                    catch
                    {
                        try
                        {
                            value = ((DropDownList)(TabAlert.FindControl(String.Format("TabRow_{0}_{1}", alertIdx, i)).FindControl("ddl_" + alert.Name + "_" + alert.AttrNames[i]))).SelectedValue;

                        }
                        catch
                        {
                            value = String.Empty;
                        }
                    }
                    anAlert.AddAttribut(key, value);
                }
            }
        }
        else
        {
            exTaskItem.Alert = null;
        }

        // Both flags are always written. The mail fields are copied only when failure mail is on,
        // and cleared to null when it is off.
        exTaskItem.FailMgt.CriticalTask = this.chkCriticalTask.Checked ? 1 : 0;
        exTaskItem.FailMgt.SendErrorMail = this.chkSendMailWhenFail.Checked ? 1 : 0;

        if (chkSendMailWhenFail.Checked)
        {
            exTaskItem.FailMgt.TokenPassword = this.txtTokenPassword.Text;
            exTaskItem.FailMgt.MailFrom = this.txtMailFrom.Text;
            exTaskItem.FailMgt.MailTo = this.txtMailTo.Text;
            exTaskItem.FailMgt.MailSubject = this.txtMailSubject.Text;
            exTaskItem.FailMgt.MailBody = this.txtMailBody.Text;
        }
        else
        {
            exTaskItem.FailMgt.TokenPassword = null;
            exTaskItem.FailMgt.MailFrom = null;
            exTaskItem.FailMgt.MailTo = null;
            exTaskItem.FailMgt.MailSubject = null;
            exTaskItem.FailMgt.MailBody = null;
        }

        exTaskItem.FailMgt.SendErrorToEventViewer = this.chkSendErrorEventViewer.Checked ? 1 : 0;
        return exTaskItem;
    }

    protected void CheckFMTFile(object source, ServerValidateEventArgs args)
    {
        // The database destination is valid when either a format file or a table name is given.
        if (this.txtFormatFile.Text == string.Empty && this.txtTableDest.Text == string.Empty)
        {
            args.IsValid = false;
            return;
        }
        args.IsValid = true;
    }

    protected void CheckDestination(object source, ServerValidateEventArgs args)
    {
        // The hidden fields are recomputed from the visible boxes first. The values checked, and
        // later saved, therefore match the typed text rather than the last client-side update.
        UpdateHiddenFieldsForDest();

        if (this.outMenuAlias.Value == string.Empty || this.outSharedFolder.Value == string.Empty)
        {
            args.IsValid = false;
            return;
        }
        args.IsValid = true;
    }

    /// <summary>
    /// Validation of the asp page
    /// </summary>
    protected void FinishClick(object sender, EventArgs e)
    {
        // Any failed validator, including CheckFMTFile and CheckDestination, stops the save with
        // the page shown again.
        if (!this.Page.IsValid)
            return;
        this.SaveTask(sender, e);
    }

    protected void SaveTask(object sender, EventArgs e)
    {
        string newName = this.txtTaskName.Text.Trim();
        // The name clash is checked only for a new task or a rename. The comparison ignores case,
        // so a change of case alone counts as the same name.
        if (TaskName == null ||
            (TaskName != null && TaskName.ToLower() != newName.ToLower()))
        {
            if (DWTasks.TaskManager.TaskExists(newName))
            {
                this.labTaskError.Text = Resources.Tasks.Task_ExistTaskNameError;
                return;
            }
        }
        // Built outside the try, so an exception from GetCurrentTaskItem is not shown in the error
        // label. Saving passes the name the task was loaded under, which is null for a new one.
        DVExportTaskItem exportTask = this.GetCurrentTaskItem();
        try
        {
            DWTasks.TaskManager.SaveTask(exportTask, TaskName);
            Response.Redirect("Tasks.aspx", true);
        }
        catch (Exception ex)
        {
            // A failed save keeps the user on the page with the error message.
            this.labTaskError.Text = String.Format(Resources.Tasks.ErrorSavingTask, ex.Message);
        }
    }

    /// <summary>
    /// Update write mode capacity
    /// </summary>
    protected void UpdateWriteModeCapacity()
    {
        bool CheckBox_ViewExistFirstChecked = false;
        // A non-empty format file disables the whole write-mode row.
        CheckBox_ViewExistFirstChecked = this.txtFormatFile.Text.Length > 0;

        DBWriteModeRow.Enabled = !CheckBox_ViewExistFirstChecked;
    }

    protected void ChangeFormatFile(object sender, EventArgs e)
    {
        UpdateWriteModeCapacity();
    }

    protected void UpdateHiddenFieldsForDest()
    {
        // The hidden fields are cleared before the lookup. The last-browsed folder is not used,
        // because the third argument is false.
        this.outMenuAlias.Value = String.Empty;
        this.outSharedFolder.Value = string.Empty;
        this.outRelPath.Value = string.Empty;

        ExportDestInfos exportDestInfos = GetExportDestInfos(this.txtDirDest.Text, this.txtFileDest.Text, false);

        this.outMenuAlias.Value = exportDestInfos.menuAlias;
        this.outSharedFolder.Value = exportDestInfos.sharedFolder;
        this.outRelPath.Value = exportDestInfos.relPath;
        this.outDestQS.Value = exportDestInfos.queryString;
    }

    protected void CtrlOutputFormat_FormatChanged(object sender, EventArgs e)
    {
        // A format change can switch between the HTML and non-HTML alert defaults.
        UpdateEmailParameters();
    }

    protected void BuildAlertsSection()
    {
        DVBLL.DVAlerts myAlerts = DWState.DVStockAlerts;
        TableRow row;

        // Fill up Dropdownlist
        int j = TabAlert.Rows.Count - 1;
        for (int i = 0; i < myAlerts.AlertsList.Count; i++)
        {
            DVAlert alert = myAlerts.AlertsList[i];
            this.ddlAlertType.Items.Add(alert.Name);
            // A disabled alert still gets its option and rows, but its option carries the disabled
            // attribute.
            if (alert.Disabled)
                this.ddlAlertType.Items.FindByValue(alert.Name).Attributes["disabled"] = "disabled";

            String[] attrNames = alert.AttrNames;
            String[] attrDescriptions = alert.AttrDescriptions;
            String[] attrDefaultValues = alert.AttrDefaultValues;
            bool[] attrReadOnly = alert.AttrReadOnly;
            bool[] attrVisible = alert.AttrVisible;
            int[] attrTypes = alert.AttrTypes;
            bool[] attrMultiline = alert.AttrMultiline;
            String[] attrOptions = alert.AttrOptions;

            for (int j2 = 0; j2 < attrNames.Length; ++j2)
            {
                row = new TableRow();
                // Row and control IDs combine the alert's index or name with the attribute's index
                // or name. ShowAlertDetails and GetCurrentTaskItem look controls up by these IDs.
                row.ID = String.Format("TabRow_{0}_{1}", i, j2);
                row.CssClass = "zalviroItem";
                row.Visible = false;

                // left column
                TableCell cellL = new TableHeaderCell();
                row.Cells.Add(cellL);
                Label lbl = new Label();
                lbl.Text = attrDescriptions[j2];
                cellL.Controls.Add(lbl);

                // right column
                TableCell cell = new TableCell();
                row.Cells.Add(cell);

                // More than one '|'-separated option makes a dropdown. Each option is "text" or
                // "text;value". A value is set only when there are exactly two parts.
                string[] options = attrOptions[j2].Split('|');

                if (options.Length > 1)
                {
                    DropDownList ddl = new DropDownList();
                    ddl.ID = "ddl_" + myAlerts.AlertsList[i].Name + "_" + attrNames[j2];

                    foreach (string option in options)
                    {
                        string[] parts;
                        parts = (option.Split(';'));
                        ListItem newOption = new ListItem(parts[0]);
                        if (parts.Length == 2)
                        {
                            newOption.Value = parts[1];
                        }
                        ddl.Items.Add(newOption);
                    }

                    cell.Controls.Add(ddl);
                }

                else
                {
                    TextBox t = new TextBox();
                    t.CssClass = "zalviroTextBox zalviroBig";
                    // The text boxes follow the alert-type list in tab order.
                    t.TabIndex = (short)(this.ddlAlertType.TabIndex + j2 + 1);
                    t.ID = "txt_" + myAlerts.AlertsList[i].Name + "_" + attrNames[j2];
                    t.Text = attrDefaultValues[j2];
                    if (attrReadOnly[j2])
                        t.ReadOnly = true;
                    if (attrTypes[j2] == 71) // Token special case
                        t.TextMode = TextBoxMode.Password;
                    if (attrMultiline[j2])
                    {
                        // Multiline is applied after password mode, so it wins when both are set.
                        t.TextMode = TextBoxMode.MultiLine;
                        t.Rows = 3;
                    }
                    cell.Controls.Add(t);
                }

                // Rows start hidden. Enabled records the attribute's visibility, which
                // ShowAlertDetails then applies.
                row.Enabled = attrVisible[j2];
                this.TabAlert.Rows.AddAt(j++, row);
            } // end for attrNames
        } // end for each AlertList entry
    }

    protected void ParamIterate_CheckedChange(object sender, EventArgs e)
    {
        // The iterate-on list can be used only while its box is checked.
        ddlParamIterateOn.Enabled = chkParamIterateOn.Checked;
    }

    protected void GetDefaultTopicOutput(string OutputAlias, DVMenuExeItem curMenuExeItem, out string Sheet, out string Cell, out string WriteMode)
    {
        Sheet = Cell = WriteMode = String.Empty;
        // The null check comes first because ContainsKey on a Dictionary throws for a null key.
        if (OutputAlias == null) return;

        string initialTopic;

        if (DWState.OutputDefaultTopics.ContainsKey(OutputAlias))
        {
            initialTopic = DWState.OutputDefaultTopics[OutputAlias];

            // The stored topic has the form "Sheet!Cell[Mode]". Example: "Data!B2[APPEND]" splits
            // to "Data" and "B2[APPEND]". '[' is at 2 and ']' at 7, the last character, so Cell is
            // "B2" and WriteMode "APPEND". A ']' that is not last leaves the whole second part as
            // Cell. A '[' at index 0, or no '[' at all, leaves Cell empty.
            string[] initialTopics = initialTopic.Split('!');
            if (initialTopics.Length == 2)
            {
                Sheet = initialTopics[0];
                int firstCrochet = initialTopics[1].IndexOf('[');
                if (firstCrochet > 0)
                {
                    int nextCrochet = initialTopics[1].IndexOf(']', firstCrochet);
                    if (nextCrochet == initialTopics[1].Length - 1)
                    {
                        Cell = initialTopics[1].Substring(0, firstCrochet);
                        WriteMode = initialTopics[1].Substring(firstCrochet + 1, nextCrochet - firstCrochet - 1);
                    }
                    else
                    {
                        Cell = initialTopics[1];
                    }
                }
            }
            else
            {
                // A topic without exactly one '!' is taken whole as the write mode.
                WriteMode = initialTopics[0];
            }
        }

        string initialFile;
        if (curMenuExeItem.InitialFiles.TryGetValue(OutputAlias, out initialFile))
        {
            if (initialFile != String.Empty)
            {
                // The item's own initial file and topics override the stored topics. Example:
                // "[book.xlsx]Data" gives Sheet "Data". The greedy ".*" reaches the last ']' that
                // is followed by at least one character.
                Regex regexp = new Regex(@"\[.*\](?<data>.+)");
                Match matchDatasheet = regexp.Match(initialFile);
                if (matchDatasheet.Success)
                {
                    Sheet = matchDatasheet.Groups["data"].Value;
                }
            }
        }

        string topic;
        if (curMenuExeItem.Topics.TryGetValue(OutputAlias, out topic))
        {
            if (topic != String.Empty)
            {
                // Example: "B2[APPEND]" gives Cell "B2" and WriteMode "APPEND". A topic with no
                // bracketed part leaves the earlier values.
                Regex regexp = new Regex(@"(?<cell>.+)\[(?<mode>.+)\]");
                Match matchDatasheet = regexp.Match(topic);
                if (matchDatasheet.Success)
                {
                    Cell = matchDatasheet.Groups["cell"].Value;
                    WriteMode = matchDatasheet.Groups["mode"].Value;
                }
            }
        }
    }

    protected void chkAllViewsInSameSheet_CheckedChanged(object sender, EventArgs e)
    {
        // Saved in DWState on every change, outside this page's view state.
        DWState.SetRoambiAllViewsInSameSheet(chkAllViewsInSameSheet.Checked);
    }

    protected string BrowsedFile2ZalviRoPath(string wpPath)
    {
        string zalviroPath = null;
        // The leading '/' is dropped and the first segment is taken as the menu alias. An unknown
        // menu, or no shared folder on the path, returns null.
        string[] newPath = wpPath.Substring(1).Split('/');
        if (newPath.Length > 0)
        {
            DVUser curUser = DWState.DVUser;
            string menuAlias = newPath[0];
            DVMenu menu = curUser.GetMenu(menuAlias);
            if (menu != null)
            {
                DVMenuItem curMenuItem = null;
                string[] relativeItemPath = newPath.Skip(1).ToArray();
                curMenuItem = menu.GetSharedFolderFromPath(menu.MenuItems, ref relativeItemPath);
                if (curMenuItem != null)
                {
                    string sharedFolderId = curMenuItem.Id.ToString();
                    bool bGroup = ((DVMenuSharedFolderItem)curMenuItem).IsGroupSharedFolder;
                    // The first segment still left in relativeItemPath after the lookup is skipped
                    // for a plain shared folder. For a group folder it is kept as the leading
                    // segment. Everything after it is joined with '/' behind "/alias/folderId/".
                    int path_idx = newPath.Length - relativeItemPath.Length + 1;
                    string strPath = string.Empty;
                    if (bGroup)
                    {
                        strPath = newPath[path_idx - 1] + '/';
                    }
                    string newRelPath = String.Empty;
                    while (path_idx < newPath.Length)
                    {
                        newRelPath = newRelPath + newPath[path_idx++];
                        if (path_idx < newPath.Length)
                        {
                            newRelPath = newRelPath + '/';
                        }
                    }
                    strPath += newRelPath;

                    zalviroPath = "/" + menuAlias + "/" + sharedFolderId + "/" + strPath;
                }
            }
        }
        return zalviroPath;
    }

    protected string ZalviRoPath2DisplayPath(string zalviroPath)
    {
        string displayPath = string.Empty;
        // Example: "/M/12/x/y" splits to "", "M", "12", "x" and "y". Folder 12 is looked up with
        // "x". The result is its ItemPath plus "/x/y", or only "/y" for a group folder. A
        // non-numeric third segment makes Convert.ToInt32 throw.
        string[] newPath = zalviroPath.Split('/');
        int len = newPath.Length;

        // Fewer than four segments give an empty string, as do an unknown menu and an item that is
        // not exactly a shared folder. Page_Load then shows the stored text instead.
        if (len > 3)
        {
            DVUser curUser = DWState.DVUser;
            string menuAlias = newPath[1];
            DVMenu menu = curUser.GetMenu(menuAlias);
            if (menu != null)
            {
                DVMenuItem curMenuItem = menu.GetMenuItem(Convert.ToInt32(newPath[2]), newPath[3]);
                if (curMenuItem != null && typeof(DVMenuSharedFolderItem).Equals(curMenuItem.GetType()))
                {
                    DVMenuSharedFolderItem sharedFolder = (DVMenuSharedFolderItem)curMenuItem;
                    displayPath = sharedFolder.ItemPath;
                    int path_idx = (sharedFolder).IsGroupSharedFolder ? 4 : 3;
                    while (path_idx < len)
                    {
                        displayPath += "/" + newPath[path_idx];
                        ++path_idx;
                    }
                }
            }
        }
        return displayPath;
    }

    [WebMethod]
    public static void SetLastDirDestBrowsed(string path)
    {
        // Callable from client script as a page method. The path is kept in DWState for
        // GetExportDestInfos when it is asked to fall back to the last browsed folder.
        DWState.LastDirDestExportTask = path;
    }

    [WebMethod]
    public static ExportDestInfos GetExportDestInfos(string dirDest, string fileDest, bool bLastDirIfNoDest)
    {
        ExportDestInfos exportDestInfos = new ExportDestInfos();

        // An empty folder falls back to the last browsed one only when the caller asks for it and
        // one was saved. An empty result otherwise returns an object with no fields set.
        if (dirDest.Length == 0 && bLastDirIfNoDest && DWState.LastDirDestExportTask != null)
        {
            dirDest = DWState.LastDirDestExportTask;
        }

        if (dirDest.Length == 0)
        {
            return exportDestInfos;
        }

        string[] newPath = dirDest.Substring(1).Split('/');
        if (newPath.Length == 0)
        {
            return exportDestInfos;
        }
        DVUser curUser = DWState.DVUser;
        exportDestInfos.menuAlias = newPath[0];
        DVMenu menu = curUser.GetMenu(exportDestInfos.menuAlias);
        if (menu == null)
        {
            return exportDestInfos;
        }
        DVMenuItem curMenuItem = null;
        string[] relativeItemPath = newPath.Skip(1).ToArray();
        curMenuItem = menu.GetSharedFolderFromPath(menu.MenuItems, ref relativeItemPath);
        if (curMenuItem != null)
        {
            exportDestInfos.sharedFolder = curMenuItem.Id.ToString();
            bool bGroup = ((DVMenuSharedFolderItem)curMenuItem).IsGroupSharedFolder;
            // Same index arithmetic as BrowsedFile2ZalviRoPath: for a group folder the part before
            // path_idx leads relPath, followed by '/'.
            int path_idx = newPath.Length - relativeItemPath.Length + 1;
            if (bGroup)
            {
                exportDestInfos.relPath = newPath[path_idx - 1] + '/';
            }
            string newRelPath = String.Empty;
            while (path_idx < newPath.Length)
            {
                newRelPath = newRelPath + newPath[path_idx++];
                if (path_idx < newPath.Length)
                {
                    newRelPath = newRelPath + '/';
                }
            }
            exportDestInfos.relPath += newRelPath;

            try
            {
                // The query string describes the destination file inside the shared folder,
                // without the group segment. Example: the copied segments "sub" and file "r.pdf"
                // give RelPath "sub/r.pdf". ItemPath is the folder's ItemPath plus "/sub/r.pdf".
                DVFileItem item = new DVFileItem();
                item.Type = DVFileItemType.SharedFolder;
                item.RelPath = string.Empty;

                if (newRelPath.Length > 0)
                {
                    item.RelPath = newRelPath + '/';
                }
                item.RelPath = item.RelPath + fileDest;

                item.FileName = fileDest;
                item.ItemPath = curMenuItem.ItemPath + '/' + item.RelPath;

                NameValueCollection qsEmpty = new NameValueCollection();
                string uriBase;

                DWDisplay.BuildURLShortcut(string.Empty, menu, curMenuItem, item, null, false, DWShortcutMode.Standard, null, ref qsEmpty, out uriBase);

                // Any failure while building the link is swallowed. The alias, folder and relative
                // path found above are still returned, but with no query string.
                exportDestInfos.queryString = DVQS.BuildQS(qsEmpty);
            }
            catch (Exception)
            {
            }
        }
        return exportDestInfos;
    }

    protected void SendMailWhenFail_CheckedChanged(object sender, EventArgs e)
    {
        if (chkSendMailWhenFail.Checked)
        {
            // The mail settings table is shown only while failure mail is checked.
            TabMail.Visible = true;
        }
        else
        {
            TabMail.Visible = false;
        }

    }

    [WebMethod]
    public static ExportDestInfos GetExportFMTInfos(string zalviroFMTPath)
    {
        // Works like GetExportDestInfos, except that the path's last segment is the format file.
        // An empty path returns an object with no fields set.
        ExportDestInfos exportDestInfos = new ExportDestInfos();

        if (zalviroFMTPath.Length == 0)
        {
            return exportDestInfos;
        }

        string[] newPath = zalviroFMTPath.Substring(1).Split('/');
        if (newPath.Length == 0)
        {
            return exportDestInfos;
        }
        DVUser curUser = DWState.DVUser;
        exportDestInfos.menuAlias = newPath[0];
        DVMenu menu = curUser.GetMenu(exportDestInfos.menuAlias);
        if (menu == null)
        {
            return exportDestInfos;
        }
        DVMenuItem curMenuItem = null;
        string[] relativeItemPath = newPath.Skip(1).ToArray();
        curMenuItem = menu.GetSharedFolderFromPath(menu.MenuItems, ref relativeItemPath);
        if (curMenuItem != null)
        {
            exportDestInfos.sharedFolder = curMenuItem.Id.ToString();
            bool bGroup = ((DVMenuSharedFolderItem)curMenuItem).IsGroupSharedFolder;
            int path_idx = newPath.Length - relativeItemPath.Length + 1;
            if (bGroup)
            {
                exportDestInfos.relPath = newPath[path_idx - 1] + '/';
            }
            string newRelPath = String.Empty;
            string fileName = String.Empty;
            // The relative path keeps the file name, and fileName also receives the last segment.
            // Example: the copied segments "sub" and "spec.fmt" give relPath "sub/spec.fmt" and
            // fileName "spec.fmt".
            while (path_idx < newPath.Length)
            {
                newRelPath += newPath[path_idx];
                if (path_idx < newPath.Length - 1)
                {
                    newRelPath = newRelPath + '/';
                }
                else
                {
                    fileName = newPath[path_idx];
                }

                ++path_idx;
            }
            exportDestInfos.relPath += newRelPath;

            try
            {
                DVFileItem item = new DVFileItem();
                item.Type = DVFileItemType.SharedFolder;
                item.RelPath = string.Empty;

                if (newRelPath.Length > 0)
                {
                    item.RelPath = newRelPath;
                }

                item.FileName = fileName;
                item.ItemPath = curMenuItem.ItemPath + '/' + item.RelPath;

                NameValueCollection qsEmpty = new NameValueCollection();
                string uriBase;

                DWDisplay.BuildURLShortcut(string.Empty, menu, curMenuItem, item, null, false, DWShortcutMode.Standard, null, ref qsEmpty, out uriBase);

                // As in GetExportDestInfos, a failure while building the query string is
                // swallowed, and the other fields are still returned.
                exportDestInfos.queryString = DVQS.BuildQS(qsEmpty);
            }
            catch (Exception)
            {
            }
        }
        return exportDestInfos;
    }
}
