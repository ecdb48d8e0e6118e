/*
 * Runs the SAP source configuration dialog. The constructor copies model values into the controls
 * built by InitializeComponent, and every edit is sent to the controller rather than written to
 * the model directly. The view only reads the model, through a read-only interface, and follows
 * its changes through modelEventHandler, which refreshes controls, toggles Apply and Cancel, and
 * refills the RFC grid. Cache options are single bits in model.Options: each checkbox carries its
 * bit in Tag, and handlers set or clear that bit before passing the whole value to SetOptions. The
 * other actions act right away, outside Apply: browsing RFCs, importing saplogon.ini entries,
 * clearing caches and rebuilding the persistent query-group cache.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Data;
using ZalviRo.Data.Microsoft.EntityDataReader;

namespace ZalviRo.Sap.Client.Data.Ddi.IDdi.UI.Config
{
public partial class View : Form
{
	// for current sapLogon.ini path management
	private string currentSapLogonIniPath;
	/// <summary>
	/// The model passed to the constructor is stored only through its read-only interface; all
	/// writes go through the controller.
	/// </summary>
	private IModelRO model;
	private IController controller;
	/// <summary>
	/// These four caption texts are swapped in and out of labelHostOrIP and labelSystemNumber when
	/// load balancing is toggled.
	/// </summary>
	private string  txtHostOrIP;
	private string  txtMessageServer;
	private string  txtSystemNumber;
	private string  txtLogonGroup;
	
	/// <summary>
	/// Supplies the confirmation prompts and the replacement text for the Cancel button.
	/// </summary>
	private System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager(typeof(ZalviRo.Sap.Client.Data.Ddi.IDdi.UI.Config.Resource1));
	  
	/// <summary>
	/// One login form is created per dialog and reused on every click of the persistent-cache
	/// Update button.
	/// </summary>
	Web.Services.Client.Data.Ddi.IDdi.UI.Misc.FormLoginSAP _loginBox = new Web.Services.Client.Data.Ddi.IDdi.UI.Misc.FormLoginSAP();

	public View(IModel model)
	{
		// Must come first, because every later step uses controls and event wiring created here.
		InitializeComponent();

		// Set all controls font and size to this Form font and size
		new dordelix.Gui.FormFont.FormFontModifier(this, true, true); 
	   
		// The model is stored before the controller is built, and before any control value is set,
		// because the CheckedChanged handlers wired in InitializeComponent read model and
		// controller.
		this.model = model;
		
		controller = new Controller(model);
		
		// Apply stays disabled until the first model event reports a change.
		DialogResult = DialogResult.None;
		IDAPPLY.Enabled = false;
        /************************************************************************************
        * storage of host caption defined at design time
        ************************************************************************************/
		txtHostOrIP = labelHostOrIP.Text;
		txtMessageServer = "Message Server";
		txtSystemNumber = labelSystemNumber.Text ;
		txtLogonGroup = "Logon Group";
		// Taken from the model here, because fillSapLogonAliasCombo below reads this field to find
		// the saplogon.ini to load.
		currentSapLogonIniPath = model.SapLogonIniPath;
		
		
		/************************************************************************************
        * Add the configuration name to the form title
        ************************************************************************************/
        this.Text += " [" + model.ConfigurationName + "]";

		/************************************************************************************
        * Display the version of the plugin
        ************************************************************************************/
		try
		{
			string exeVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
			labelVersionTxt.Text = exeVersion;
		}
		catch (Exception)
		{
		}
		/************************************************************************************
        * This Form handles model notifications
        ************************************************************************************/
		model.ModelEventsHandler += modelEventHandler;

		// Hidden until View_Load picks a panel from model.UseSapGuiConfig.
		panelSAPGUIConfiguration.Visible = false;

		/************************************************************************************
        * Fill the Language combo box which a list of languages handled by SAP
        ************************************************************************************/
		dordelix.Gui.AutoComplete.AutoCompleteStringCollection languageAutoComplete = new dordelix.Gui.AutoComplete.AutoCompleteStringCollection(comboBoxLanguage, false);
		bool selectedMatch = false;
		// Every known language is added as a LanguageItem, and its text is also added as an
		// autocomplete entry. The entry whose ID equals model.Language becomes the selection.
		foreach (Sap.Client.Languages.IOneLanguageOneDescription language in Sap.Client.Languages.Languages.List)
		{
			LanguageItem item = new LanguageItem(language);
			comboBoxLanguage.Items.Add(item);
			comboBoxLanguage.AutoCompleteCustomSource.Add(language.TXT);
			if (language.ID == this.model.Language)
			{
				comboBoxLanguage.Text = language.TXT ;
				comboBoxLanguage.SelectedItem = item;
				selectedMatch = true;
			}
		}

		// If the stored code matches no known language, the raw code is shown as text.
		// comboBoxLanguage_Validated then sends that text back unchanged, because SelectedItem is
		// null.
		if (!selectedMatch)
		{
			//Avoid dumb default language to Display
			comboBoxLanguage.Text = this.model.Language;
		}
		
		/************************************************************************************
        * Fill the System number combo with  list from '00' to '99'
        ************************************************************************************/
		dordelix.Gui.AutoComplete.AutoCompleteStringCollection systemNumberAutoComplete = new dordelix.Gui.AutoComplete.AutoCompleteStringCollection(comboBoxSystemNumber, false);
		// Adds the 100 system numbers in two-digit form. For example, 7 becomes "07" and 42 stays
		// "42".
		for (int sysnbr = 0; sysnbr < 100; sysnbr ++)
		{
			string sysnbrasstring = sysnbr.ToString("00");
			comboBoxSystemNumber.Items.Add(sysnbrasstring);
			comboBoxSystemNumber.AutoCompleteCustomSource.Add(sysnbrasstring);
			if (sysnbr == this.model.SystemNumber)
			{
				comboBoxSystemNumber.SelectedItem = sysnbrasstring;
				comboBoxSystemNumber.Text = sysnbrasstring;
			}
		}
		// Sets the text even when no item matched, for instance a stored number outside 0–99, so
		// the model's value is always what is shown.
		comboBoxSystemNumber.Text = this.model.SystemNumber.ToString("00");
		
		/************************************************************************************
        * Retrieve saplogon.ini file and fill the available SAP GUI Configurations
        ************************************************************************************/
		dordelix.Gui.AutoComplete.AutoCompleteStringCollection saplogonAliasAutoComplete = new dordelix.Gui.AutoComplete.AutoCompleteStringCollection(comboBoxSaplogonAlias, false);
		fillSapLogonAliasCombo();

		// With load balancing the host box shows the message server, and the label swap in
		// showLoadBalancingConfigOrNot matches that.
		if (this.model.UseLoadBalancing)
		{
			textBoxHostOrIP.Text = this.model.MessageServer; //Hostorip stores MessageServer in this case
		}
		else
		{
			textBoxHostOrIP.Text = this.model.Host;
		}
		textBoxLogonGroup.Text = this.model.LogonGroup;
		textBoxSID.Text = this.model.Sid;
		textBoxSapClient.Text = this.model.Mandt;
		// Setting Checked runs the wired CheckedChanged handler only when the value differs from
		// the unchecked default, and that handler sends the value back through the controller.
		checkBoxUseLoadBalancing.Checked = this.model.UseLoadBalancing;
		
		checkBoxShowCubes.Checked = this.model.ShowCubes;
		// The flat-catalog setting is one bit of Options. It is tested here rather than in
		// updateCacheCheckBoxes, so its checkbox never gets a Tag.
		checkBoxEnableFlatCatalog.Checked = (model.Options & ddiOptionsConstants.ddiFlatCatalog) != 0;

		checkBoxGlobalArea.Checked = this.model.GlobalArea;

		// Both calls run last, after the model subscription, so the controls reflect the model's
		// final state.
		updateDataSourcesComboBox();
		updateCacheCheckBoxes();
	}

    /// <summary>
    /// Lists only SQL Server data sources that are not secured, read from a freshly loaded
    /// configuration. Items are appended without being cleared first; only the constructor calls
    /// this method.
    /// </summary>
    private void updateDataSourcesComboBox()
	{
        using (new Core.Forms.WaitCursor(this))
		{
			ZalviRo.Data.Ddi.Common.Config config = new ZalviRo.Data.Ddi.Common.Config();
			config.Load();

			// fill it with only unsecured sql server DDI data sources
			foreach (ZalviRo.Data.Ddi.Common.IOneSourceConfiguration source in config.Configs.Values.Where(data => data.DDIId == ZalviRo.Data.Ddi.Common.DdiConnectionInfos.DdiIds.SQLServer2008 && !data.Secured))
			{
				comboBoxDataSources.Items.Add(source.Alias);
			}

			try
			{
				// IndexOf returns -1 when the stored source is not in the filtered list, and in
				// that case nothing is selected.
				int index = comboBoxDataSources.Items.IndexOf(model.SqlServerDDI);
				if (index >= 0)
				{
					comboBoxDataSources.SelectedIndex = index;
				}
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Refreshes every cache checkbox from model.Options, both at construction and on each
	/// OptionsChanged event.
	/// </summary>
	private void updateCacheCheckBoxes()
	{
		using (new Core.Forms.WaitCursor(this))
		{
			setCacheCheckBox(checkBoxCubeListCacheEnabled, ddiOptionsConstants.ddiCacheCubeList);
			setCacheCheckBox(checkBoxCubeQueryListCacheEnabled, ddiOptionsConstants.ddiCacheCubeQueryList);
			setCacheCheckBox(checkBoxCubeColumnsCacheEnabled,  ddiOptionsConstants.ddiCacheCubeColumns);
			setCacheCheckBox(checkBoxCubeQueryColumnsCacheEnabled, ddiOptionsConstants.ddiCacheCubeQueryColumns);
			setCacheCheckBox(checkBoxQueryUserGroupListCacheEnabled, ddiOptionsConstants.ddiCacheQueryUsergroups);
			// Called right after the user-group box is set so the persistent checkbox is enabled
			// correctly before its own value is applied. Setting that value runs its
			// CheckedChanged handler whenever the value flips, including the unchecked branch with
			// its folder prompt.
			UpdateQueryUserGroupListCacheControls();
			setCacheCheckBox(checkBoxQueryListCacheEnabled, ddiOptionsConstants.ddiCacheQueryList);
			setCacheCheckBox(checkBoxQueryColumnsCacheEnabled, ddiOptionsConstants.ddiCacheQueryColumns);
			setCacheCheckBox(checkBoxPersistentQueryUserGroupList, ddiOptionsConstants.ddiPersistentCacheQueryUsergroups);
			setCacheCheckBox(checkBoxRFCListCacheEnabled, ddiOptionsConstants.ddiCacheRFCList);
			setCacheCheckBox(checkBoxRFCTableListCacheEnabled, ddiOptionsConstants.ddiCacheRFCTableList);
			setCacheCheckBox(checkBoxRFCColumnsCacheEnabled, ddiOptionsConstants.ddiCacheRFCColumns);
		}
	}

	/// <summary>
	/// Tag must be set before Checked. The CheckedChanged handler that fires here unboxes Tag to
	/// OptionsEnum, and a null Tag would throw.
	/// </summary>
	private void setCacheCheckBox(CheckBox cb, Data.Catalog.OptionsEnum option)
	{
   		cb.Tag = option;
		// Checked when the option's bit is set. For example, if Options holds bits A and B and
		// option is B, the box is checked.
		cb.Checked = (model.Options & option) != 0;
	}

	private void UpdateQueryUserGroupListCacheControls()
	{
		// The persistent option is enabled only while the user-group memory cache is on. The
		// Update button also needs the persistent box checked.
		checkBoxPersistentQueryUserGroupList.Enabled = checkBoxQueryUserGroupListCacheEnabled.Checked;
		buttonQueryUserGroupListPersistentCache.Enabled = checkBoxQueryUserGroupListCacheEnabled.Checked && checkBoxPersistentQueryUserGroupList.Checked;
	}

	/// <summary>
	/// Reacts to every model event. Apply and Cancel are enabled first, then the event type decides
	/// which controls are refreshed.
	/// </summary>
	private void modelEventHandler(object sender, ModelEventArgs args)
	{
		using (new Core.Forms.WaitCursor(this))
		{
			/**********************************************************************************************
			* Each time a change is done in the UI data, enable APPLY and CANCEL button
			***********************************************************************************************/
			IDCANCEL.Enabled = true;
			IDAPPLY.Enabled = true;
			// Modifications which may occur outside UI (e.g. in Browse dialog box)
			switch (args.EventType)
			{
				case ModelEventArgs.EventTypeEnum.HostChanged:
					// For HostChanged, the box is refilled with the host only when load balancing
					// is off; otherwise it holds the message server.
					if (!model.UseLoadBalancing)
					{
						textBoxHostOrIP.Text = model.Host;
					}
					break;
				case ModelEventArgs.EventTypeEnum.SystemNumberChanged:
					// Shown in two-digit form, matching the combo items: 3 appears as "03".
					comboBoxSystemNumber.Text = model.SystemNumber.ToString("00");
					break;
				case ModelEventArgs.EventTypeEnum.UseSapGuiConfigChanged:
					checkBoxUseSapGuiConfiguration.Checked = model.UseSapGuiConfig;
					showPanelConfigOrSapGuiConfig();
					break;
				case ModelEventArgs.EventTypeEnum.UseLoadBalancingChanged:
					showLoadBalancingConfigOrNot();
					break;
				// This runs after the general enable above, so a save leaves both Apply and Cancel
				// disabled.
				case ModelEventArgs.EventTypeEnum.ConfigSaved:
					// Config is saved
					IDAPPLY.Enabled = false;
					IDCANCEL.Enabled = false;
					break;
					
				// Keeps the grid in step after the RFC browser passes a new list to
				// controller.SetRfcList.
				case ModelEventArgs.EventTypeEnum.RfcListChanged:
					fillCurrentRFCsGrid();
					break;
				
				case ModelEventArgs.EventTypeEnum.OptionsChanged:
					updateCacheCheckBoxes();
					break;
				 
				default:
					break;
			}
		}
	}

	/// <summary>
	/// Saves without closing. If saving throws, the message is shown and the dialog stays as it
	/// was.
	/// </summary>
	private void IDAPPLY_Click(object sender, EventArgs e)
	{
        using (new Core.Forms.WaitCursor(this))
        {
            try
            {
                controller.SaveConfig();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
	}

	/// <summary>
	/// DialogResult and Close run only if SaveConfig returns normally. A failed save shows a
	/// warning and leaves the dialog open.
	/// </summary>
	private void IDOK_Click(object sender, EventArgs e)
	{
        using (new Core.Forms.WaitCursor(this))
        {
            try
            {
                controller.SaveConfig();
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
	}

	/// <summary>
	/// The designer also makes this the form's CancelButton, so Escape ends up here too.
	/// </summary>
	private void IDCANCEL_Click(object sender, EventArgs e)
	{
		DialogResult = DialogResult.Cancel;
		Close();
	}

	/// <summary>
	/// The designer creates this button hidden. It swaps which configuration panel shows, then
	/// displays the language value that comboBoxLanguage_Validated would send.
	/// </summary>
	private void button1_Click(object sender, EventArgs e)
	{
		panelSAPGUIConfiguration.Visible = !panelSAPGUIConfiguration.Visible;
		panelConfiguration.Visible = !panelSAPGUIConfiguration.Visible;

		LanguageItem li = (LanguageItem)comboBoxLanguage.SelectedItem;
		string lang;
		if (li == null)
		{
			lang = comboBoxLanguage.Text;
		}
		else
		{
			lang = li.OneLanguage.ID;
		}
		MessageBox.Show(lang);
	}

	/// <summary>
	/// Exactly one of the two panels is visible at a time, depending on the model's UseSapGuiConfig
	/// flag.
	/// </summary>
	private void showPanelConfigOrSapGuiConfig()
	{
		if (model.UseSapGuiConfig == true)
		{
			panelSAPGUIConfiguration.Visible = true;
			panelConfiguration.Visible = false;
		}
		else
		{
			panelSAPGUIConfiguration.Visible = false;
			panelConfiguration.Visible = true;
		}
	}
	/// <summary>
	/// In load-balancing mode the system-number row is reused: its label reads "Logon Group" and
	/// the logon-group box, placed over the combo, replaces it. SID controls appear too. The other
	/// branch restores the saved captions and the host value.
	/// </summary>
	private void showLoadBalancingConfigOrNot()
	{
		if (model.UseLoadBalancing == true)
		{
			textBoxHostOrIP.Text = model.MessageServer;
			labelHostOrIP.Text = txtMessageServer;
			labelSystemNumber.Text = txtLogonGroup;
			comboBoxSystemNumber.Visible = false;
			textBoxLogonGroup.Visible = true;
			labelSID.Visible = true;
			textBoxSID.Visible = true;
		}
		else
		{
			textBoxHostOrIP.Text = model.Host;
			labelHostOrIP.Text = txtHostOrIP;
			labelSystemNumber.Text = txtSystemNumber;
			comboBoxSystemNumber.Visible = true;
			textBoxLogonGroup.Visible = false;
			labelSID.Visible = false;
			textBoxSID.Visible = false;
		}
		// Ties the explicit-settings panel to the SAP GUI panel, so a load-balancing change never
		// shows it while SAP GUI mode is active.
		panelConfiguration.Visible = !panelSAPGUIConfiguration.Visible;
	}

	/// <summary>
	/// Besides setting tooltips, the handler applies the two display modes. Setting the checkbox
	/// can run its CheckedChanged handler, and then both show methods run unconditionally.
	/// </summary>
	private void View_Load(object sender, EventArgs e)
	{
		ToolTip tt = new ToolTip();
		// Delay in milliseconds, so long tooltips stay up for 145 seconds.
		tt.AutoPopDelay = 145000;
		tt.SetToolTip(checkBoxUseSapGuiConfiguration, "Use a predefined SAPGUI Configuration");
		tt.SetToolTip(checkBoxUseLoadBalancing, "Enable or disable Load Balancing");
		tt.SetToolTip(textBoxHostOrIP, "Host Name or IP V4 address of SAP machine, or complete sap router string (eg:/H/sap_router/S/3299/W/name/H/sap_server)");
		tt.SetToolTip(comboBoxSystemNumber, "System Number (00 to 99)");
		tt.SetToolTip(textBoxLogonGroup, "Logon Group");
		tt.SetToolTip(comboBoxSaplogonAlias, "Existing SAP GUI Configuration");
		tt.SetToolTip(comboBoxLanguage, "Default Language");
		tt.SetToolTip(textBoxSapClient, "Sap Client (3 digits)");
		
		tt.SetToolTip(buttonSelectSapLogonINI, "Browse Folders to select another saplogon.ini file");
		tt.SetToolTip(buttonImportSAPGUIConfig, "Import the configuration parameters for the currently selected SAPGUI Configuration (Recommended if the Configuration is meant to be used in a Server Environment");

		tt.SetToolTip(checkBoxCubeListCacheEnabled, "Enable or disable the memory cache for Cube List");
		tt.SetToolTip(checkBoxCubeQueryListCacheEnabled, "Enable or disable the memory cache for Cube Query List");
		tt.SetToolTip(checkBoxCubeColumnsCacheEnabled, "Enable or disable the memory cache for Cube Columns");
		tt.SetToolTip(checkBoxCubeQueryColumnsCacheEnabled, "Enable or disable the memory cache for Cube Query Columns");

		tt.SetToolTip(checkBoxGlobalArea, "Specifies if queries are searched in the Global Area or the Standard Area");
		tt.SetToolTip(checkBoxQueryUserGroupListCacheEnabled, "Enable or disable the memory cache for User Groups List");		
		tt.SetToolTip(checkBoxQueryListCacheEnabled, "Enable or disable the memory cache for SAP Query (SQ01) List");
		tt.SetToolTip(checkBoxQueryColumnsCacheEnabled, "Enable or disable the memory cache for SAP Query Columns");
		
		tt.SetToolTip(dataGridViewCurrentRFCs, "Currently selected BAPI and RFCs");
		tt.SetToolTip(buttonRFCBrowser, "Open the BAPI/RFC Browser to select BAPI/RFCs which will be available for the current configuration");
		tt.SetToolTip(buttonClearDescriptionCache, "Clear the local cache which contains RFCs, Tables and Structures Remarks");		
		tt.SetToolTip(buttonClearDefinitionCache, "Clear the local cache which contains RFCs Parameters and Tables definitions");
		tt.SetToolTip(checkBoxRFCListCacheEnabled, "Enable or disable the memory cache for RFC List");		
		tt.SetToolTip(checkBoxRFCTableListCacheEnabled, "Enable or disable the memory cache for Tables List");
		tt.SetToolTip(checkBoxRFCColumnsCacheEnabled, "Enable or disable the memory cache for RFC Columns");

		checkBoxUseSapGuiConfiguration.Checked = this.model.UseSapGuiConfig;
		showPanelConfigOrSapGuiConfig();

		// Called here so the labels and visible controls match model.UseLoadBalancing even when
		// setting the checkbox in the constructor raised no event.
		showLoadBalancingConfigOrNot();

		tt.SetToolTip(buttonEnableAllMemoryCaches, "Enable all memory caches (Cube, Queries, RFC)");
		tt.SetToolTip(buttonDisableAllMemoryCaches, "Disable all memory caches (not receommended for performance/network traffic)");

		tt.SetToolTip(comboBoxDataSources, "Available SQL Server data sources (one must be selected for internal operations)");
	}

	#region Events Handling outside events defined through Create new user events handlers
	/// <summary>
	/// Sends the language ID of the selected item, or the typed text when nothing from the list is
	/// selected. Errors are shown as a warning and do not block focus.
	/// </summary>
	private void comboBoxLanguage_Validated(object sender, EventArgs e)
	{
		try
		{
			LanguageItem li = (LanguageItem)comboBoxLanguage.SelectedItem;
			string lang;
			if (li == null)
			{
				lang = comboBoxLanguage.Text;
			}
			else
			{
				lang = li.OneLanguage.ID;
			}
			controller.SetLanguage(lang);
			}
        catch (Exception ex)
        {
            MessageBox.Show(dordelix.ZalviRoExceptionBase.GetMessage(ex, 5), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
	}

	/// <summary>
	/// This and the other Validating handlers pass the control and a controller setter to
	/// SetProperty together with errorProvider1. The matching Validated handler, which WinForms
	/// runs only when Validating was not cancelled, clears the error icon by setting an empty
	/// string.
	/// </summary>
	private void comboBoxSystemNumber_Validating(object sender, CancelEventArgs e)
	{
		dordelix.Gui.Controller.Helper.SetProperty(this, comboBoxSystemNumber, controller.SetSystemNumber, errorProvider1);
	}
		
	private void comboBoxSystemNumber_Validated(object sender, EventArgs e)
	{
		errorProvider1.SetError(comboBoxSystemNumber, string.Empty);
	}

	/// <summary>
	/// Picking an alias from the list applies it immediately instead of waiting for focus to leave.
	/// A new CancelEventArgs is created because no real validation event exists.
	/// </summary>
	private void comboBoxSaplogonAlias_SelectedIndexChanged(object sender, EventArgs e)
	{
		comboBoxSaplogonAlias_Validating(sender, new CancelEventArgs());
	}
	private void comboBoxSaplogonAlias_Validating(object sender, CancelEventArgs e)
	{
		// The ini path is sent before the alias, so the controller has the file the combo was
		// filled from when SetSapGuiConfig receives the alias.
		controller.SetSapLogonIniPath(currentSapLogonIniPath);
		dordelix.Gui.Controller.Helper.SetProperty(this, comboBoxSaplogonAlias, controller.SetSapGuiConfig, errorProvider1);
	}

	private void comboBoxSaplogonAlias_Validated(object sender, EventArgs e)
	{
		errorProvider1.SetError(comboBoxSaplogonAlias, string.Empty);
	}
	
	private void textBoxHostOrIP_Validating(object sender, CancelEventArgs e)
	{	
		// The one text box feeds two model fields, chosen by mode: the message server with load
		// balancing, the host without it.
		if (model.UseLoadBalancing == true)
		{
			dordelix.Gui.Controller.Helper.SetProperty(this, textBoxHostOrIP, controller.SetMessageServer, errorProvider1);
		}
		else
		{
			dordelix.Gui.Controller.Helper.SetProperty(this, textBoxHostOrIP, controller.SetHost, errorProvider1);
		}
	}
	
	private void textBoxHostOrIP_Validated(object sender, EventArgs e)
	{
		errorProvider1.SetError(textBoxHostOrIP, string.Empty);
	}

	private void checkBoxUseSapGuiConfiguration_Validating(object sender, CancelEventArgs e)
	{
		dordelix.Gui.Controller.Helper.SetProperty(this, checkBoxUseSapGuiConfiguration, controller.SetUseSapGuiConfig, errorProvider1, false);
	}
		
	private void checkBoxUseSapGuiConfiguration_Validated(object sender, EventArgs e)
	{
		errorProvider1.SetError(checkBoxUseSapGuiConfiguration, string.Empty);
	}

	/// <summary>
	/// Applies the checkbox at once through its Validating logic. The visible panel switches when
	/// the model reports UseSapGuiConfigChanged.
	/// </summary>
	private void checkBoxUseSapGuiConfiguration_CheckedChanged(object sender, EventArgs e)
	{
		checkBoxUseSapGuiConfiguration_Validating(sender, new CancelEventArgs());
	}

	private void textBoxSapClient_Validating(object sender, CancelEventArgs e)
	{
		dordelix.Gui.Controller.Helper.SetProperty(this, textBoxSapClient, controller.SetMandt, errorProvider1);
	}
		
	private void textBoxSapClient_Validated(object sender, EventArgs e)
	{
		errorProvider1.SetError(textBoxSapClient, string.Empty);
	}

	/// <summary>
	/// Unlike the text fields, this checkbox updates the model on every click. The label swap
	/// follows from the UseLoadBalancingChanged event.
	/// </summary>
	private void checkBoxUseLoadBalancing_CheckedChanged(object sender, EventArgs e)
	{
		dordelix.Gui.Controller.Helper.SetProperty(this, checkBoxUseLoadBalancing, controller.SetUseLoadBalancing, errorProvider1, false);
	}

	private void textBoxLogonGroup_Validating(object sender, CancelEventArgs e)
	{
		dordelix.Gui.Controller.Helper.SetProperty(this, textBoxLogonGroup, controller.SetLogonGroup, errorProvider1);
	}
		
	private void textBoxLogonGroup_Validated(object sender, EventArgs e)
	{
		errorProvider1.SetError(textBoxLogonGroup, string.Empty);
	}

	private void textBoxSID_Validating(object sender, CancelEventArgs e)
	{
		dordelix.Gui.Controller.Helper.SetProperty(this, textBoxSID, controller.SetSid, errorProvider1);
	}
		
	private void textBoxSID_Validated(object sender, EventArgs e)
	{
		errorProvider1.SetError(textBoxSID, string.Empty);
	}

	private void checkBoxGlobalArea_CheckedChanged(object sender, EventArgs e)
	{
		dordelix.Gui.Controller.Helper.SetProperty(this, checkBoxGlobalArea, controller.SetGlobalArea, errorProvider1, false);
	}

	private void buttonRFCBrowser_Click(object sender, EventArgs e)
	{
        using (new Core.Forms.WaitCursor(this))
		{
			try
			{
				// The browser gets a clone of the model, so selections in it touch nothing until
				// the user confirms.
				ZalviRo.Sap.Client.Data.Ddi.IDdi.Config conf = (ZalviRo.Sap.Client.Data.Ddi.IDdi.Config)model.Clone();
				Web.Services.Client.Data.Ddi.IDdi.UI.Sap.MethodsViewer.FormBAPISelector form = new Web.Services.Client.Data.Ddi.IDdi.UI.Sap.MethodsViewer.FormBAPISelector(
					new Sap.Client.Data.Ddi.IDdi.UI.Links.RFCExtractorHelper(model.ConfigurationName, conf));
				
				DialogResult res = form.ShowDialog();
				if (DialogResult.OK == res)
				{
					// Only an OK result passes the selection on. The grid is refilled by the
					// RfcListChanged case of modelEventHandler.
					controller.SetRfcList(form.SelectedBAPIs);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the alias list and its autocomplete from the saplogon.ini in
	/// currentSapLogonIniPath, using each entry key as the alias.
	/// </summary>
	private void fillSapLogonAliasCombo()
	{
		comboBoxSaplogonAlias.Items.Clear();
		comboBoxSaplogonAlias.AutoCompleteCustomSource.Clear();
		bool selectedMatch = false;
		foreach (KeyValuePair<string,  Sap.Client.Config.SapLogon.IOneEntry> kvp in Sap.Client.Config.SapLogon.Helper.LoadConfig(currentSapLogonIniPath))
		{
			comboBoxSaplogonAlias.Items.Add(kvp.Key);
			comboBoxSaplogonAlias.AutoCompleteCustomSource.Add(kvp.Key);

			if (model.SapGuiConfig == kvp.Key)
			{
				comboBoxSystemNumber.SelectedItem = kvp.Key;
				comboBoxSaplogonAlias.Text = kvp.Key;
				selectedMatch = true;
			}
		}
		// An alias stored in the model but missing from the file is still shown as text, so the
		// stored value is not hidden.
		if (!selectedMatch)
		{
			//Avoid dumb default logon to Display
			comboBoxSaplogonAlias.Text = model.SapGuiConfig;
		}
	}

	/// <summary>
	/// Builds a one-table DataSet named "BAPI/RFC" from model.RfcList and binds it. DataMember must
	/// equal the table name for the grid to find its rows.
	/// </summary>
	private void fillCurrentRFCsGrid()
	{
        using (new Core.Forms.WaitCursor(this))
		{
			// Fill the data grid with the names of currently selected rfcs
			IDataReader reader = model.RfcList.Select(data => data).AsDataReader();
			DataTable rfcDataTable = new DataTable("BAPI/RFC");
			rfcDataTable.Load(reader);
			DataSet ds = new DataSet();
			ds.Tables.Add(rfcDataTable);
			dataGridViewCurrentRFCs.DataSource = ds;
			dataGridViewCurrentRFCs.DataMember = rfcDataTable.TableName;
			// Sets a starting width for the first column, then sizes it to its content. This
			// assumes the list produced at least one column.
			dataGridViewCurrentRFCs.Columns[0].Width = 300;
            dataGridViewCurrentRFCs.AutoResizeColumn(0, DataGridViewAutoSizeColumnMode.AllCells);
            dataGridViewCurrentRFCs.Refresh();
		}
	}

	private void View_Shown(object sender, EventArgs e)
	{
		// Must be called after form is displayed to get actual picture of the grid size
		fillCurrentRFCsGrid();
	}

	/// <summary>
	/// Asks first, with No as the default button. Both comment stores are cleared right away,
	/// independent of Apply or Cancel.
	/// </summary>
	private void buttonClearDescriptionCache_Click(object sender, EventArgs e)
	{
        using (new Core.Forms.WaitCursor(this))
        {
            try
            {
                if (DialogResult.No == MessageBox.Show(resourceManager.GetString("IDS_CONFIRM_CLEAR_SAP_CACHE"), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
                {
                    return;
                }
                ZalviRo.Sap.Client.Data.Links.CommentsProvidersStorageHelper helper = new ZalviRo.Sap.Client.Data.Links.CommentsProvidersStorageHelper();
                helper.ClearTablesCommentsStorage();
                helper.ClearColumnsCommentsStorage();

                // The Cancel button takes the IDS_CLOSE text from the resources, because the
                // clearing cannot be undone by cancelling the dialog.
                IDCANCEL.Text = resourceManager.GetString("IDS_CLOSE");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
	}

	private void buttonClearDefinitionCache_Click(object sender, EventArgs e)
	{
        using (new Core.Forms.WaitCursor(this))
        {
            try
            {
                // Same confirmation pattern as the description cache. Here the stored function
                // definitions are dropped through ForgetAllFunctions.
                if (DialogResult.No == MessageBox.Show(resourceManager.GetString("IDS_CONFIRM_CLEAR_DEFINITION_CACHE"),
                        Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
                {
                    return;
                }
                ERPconnect.RFCPersist.ForgetAllFunctions();
                IDCANCEL.Text = resourceManager.GetString("IDS_CLOSE");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }

  	/// <summary>
  	/// Copies the explicit connection values from the selected saplogon.ini entry into the model,
  	/// then turns off SAP GUI mode so those values become the ones in use.
  	/// </summary>
  	private void buttonImportSAPGUIConfig_Click(object sender, EventArgs e)
	{
        using (new Core.Forms.WaitCursor(this))
        {
            try
            {
                Sap.Client.Config.SapLogon.IOneEntry entry = Sap.Client.Config.SapLogon.Helper.LoadOneEntry(comboBoxSaplogonAlias.Text,
                comboBoxSaplogonAlias.Text, currentSapLogonIniPath);

                // check if router is used -> if so, add router into SAP Host Name value
                string partnerList = entry.GetRouterString();
                // A router string, when present, is prepended unchanged to the host to form one
                // value, like the router form in the host tooltip. Otherwise the plain host is
                // used.
                if (partnerList != string.Empty)
                {
                    controller.SetHost(partnerList + entry.Host);
                }
                else
                {
                    controller.SetHost(entry.Host);
                }

                controller.SetSystemNumber(entry.SystemNumber);
                // Turned off last, after host and system number are set, so the explicit panel
                // that the UseSapGuiConfigChanged event shows already holds the imported values.
                controller.SetUseSapGuiConfig(false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
	}

	private void buttonSelectSapLogonINI_Click(object sender, EventArgs e)
	{
        using (new Core.Forms.WaitCursor(this))
        {
            try
            {
                OpenFileDialog ofd = new OpenFileDialog();

                // Opens in the user's roaming SAP\Common folder when it exists; otherwise the
                // dialog picks its own start folder.
                string userCommon = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"SAP\Common");
                if (Directory.Exists(userCommon))
                {
                    ofd.InitialDirectory = userCommon;
                }
                ofd.CheckFileExists = true;
                ofd.Multiselect = false;
                ofd.Filter = "SAP configuration file|saplogon.ini";
                if (ofd.ShowDialog(this) == DialogResult.OK)
                {
                    // Only the folder is kept, not the file name. The combo is then refilled from
                    // that folder and dropped open so the user can pick an alias.
                    currentSapLogonIniPath = Path.GetDirectoryName(ofd.FileName);
                    fillSapLogonAliasCombo();
                    comboBoxSaplogonAlias.DroppedDown = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
	}
	private void checkBoxShowCubes_CheckedChanged(object sender, EventArgs e)
	{
		dordelix.Gui.Controller.Helper.SetProperty(this, checkBoxShowCubes, controller.SetShowCubes, errorProvider1, false);
	}

	/// <summary>
	/// Shared by ten cache checkboxes, each carrying its own bit in Tag. For example, with Options
	/// = A|B: unchecking the box tagged B sends A, and checking a box tagged C sends A|B|C.
	/// </summary>
	private void checkBoxCacheEnabled_CheckedChanged(object sender, EventArgs e)
	{
		CheckBox cb = (CheckBox)sender;
		Data.Catalog.OptionsEnum options = model.Options;
		if (cb.Checked)
		{
			options |= (Data.Catalog.OptionsEnum)cb.Tag;
		}
		else
		{
			options &= ~((Data.Catalog.OptionsEnum)cb.Tag);
		}
		controller.SetOptions(options);
		// Runs after SetOptions so the persistent option and the Update button follow the
		// user-group box immediately.
		UpdateQueryUserGroupListCacheControls();
	}

	private void buttonEnableAllMemoryCaches_Click(object sender, EventArgs e)
	{
		// Sets every cache bit in ddiCacheAll and keeps all other bits. No confirmation is asked,
		// unlike the disable button.
		controller.SetOptions(model.Options | ddiOptionsConstants.ddiCacheAll);
	}

	private void buttonDisableAllMemoryCaches_Click(object sender, EventArgs e)
	{
        using (new Core.Forms.WaitCursor(this))
        {
            try
            {
                if (DialogResult.No == MessageBox.Show(resourceManager.GetString("IDS_CONFIRM_DISABLE_ALL_MEMORY_CACHES"), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
                {
                    return;
                }
                // Clears only the ddiCacheAll bits, so unrelated options such as the flat-catalog
                // flag stay as they are.
                controller.SetOptions(model.Options & ~ddiOptionsConstants.ddiCacheAll);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }

	private void comboBoxDataSources_Validated(object sender, EventArgs e)
	{
		try
		{
			// The combo is a drop-down list, so the selected item is normally present. Text is the
			// fallback when nothing is selected.
			string source = (string)comboBoxDataSources.SelectedItem;
			if (source == null)
			{
				source = comboBoxDataSources.Text;
			}
			controller.SetSqlServerDDI(source);
		}
        catch (Exception ex)
        {
            MessageBox.Show(dordelix.ZalviRoExceptionBase.GetMessage(ex, 5), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

	/// <summary>
	/// Same set or clear pattern as the cache boxes, but with the fixed flat-catalog bit, because
	/// this checkbox has no Tag.
	/// </summary>
	private void checkBoxEnableFlatCatalog_CheckedChanged(object sender, EventArgs e)
	{
		Data.Catalog.OptionsEnum options = model.Options;
		if (checkBoxEnableFlatCatalog.Checked)
		{
			options |= ddiOptionsConstants.ddiFlatCatalog;
		}
		else
		{
			options &= ~(ddiOptionsConstants.ddiFlatCatalog);
		}
		controller.SetOptions(options);
	}

	private void buttonQueryUserGroupListPersistentCache_Click(object sender, EventArgs e)
	{
        using (new Core.Forms.WaitCursor(this))
        {
            try
            {
                // Ask the question find out what to do. 
                bool Cancel = false;
                // Cancel becomes true only when the user answers Yes, and only then is the cache
                // rebuilt.
                if (MessageBox.Show("Do you want to create/update the local cache for the Queries Groups List?", Text, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    Cancel = true;
                }

                if (Cancel)
                {
                    // The configuration is saved before connecting, because Connect receives only
                    // the configuration name and credentials.
                    controller.SaveConfig();
                    // The reader is created with its query-groups cache disabled, so the list
                    // comes from the connection and not from a cache.
                    DDIXLib.IDdi ddix = new DdiX() { DisableQueryGroupsCache = true };
                    // Nothing happens if the login dialog is not confirmed with OK.
                    if (_loginBox.ShowDialog() == DialogResult.OK)
                    {
                        Cursor.Current = Cursors.WaitCursor;

                        ddix.Connect(model.ConfigurationName, _loginBox.User, _loginBox.Pass);

                        // The cache is keyed "$Global$" when queries come from the Global Area,
                        // and by the logged-in user otherwise.
                        Data.Catalog.Caching.Serialization.PersistentCacheHelper persistentCache = 
                            checkBoxGlobalArea.Checked ? 
                                new Data.Catalog.Caching.Serialization.PersistentCacheHelper(model.ConfigurationName, Data.Catalog.OptionsEnum.CacheQueryGroupsList, "$Global$") 
                            : new Data.Catalog.Caching.Serialization.PersistentCacheHelper(model.ConfigurationName, Data.Catalog.OptionsEnum.CacheQueryGroupsList, _loginBox.User);

                        Cursor.Current = Cursors.WaitCursor;

                        Data.Catalog.Caching.Serialization.TableDefinitionList tableDefinitions = new Data.Catalog.Caching.Serialization.TableDefinitionList();
                        // FirstTable returns nonzero when the "Queries" listing has a first row.
                        // NextData then moves on until it returns false.
                        bool NextOnData = ddix.FirstTable(ZalviRo.Data.Helper.AddDelimiter("Queries")) != 0;
                        while (NextOnData)
                        {
                            // Column 1 holds a path; the second piece of its split is kept as the
                            // stored path, and column 2 becomes the comment.
                            string path = ZalviRo.Data.Helper.SplitPath(ddix.GetData(1))[1];

                            Data.Catalog.Caching.Serialization.TableDefinition table = 
                                new Data.Catalog.Caching.Serialization.TableDefinition()
                                {
                                    Path = path,
                                    Comment = ddix.GetData(2),
                                    Type = ZalviRo.Data.Catalog.Generic.TableTypeEnum.Query
                                };

                            tableDefinitions.Add(table);

                            NextOnData = ddix.NextData();
                        }
                        // Ends the listing once every row has been read, before the collected
                        // definitions are written.
                        ddix.AbortIntegration();
                        
                        // The whole list is written under the "*" key, and the message shows the
                        // folder that now holds the cache files.
                        persistentCache.UpdateCache("*", tableDefinitions);

                        MessageBox.Show("Cache updated in" + Environment.NewLine + "[" + persistentCache.GetCacheFilesPath(false) + "]");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }

	/// <summary>
	/// Checking sets the Tag bit. Unchecking offers to delete the persistent cache folder first and
	/// then clears the bit whatever the answer.
	/// </summary>
	private void checkBoxPersistentQueryUserGroupList_CheckedChanged(object sender, EventArgs e)
	{
		CheckBox cb = (CheckBox)sender;
		Data.Catalog.OptionsEnum options = model.Options;
		if (cb.Checked)
		{
			options |= (Data.Catalog.OptionsEnum)cb.Tag;
		}
		else
		{
			// The folder path is computed with a null user argument and is used only to test for
			// the folder and delete it.
			string path = (new Data.Catalog.Caching.Serialization.PersistentCacheHelper(model.ConfigurationName, Data.Catalog.OptionsEnum.CacheQueryGroupsList, null)).GetCacheFilesPath(false);
			if (Directory.Exists(path) && MessageBox.Show("The local folder" + Environment.NewLine + "[" + path + "] " + Environment.NewLine + "will be deleted. " + Environment.NewLine + "Do you want to continue ?", Text, MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
                using (new Core.Forms.WaitCursor(this))
                {
                    // Deletes to the recycle bin, showing the system progress and error dialogs. A
                    // cancel in those dialogs is ignored, and the handler goes on.
                    global::Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(path, global::Microsoft.VisualBasic.FileIO.UIOption.AllDialogs, global::Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin, global::Microsoft.VisualBasic.FileIO.UICancelOption.DoNothing);
                }
			}

			options &= ~((Data.Catalog.OptionsEnum)cb.Tag);

		}
		// As in the shared cache handler, the controls are updated after SetOptions, so the Update
		// button follows the new state.
		controller.SetOptions(options);
		UpdateQueryUserGroupListCacheControls();
	}
	#endregion
}
}
