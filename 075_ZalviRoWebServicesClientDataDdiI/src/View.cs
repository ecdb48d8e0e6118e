/*
 * Edits one web-service data source configuration in a tabbed dialog. The constructor copies every
 * value from the model into the controls, then swaps a DummyController for a Controller and
 * subscribes to the model's events. From then on each control handler forwards edits to the
 * controller, and ModelEventHandler refreshes the dependent controls and re-enables Apply and
 * Cancel. The Sap and M3 pages and the Windows Login sub-page are added or removed as the model's
 * mode and credential type change. Method lists come from service descriptions fetched over the
 * network, cached with the last credentials that worked for the URL minus its services parameter.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Caching;
using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Config.Events;
using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.M3;
using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Misc;
using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Sap.MethodsViewer;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Web;
using System.Windows.Forms;
using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap;
using ZalviRo.dordelix.Gui.AutoComplete;
using ZalviRo.dordelix.Gui.FormFont;
using ZalviRo.dordelix.Gui.Misc;
using ZalviRo.dordelix.Misc;
using ZalviRo.Core.Forms;
namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Config
{
    public class View : System.Windows.Forms.Form
    {
        
        /// <summary>
        /// Only buttonClearDescriptionsCache_Click uses this helper, to empty the stored table and
        /// column comments.
        /// </summary>
        private ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap.ICommentsProvidersStorageHelper iCommentsProvidersStorageHelper;
        
        /// <summary>
        /// Holds the IModel passed to the constructor through its read-only interface; the form
        /// only reads settings here, sends every change through controller, and learns of the
        /// outcome in ModelEventHandler.
        /// </summary>
        private IModelRO model;
        
        /// <summary>
        /// Starts as a DummyController and is replaced by a Controller built around the same model
        /// only at the end of the constructor.
        /// </summary>
        private IController controller;
        
        /// <summary>
        /// AppliesTo value of a cache-policy row, captured in
        /// dataGridViewCachePolicies_CellBeginEdit before the method picker overwrites it.
        /// dataGridViewCachePolicies_RowValidated removes the policy stored under this old name
        /// before storing the new one, then resets the field to null, so renaming a row does not
        /// leave the old entry behind.
        /// </summary>
        private object oldMethodName;
        
        /// <summary>
        /// Every page of tabControl1 in its InitializeComponent order, captured in the constructor
        /// before any page can be removed.
        /// </summary>
        private List<System.Windows.Forms.TabPage> tabControl1tabs = new List<TabPage>();

        /// <summary>
        /// Pages of tabControl2 captured the same way; index 1 is tabPageWindowsLogin, which
        /// showOrHideLoginTab takes from here to put back after it has been removed.
        /// </summary>
        private List<System.Windows.Forms.TabPage> tabControl2tabs = new List<TabPage>();
        
        /// <summary>
        /// Descriptions fetched by getServiceDescription; null means fetch again. It is cleared on
        /// every keystroke in textBoxURL and after any failed fetch, and stays set otherwise, so
        /// later calls skip the network and the login prompts.
        /// </summary>
        private List<ZalviRo.Web.Services.Client.OneServiceDescription> serviceDescriptions;

        /// <summary>
        /// Key for lastKnownGoodCredentialInfo: the URL with its services query parameter removed,
        /// as produced by getURLWithoutServices. Empty while no credentials are cached.
        /// </summary>
        private string urlForWhichTheCurrentKnownGoodCredentialInfoIs = string.Empty;

        /// <summary>
        /// Credentials that last loaded descriptions, or that the method browser last used.
        /// getServiceDescription reuses them instead of prompting when the credential type is
        /// neither Windows nor WindowsLogin; textBoxURL_TextChanged drops them when the URL's key
        /// changes.
        /// </summary>
        private ZalviRo.Web.Services.Client.CredentialsInfo lastKnownGoodCredentialInfo;

        private ZalviRo.dordelix.Gui.Misc.DataGridViewEventsTracer dataGridView1EventsTracer;

        /// <summary>
        /// Captures the one to three digits after sap-client= that follow a ?, | or &amp;
        /// character; for a query ?sap-client=800&amp;services=X group 1 is 800. updateSapClientId
        /// reads that group.
        /// </summary>
        private Regex regexForUpdateSapClientId = new Regex(@"(?:[\?|&]sap-client=([\d]{1,3}))");

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TabControl tabControl1;

        private System.Windows.Forms.TabPage tabPageGeneral;

        private System.Windows.Forms.TabPage tabPageAuthentication;

        private System.Windows.Forms.Label label1;

        private System.Windows.Forms.TextBox textBoxURL;

        private System.Windows.Forms.Label label2;

        private System.Windows.Forms.ComboBox comboBoxAuthenticationMode;

        private System.Windows.Forms.TabControl tabControl2;

        private System.Windows.Forms.TabPage tabPageParametersAutoUpdate;

        private System.Windows.Forms.TabPage tabPageWindowsLogin;

        private System.Windows.Forms.TextBox textBoxDomain;

        private System.Windows.Forms.Label label3;

        private System.Windows.Forms.Label label4;

        private System.Windows.Forms.TextBox textBoxPassword;

        private System.Windows.Forms.Label label5;

        private System.Windows.Forms.TextBox textBoxUserID;

        private System.Windows.Forms.DataGridView dataGridViewLoginParametersAutoUpdateInfo;

        private System.Windows.Forms.DataGridViewTextBoxColumn parameterDataGridViewTextBoxColumn;

        private System.Windows.Forms.DataGridViewComboBoxColumn parameterSearchModeDataGridViewTextBoxColumn;

        private System.Windows.Forms.DataGridViewComboBoxColumn parameterValueModeDataGridViewTextBoxColumn;

        private System.Windows.Forms.DataGridViewTextBoxColumn parameterValueDataGridViewTextBoxColumn;

        private System.Windows.Forms.PictureBox pictureBox2;

        private System.Windows.Forms.Button IDOK;

        private System.Windows.Forms.Button IDCANCEL;

        private System.Windows.Forms.Button IDAPPLY;

        private System.Windows.Forms.PictureBox pictureBox1;

        private System.Windows.Forms.TabPage tabPageCaching;

        private System.Windows.Forms.PictureBox pictureBox3;

        private System.Windows.Forms.GroupBox groupBox1;

        private System.Windows.Forms.RadioButton radioButtonSQL2005Behavior;

        private System.Windows.Forms.RadioButton radioButtonDefaultBehavior;

        private System.Windows.Forms.DataGridView dataGridViewCachePolicies;

        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;

        private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewTextBoxColumn2;

        private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewTextBoxColumn3;

        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;

        private System.Windows.Forms.BindingSource loginParameterAutoUpdateInfoBindingSource;

        private System.Windows.Forms.BindingSource appliesToPlusOneMethodCachingPolicyBindingSource;

        private System.Windows.Forms.DataGridViewTextBoxColumn appliesToDataGridViewTextBoxColumn;

        private System.Windows.Forms.DataGridViewTextBoxColumn expirationParametersDataGridViewTextBoxColumn;

        private System.Windows.Forms.DataGridViewTextBoxColumn expirationPollFrequencyInSecondsDataGridViewTextBoxColumn;

        private System.Windows.Forms.DataGridViewTextBoxColumn maximumElementsInCacheBeforeScavengingDataGridViewTextBoxColumn;

        private System.Windows.Forms.DataGridViewTextBoxColumn modeDataGridViewTextBoxColumn;

        private System.Windows.Forms.DataGridViewTextBoxColumn numberToRemoveWhenScavengingDataGridViewTextBoxColumn;

        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;

        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;

        private System.Windows.Forms.BindingSource appliesToPlusOneMethodCachingPolicyBindingSource1;

        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;

        private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewTextBoxColumn11;

        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;

        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn10;

        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn9;

        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn12;

        private System.Windows.Forms.TabPage tabPageSAP;

        private System.Windows.Forms.PictureBox pictureBox4;

        private System.Windows.Forms.RadioButton radioButtonSapModeBehavior;

        private System.Windows.Forms.Label label6;

        private ZalviRo.dordelix.Gui.RegExTextBox.RegExTextBox regExTextBoxSAPClientID;

        private System.Windows.Forms.TabPage tabPageAdvanced;

        private System.Windows.Forms.PictureBox pictureBox5;

        private ZalviRo.dordelix.Gui.RegExTextBox.RegExTextBox textBoxDefaultArraySize;

        private System.Windows.Forms.Label label8;

        private ZalviRo.dordelix.Gui.RegExTextBox.RegExTextBox textBoxTimeout;

        private System.Windows.Forms.Label label7;

        private System.Windows.Forms.TextBox textBoxSqlServerDDI;

        private System.Windows.Forms.Label label9;

        private System.Windows.Forms.Button buttonArraySizeByWebMethod;

        private System.Windows.Forms.Button buttonBAPISelector;

        private System.Windows.Forms.CheckBox checkBoxSAPR3;

        private System.Windows.Forms.DataGridView dataGridViewBAPIListRO;

        private System.Windows.Forms.Label label10;

        private System.Windows.Forms.Button buttonClearDescriptionsCache;

        private System.Windows.Forms.Button buttonBrowseOrDisplay;
        /// <summary>
        /// Shows the assembly's product version, written by the constructor over the text set in
        /// InitializeComponent.
        /// </summary>
        private System.Windows.Forms.Label labelVersionTxt;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.TabPage tabPageM3;
        private System.Windows.Forms.PictureBox pictureBox6;
        /// <summary>
        /// Address of the page listing the available services; InitializeComponent pre-fills it and
        /// the constructor replaces it with the model's LastM3WSHtmlPage.
        /// </summary>
        private System.Windows.Forms.TextBox textBoxLastM3WSHtmlPage;
        private System.Windows.Forms.Label labelLastM3WSHtmlPage;
        private System.Windows.Forms.Button buttonRetriveM3WebServices;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.DataGridView dataGridViewM3WebServicesListRO;
        private System.Windows.Forms.RadioButton radioButtonM3ModeBehavior;

        /// <summary>
        /// Looks up the dialog's message strings by their IDS_ keys in the Resource1 resources.
        /// </summary>
        private System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager(typeof(ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Resource1));
        
        /// <summary>
        /// Fills the controls while the controller is still a DummyController: setting Checked,
        /// SelectedIndex or Text here raises the handlers wired in InitializeComponent, and their
        /// controller calls reach the dummy instead of the model. Apply is disabled and the model
        /// event subscription added only after all controls are filled.
        /// </summary>
        public View(IModel model, ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap.ICommentsProvidersStorageHelper iCommentsProvidersStorageHelper)
        {
            this.InitializeComponent();
            // The modifier raises OnFontChanged for the forms it handles; fontHlp_OnFontChanged
            // then resizes the login-parameter grid's columns.
            FormFontModifier fontModif = new ZalviRo.dordelix.Gui.FormFont.FormFontModifier(this, true, true);
            fontModif.OnFontChanged += new ZalviRo.dordelix.Gui.FormFont.OnFontChangedEventHandler(this.fontHlp_OnFontChanged);
            this.model = model;
            this.iCommentsProvidersStorageHelper = iCommentsProvidersStorageHelper;
            try
            {
                // The product version of the executing assembly's file replaces the label text; if
                // the lookup throws, the label keeps the text set in InitializeComponent.
                string version = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).ProductVersion;
                this.labelVersionTxt.Text = version;
            }
            catch
            {
            }
            this.controller = new ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Config.DummyController();
            // The snapshots are taken before showOrHideSapTabAndM3 and showOrHideLoginTab can
            // remove pages, so each list holds every page.
            int pageCount = this.tabControl1.TabPages.Count;
            for (int i = 0; i < pageCount; i++)
            {
                TabPage tabPage = tabControl1.TabPages[i];
                tabControl1tabs.Add(tabPage);
            }
            pageCount = this.tabControl2.TabPages.Count;
            for (int i = 0; i < pageCount; i++)
            {
                TabPage tabPage = tabControl2.TabPages[i];
                tabControl2tabs.Add(tabPage);
            }
            // Appends the configuration name in brackets to the title set in InitializeComponent.
            this.Text = Text + " [" + model.ConfigurationName + "]";
            this.textBoxURL.Text = model.URL;
            // Only one behaviour radio button can be checked; when several flags are set, M3Mode
            // wins over SapMode, which wins over EnableSQL2005DataSetSupport.
            if (model.M3Mode)
            {
                this.radioButtonM3ModeBehavior.Checked = true;
            }
            else if (model.SapMode)
            {
                this.radioButtonSapModeBehavior.Checked = true;
            }
            else if (model.EnableSQL2005DataSetSupport)
            {
                this.radioButtonSQL2005Behavior.Checked = true;
            }
            else
            {
                this.radioButtonDefaultBehavior.Checked = true;
            }
            this.checkBoxSAPR3.Checked = model.SapR3Mode;
            this.regExTextBoxSAPClientID.Text = model.SapClientId;
            // Allows the empty string or one to three digits, so 800 is valid while 1234 or 8a are
            // not; regExTextBoxSAPClientID_Validating asks before accepting an invalid value.
            this.regExTextBoxSAPClientID.RegularExpression = @"^[\d]{0,3}$";
            this.textBoxLastM3WSHtmlPage.Text = model.LastM3WSHtmlPage;
            // The helper is built with the text box and not kept; the box's
            // AutoCompleteCustomSource is passed to TrySave again in View_FormClosing.
            new ZalviRo.dordelix.Gui.AutoComplete.AutoCompleteStringCollection(this.textBoxLastM3WSHtmlPage);
            this.textBoxLastM3WSHtmlPage.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            // Pages follow the model flags read here, not the radio buttons checked above.
            this.showOrHideSapTabAndM3();
            // The combo index must match the item order set in InitializeComponent: None, Windows,
            // Windows Login, Amazon, Obsalia, Login, M3, WSSE. Reordering the items means
            // changing this switch and the one in comboBoxAuthenticationMode_SelectedIndexChanged
            // together.
            switch (this.model.CredentialsType)
            {
                case ZalviRo.Web.Services.Client.CredentialsTypeEnum.None:
                    this.comboBoxAuthenticationMode.SelectedIndex = 0;
                    break;
                case ZalviRo.Web.Services.Client.CredentialsTypeEnum.Windows:
                    this.comboBoxAuthenticationMode.SelectedIndex = 1;
                    break;
                case ZalviRo.Web.Services.Client.CredentialsTypeEnum.WindowsLogin:
                    this.comboBoxAuthenticationMode.SelectedIndex = 2;
                    break;
                case ZalviRo.Web.Services.Client.CredentialsTypeEnum.Amazon:
                    this.comboBoxAuthenticationMode.SelectedIndex = 3;
                    break;
                case ZalviRo.Web.Services.Client.CredentialsTypeEnum.Obsalia:
                    this.comboBoxAuthenticationMode.SelectedIndex = 4;
                    break;
                case ZalviRo.Web.Services.Client.CredentialsTypeEnum.Login:
                    this.comboBoxAuthenticationMode.SelectedIndex = 5;
                    break;
                case ZalviRo.Web.Services.Client.CredentialsTypeEnum.M3:
                    this.comboBoxAuthenticationMode.SelectedIndex = 6;
                    break;
                case ZalviRo.Web.Services.Client.CredentialsTypeEnum.wsse_UsernameTokenPasswordText:
                    this.comboBoxAuthenticationMode.SelectedIndex = 7;
                    break;
                default:
                    {
                        // A credential type without a fixed entry is appended as its enum name and
                        // selected; comboBoxAuthenticationMode_SelectedIndexChanged turns that
                        // text back into the enum value for any index above 7.
                        int addedIndex = this.comboBoxAuthenticationMode.Items.Add(model.CredentialsType.ToString());
                        this.comboBoxAuthenticationMode.SelectedIndex = addedIndex;
                        break;
                    }
            }
            // createDefault false keeps the auto-update parameters already stored in the model and
            // creates defaults only for the ones that are null.
            updateLoginParameterAutoUpdateInfo(false);
            this.textBoxUserID.Text = this.model.WindowsUser;
            this.textBoxPassword.Text = this.model.WindowsPass;
            this.textBoxDomain.Text = this.model.WindowsDomain;
            // The Windows Login sub-page stays only when CredentialsType is WindowsLogin.
            this.showOrHideLoginTab();
            // Row 0 of the cache grid is the default policy labelled (default); the per-method
            // rows follow in the order the policies collection enumerates them. The grid handlers
            // treat index 0 as the default row, so it must be added first.
            OneServiceCachingPolicies oneServiceCachingPolicies = this.model.CachingPolicies;
            this.appliesToPlusOneMethodCachingPolicyBindingSource1.Add(new AppliesToPlusOneMethodCachingPolicy
            {
                AppliesTo = "(default)",
                ExpirationParameters = oneServiceCachingPolicies.DefaultCachingPolicy.ExpirationParameters,
                ExpirationPollFrequencyInSeconds = oneServiceCachingPolicies.DefaultCachingPolicy.ExpirationPollFrequencyInSeconds,
                MaximumElementsInCacheBeforeScavenging = oneServiceCachingPolicies.DefaultCachingPolicy.MaximumElementsInCacheBeforeScavenging,
                Mode = oneServiceCachingPolicies.DefaultCachingPolicy.Mode,
                NumberToRemoveWhenScavenging = oneServiceCachingPolicies.DefaultCachingPolicy.NumberToRemoveWhenScavenging
            });
            foreach (KeyValuePair<string, OneMethodCachingPolicy> keyValuePair in oneServiceCachingPolicies)
            {
                this.appliesToPlusOneMethodCachingPolicyBindingSource1.Add(new AppliesToPlusOneMethodCachingPolicy
                {
                    AppliesTo = keyValuePair.Key,
                    ExpirationParameters = keyValuePair.Value.ExpirationParameters,
                    ExpirationPollFrequencyInSeconds = keyValuePair.Value.ExpirationPollFrequencyInSeconds,
                    MaximumElementsInCacheBeforeScavenging = keyValuePair.Value.MaximumElementsInCacheBeforeScavenging,
                    Mode = keyValuePair.Value.Mode,
                    NumberToRemoveWhenScavenging = keyValuePair.Value.NumberToRemoveWhenScavenging
                });
            }
            // The Mode combo column gets its value list only after the rows have been bound.
            this.setCacheModeColumnsComboDataSource();
            this.textBoxDefaultArraySize.Text = model.DefaultArraySize.ToString();
            // Digits only, but the empty string also matches; textBoxDefaultArraySize_Validating
            // then fails in int.Parse and keeps focus in the box.
            this.textBoxDefaultArraySize.RegularExpression = @"^[\d]*$";
            this.textBoxTimeout.Text = model.Timeout.ToString();
            this.textBoxTimeout.RegularExpression = @"^[\d]*$";
            this.textBoxSqlServerDDI.Text = model.SqlServerDDI;
            // DialogResult None keeps the form open until OK or Cancel sets a result.
            base.DialogResult = DialogResult.None;
            // Apply starts disabled; ModelEventHandler enables it on the first model event and
            // IDAPPLY_Click disables it after a successful save.
            this.IDAPPLY.Enabled = false;
            // From here on the control handlers call a Controller built around the same model.
            this.controller = new ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Config.Controller(model);
            IModelRO modelRO = this.model;
            // Delegate.Combine appends ModelEventHandler to any handlers already on the model
            // instead of replacing them.
            modelRO.ModelEventsHandler = (ModelEventsHandlerDelegate)Delegate.Combine(modelRO.ModelEventsHandler, new ModelEventsHandlerDelegate(this.ModelEventHandler));
        }
        
        /// <summary>
        /// Reacts only when the form whose font changed is this one; the login grid's columns are
        /// then sized to fit all cell contents.
        /// </summary>
        private void fontHlp_OnFontChanged(object sender, FontChangedEventArgs args)
        {
            if (args.Form == this)
            {
                this.dataGridViewLoginParametersAutoUpdateInfo.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
            }
        }
        
        /// <summary>
        /// Every model event, including types with no case below, re-enables Cancel and Apply,
        /// undoing the disabling done by IDAPPLY_Click. The switch then refreshes only the controls
        /// that depend on the changed value.
        /// </summary>
        private void ModelEventHandler(object sender, ModelEventArgs args)
        {
            this.IDCANCEL.Enabled = true;
            this.IDAPPLY.Enabled = true;
            switch (args.EventType)
            {
                case ModelEventArgs.EventTypeEnum.UrlChanged:
                    // Setting the text raises textBoxURL_TextChanged, which drops the cached
                    // descriptions and, when the URL's key changed, the cached credentials.
                    this.textBoxURL.Text = this.model.URL;
                    // Both list refreshes return at once unless their mode is active.
                    UpdateBAPIsListRO();
                    UpdateM3ServicesListRO();
                    break;
                case ModelEventArgs.EventTypeEnum.CredentialsTypeChanged:
                    // createDefault true replaces both auto-update rows with the defaults for the
                    // new credential type, discarding the previous parameters.
                    this.updateLoginParameterAutoUpdateInfo(true);
                    this.showOrHideLoginTab();
                    break;
                case ModelEventArgs.EventTypeEnum.SapModeChanged:
                    this.showOrHideSapTabAndM3();
                    break;
                case ModelEventArgs.EventTypeEnum.SapR3ModeChanged:
                    this.showOrHideSapTabAndM3();
                    break;
                case ModelEventArgs.EventTypeEnum.SapClientIdChanged:
                    try
                    {
                        // A new client id is written into the URL by rebuilding it from its
                        // current services list and the model's SapClientId; any error, such as a
                        // URL whose scheme is not http or https, is ignored.
                        this.rebuildSAPURL(ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Config.GetSAPBapisFromURL(this.model.URL));
                        break;
                    }
                    catch (Exception)
                    {
                        break;
                    }
                case ModelEventArgs.EventTypeEnum.M3ModeChanged:
                    this.showOrHideSapTabAndM3();
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Rebuilds the two rows of the login auto-update grid, with row 0 as the user parameter
        /// and row 1 as the password parameter, the order
        /// dataGridViewLoginParametersAutoUpdateInfo_CellValueChanged relies on. A stored parameter
        /// is kept unless it is null or createDefault is true; then a default for the credential
        /// type is created and sent to the controller. The branches differ only in the default
        /// Parameter and ParameterValue.
        /// </summary>
        private void updateLoginParameterAutoUpdateInfo(bool createDefault)
        {
            LoginParameterAutoUpdateInfo userParameterAutoUpdateInfo = this.model.UserParameterAutoUpdateInfo;
            LoginParameterAutoUpdateInfo passwordParameterAutoUpdateInfo = this.model.PasswordParameterAutoUpdateInfo;
            // Columns 1 and 2 are the ParameterSearchMode and ParameterValueMode combo columns in
            // the order InitializeComponent adds them; reordering the grid columns breaks these
            // casts.
            DataGridViewComboBoxColumn userOrCredentialSearchModeColumn = (DataGridViewComboBoxColumn)this.dataGridViewLoginParametersAutoUpdateInfo.Columns[1];
            DataGridViewComboBoxColumn parameterValueModeColumn = (DataGridViewComboBoxColumn)this.dataGridViewLoginParametersAutoUpdateInfo.Columns[2];
            switch (this.model.CredentialsType)
            {
                case ZalviRo.Web.Services.Client.CredentialsTypeEnum.M3:
                    // In every branch the combo columns are unbound while the rows are replaced
                    // and bound to the enum values again once both rows are in place.
                    userOrCredentialSearchModeColumn.DataSource = null;
                    parameterValueModeColumn.DataSource = null;
                    this.loginParameterAutoUpdateInfoBindingSource.Clear();
                    if (userParameterAutoUpdateInfo == null || createDefault)
                    {
                        // The user row targets lwsValue.user with the value {0}; the password row
                        // below targets lwsValue.password with {1}.
                        userParameterAutoUpdateInfo = new LoginParameterAutoUpdateInfo
                        {
                            Parameter = "lwsValue.user",
                            ParameterSearchMode = LoginParameterAutoUpdateInfo.LinqStringSearchModeEnum.Default,
                            ParameterValue = "{0}",
                            ParameterValueMode = LoginParameterAutoUpdateInfo.ValueUpdateModeEnum.Default
                        };
                        this.controller.SetUserParameterAutoUpdateInfo(userParameterAutoUpdateInfo);
                    }
                    this.loginParameterAutoUpdateInfoBindingSource.Add(userParameterAutoUpdateInfo);
                    if (passwordParameterAutoUpdateInfo == null || createDefault)
                    {
                        passwordParameterAutoUpdateInfo = new LoginParameterAutoUpdateInfo
                        {
                            Parameter = "lwsValue.password",
                            ParameterSearchMode = LoginParameterAutoUpdateInfo.LinqStringSearchModeEnum.Default,
                            ParameterValue = "{1}",
                            ParameterValueMode = LoginParameterAutoUpdateInfo.ValueUpdateModeEnum.Default
                        };
                        this.controller.SetPasswordParameterAutoUpdateInfo(passwordParameterAutoUpdateInfo);
                    }
                    this.loginParameterAutoUpdateInfoBindingSource.Add(passwordParameterAutoUpdateInfo);
                    userOrCredentialSearchModeColumn.DataSource = Enum.GetValues(typeof(LoginParameterAutoUpdateInfo.LinqStringSearchModeEnum));
                    userOrCredentialSearchModeColumn.DataPropertyName = "ParameterSearchMode";
                    parameterValueModeColumn.DataSource = Enum.GetValues(typeof(LoginParameterAutoUpdateInfo.ValueUpdateModeEnum));
                    parameterValueModeColumn.DataPropertyName = "ParameterValueMode";
                    break;
                case ZalviRo.Web.Services.Client.CredentialsTypeEnum.Amazon:
                    userOrCredentialSearchModeColumn.DataSource = null;
                    parameterValueModeColumn.DataSource = null;
                    this.loginParameterAutoUpdateInfoBindingSource.Clear();
                    if (userParameterAutoUpdateInfo == null || createDefault)
                    {
                        // This type puts {0} into AWSAccessKeyId and leaves the password row
                        // empty.
                        userParameterAutoUpdateInfo = new LoginParameterAutoUpdateInfo
                        {
                            Parameter = "AWSAccessKeyId",
                            ParameterSearchMode = LoginParameterAutoUpdateInfo.LinqStringSearchModeEnum.Default,
                            ParameterValue = "{0}",
                            ParameterValueMode = LoginParameterAutoUpdateInfo.ValueUpdateModeEnum.Default
                        };
                        this.controller.SetUserParameterAutoUpdateInfo(userParameterAutoUpdateInfo);
                    }
                    this.loginParameterAutoUpdateInfoBindingSource.Add(userParameterAutoUpdateInfo);
                    if (passwordParameterAutoUpdateInfo == null || createDefault)
                    {
                        passwordParameterAutoUpdateInfo = new LoginParameterAutoUpdateInfo
                        {
                            Parameter = "",
                            ParameterSearchMode = LoginParameterAutoUpdateInfo.LinqStringSearchModeEnum.Default,
                            ParameterValue = "",
                            ParameterValueMode = LoginParameterAutoUpdateInfo.ValueUpdateModeEnum.Default
                        };
                        this.controller.SetPasswordParameterAutoUpdateInfo(passwordParameterAutoUpdateInfo);
                    }
                    this.loginParameterAutoUpdateInfoBindingSource.Add(passwordParameterAutoUpdateInfo);
                    userOrCredentialSearchModeColumn.DataSource = Enum.GetValues(typeof(LoginParameterAutoUpdateInfo.LinqStringSearchModeEnum));
                    userOrCredentialSearchModeColumn.DataPropertyName = "ParameterSearchMode";
                    parameterValueModeColumn.DataSource = Enum.GetValues(typeof(LoginParameterAutoUpdateInfo.ValueUpdateModeEnum));
                    parameterValueModeColumn.DataPropertyName = "ParameterValueMode";
                    break;
                case ZalviRo.Web.Services.Client.CredentialsTypeEnum.Obsalia:
                    userOrCredentialSearchModeColumn.DataSource = null;
                    parameterValueModeColumn.DataSource = null;
                    this.loginParameterAutoUpdateInfoBindingSource.Clear();
                    if (userParameterAutoUpdateInfo == null || createDefault)
                    {
                        // This type fills one parameter, authenticationParams, with both
                        // placeholders joined as {0}|{1}; the password row is left empty.
                        userParameterAutoUpdateInfo = new LoginParameterAutoUpdateInfo
                        {
                            Parameter = "authenticationParams",
                            ParameterSearchMode = LoginParameterAutoUpdateInfo.LinqStringSearchModeEnum.Default,
                            ParameterValue = "{0}|{1}",
                            ParameterValueMode = LoginParameterAutoUpdateInfo.ValueUpdateModeEnum.Default
                        };
                        this.controller.SetUserParameterAutoUpdateInfo(userParameterAutoUpdateInfo);
                    }
                    this.loginParameterAutoUpdateInfoBindingSource.Add(userParameterAutoUpdateInfo);
                    if (passwordParameterAutoUpdateInfo == null || createDefault)
                    {
                        passwordParameterAutoUpdateInfo = new LoginParameterAutoUpdateInfo
                        {
                            Parameter = "",
                            ParameterSearchMode = LoginParameterAutoUpdateInfo.LinqStringSearchModeEnum.Default,
                            ParameterValue = "",
                            ParameterValueMode = LoginParameterAutoUpdateInfo.ValueUpdateModeEnum.Default
                        };
                        this.controller.SetPasswordParameterAutoUpdateInfo(passwordParameterAutoUpdateInfo);
                    }
                    this.loginParameterAutoUpdateInfoBindingSource.Add(passwordParameterAutoUpdateInfo);
                    userOrCredentialSearchModeColumn.DataSource = Enum.GetValues(typeof(LoginParameterAutoUpdateInfo.LinqStringSearchModeEnum));
                    userOrCredentialSearchModeColumn.DataPropertyName = "ParameterSearchMode";
                    parameterValueModeColumn.DataSource = Enum.GetValues(typeof(LoginParameterAutoUpdateInfo.ValueUpdateModeEnum));
                    parameterValueModeColumn.DataPropertyName = "ParameterValueMode";
                    break;
                default:
                    // Every other credential type gets two empty rows.
                    userOrCredentialSearchModeColumn.DataSource = null;
                    parameterValueModeColumn.DataSource = null;
                    this.loginParameterAutoUpdateInfoBindingSource.Clear();
                    if (userParameterAutoUpdateInfo == null || createDefault)
                    {
                        userParameterAutoUpdateInfo = new LoginParameterAutoUpdateInfo
                        {
                            Parameter = "",
                            ParameterSearchMode = LoginParameterAutoUpdateInfo.LinqStringSearchModeEnum.Default,
                            ParameterValue = "",
                            ParameterValueMode = LoginParameterAutoUpdateInfo.ValueUpdateModeEnum.Default
                        };
                        this.controller.SetUserParameterAutoUpdateInfo(userParameterAutoUpdateInfo);
                    }
                    this.loginParameterAutoUpdateInfoBindingSource.Add(userParameterAutoUpdateInfo);
                    if (passwordParameterAutoUpdateInfo == null || createDefault)
                    {
                        passwordParameterAutoUpdateInfo = new LoginParameterAutoUpdateInfo
                        {
                            Parameter = "",
                            ParameterSearchMode = LoginParameterAutoUpdateInfo.LinqStringSearchModeEnum.Default,
                            ParameterValue = "",
                            ParameterValueMode = LoginParameterAutoUpdateInfo.ValueUpdateModeEnum.Default
                        };
                        this.controller.SetPasswordParameterAutoUpdateInfo(passwordParameterAutoUpdateInfo);
                    }
                    this.loginParameterAutoUpdateInfoBindingSource.Add(passwordParameterAutoUpdateInfo);
                    userOrCredentialSearchModeColumn.DataSource = Enum.GetValues(typeof(LoginParameterAutoUpdateInfo.LinqStringSearchModeEnum));
                    userOrCredentialSearchModeColumn.DataPropertyName = "ParameterSearchMode";
                    parameterValueModeColumn.DataSource = Enum.GetValues(typeof(LoginParameterAutoUpdateInfo.ValueUpdateModeEnum));
                    parameterValueModeColumn.DataPropertyName = "ParameterValueMode";
                    break;
            }
            // Repaints the grid so the replaced rows and combo lists show at once.
            this.dataGridViewLoginParametersAutoUpdateInfo.Refresh();
        }
        
        /// <summary>
        /// tabControl2tabs[1] is the Windows Login page. When it is added it is selected with
        /// SelectTab(1), which is valid because the parameters page at index 0 is never removed.
        /// Nothing changes when the page is already in the state the credential type needs.
        /// </summary>
        private void showOrHideLoginTab()
        {
            if (this.model.CredentialsType == ZalviRo.Web.Services.Client.CredentialsTypeEnum.WindowsLogin)
            {
                if (!this.tabControl2.TabPages.Contains(this.tabControl2tabs[1]))
                {
                    this.tabControl2.TabPages.Add(this.tabControl2tabs[1]);
                    this.tabControl2.SelectTab(1);
                    return;
                }
            }
            else if (this.tabControl2.TabPages.Contains(this.tabControl2tabs[1]))
            {
                this.tabControl2.TabPages.Remove(this.tabControl2tabs[1]);
            }
        }
        
        private void showOrHideSapTabAndM3()
        {
            this.showOrHideSapTab();
            this.showOrHideM3Tab();
        }

        /// <summary>
        /// Re-adding appends the page at the end, so after some toggles the Sap and M3 pages can
        /// appear in a different order from InitializeComponent.
        /// </summary>
        private void showOrHideSapTab()
        {
            if (this.model.SapMode)
            {
                if (!this.tabControl1.TabPages.Contains(this.tabPageSAP))
                {
                    this.tabControl1.TabPages.Add(this.tabPageSAP);
                    return;
                }
            }
            else if (this.tabControl1.TabPages.Contains(this.tabPageSAP))
            {
                this.tabControl1.TabPages.Remove(this.tabPageSAP);
            }

        }

        /// <summary>
        /// Same add-or-remove rule as showOrHideSapTab, driven by model.M3Mode.
        /// </summary>
        private void showOrHideM3Tab()
        {
            if (this.model.M3Mode)
            {
                if (!this.tabControl1.TabPages.Contains(this.tabPageM3))
                {
                    this.tabControl1.TabPages.Add(this.tabPageM3);
                    return;
                }
            }
            else if (this.tabControl1.TabPages.Contains(this.tabPageM3))
            {
                this.tabControl1.TabPages.Remove(this.tabPageM3);
            }
        }
        
        /// <summary>
        /// Maps the combo position back to the credential type using the constructor's order; index
        /// 5, for example, gives Login. Indexes above 7 exist only for types the constructor
        /// appended, and their item text is converted with Converter.ChangeObjectType.
        /// </summary>
        private void comboBoxAuthenticationMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            ZalviRo.Web.Services.Client.CredentialsTypeEnum credentialsType;
            int selectedIndex = this.comboBoxAuthenticationMode.SelectedIndex;
            switch (selectedIndex)
            {
                case 0:
                    credentialsType = ZalviRo.Web.Services.Client.CredentialsTypeEnum.None;
                    break;
                case 1:
                    credentialsType = ZalviRo.Web.Services.Client.CredentialsTypeEnum.Windows;
                    break;
                case 2:
                    credentialsType = ZalviRo.Web.Services.Client.CredentialsTypeEnum.WindowsLogin;
                    break;
                case 3:
                    credentialsType = ZalviRo.Web.Services.Client.CredentialsTypeEnum.Amazon;
                    break;
                case 4:
                    credentialsType = ZalviRo.Web.Services.Client.CredentialsTypeEnum.Obsalia;
                    break;
                case 5:
                    credentialsType = ZalviRo.Web.Services.Client.CredentialsTypeEnum.Login;
                    break;
                case 6:
                    credentialsType = ZalviRo.Web.Services.Client.CredentialsTypeEnum.M3;
                    break;
                case 7:
                    credentialsType = ZalviRo.Web.Services.Client.CredentialsTypeEnum.wsse_UsernameTokenPasswordText;
                    break;
                default:
                    credentialsType = (ZalviRo.Web.Services.Client.CredentialsTypeEnum)((ZalviRo.dordelix.Misc.Converter.ChangeObjectType(typeof(ZalviRo.Web.Services.Client.CredentialsTypeEnum), this.comboBoxAuthenticationMode.Items[selectedIndex])));
                    break;
            }
            this.controller.SetCredentialType(credentialsType);
        }
        
        /// <summary>
        /// Each keystroke sends the whole text to the controller; the password and domain boxes
        /// below do the same.
        /// </summary>
        private void textBoxUserID_TextChanged(object sender, EventArgs e)
        {
            this.controller.SetWindowsUser(this.textBoxUserID.Text);
        }
        
        private void textBoxPassword_TextChanged(object sender, EventArgs e)
        {
            this.controller.SetWindowsPass(this.textBoxPassword.Text);
        }
        
        private void textBoxDomain_TextChanged(object sender, EventArgs e)
        {
            this.controller.SetWindowsDomain(this.textBoxDomain.Text);
        }
        
        /// <summary>
        /// Having a handler attached, even an empty one, stops the grid from showing its default
        /// error dialog, so data errors in these cells are ignored.
        /// </summary>
        private void dataGridViewLoginParametersAutoUpdateInfo_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }
        
        /// <summary>
        /// Header cells report -1 indexes and are skipped. The edited item is sent back whole: row
        /// 0 as the user parameter, row 1 as the password parameter; any other row is ignored.
        /// </summary>
        private void dataGridViewLoginParametersAutoUpdateInfo_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dataGridView = (DataGridView)sender;
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }
            DataGridViewRow dataGridViewRow = dataGridView.Rows[e.RowIndex];
            LoginParameterAutoUpdateInfo loginParameterAutoUpdateInfo = (LoginParameterAutoUpdateInfo)dataGridViewRow.DataBoundItem;
            switch (e.RowIndex)
            {
                case 0:
                    this.controller.SetUserParameterAutoUpdateInfo(loginParameterAutoUpdateInfo);
                    return;
                case 1:
                    this.controller.SetPasswordParameterAutoUpdateInfo(loginParameterAutoUpdateInfo);
                    return;
            }
        }
        
        private void textBoxURL_TextChanged(object sender, EventArgs e)
        {
            // Descriptions are cleared on every edit, even when the key is unchanged, since
            // getServiceDescription loads them from the full URL including services.
            this.serviceDescriptions = null;
            try
            {
                // This reads the text box, not the model URL. The model gets the new text only in
                // textBoxURL_Validating.
                string urlWithoutServices = getURLWithoutServices(this.textBoxURL.Text);
                // Changing only the services parameter keeps the credentials: from
                // ?sap-client=800&services=A to ?sap-client=800&services=B the key stays the same.
                // A different host or client changes it, and text that is not yet an absolute http
                // URL throws and is treated the same way.
                if (this.urlForWhichTheCurrentKnownGoodCredentialInfoIs != urlWithoutServices)
                {
                    this.lastKnownGoodCredentialInfo = null;
                    this.urlForWhichTheCurrentKnownGoodCredentialInfoIs = string.Empty;
                }
            }
            catch (Exception)
            {
                this.lastKnownGoodCredentialInfo = null;
                this.urlForWhichTheCurrentKnownGoodCredentialInfoIs = string.Empty;
            }
        }
        
        /// <summary>
        /// On success the result is OK and the form closes; if SaveConfig throws, its message is
        /// shown and the dialog stays open with the edits kept.
        /// </summary>
        private void IDOK_Click(object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                try
                {
                    this.controller.SaveConfig();
                    base.DialogResult = DialogResult.OK;
                    base.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }
        
        private void IDCANCEL_Click(object sender, EventArgs e)
        {
            // Closes without calling SaveConfig; anything already saved by Apply stays saved.
            base.DialogResult = DialogResult.Cancel;
            base.Close();
        }
        
        /// <summary>
        /// After a successful save Apply and Cancel stay disabled until the next model event
        /// re-enables them; a failed save leaves them as they were.
        /// </summary>
        private void IDAPPLY_Click(object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                try
                {
                    this.controller.SaveConfig();
                    this.IDAPPLY.Enabled = false;
                    this.IDCANCEL.Enabled = false;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        /// <summary>
        /// Shared by the four behaviour radio buttons, told apart by the TabIndex set in
        /// InitializeComponent: 0 radioButtonDefaultBehavior, 1 radioButtonSQL2005Behavior, 2
        /// radioButtonSapModeBehavior, 3 radioButtonM3ModeBehavior. Checking one raises the event
        /// for the button being unchecked too, so only the checked one acts.
        /// </summary>
        private void BehaviorChanged(object sender, EventArgs e)
        {
            RadioButton radioButton = (RadioButton)sender;
            if (radioButton.Checked)
            {
                switch (radioButton.TabIndex)
                {
                    case 0:
                        this.controller.SetEnableSQL2005DataSetSupport(false);
                        this.controller.SetSapMode(false);
                        this.controller.SetM3Mode(false);
                        this.buttonBAPISelector.Enabled = false;
                        break;
                    case 1:
                        // Setting SelectedIndex raises
                        // comboBoxAuthenticationMode_SelectedIndexChanged, so this behaviour also
                        // switches the credential type to Windows.
                        this.comboBoxAuthenticationMode.SelectedIndex = 1;
                        this.controller.SetEnableSQL2005DataSetSupport(true);
                        this.controller.SetSapMode(false);
                        this.controller.SetM3Mode(false);
                        this.buttonBAPISelector.Enabled = false;
                        break;
                    case 2:
                        // Likewise this behaviour switches the credential type to Login, index 5.
                        this.comboBoxAuthenticationMode.SelectedIndex = 5;
                        this.controller.SetEnableSQL2005DataSetSupport(false);
                        this.controller.SetSapMode(true);
                        this.controller.SetM3Mode(false);
                        // updateSapClientId returns unless model.SapMode is set, so it is called
                        // only after SetSapMode(true).
                        this.updateSapClientId();
                        this.buttonBAPISelector.Enabled = true;
                        UpdateBAPIsListRO();
                        break;
                    case 3:
                        this.controller.SetEnableSQL2005DataSetSupport(false);
                        this.controller.SetSapMode(false);
                        this.controller.SetM3Mode(true);
                        this.buttonBAPISelector.Enabled = false;
                        UpdateM3ServicesListRO();
                        break;
                }
            }
        }

        /// <summary>
        /// Copies the client id from the model URL into the controller and the text box; for
        /// ?sap-client=800&amp;services=X both become 800. Without a match the capture list is
        /// empty and nothing changes; a controller error is ignored and leaves the text box
        /// unchanged.
        /// </summary>
        private void updateSapClientId()
        {
            if (!this.model.SapMode)
            {
                return;
            }
            Match match = this.regexForUpdateSapClientId.Match(this.model.URL);
            if (match != null && match.Groups.Count > 1)
            {
                CaptureCollection captures = match.Groups[1].Captures;
                if (captures != null && captures.Count > 0)
                {
                    Capture capture = captures[0];
                    try
                    {
                        this.controller.SetSapClientId(capture.ToString());
                        this.regExTextBoxSAPClientID.Text = capture.ToString();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        
        private void dataGridViewCachePolicies_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Loads descriptions for the model's current URL; the overload below holds the caching and
        /// prompting.
        /// </summary>
        private List<ZalviRo.Web.Services.Client.OneServiceDescription> getServiceDescription()
        {
            return this.getServiceDescription(this.model.URL);
        }

        /// <summary>
        /// Returns the cached list whenever there is one, whatever urls holds. Otherwise builds
        /// credentials from CredentialsType: Windows passes only the type, WindowsLogin passes the
        /// model's user, password and domain, and every other type becomes Login, filled from
        /// lastKnownGoodCredentialInfo or, when there is none, from a login dialog (FormLoginSAP in
        /// SapMode) whose cancellation throws.
        /// </summary>
        private List<ZalviRo.Web.Services.Client.OneServiceDescription> getServiceDescription(string urls)
        {
            using (new WaitCursor())
            {
                if (null != this.serviceDescriptions)
                {
                    return this.serviceDescriptions;
                }

                ZalviRo.Web.Services.Client.CredentialsInfo credentialsInfo = null;
                switch (this.model.CredentialsType)
                {
                    case ZalviRo.Web.Services.Client.CredentialsTypeEnum.Windows:
                        credentialsInfo = new ZalviRo.Web.Services.Client.CredentialsInfo
                        {
                            CredentialsType = ZalviRo.Web.Services.Client.CredentialsTypeEnum.Windows
                        };
                        break;
                    case ZalviRo.Web.Services.Client.CredentialsTypeEnum.WindowsLogin:
                        credentialsInfo = new ZalviRo.Web.Services.Client.CredentialsInfo
                        {
                            CredentialsType = ZalviRo.Web.Services.Client.CredentialsTypeEnum.WindowsLogin,
                            WindowsUser = this.model.WindowsUser,
                            WindowsPass = this.model.WindowsPass,
                            WindowsDomain = this.model.WindowsDomain
                        };
                        break;
                    default:
                        credentialsInfo = new ZalviRo.Web.Services.Client.CredentialsInfo
                        {
                            CredentialsType = ZalviRo.Web.Services.Client.CredentialsTypeEnum.Login
                        };
                        if (this.lastKnownGoodCredentialInfo == null)
                        {
                            if (this.model.SapMode)
                            {
                                FormLoginSAP fls = new FormLoginSAP();
                                if (DialogResult.OK == fls.ShowDialog())
                                {
                                    credentialsInfo.WindowsUser = fls.User;
                                    credentialsInfo.WindowsPass = fls.Pass;
                                    credentialsInfo.WindowsDomain = string.Empty;
                                }
                                else
                                {
                                    throw new Exception("canceled.");
                                }
                            }
                            else
                            {
                                using (FormLogin dialog = new FormLogin())
                                {
                                    if (DialogResult.OK == dialog.ShowDialog())
                                    {
                                        credentialsInfo.WindowsUser = dialog.User;
                                        credentialsInfo.WindowsPass = dialog.Pass;
                                        credentialsInfo.WindowsDomain = dialog.Domain;
                                    }
                                    else
                                    {
                                        throw new Exception("canceled.");
                                    }
                                }
                            }
                        }
                        else
                        {
                            credentialsInfo.WindowsUser = lastKnownGoodCredentialInfo.WindowsUser;
                            credentialsInfo.WindowsPass = lastKnownGoodCredentialInfo.WindowsPass;
                            credentialsInfo.WindowsDomain = lastKnownGoodCredentialInfo.WindowsDomain;
                        }
                        break;
                }

                // Starts with no flags; ReworkSAPR3EnterpriseMessages is added only when both
                // SapMode and SapR3Mode are set.
                ZalviRo.Web.Services.Client.SoapExtensionsConfigEnum sapSoapExtensionsConfigEnum = 0;
                ZalviRo.Web.Services.Client.SoapExtensionsConfig sapSoapExtensionsConfig = null;
                if (this.model.SapMode)
                {
                    if (this.model.SapR3Mode)
                    {
                        sapSoapExtensionsConfigEnum |= ZalviRo.Web.Services.Client.SoapExtensionsConfigEnum.ReworkSAPR3EnterpriseMessages;
                    }
                }
                sapSoapExtensionsConfig = new ZalviRo.Web.Services.Client.SoapExtensionsConfig(sapSoapExtensionsConfigEnum);

                this.serviceDescriptions = new List<ZalviRo.Web.Services.Client.OneServiceDescription>();
                // urls may hold several addresses separated by |, so first|second loads two
                // descriptions; only the first service, v[0], of each is kept.
                string[] urlsMultiple = urls.Split(new char[] { '|' });
                foreach (var urlM in urlsMultiple)
                {
                    ZalviRo.Web.Services.Client.ServicesDescription v = null;
                    // Each attempt clears the retry flag first; only a WebException followed by
                    // new credentials from a login dialog sets it again, so an address is retried
                    // until it loads or the user cancels. New credentials also apply to the
                    // addresses that follow.
                    bool retryti = true;
                    while (retryti)
                    {
                        try
                        {
                            try
                            {
                                retryti = false;
                                v = ZalviRo.Web.Services.Client.ServicesDescription.LoadServiceDescription(urlM, "Soap", false, credentialsInfo, sapSoapExtensionsConfig, null, "ZalviRo.Web.Services.Protocols.SoapHttpClientProtocol");
                                this.serviceDescriptions.Add(v[0]);
                            }
                            catch (System.Net.WebException)
                            {
                                if (this.model.SapMode)
                                {
                                    FormLoginSAP fls = new FormLoginSAP();
                                    if (DialogResult.OK == fls.ShowDialog())
                                    {
                                        credentialsInfo = new ZalviRo.Web.Services.Client.CredentialsInfo
                                        {
                                            CredentialsType = ZalviRo.Web.Services.Client.CredentialsTypeEnum.Login
                                        };
                                        retryti = true;
                                        credentialsInfo.WindowsUser = fls.User;
                                        credentialsInfo.WindowsPass = fls.Pass;
                                        credentialsInfo.WindowsDomain = string.Empty;
                                        retryti = true;
                                    }
                                    else
                                    {
                                        throw;
                                    }
                                }
                                else
                                {
                                    using (FormLogin dialog = new FormLogin())
                                    {
                                        if (DialogResult.OK == dialog.ShowDialog())
                                        {
                                            credentialsInfo = new ZalviRo.Web.Services.Client.CredentialsInfo
                                            {
                                                CredentialsType = ZalviRo.Web.Services.Client.CredentialsTypeEnum.Login
                                            };
                                            retryti = true;
                                            credentialsInfo.WindowsUser = dialog.User;
                                            credentialsInfo.WindowsPass = dialog.Pass;
                                            credentialsInfo.WindowsDomain = dialog.Domain;
                                            retryti = true;
                                        }
                                        else
                                        {
                                            throw;
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Any failure, including a cancelled login, clears the credential
                            // cache and the partial description list before rethrowing, so the
                            // next call starts over.
                            lastKnownGoodCredentialInfo = null;
                            credentialsInfo = null;
                            this.serviceDescriptions = null;
                            throw;
                        }
                    }
                }
                // Credentials that loaded every address become the known-good ones, keyed by the
                // model URL without services rather than by the urls argument.
                lastKnownGoodCredentialInfo = credentialsInfo;
                this.urlForWhichTheCurrentKnownGoodCredentialInfoIs = this.getCurrentSAPURLWithoutServices();

                return this.serviceDescriptions;
            }
        }

        /// <summary>
        /// Treats two methods as equal when their Name matches; a null item never equals anything,
        /// and null items or names hash to 0.
        /// </summary>
        private class OneMethodInfoXONameEqualityComparer : IEqualityComparer<ZalviRo.Web.Services.Client.OneMethodInfoXO>
        {
            public bool Equals(ZalviRo.Web.Services.Client.OneMethodInfoXO x, ZalviRo.Web.Services.Client.OneMethodInfoXO y)
            {
                if (x == null || y == null)
                {
                    return false;
                }
                return x.Name == y.Name;
            }

            public int GetHashCode(ZalviRo.Web.Services.Client.OneMethodInfoXO obj)
            {
                if (obj == null || obj.Name == null)
                {
                    return 0;
                }
                return obj.Name.GetHashCode();
            }
        }

        /// <summary>
        /// Joins the methods of all loaded services and keeps the first one of each name, so two
        /// services that both expose GetList yield one GetList entry. Goes through
        /// getServiceDescription, so it may prompt for credentials or throw.
        /// </summary>
        private List<ZalviRo.Web.Services.Client.OneMethodInfoXO> getMethods()
        {
            List<ZalviRo.Web.Services.Client.OneServiceDescription> services = this.getServiceDescription();
            List<ZalviRo.Web.Services.Client.OneMethodInfoXO> methods = new List<ZalviRo.Web.Services.Client.OneMethodInfoXO>();
            foreach (var s in services)
            {
                methods.AddRange(s.Mis.Values.ToList());
            }
            methods = methods.Select(data => data).Distinct(new OneMethodInfoXONameEqualityComparer()).ToList();
            return methods;
        }

        /// <summary>
        /// Returns the name picked in SelectMethod, or the empty string when the dialog is not
        /// confirmed; dataGridViewCachePolicies_CellBeginEdit treats that as no choice.
        /// </summary>
        private string getMethodName()
        {
            using (new WaitCursor())
            {
                List<ZalviRo.Web.Services.Client.OneMethodInfoXO> methodNames = this.getMethods();
                SelectMethod dlgSelectMethod = new SelectMethod(methodNames);
                if (DialogResult.OK == dlgSelectMethod.ShowDialog())
                {
                    return dlgSelectMethod.SelectedMethod;
                }
            }
            return "";
        }
        
        /// <summary>
        /// In SapMode a bare host is expanded before reaching the controller: without a port it
        /// gets 8000, then the http scheme and the fixed wsdl11 path with sap-client=800 and
        /// services=BAPI_SALESORDER_GETLIST; a typed port is kept. Text containing / or \ passes as
        /// typed. If SetURL throws, focus stays in the box and the message is shown.
        /// </summary>
        private void textBoxURL_Validating(object sender, CancelEventArgs e)
        {
            System.Windows.Forms.TextBox valuesTextBox = (System.Windows.Forms.TextBox)sender;
            try
            {
                string url = this.textBoxURL.Text;
                if (model.SapMode)
                {
                    if (!url.Contains("/") && !url.Contains(@"\"))
                    {
                        if (!url.Contains(":"))
                        {
                            url += ":8000";
                        }
                        url = "http://" + url + @"/sap/bc/soap/wsdl11?sap-client=800&services=BAPI_SALESORDER_GETLIST";
                        this.textBoxURL.Text = url;
                    }
                }
                this.controller.SetURL(url);
                // Pulls sap-client out of the URL just set, for example 800 for the expanded
                // default.
                this.updateSapClientId();
            }
            catch(Exception ex)
            {
                e.Cancel = true;
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        
        private void dataGridViewCachePolicies_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
        }
        
        /// <summary>
        /// Refuses a row whose AppliesTo text equals that of any other row, comparing string forms
        /// and treating other rows' empty cells as the empty string. With rows (default) and GetA,
        /// a new row named GetA or (default) is refused and the user stays on it. A row with an
        /// empty AppliesTo passes.
        /// </summary>
        private void dataGridViewCachePolicies_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            DataGridView dataGridView = (DataGridView)sender;
            DataGridViewCell dataGridViewCell = this.dataGridViewCachePolicies.Rows[e.RowIndex].Cells[e.ColumnIndex];
            DataGridViewRow currentRow = dataGridView.Rows[e.RowIndex];
            DataGridViewCell currentCell = currentRow.Cells[0];
            if (currentCell.Value == null)
            {
                return;
            }
            if (
                (
                    from DataGridViewRow row in dataGridView.Rows.Cast<DataGridViewRow>()
                    where row.Index != e.RowIndex
                    where
                        ((row.Cells[0].Value == null) ?
                        "" : row.Cells[0].Value.ToString()) == currentCell.Value.ToString()
                    select row
                ).Count<DataGridViewRow>() > 0
            )
            {
                MessageBox.Show("duplicates", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                e.Cancel = true;
            }
        }
        
        /// <summary>
        /// Copies the row into a OneMethodCachingPolicy once RowValidating has accepted it. Row 0
        /// becomes the default policy; any other named row replaces the policy stored under the
        /// name it had when editing began and then stores the new one. Rows with no bound item are
        /// skipped.
        /// </summary>
        private void dataGridViewCachePolicies_RowValidated(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dataGridView = (DataGridView)sender;
            DataGridViewRow currentRow = dataGridView.Rows[e.RowIndex];
            DataGridViewCell currentCell = currentRow.Cells[0];
            AppliesToPlusOneMethodCachingPolicy appliesToPlusOneMethodCachingPolicy = (AppliesToPlusOneMethodCachingPolicy)currentRow.DataBoundItem;
            if (appliesToPlusOneMethodCachingPolicy != null)
            {
                OneMethodCachingPolicy oneMethodCachingPolicy = new OneMethodCachingPolicy
                {
                    ExpirationParameters = appliesToPlusOneMethodCachingPolicy.ExpirationParameters,
                    ExpirationPollFrequencyInSeconds = appliesToPlusOneMethodCachingPolicy.ExpirationPollFrequencyInSeconds,
                    MaximumElementsInCacheBeforeScavenging = appliesToPlusOneMethodCachingPolicy.MaximumElementsInCacheBeforeScavenging,
                    Mode = appliesToPlusOneMethodCachingPolicy.Mode,
                    NumberToRemoveWhenScavenging = appliesToPlusOneMethodCachingPolicy.NumberToRemoveWhenScavenging
                };
                if (e.RowIndex == 0)
                {
                    this.controller.SetDefaultCachingPolicy(oneMethodCachingPolicy);
                    return;
                }
                // Rows whose AppliesTo is still null are not stored.
                if (appliesToPlusOneMethodCachingPolicy.AppliesTo != null)
                {
                    if (this.oldMethodName != null)
                    {
                        this.controller.RemoveCachingPolicy(this.oldMethodName.ToString());
                        this.oldMethodName = null;
                    }
                    this.controller.SetMethodCachingPolicy(appliesToPlusOneMethodCachingPolicy.AppliesTo, oneMethodCachingPolicy);
                }
            }
        }
        
        private void dataGridViewCachePolicies_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
        }
        
        /// <summary>
        /// Row 0's AppliesTo cell is locked as the default. In other rows, starting to edit column
        /// 0 opens the method picker and writes the chosen name into the cell; marking the cell
        /// dirty makes the grid treat it as an edit, so RowValidated commits it. The picker may
        /// fetch descriptions and prompt for credentials; its errors are shown and the cell keeps
        /// its value.
        /// </summary>
        private void dataGridViewCachePolicies_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (e.RowIndex == 0 && e.ColumnIndex == 0)
            {
                e.Cancel = true;
            }
            if (e.ColumnIndex == 0)
            {
                if (e.RowIndex == 0)
                {
                    return;
                }
                DataGridViewCell dataGridViewCell = this.dataGridViewCachePolicies.Rows[e.RowIndex].Cells[e.ColumnIndex];
                this.oldMethodName = dataGridViewCell.Value;
                try
                {
                    string selectedMethod = this.getMethodName();
                    if ("" != selectedMethod)
                    {
                        dataGridViewCell.Value = selectedMethod;
                        this.dataGridViewCachePolicies.NotifyCurrentCellDirty(true);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }
        
        /// <summary>
        /// Column 1 is the Mode combo column. The first value Enum.GetValues returns, the one with
        /// the smallest underlying value, is removed so it cannot be chosen in the grid.
        /// </summary>
        private void setCacheModeColumnsComboDataSource()
        {
            DataGridView dataGridView = this.dataGridViewCachePolicies;
            DataGridViewComboBoxColumn dataGridViewComboBoxColumn = (DataGridViewComboBoxColumn)dataGridView.Columns[1];
            dataGridViewComboBoxColumn.DataSource = null;
            Array modeArray = Enum.GetValues(typeof(ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Caching.OneMethodCachingPolicy.ModeEnum));
            List<ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Caching.OneMethodCachingPolicy.ModeEnum> modeList = (from ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Caching.OneMethodCachingPolicy.ModeEnum mode in
                                                                                                                Enum.GetValues(typeof(ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Caching.OneMethodCachingPolicy.ModeEnum))
                                                                                                            select mode).ToList<ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Caching.OneMethodCachingPolicy.ModeEnum>();
            modeList.RemoveAt(0);
            dataGridViewComboBoxColumn.DataSource = modeList.ToArray();
        }
        
        /// <summary>
        /// Row 0, the default policy, cannot be deleted. For other rows the policy under the row's
        /// AppliesTo is removed through the controller before the grid drops the row; an error is
        /// shown but does not cancel the deletion.
        /// </summary>
        private void dataGridViewCachePolicies_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            DataGridViewRow dataGridViewRow = e.Row;
            if (dataGridViewRow.Index == 0)
            {
                e.Cancel = true;
                MessageBox.Show("this row can't be deleted", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            try
            {
                AppliesToPlusOneMethodCachingPolicy appliesToPlusOneMethodCachingPolicy = (AppliesToPlusOneMethodCachingPolicy)dataGridViewRow.DataBoundItem;
                if (appliesToPlusOneMethodCachingPolicy.AppliesTo != null)
                {
                    this.controller.RemoveCachingPolicy(appliesToPlusOneMethodCachingPolicy.AppliesTo);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        
        private void dataGridViewCachePolicies_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
            DataGridViewRow row = e.Row;
        }
        
        /// <summary>
        /// Text that does not match the 0-to-3-digit pattern asks whether to keep it: No keeps
        /// focus in the box, Yes passes the text, say 1234, to SetSapClientId anyway. A controller
        /// error also keeps focus.
        /// </summary>
        private void regExTextBoxSAPClientID_Validating(object sender, CancelEventArgs e)
        {
            ZalviRo.dordelix.Gui.RegExTextBox.RegExTextBox regExTextBox = (ZalviRo.dordelix.Gui.RegExTextBox.RegExTextBox)sender;
            if (!regExTextBox.Valid && DialogResult.No == MessageBox.Show(this.resourceManager.GetString("IDS_SHOULD_BE_A_3_DIGITS_STRINGS"), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                e.Cancel = true;
                return;
            }
            e.Cancel = false;
            try
            {
                this.controller.SetSapClientId(regExTextBox.Text);
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        
        /// <summary>
        /// Maps the checked button's TabIndex to the SapR3Mode flag: 0 sets it, 1 clears it, any
        /// other index is ignored.
        /// </summary>
        private void SapR3ModeChanged(object sender, EventArgs e)
        {
            RadioButton radioButton = (RadioButton)sender;
            if (radioButton.Checked)
            {
                switch (radioButton.TabIndex)
                {
                    case 0:
                        this.controller.SetSapR3Mode(true);
                        return;
                    case 1:
                        this.controller.SetSapR3Mode(false);
                        break;
                    default:
                        return;
                }
            }
        }
        
        /// <summary>
        /// Non-digit text keeps focus with a message. The pattern also allows an empty box, for
        /// which int.Parse throws, and a value such as 99999999999 overflows int; both show the
        /// exception message and keep focus. Typing 30 leads to SetTimeout(30).
        /// </summary>
        private void textBoxTimeout_Validating(object sender, CancelEventArgs e)
        {
            ZalviRo.dordelix.Gui.RegExTextBox.RegExTextBox regExTextBox = (ZalviRo.dordelix.Gui.RegExTextBox.RegExTextBox)sender;
            if (!regExTextBox.Valid)
            {
                MessageBox.Show(this.resourceManager.GetString("IDS_SHOULD_BE_A_POSITIVE_INTEGER_OR_0"), this.Text, MessageBoxButtons.OK);
                e.Cancel = true;
                return;
            }
            e.Cancel = false;
            try
            {
                this.controller.SetTimeout(int.Parse(regExTextBox.Text));
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        
        /// <summary>
        /// Same checks as textBoxTimeout_Validating, sending the parsed value to
        /// SetDefaultArraySize.
        /// </summary>
        private void textBoxDefaultArraySize_Validating(object sender, CancelEventArgs e)
        {
            ZalviRo.dordelix.Gui.RegExTextBox.RegExTextBox regExTextBox = (ZalviRo.dordelix.Gui.RegExTextBox.RegExTextBox)sender;
            if (!regExTextBox.Valid)
            {
                MessageBox.Show(this.resourceManager.GetString("IDS_SHOULD_BE_A_POSITIVE_INTEGER_OR_0"), this.Text, MessageBoxButtons.OK);
                e.Cancel = true;
                return;
            }
            e.Cancel = false;
            try
            {
                this.controller.SetDefaultArraySize(int.Parse(regExTextBox.Text));
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        
        private void textBoxSqlServerDDI_TextChanged(object sender, EventArgs e)
        {
            // Sent on every keystroke without any check.
            this.controller.SetSqlServerDDI(this.textBoxSqlServerDDI.Text);
        }
        
        /// <summary>
        /// Builds a new model URL whose services parameter lists the given names and whose
        /// sap-client is model.SapClientId. Names are trimmed, blanks dropped and the rest joined
        /// by commas: " A ", "" and "B" give A,B. Other query parameters are kept, the two
        /// rewritten ones move to the end, and only scheme, authority, path and query make up the
        /// result.
        /// </summary>
        private void rebuildSAPURL(List<string> SelectedBAPIs)
        {
            StringBuilder stringBuilder = new StringBuilder();
            bool first = true;
            foreach (string bapi in SelectedBAPIs)
            {
                string trimmedBapi = bapi.Trim();
                if (string.Empty != trimmedBapi)
                {
                    if (!first)
                    {
                        stringBuilder.Append(",");
                    }
                    else
                    {
                        first = false;
                    }
                    stringBuilder.Append(trimmedBapi);
                }
            }
            string functions = stringBuilder.ToString();
            Uri serviceUri = new Uri(this.model.URL);
            // Only schemes starting with http, that is http and https, pass; callers show or
            // ignore the exception.
            if (!serviceUri.Scheme.StartsWith("http"))
            {
                throw new Exception("can't list RFC with this protocol [" + serviceUri.Scheme + "] for the service URL");
            }
            // ParseQueryString decodes the query, and the collection's ToString encodes it again
            // when the URL is reassembled.
            NameValueCollection nameValueCollection = HttpUtility.ParseQueryString(serviceUri.Query);
            nameValueCollection.Remove("sap-client");
            nameValueCollection.Remove("services");
            nameValueCollection.Add("sap-client", this.model.SapClientId);
            nameValueCollection.Add("services", functions);
            Uri uri = new Uri(string.Concat(new string[]
            {
                serviceUri.Scheme,
                "://",
                serviceUri.Authority,
                serviceUri.AbsolutePath,
                "?",
                nameValueCollection.ToString()
            }));
            this.controller.SetURL(uri.ToString());
        }
        
        /// <summary>
        /// Opens the method browser on a clone of the model, seeded with the last known good user
        /// and password. Whatever user the helper used last, even if the dialog is cancelled,
        /// becomes the known-good credentials for the current URL without services. Only OK
        /// rewrites the URL with the selected names.
        /// </summary>
        private void buttonBAPISelector_Click(object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                try
                {
                    // Clone is cast to the concrete Config the helper needs; any other model type
                    // throws InvalidCastException, which the catch below shows.
                    RFCExtractorHelper rFCExtractorHelper = new RFCExtractorHelper((ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Config)this.model.Clone());
                    if (this.lastKnownGoodCredentialInfo != null)
                    {
                        rFCExtractorHelper.LastUserUsed = this.lastKnownGoodCredentialInfo.WindowsUser;
                        rFCExtractorHelper.LastPassUsed = this.lastKnownGoodCredentialInfo.WindowsPass;
                    }
                    FormBAPISelector sapBAPIsViewer = new FormBAPISelector(rFCExtractorHelper);
                    DialogResult dialogResult = sapBAPIsViewer.ShowDialog();
                    if (rFCExtractorHelper.LastUserUsed != null)
                    {
                        this.lastKnownGoodCredentialInfo = new ZalviRo.Web.Services.Client.CredentialsInfo
                        {
                            CredentialsType = ZalviRo.Web.Services.Client.CredentialsTypeEnum.WindowsLogin,
                            WindowsUser = rFCExtractorHelper.LastUserUsed,
                            WindowsPass = rFCExtractorHelper.LastPassUsed
                        };
                        this.urlForWhichTheCurrentKnownGoodCredentialInfoIs = this.getCurrentSAPURLWithoutServices();
                    }
                    if (DialogResult.OK == dialogResult)
                    {
                        this.rebuildSAPURL(sapBAPIsViewer.SelectedBAPIs);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }
        
        /// <summary>
        /// Aligns the per-method array sizes with the methods the service offers before editing:
        /// missing names are added with -1 and names the service no longer has are removed. After
        /// OK, entries still below 0 are dropped and the rest sent to the controller. Methods A and
        /// B with stored A=5, C=7 open as A=5, B=-1; leaving B alone saves only A=5.
        /// </summary>
        private void buttonArraySizeByWebMethod_Click(object sender, EventArgs e)
        {
            try
            {
                List<ZalviRo.Web.Services.Client.OneMethodInfoXO> methods = this.getMethods();
                DefaultArraySizeByMethod defaultArraySizes = this.model.DefaultArraySizeByMethod;

                Dictionary<string, int> methods0 = new Dictionary<string, int>();
                foreach (var methodAndObject in methods)
                {
                    methods0[methodAndObject.Name] = 1;
                    if (!defaultArraySizes.ContainsKey(methodAndObject.Name))
                    {
                        defaultArraySizes[methodAndObject.Name] = -1;
                    }
                }
                // ToList copies the matching keys first, since removing from a dictionary while
                // enumerating its keys would throw.
                foreach(var removedMethodName in defaultArraySizes.Keys.Where(data => !methods0.ContainsKey(data)).ToList())
                {
                    defaultArraySizes.Remove(removedMethodName);
                }

                FormArraySize formArraySize = new FormArraySize(defaultArraySizes);
                if (DialogResult.OK == formArraySize.ShowDialog())
                {
                    // The dictionary the dialog returns is the one filtered and saved.
                    defaultArraySizes = formArraySize.DefaultArraySizeByMethod;
                    foreach (var data in defaultArraySizes.Where(data => data.Value < 0).Select(data=>data.Key).ToList())
                    {
                        defaultArraySizes.Remove(data);
                    }
                    this.controller.SetDefaultArraySizeByMethod(defaultArraySizes);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        
        private void checkBoxSAPR3_CheckedChanged(object sender, EventArgs e)
        {
            this.controller.SetSapR3Mode(this.checkBoxSAPR3.Checked);
        }
        
        /// <summary>
        /// Shows the function names parsed from the model URL in a one-column table named bapis. If
        /// parsing throws the grid gets an empty table; outside SapMode the grid is left as it was.
        /// </summary>
        private void UpdateBAPIsListRO()
        {
            using (new WaitCursor())
            {
                if (!model.SapMode)
                {
                    return;
                }
                DataTable dataTable = new DataTable("bapis");
                dataTable.Columns.Add("Function");
                try
                {
                    List<string> data = ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Config.GetSAPBapisFromURL(this.model.URL);
                    foreach (string datum in data)
                    {
                        dataTable.Rows.Add(new[] { datum });
                    }
                }
                catch (Exception)
                {
                }
                DataSet dataSet = new DataSet();
                dataSet.Tables.Add(dataTable);

                this.dataGridViewBAPIListRO.DataSource = dataSet;
                this.dataGridViewBAPIListRO.DataMember = dataTable.TableName;
            }
        }

        /// <summary>
        /// this.dataGridViewM3WebServicesListRO
        /// </summary>
        private void UpdateM3ServicesListRO()
        {
            // Each non-blank |-separated part of the model URL becomes one row, so first| |second
            // gives two rows; outside M3Mode the grid is left as it was.
            using (new WaitCursor())
            {
                if (!model.M3Mode)
                {
                    return;
                }
                var m3Webservices = this.model.URL.Split('|').Where(data => !string.IsNullOrWhiteSpace(data)).Select(data => new { URI = data });
                DataTable dataTable = new DataTable();
                dataTable.Columns.Add("URI", typeof(string));
                foreach (var m3WebService in m3Webservices)
                {
                    var newRow = dataTable.NewRow();
                    newRow[0] = m3WebService;
                    dataTable.Rows.Add(newRow);
                }
                this.dataGridViewM3WebServicesListRO.DataSource = dataTable;
            }
        }
        
        /// <summary>
        /// Asks first, with No as the default button; on Yes both comment stores are emptied and
        /// the Cancel button takes the IDS_CLOSE text. Errors are shown and leave the button text
        /// unchanged.
        /// </summary>
        private void buttonClearDescriptionsCache_Click(object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                try
                {
                    if (DialogResult.No == MessageBox.Show(this.resourceManager.GetString("IDS_CONFIRM_CLEAR_SAP_CACHE"), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
                    {
                        return;
                    }
                    iCommentsProvidersStorageHelper.ClearTablesCommentsStorage();
                    iCommentsProvidersStorageHelper.ClearColumnsCommentsStorage();
                    this.IDCANCEL.Text = this.resourceManager.GetString("IDS_CLOSE");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }
        
        /// <summary>
        /// Key for the credential cache, computed from the model URL rather than from the text box.
        /// </summary>
        private string getCurrentSAPURLWithoutServices()
        {
            return getURLWithoutServices(this.model.URL);
        }

        /// <summary>
        /// Removes only the services parameter, so a query ?sap-client=800&amp;services=A becomes
        /// ?sap-client=800 on the same scheme, authority and path. Throws for text that is not an
        /// absolute URI and for schemes not starting with http; textBoxURL_TextChanged turns that
        /// into dropping the cached credentials.
        /// </summary>
        private static string getURLWithoutServices(string url)
        {
            Uri serviceUri = new Uri(url);
            if (!serviceUri.Scheme.StartsWith("http"))
            {
                throw new Exception("can't list RFC with this protocol [" + serviceUri.Scheme + "] for the service URL");
            }
            NameValueCollection nameValueCollection = HttpUtility.ParseQueryString(serviceUri.Query);
            nameValueCollection.Remove("services");
            Uri uri = new Uri(string.Concat(new string[]
            {
                serviceUri.Scheme,
                "://",
                serviceUri.Authority,
                serviceUri.AbsolutePath,
                "?",
                nameValueCollection.ToString()
            }));
            return uri.ToString();
        }
        
        /// <summary>
        /// Shows the model URL in UrlLargeView; if its text comes back changed, a confirmation with
        /// No as default decides whether SetURL receives it.
        /// </summary>
        private void buttonBrowseOrDisplay_Click(object sender, EventArgs e)
        {
            string url = this.model.URL;
            UrlLargeView urlLargeView = new UrlLargeView(url);
            urlLargeView.ShowDialog();
            try
            {
                if (urlLargeView.Txt != url)
                {
                    if (DialogResult.No == MessageBox.Show(this.resourceManager.GetString("IDS_APPLY_URL_CHANGES"), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
                    {
                        return;
                    }
                    this.controller.SetURL(urlLargeView.Txt);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Lets the user pick services from the page in textBoxLastM3WSHtmlPage, using a clone of
        /// the model. On OK picks are trimmed, blanks dropped, any | inside a pick escaped as %7C
        /// and the rest joined with |, so the splits in UpdateM3ServicesListRO and
        /// getServiceDescription still see one address per pick. The page address is stored and
        /// added to autocomplete even when the dialog is cancelled.
        /// </summary>
        private void buttonRetriveM3WebServices_Click(object sender, EventArgs e)
        {
            try
            {
                using (WaitCursor wc = new WaitCursor(this))
                {
                    ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Config clonedConfig = (ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Config)this.model.Clone();
                    FormWebServices fws = new FormWebServices(this.textBoxLastM3WSHtmlPage.Text, clonedConfig, clonedConfig.ServiceURL);
                    if (fws.ShowDialog(this) == DialogResult.OK)
                    {
                        StringBuilder urls = new StringBuilder();
                        bool first = true;
                        foreach (var oneWS0 in fws.SelectedWebServices)
                        {
                            string oneWS = oneWS0.Trim().Replace("|", "%7C");
                            if (!String.IsNullOrWhiteSpace(oneWS))
                            {
                                if (first)
                                {
                                    first = false;
                                }
                                else
                                {
                                    urls.Append("|");
                                }
                                urls.Append(oneWS);
                            }
                        }
                        this.controller.SetURL(urls.ToString());
                    }
                    this.controller.SetLastM3WSHtmlPage(this.textBoxLastM3WSHtmlPage.Text);
                    this.textBoxLastM3WSHtmlPage.AutoCompleteCustomSource.Add(this.textBoxLastM3WSHtmlPage.Text);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void textBoxLastM3WSHtmlPage_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// In M3Mode a bare host becomes a page address: without a port it gets 21005, then the
        /// http scheme and the /lws-ws/ path; a typed port is kept. Nothing reaches the controller
        /// here; the address is stored only by buttonRetriveM3WebServices_Click.
        /// </summary>
        private void textBoxLastM3WSHtmlPage_Validating(object sender, CancelEventArgs e)
        {
            System.Windows.Forms.TextBox valuesTextBox = (System.Windows.Forms.TextBox)sender;
            try
            {
                string url = this.textBoxLastM3WSHtmlPage.Text;
                if (model.M3Mode)
                {
                    if (!url.Contains("/") && !url.Contains(@"\"))
                    {
                        if (!url.Contains(":"))
                        {
                            url += ":21005";
                        }
                        url = "http://" + url + @"/lws-ws/";
                        this.textBoxLastM3WSHtmlPage.Text = url;
                    }
                }
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Passes the page box's autocomplete entries to TrySave on every close, whether by OK,
        /// Cancel or the window frame.
        /// </summary>
        private void View_FormClosing(object sender, FormClosingEventArgs e)
        {
            ZalviRo.dordelix.Gui.AutoComplete.AutoCompleteStringCollection.TrySave(this.textBoxLastM3WSHtmlPage.AutoCompleteCustomSource);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the binding sources created with it in InitializeComponent, so
            // disposing it releases them together with the form.
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(View));
            tabControl1 = new System.Windows.Forms.TabControl();
            tabPageGeneral = new System.Windows.Forms.TabPage();
            this.labelVersionTxt = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.buttonBrowseOrDisplay = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButtonM3ModeBehavior = new System.Windows.Forms.RadioButton();
            this.radioButtonSapModeBehavior = new System.Windows.Forms.RadioButton();
            this.radioButtonSQL2005Behavior = new System.Windows.Forms.RadioButton();
            this.radioButtonDefaultBehavior = new System.Windows.Forms.RadioButton();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            label1 = new System.Windows.Forms.Label();
            this.textBoxURL = new System.Windows.Forms.TextBox();
            tabPageAuthentication = new System.Windows.Forms.TabPage();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            tabControl2 = new System.Windows.Forms.TabControl();
            tabPageParametersAutoUpdate = new System.Windows.Forms.TabPage();
            this.dataGridViewLoginParametersAutoUpdateInfo = new System.Windows.Forms.DataGridView();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.loginParameterAutoUpdateInfoBindingSource = new System.Windows.Forms.BindingSource(this.components);
            tabPageWindowsLogin = new System.Windows.Forms.TabPage();
            this.textBoxDomain = new System.Windows.Forms.TextBox();
            label3 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            label5 = new System.Windows.Forms.Label();
            this.textBoxUserID = new System.Windows.Forms.TextBox();
            label2 = new System.Windows.Forms.Label();
            this.comboBoxAuthenticationMode = new System.Windows.Forms.ComboBox();
            tabPageCaching = new System.Windows.Forms.TabPage();
            this.dataGridViewCachePolicies = new System.Windows.Forms.DataGridView();
            this.dataGridViewTextBoxColumn7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn11 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn12 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.appliesToPlusOneMethodCachingPolicyBindingSource1 = new System.Windows.Forms.BindingSource(this.components);
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            tabPageAdvanced = new System.Windows.Forms.TabPage();
            this.buttonArraySizeByWebMethod = new System.Windows.Forms.Button();
            this.textBoxSqlServerDDI = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.textBoxDefaultArraySize = new ZalviRo.dordelix.Gui.RegExTextBox.RegExTextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.textBoxTimeout = new ZalviRo.dordelix.Gui.RegExTextBox.RegExTextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            tabPageSAP = new System.Windows.Forms.TabPage();
            this.buttonClearDescriptionsCache = new System.Windows.Forms.Button();
            this.label10 = new System.Windows.Forms.Label();
            this.dataGridViewBAPIListRO = new System.Windows.Forms.DataGridView();
            this.checkBoxSAPR3 = new System.Windows.Forms.CheckBox();
            this.buttonBAPISelector = new System.Windows.Forms.Button();
            this.regExTextBoxSAPClientID = new ZalviRo.dordelix.Gui.RegExTextBox.RegExTextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            tabPageM3 = new System.Windows.Forms.TabPage();
            label11 = new System.Windows.Forms.Label();
            this.dataGridViewM3WebServicesListRO = new System.Windows.Forms.DataGridView();
            this.buttonRetriveM3WebServices = new System.Windows.Forms.Button();
            this.pictureBox6 = new System.Windows.Forms.PictureBox();
            this.textBoxLastM3WSHtmlPage = new System.Windows.Forms.TextBox();
            this.labelLastM3WSHtmlPage = new System.Windows.Forms.Label();
            this.appliesToPlusOneMethodCachingPolicyBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.IDOK = new System.Windows.Forms.Button();
            this.IDCANCEL = new System.Windows.Forms.Button();
            this.IDAPPLY = new System.Windows.Forms.Button();
            this.dataGridViewTextBoxColumn5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            tabControl1.SuspendLayout();
            tabPageGeneral.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            tabPageAuthentication.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            tabControl2.SuspendLayout();
            tabPageParametersAutoUpdate.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewLoginParametersAutoUpdateInfo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.loginParameterAutoUpdateInfoBindingSource)).BeginInit();
            tabPageWindowsLogin.SuspendLayout();
            tabPageCaching.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCachePolicies)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.appliesToPlusOneMethodCachingPolicyBindingSource1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            tabPageAdvanced.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
            tabPageSAP.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewBAPIListRO)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            tabPageM3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewM3WebServicesListRO)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.appliesToPlusOneMethodCachingPolicyBindingSource)).BeginInit();
            base.SuspendLayout();
            //
            // tabControl1
            //
            tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
							| System.Windows.Forms.AnchorStyles.Left)
							| System.Windows.Forms.AnchorStyles.Right)));
            tabControl1.Controls.Add(tabPageGeneral);
            tabControl1.Controls.Add(tabPageAuthentication);
            tabControl1.Controls.Add(tabPageCaching);
            tabControl1.Controls.Add(tabPageAdvanced);
            tabControl1.Controls.Add(tabPageSAP);
            tabControl1.Controls.Add(this.tabPageM3);
            tabControl1.Location = new System.Drawing.Point(12, 10);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new System.Drawing.Size(725, 297);
            tabControl1.TabIndex = 0;
            //
            // tabPageGeneral
            //
            tabPageGeneral.BackColor = System.Drawing.Color.Transparent;
            tabPageGeneral.Controls.Add(this.labelVersionTxt);
            tabPageGeneral.Controls.Add(this.labelVersion);
            tabPageGeneral.Controls.Add(this.buttonBrowseOrDisplay);
            tabPageGeneral.Controls.Add(this.groupBox1);
            tabPageGeneral.Controls.Add(this.pictureBox2);
            tabPageGeneral.Controls.Add(label1);
            tabPageGeneral.Controls.Add(this.textBoxURL);
            tabPageGeneral.Location = new System.Drawing.Point(4, 22);
            tabPageGeneral.Name = "tabPageGeneral";
            tabPageGeneral.Padding = new System.Windows.Forms.Padding(3);
            tabPageGeneral.Size = new System.Drawing.Size(717, 271);
            tabPageGeneral.TabIndex = 0;
            tabPageGeneral.Text = "General";
            // 
            // labelVersionTxt
            //
            this.labelVersionTxt.AutoSize = true;
            this.labelVersionTxt.Location = new System.Drawing.Point(66, 234);
            this.labelVersionTxt.Name = "labelVersionTxt";
            this.labelVersionTxt.Size = new System.Drawing.Size(40, 13);
            this.labelVersionTxt.TabIndex = 7;
            this.labelVersionTxt.Text = "1.0.0.0";
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new System.Drawing.Point(18, 234);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(42, 13);
            this.labelVersion.TabIndex = 6;
            this.labelVersion.Text = "Version";
            //
            // buttonBrowseOrDisplay
            //
            this.buttonBrowseOrDisplay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowseOrDisplay.Location = new System.Drawing.Point(596, 33);
            this.buttonBrowseOrDisplay.Name = "buttonBrowseOrDisplay";
            this.buttonBrowseOrDisplay.Size = new System.Drawing.Size(27, 23);
            this.buttonBrowseOrDisplay.TabIndex = 5;
            this.buttonBrowseOrDisplay.Text = "...";
            this.buttonBrowseOrDisplay.UseVisualStyleBackColor = true;
            this.buttonBrowseOrDisplay.Visible = false;
            this.buttonBrowseOrDisplay.Click += new System.EventHandler(this.buttonBrowseOrDisplay_Click);
            //
            // groupBox1
            //
            this.groupBox1.Controls.Add(this.radioButtonM3ModeBehavior);
            this.groupBox1.Controls.Add(this.radioButtonSapModeBehavior);
            this.groupBox1.Controls.Add(this.radioButtonSQL2005Behavior);
            this.groupBox1.Controls.Add(this.radioButtonDefaultBehavior);
            this.groupBox1.Location = new System.Drawing.Point(21, 73);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(459, 135);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Behavior";
            //
            // radioButtonM3ModeBehavior
            //
            this.radioButtonM3ModeBehavior.AutoSize = true;
            this.radioButtonM3ModeBehavior.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic | System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioButtonM3ModeBehavior.Location = new System.Drawing.Point(27, 104);
            this.radioButtonM3ModeBehavior.Name = "radioButtonM3ModeBehavior";
            this.radioButtonM3ModeBehavior.Size = new System.Drawing.Size(86, 17);
            this.radioButtonM3ModeBehavior.TabIndex = 3;
            this.radioButtonM3ModeBehavior.TabStop = true;
            this.radioButtonM3ModeBehavior.Text = "M3 (Alpha)";
            this.radioButtonM3ModeBehavior.UseVisualStyleBackColor = true;
            this.radioButtonM3ModeBehavior.CheckedChanged += new System.EventHandler(this.BehaviorChanged);
            //
            // radioButtonSapModeBehavior
            //
            this.radioButtonSapModeBehavior.AutoSize = true;
            this.radioButtonSapModeBehavior.Location = new System.Drawing.Point(27, 81);
            this.radioButtonSapModeBehavior.Name = "radioButtonSapModeBehavior";
            this.radioButtonSapModeBehavior.Size = new System.Drawing.Size(46, 17);
            this.radioButtonSapModeBehavior.TabIndex = 2;
            this.radioButtonSapModeBehavior.TabStop = true;
            this.radioButtonSapModeBehavior.Text = "SAP";
            this.radioButtonSapModeBehavior.UseVisualStyleBackColor = true;
            this.radioButtonSapModeBehavior.CheckedChanged += new System.EventHandler(this.BehaviorChanged);
            //
            // radioButtonSQL2005Behavior
            //
            this.radioButtonSQL2005Behavior.AutoSize = true;
            this.radioButtonSQL2005Behavior.Location = new System.Drawing.Point(27, 58);
            this.radioButtonSQL2005Behavior.Name = "radioButtonSQL2005Behavior";
            this.radioButtonSQL2005Behavior.Size = new System.Drawing.Size(107, 17);
            this.radioButtonSQL2005Behavior.TabIndex = 1;
            this.radioButtonSQL2005Behavior.TabStop = true;
            this.radioButtonSQL2005Behavior.Text = "SQL Server 2005";
            this.radioButtonSQL2005Behavior.UseVisualStyleBackColor = true;
            this.radioButtonSQL2005Behavior.CheckedChanged += new System.EventHandler(this.BehaviorChanged);
            //
            // radioButtonDefaultBehavior
            //
            this.radioButtonDefaultBehavior.AutoSize = true;
            this.radioButtonDefaultBehavior.Location = new System.Drawing.Point(27, 35);
            this.radioButtonDefaultBehavior.Name = "radioButtonDefaultBehavior";
            this.radioButtonDefaultBehavior.Size = new System.Drawing.Size(59, 17);
            this.radioButtonDefaultBehavior.TabIndex = 0;
            this.radioButtonDefaultBehavior.TabStop = true;
            this.radioButtonDefaultBehavior.Text = "Default";
            this.radioButtonDefaultBehavior.UseVisualStyleBackColor = true;
            this.radioButtonDefaultBehavior.CheckedChanged += new System.EventHandler(this.BehaviorChanged);
            //
            // pictureBox2
            //
            this.pictureBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox2.Image = global::ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Properties.Resources.Image1;
            this.pictureBox2.Location = new System.Drawing.Point(655, 34);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(50, 50);
            this.pictureBox2.TabIndex = 3;
            this.pictureBox2.TabStop = false;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(18, 18);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(29, 13);
            label1.TabIndex = 1;
            label1.Text = "URL";
            // 
            // textBoxURL
            // 
            this.textBoxURL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxURL.Location = new System.Drawing.Point(18, 34);
            this.textBoxURL.Name = "textBoxURL";
            this.textBoxURL.Size = new System.Drawing.Size(605, 20);
            this.textBoxURL.TabIndex = 0;
            this.textBoxURL.TextChanged += new System.EventHandler(this.textBoxURL_TextChanged);
            this.textBoxURL.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxURL_Validating);
            //
            // tabPageAuthentication
            //
            tabPageAuthentication.BackColor = System.Drawing.Color.Transparent;
            tabPageAuthentication.Controls.Add(this.pictureBox1);
            tabPageAuthentication.Controls.Add(tabControl2);
            tabPageAuthentication.Controls.Add(label2);
            tabPageAuthentication.Controls.Add(this.comboBoxAuthenticationMode);
            tabPageAuthentication.Location = new System.Drawing.Point(4, 22);
            tabPageAuthentication.Name = "tabPageAuthentication";
            tabPageAuthentication.Padding = new System.Windows.Forms.Padding(3);
            tabPageAuthentication.Size = new System.Drawing.Size(717, 271);
            tabPageAuthentication.TabIndex = 1;
            tabPageAuthentication.Text = "Authentication";
            //
            // pictureBox1
            //
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.Image = global::ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Properties.Resources.Image1;
            this.pictureBox1.Location = new System.Drawing.Point(655, 34);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(50, 50);
            this.pictureBox1.TabIndex = 8;
            this.pictureBox1.TabStop = false;
            //
            // tabControl2
            //
            tabControl2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
							| System.Windows.Forms.AnchorStyles.Left)
							| System.Windows.Forms.AnchorStyles.Right)));
            tabControl2.Controls.Add(tabPageParametersAutoUpdate);
            tabControl2.Controls.Add(tabPageWindowsLogin);
            tabControl2.Location = new System.Drawing.Point(21, 78);
            tabControl2.Name = "tabControl2";
            tabControl2.SelectedIndex = 0;
            tabControl2.Size = new System.Drawing.Size(677, 172);
            tabControl2.TabIndex = 7;
            //
            // tabPageParametersAutoUpdate
            //
            tabPageParametersAutoUpdate.BackColor = System.Drawing.Color.Transparent;
            tabPageParametersAutoUpdate.Controls.Add(this.dataGridViewLoginParametersAutoUpdateInfo);
            tabPageParametersAutoUpdate.Location = new System.Drawing.Point(4, 22);
            tabPageParametersAutoUpdate.Name = "tabPageParametersAutoUpdate";
            tabPageParametersAutoUpdate.Padding = new System.Windows.Forms.Padding(3);
            tabPageParametersAutoUpdate.Size = new System.Drawing.Size(669, 146);
            tabPageParametersAutoUpdate.TabIndex = 0;
            tabPageParametersAutoUpdate.Text = "Parameters Auto Update";
            //
            // dataGridViewLoginParametersAutoUpdateInfo
            //
            this.dataGridViewLoginParametersAutoUpdateInfo.AllowUserToAddRows = false;
            this.dataGridViewLoginParametersAutoUpdateInfo.AllowUserToDeleteRows = false;
            this.dataGridViewLoginParametersAutoUpdateInfo.AutoGenerateColumns = false;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewLoginParametersAutoUpdateInfo.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridViewLoginParametersAutoUpdateInfo.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewLoginParametersAutoUpdateInfo.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2,
            this.dataGridViewTextBoxColumn3,
            this.dataGridViewTextBoxColumn4});
            this.dataGridViewLoginParametersAutoUpdateInfo.DataSource = this.loginParameterAutoUpdateInfoBindingSource;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewLoginParametersAutoUpdateInfo.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridViewLoginParametersAutoUpdateInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewLoginParametersAutoUpdateInfo.Location = new System.Drawing.Point(3, 3);
            this.dataGridViewLoginParametersAutoUpdateInfo.Name = "dataGridViewLoginParametersAutoUpdateInfo";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewLoginParametersAutoUpdateInfo.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridViewLoginParametersAutoUpdateInfo.RowHeadersVisible = false;
            this.dataGridViewLoginParametersAutoUpdateInfo.Size = new System.Drawing.Size(663, 140);
            this.dataGridViewLoginParametersAutoUpdateInfo.TabIndex = 0;
            this.dataGridViewLoginParametersAutoUpdateInfo.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewLoginParametersAutoUpdateInfo_CellValueChanged);
            this.dataGridViewLoginParametersAutoUpdateInfo.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridViewLoginParametersAutoUpdateInfo_DataError);
            //
            // dataGridViewTextBoxColumn1
            //
            this.dataGridViewTextBoxColumn1.DataPropertyName = "Parameter";
            this.dataGridViewTextBoxColumn1.HeaderText = "Parameter";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            //
            // dataGridViewTextBoxColumn2
            //
            this.dataGridViewTextBoxColumn2.DataPropertyName = "ParameterSearchMode";
            this.dataGridViewTextBoxColumn2.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
            this.dataGridViewTextBoxColumn2.HeaderText = "ParameterSearchMode";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewTextBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            //
            // dataGridViewTextBoxColumn3
            //
            this.dataGridViewTextBoxColumn3.DataPropertyName = "ParameterValueMode";
            this.dataGridViewTextBoxColumn3.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
            this.dataGridViewTextBoxColumn3.HeaderText = "ParameterValueMode";
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewTextBoxColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            //
            // dataGridViewTextBoxColumn4
            //
            this.dataGridViewTextBoxColumn4.DataPropertyName = "ParameterValue";
            this.dataGridViewTextBoxColumn4.HeaderText = "ParameterValue";
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            //
            // loginParameterAutoUpdateInfoBindingSource
            //
            this.loginParameterAutoUpdateInfoBindingSource.DataSource = typeof(ZalviRo.Web.Services.Client.Data.Ddi.IDdi.LoginParameterAutoUpdateInfo);
            //
            // tabPageWindowsLogin
            // 
            tabPageWindowsLogin.BackColor = System.Drawing.Color.Transparent;
            tabPageWindowsLogin.Controls.Add(this.textBoxDomain);
            tabPageWindowsLogin.Controls.Add(label3);
            tabPageWindowsLogin.Controls.Add(label4);
            tabPageWindowsLogin.Controls.Add(this.textBoxPassword);
            tabPageWindowsLogin.Controls.Add(label5);
            tabPageWindowsLogin.Controls.Add(this.textBoxUserID);
            tabPageWindowsLogin.Location = new System.Drawing.Point(4, 22);
            tabPageWindowsLogin.Name = "tabPageWindowsLogin";
            tabPageWindowsLogin.Padding = new System.Windows.Forms.Padding(3);
            tabPageWindowsLogin.Size = new System.Drawing.Size(669, 146);
            tabPageWindowsLogin.TabIndex = 1;
            tabPageWindowsLogin.Text = "Windows Login";
            // 
            // textBoxDomain
            // 
            this.textBoxDomain.Location = new System.Drawing.Point(130, 87);
            this.textBoxDomain.Name = "textBoxDomain";
            this.textBoxDomain.Size = new System.Drawing.Size(232, 20);
            this.textBoxDomain.TabIndex = 5;
            this.textBoxDomain.TextChanged += new System.EventHandler(this.textBoxDomain_TextChanged);
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(71, 41);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(43, 13);
            label3.TabIndex = 0;
            label3.Text = "User ID";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(71, 67);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(53, 13);
            label4.TabIndex = 1;
            label4.Text = "Password";
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Location = new System.Drawing.Point(130, 61);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.PasswordChar = '*';
            this.textBoxPassword.Size = new System.Drawing.Size(232, 20);
            this.textBoxPassword.TabIndex = 4;
            this.textBoxPassword.TextChanged += new System.EventHandler(this.textBoxPassword_TextChanged);
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(71, 90);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(43, 13);
            label5.TabIndex = 2;
            label5.Text = "Domain";
            // 
            // textBoxUserID
            // 
            this.textBoxUserID.Location = new System.Drawing.Point(130, 34);
            this.textBoxUserID.Name = "textBoxUserID";
            this.textBoxUserID.Size = new System.Drawing.Size(232, 20);
            this.textBoxUserID.TabIndex = 3;
            this.textBoxUserID.TextChanged += new System.EventHandler(this.textBoxUserID_TextChanged);
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(18, 18);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(104, 13);
            label2.TabIndex = 5;
            label2.Text = "Authentication mode";
            // 
            // comboBoxAuthenticationMode
            // 
            this.comboBoxAuthenticationMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAuthenticationMode.FormattingEnabled = true;
            this.comboBoxAuthenticationMode.Items.AddRange(new object[] {
            "None",
            "Windows",
            "Windows Login",
            "Amazon",
            "Obsalia",
            "Login",
            "M3",
            "WSSE / UsernameToken / PasswordText"});
            this.comboBoxAuthenticationMode.Location = new System.Drawing.Point(18, 39);
            this.comboBoxAuthenticationMode.Name = "comboBoxAuthenticationMode";
            this.comboBoxAuthenticationMode.Size = new System.Drawing.Size(238, 21);
            this.comboBoxAuthenticationMode.TabIndex = 4;
            this.comboBoxAuthenticationMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxAuthenticationMode_SelectedIndexChanged);
            // 
            // tabPageCaching
            // 
            tabPageCaching.BackColor = System.Drawing.Color.Transparent;
            tabPageCaching.Controls.Add(this.dataGridViewCachePolicies);
            tabPageCaching.Controls.Add(this.pictureBox3);
            tabPageCaching.Location = new System.Drawing.Point(4, 22);
            tabPageCaching.Name = "tabPageCaching";
            tabPageCaching.Padding = new System.Windows.Forms.Padding(3);
            tabPageCaching.Size = new System.Drawing.Size(717, 271);
            tabPageCaching.TabIndex = 2;
            tabPageCaching.Text = "Caching";
            // 
            // dataGridViewCachePolicies
            // 
            this.dataGridViewCachePolicies.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
							| System.Windows.Forms.AnchorStyles.Left)
							| System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewCachePolicies.AutoGenerateColumns = false;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewCachePolicies.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.dataGridViewCachePolicies.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewCachePolicies.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn7,
            this.dataGridViewTextBoxColumn11,
            this.dataGridViewTextBoxColumn8,
            this.dataGridViewTextBoxColumn10,
            this.dataGridViewTextBoxColumn9,
            this.dataGridViewTextBoxColumn12});
            this.dataGridViewCachePolicies.DataSource = this.appliesToPlusOneMethodCachingPolicyBindingSource1;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle5.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle5.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewCachePolicies.DefaultCellStyle = dataGridViewCellStyle5;
            this.dataGridViewCachePolicies.Location = new System.Drawing.Point(20, 34);
            this.dataGridViewCachePolicies.Name = "dataGridViewCachePolicies";
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle6.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle6.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle6.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle6.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewCachePolicies.RowHeadersDefaultCellStyle = dataGridViewCellStyle6;
            this.dataGridViewCachePolicies.Size = new System.Drawing.Size(604, 215);
            this.dataGridViewCachePolicies.TabIndex = 1;
            this.dataGridViewCachePolicies.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridViewCachePolicies_CellBeginEdit);
            this.dataGridViewCachePolicies.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dataGridViewCachePolicies_RowsRemoved);
            this.dataGridViewCachePolicies.RowValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewCachePolicies_RowValidated);
            this.dataGridViewCachePolicies.RowValidating += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridViewCachePolicies_RowValidating);
            this.dataGridViewCachePolicies.UserDeletedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.dataGridViewCachePolicies_UserDeletedRow);
            this.dataGridViewCachePolicies.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.dataGridViewCachePolicies_UserDeletingRow);
            // 
            // dataGridViewTextBoxColumn7
            // 
            this.dataGridViewTextBoxColumn7.DataPropertyName = "AppliesTo";
            this.dataGridViewTextBoxColumn7.HeaderText = "AppliesTo";
            this.dataGridViewTextBoxColumn7.Name = "dataGridViewTextBoxColumn7";
            // 
            // dataGridViewTextBoxColumn11
            // 
            this.dataGridViewTextBoxColumn11.DataPropertyName = "Mode";
            this.dataGridViewTextBoxColumn11.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
            this.dataGridViewTextBoxColumn11.HeaderText = "Mode";
            this.dataGridViewTextBoxColumn11.Name = "dataGridViewTextBoxColumn11";
            this.dataGridViewTextBoxColumn11.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewTextBoxColumn11.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // dataGridViewTextBoxColumn8
            // 
            this.dataGridViewTextBoxColumn8.DataPropertyName = "ExpirationParameters";
            this.dataGridViewTextBoxColumn8.HeaderText = "ExpirationParameters";
            this.dataGridViewTextBoxColumn8.Name = "dataGridViewTextBoxColumn8";
            // 
            // dataGridViewTextBoxColumn10
            // 
            this.dataGridViewTextBoxColumn10.DataPropertyName = "MaximumElementsInCacheBeforeScavenging";
            this.dataGridViewTextBoxColumn10.HeaderText = "MaximumElementsInCacheBeforeScavenging";
            this.dataGridViewTextBoxColumn10.Name = "dataGridViewTextBoxColumn10";
            // 
            // dataGridViewTextBoxColumn9
            // 
            this.dataGridViewTextBoxColumn9.DataPropertyName = "ExpirationPollFrequencyInSeconds";
            this.dataGridViewTextBoxColumn9.HeaderText = "ExpirationPollFrequencyInSeconds";
            this.dataGridViewTextBoxColumn9.Name = "dataGridViewTextBoxColumn9";
            // 
            // dataGridViewTextBoxColumn12
            // 
            this.dataGridViewTextBoxColumn12.DataPropertyName = "NumberToRemoveWhenScavenging";
            this.dataGridViewTextBoxColumn12.HeaderText = "NumberToRemoveWhenScavenging";
            this.dataGridViewTextBoxColumn12.Name = "dataGridViewTextBoxColumn12";
            // 
            // appliesToPlusOneMethodCachingPolicyBindingSource1
            // 
            this.appliesToPlusOneMethodCachingPolicyBindingSource1.DataSource = typeof(ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Config.AppliesToPlusOneMethodCachingPolicy);
            // 
            // pictureBox3
            // 
            this.pictureBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox3.Image = global::ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Properties.Resources.Image1;
            this.pictureBox3.Location = new System.Drawing.Point(655, 34);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(50, 50);
            this.pictureBox3.TabIndex = 0;
            this.pictureBox3.TabStop = false;
            // 
            // tabPageAdvanced
            // 
            tabPageAdvanced.BackColor = System.Drawing.Color.Transparent;
            tabPageAdvanced.Controls.Add(this.buttonArraySizeByWebMethod);
            tabPageAdvanced.Controls.Add(this.textBoxSqlServerDDI);
            tabPageAdvanced.Controls.Add(this.label9);
            tabPageAdvanced.Controls.Add(this.textBoxDefaultArraySize);
            tabPageAdvanced.Controls.Add(this.label8);
            tabPageAdvanced.Controls.Add(this.textBoxTimeout);
            tabPageAdvanced.Controls.Add(this.label7);
            tabPageAdvanced.Controls.Add(this.pictureBox5);
            tabPageAdvanced.Location = new System.Drawing.Point(4, 22);
            tabPageAdvanced.Name = "tabPageAdvanced";
            tabPageAdvanced.Padding = new System.Windows.Forms.Padding(3);
            tabPageAdvanced.Size = new System.Drawing.Size(717, 271);
            tabPageAdvanced.TabIndex = 4;
            tabPageAdvanced.Text = "Advanced";
            // 
            // buttonArraySizeByWebMethod
            // 
            this.buttonArraySizeByWebMethod.Location = new System.Drawing.Point(360, 61);
            this.buttonArraySizeByWebMethod.Name = "buttonArraySizeByWebMethod";
            this.buttonArraySizeByWebMethod.Size = new System.Drawing.Size(195, 23);
            this.buttonArraySizeByWebMethod.TabIndex = 11;
            this.buttonArraySizeByWebMethod.Text = "By Web Method...";
            this.buttonArraySizeByWebMethod.UseVisualStyleBackColor = true;
            this.buttonArraySizeByWebMethod.Click += new System.EventHandler(this.buttonArraySizeByWebMethod_Click);
            // 
            // textBoxSqlServerDDI
            // 
            this.textBoxSqlServerDDI.Location = new System.Drawing.Point(254, 89);
            this.textBoxSqlServerDDI.Name = "textBoxSqlServerDDI";
            this.textBoxSqlServerDDI.Size = new System.Drawing.Size(301, 20);
            this.textBoxSqlServerDDI.TabIndex = 10;
            this.textBoxSqlServerDDI.TextChanged += new System.EventHandler(this.textBoxSqlServerDDI_TextChanged);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(27, 91);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(125, 13);
            this.label9.TabIndex = 9;
            this.label9.Text = "SQL Server Data Source";
            // 
            // textBoxDefaultArraySize
            // 
            this.textBoxDefaultArraySize.Location = new System.Drawing.Point(254, 62);
            this.textBoxDefaultArraySize.Name = "textBoxDefaultArraySize";
            this.textBoxDefaultArraySize.RegularExpression = ".*";
            this.textBoxDefaultArraySize.Size = new System.Drawing.Size(100, 20);
            this.textBoxDefaultArraySize.TabIndex = 8;
            this.textBoxDefaultArraySize.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxDefaultArraySize_Validating);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(27, 62);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(163, 13);
            this.label8.TabIndex = 7;
            this.label8.Text = "Default Array Size (in parameters)";
            // 
            // textBoxTimeout
            // 
            this.textBoxTimeout.Location = new System.Drawing.Point(254, 34);
            this.textBoxTimeout.Name = "textBoxTimeout";
            this.textBoxTimeout.RegularExpression = ".*";
            this.textBoxTimeout.Size = new System.Drawing.Size(100, 20);
            this.textBoxTimeout.TabIndex = 6;
            this.textBoxTimeout.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxTimeout_Validating);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(27, 34);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(210, 13);
            this.label7.TabIndex = 5;
            this.label7.Text = "Web Method Response Timeout (seconds)";
            // 
            // pictureBox5
            // 
            this.pictureBox5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox5.Image = global::ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Properties.Resources.Image1;
            this.pictureBox5.Location = new System.Drawing.Point(655, 34);
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.Size = new System.Drawing.Size(50, 50);
            this.pictureBox5.TabIndex = 4;
            this.pictureBox5.TabStop = false;
            // 
            // tabPageSAP
            // 
            tabPageSAP.BackColor = System.Drawing.Color.Transparent;
            tabPageSAP.Controls.Add(this.buttonClearDescriptionsCache);
            tabPageSAP.Controls.Add(this.label10);
            tabPageSAP.Controls.Add(this.dataGridViewBAPIListRO);
            tabPageSAP.Controls.Add(this.checkBoxSAPR3);
            tabPageSAP.Controls.Add(this.buttonBAPISelector);
            tabPageSAP.Controls.Add(this.regExTextBoxSAPClientID);
            tabPageSAP.Controls.Add(this.label6);
            tabPageSAP.Controls.Add(this.pictureBox4);
            tabPageSAP.Location = new System.Drawing.Point(4, 22);
            tabPageSAP.Name = "tabPageSAP";
            tabPageSAP.Padding = new System.Windows.Forms.Padding(3);
            tabPageSAP.Size = new System.Drawing.Size(717, 271);
            tabPageSAP.TabIndex = 3;
            tabPageSAP.Text = "SAP";
            // 
            // buttonClearDescriptionsCache
            // 
            this.buttonClearDescriptionsCache.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClearDescriptionsCache.Location = new System.Drawing.Point(552, 200);
            this.buttonClearDescriptionsCache.Name = "buttonClearDescriptionsCache";
            this.buttonClearDescriptionsCache.Size = new System.Drawing.Size(153, 23);
            this.buttonClearDescriptionsCache.TabIndex = 10;
            this.buttonClearDescriptionsCache.Text = "Clear Descriptions Cache";
            this.buttonClearDescriptionsCache.UseVisualStyleBackColor = true;
            this.buttonClearDescriptionsCache.Click += new System.EventHandler(this.buttonClearDescriptionsCache_Click);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(26, 87);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(100, 13);
            this.label10.TabIndex = 9;
            this.label10.Text = "BAPI list (from URL)";
            // 
            // dataGridViewBAPIListRO
            // 
            this.dataGridViewBAPIListRO.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
							| System.Windows.Forms.AnchorStyles.Left)
							| System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewBAPIListRO.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridViewBAPIListRO.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewBAPIListRO.Location = new System.Drawing.Point(26, 102);
            this.dataGridViewBAPIListRO.Name = "dataGridViewBAPIListRO";
            this.dataGridViewBAPIListRO.ReadOnly = true;
            this.dataGridViewBAPIListRO.Size = new System.Drawing.Size(517, 150);
            this.dataGridViewBAPIListRO.TabIndex = 8;
            // 
            // checkBoxSAPR3
            // 
            this.checkBoxSAPR3.AutoSize = true;
            this.checkBoxSAPR3.Location = new System.Drawing.Point(26, 53);
            this.checkBoxSAPR3.Name = "checkBoxSAPR3";
            this.checkBoxSAPR3.Size = new System.Drawing.Size(109, 17);
            this.checkBoxSAPR3.TabIndex = 7;
            this.checkBoxSAPR3.Text = "SAP R/3 Support";
            this.checkBoxSAPR3.UseVisualStyleBackColor = true;
            this.checkBoxSAPR3.CheckedChanged += new System.EventHandler(this.checkBoxSAPR3_CheckedChanged);
            // 
            // buttonBAPISelector
            // 
            this.buttonBAPISelector.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBAPISelector.Enabled = false;
            this.buttonBAPISelector.Location = new System.Drawing.Point(552, 229);
            this.buttonBAPISelector.Name = "buttonBAPISelector";
            this.buttonBAPISelector.Size = new System.Drawing.Size(153, 23);
            this.buttonBAPISelector.TabIndex = 6;
            this.buttonBAPISelector.Text = "BAPI Browser...";
            this.buttonBAPISelector.UseVisualStyleBackColor = true;
            this.buttonBAPISelector.Click += new System.EventHandler(this.buttonBAPISelector_Click);
            // 
            // regExTextBoxSAPClientID
            // 
            this.regExTextBoxSAPClientID.Location = new System.Drawing.Point(99, 27);
            this.regExTextBoxSAPClientID.Name = "regExTextBoxSAPClientID";
            this.regExTextBoxSAPClientID.RegularExpression = ".*";
            this.regExTextBoxSAPClientID.Size = new System.Drawing.Size(100, 20);
            this.regExTextBoxSAPClientID.TabIndex = 3;
            this.regExTextBoxSAPClientID.Validating += new System.ComponentModel.CancelEventHandler(this.regExTextBoxSAPClientID_Validating);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(23, 34);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(45, 13);
            this.label6.TabIndex = 2;
            this.label6.Text = "Client Id";
            // 
            // pictureBox4
            // 
            this.pictureBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox4.Image = global::ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Properties.Resources.Image1;
            this.pictureBox4.Location = new System.Drawing.Point(655, 34);
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.Size = new System.Drawing.Size(50, 50);
            this.pictureBox4.TabIndex = 1;
            this.pictureBox4.TabStop = false;
            // 
            // tabPageM3
            // 
            this.tabPageM3.BackColor = System.Drawing.Color.Transparent;
            this.tabPageM3.Controls.Add(label11);
            this.tabPageM3.Controls.Add(this.dataGridViewM3WebServicesListRO);
            this.tabPageM3.Controls.Add(this.buttonRetriveM3WebServices);
            this.tabPageM3.Controls.Add(this.pictureBox6);
            this.tabPageM3.Controls.Add(this.textBoxLastM3WSHtmlPage);
            this.tabPageM3.Controls.Add(this.labelLastM3WSHtmlPage);
            this.tabPageM3.Location = new System.Drawing.Point(4, 22);
            this.tabPageM3.Name = "tabPageM3";
            this.tabPageM3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageM3.Size = new System.Drawing.Size(717, 271);
            this.tabPageM3.TabIndex = 5;
            this.tabPageM3.Text = "M3 (Alpha)";
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Location = new System.Drawing.Point(27, 87);
            label11.Name = "label11";
            label11.Size = new System.Drawing.Size(93, 13);
            label11.TabIndex = 11;
            label11.Text = "Web Services List";
            // 
            // dataGridViewM3WebServicesListRO
            // 
            this.dataGridViewM3WebServicesListRO.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
							| System.Windows.Forms.AnchorStyles.Left)
							| System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewM3WebServicesListRO.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridViewM3WebServicesListRO.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewM3WebServicesListRO.Location = new System.Drawing.Point(26, 102);
            this.dataGridViewM3WebServicesListRO.Name = "dataGridViewM3WebServicesListRO";
            this.dataGridViewM3WebServicesListRO.ReadOnly = true;
            this.dataGridViewM3WebServicesListRO.Size = new System.Drawing.Size(517, 150);
            this.dataGridViewM3WebServicesListRO.TabIndex = 10;
            // 
            // buttonRetriveM3WebServices
            // 
            this.buttonRetriveM3WebServices.Location = new System.Drawing.Point(195, 58);
            this.buttonRetriveM3WebServices.Name = "buttonRetriveM3WebServices";
            this.buttonRetriveM3WebServices.Size = new System.Drawing.Size(202, 23);
            this.buttonRetriveM3WebServices.TabIndex = 3;
            this.buttonRetriveM3WebServices.Text = "Retrieve Web Services...";
            this.buttonRetriveM3WebServices.UseVisualStyleBackColor = true;
            this.buttonRetriveM3WebServices.Click += new System.EventHandler(this.buttonRetriveM3WebServices_Click);
            // 
            // pictureBox6
            // 
            this.pictureBox6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox6.Image = global::ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Properties.Resources.M3;
            this.pictureBox6.Location = new System.Drawing.Point(655, 34);
            this.pictureBox6.Name = "pictureBox6";
            this.pictureBox6.Size = new System.Drawing.Size(50, 50);
            this.pictureBox6.TabIndex = 2;
            this.pictureBox6.TabStop = false;
            // 
            // textBoxLastM3WSHtmlPage
            // 
            this.textBoxLastM3WSHtmlPage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxLastM3WSHtmlPage.Location = new System.Drawing.Point(195, 33);
            this.textBoxLastM3WSHtmlPage.Name = "textBoxLastM3WSHtmlPage";
            this.textBoxLastM3WSHtmlPage.Size = new System.Drawing.Size(405, 20);
            this.textBoxLastM3WSHtmlPage.TabIndex = 1;
            this.textBoxLastM3WSHtmlPage.Text = "http://m3host.example:21005/lws-ws/";
            this.textBoxLastM3WSHtmlPage.TextChanged += new System.EventHandler(this.textBoxLastM3WSHtmlPage_TextChanged);
            this.textBoxLastM3WSHtmlPage.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxLastM3WSHtmlPage_Validating);
            // 
            // labelLastM3WSHtmlPage
            // 
            this.labelLastM3WSHtmlPage.AutoSize = true;
            this.labelLastM3WSHtmlPage.Location = new System.Drawing.Point(23, 34);
            this.labelLastM3WSHtmlPage.Name = "labelLastM3WSHtmlPage";
            this.labelLastM3WSHtmlPage.Size = new System.Drawing.Size(144, 13);
            this.labelLastM3WSHtmlPage.TabIndex = 0;
            this.labelLastM3WSHtmlPage.Text = "Last Web Services List Page";
            // 
            // IDOK
            // 
            this.IDOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.IDOK.Location = new System.Drawing.Point(472, 313);
            this.IDOK.Name = "IDOK";
            this.IDOK.Size = new System.Drawing.Size(75, 23);
            this.IDOK.TabIndex = 1;
            this.IDOK.Text = "OK";
            this.IDOK.UseVisualStyleBackColor = true;
            this.IDOK.Click += new System.EventHandler(this.IDOK_Click);
            // 
            // IDCANCEL
            // 
            this.IDCANCEL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.IDCANCEL.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.IDCANCEL.Location = new System.Drawing.Point(553, 313);
            this.IDCANCEL.Name = "IDCANCEL";
            this.IDCANCEL.Size = new System.Drawing.Size(75, 23);
            this.IDCANCEL.TabIndex = 2;
            this.IDCANCEL.Text = "Cancel";
            this.IDCANCEL.UseVisualStyleBackColor = true;
            this.IDCANCEL.Click += new System.EventHandler(this.IDCANCEL_Click);
            // 
            // IDAPPLY
            // 
            this.IDAPPLY.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.IDAPPLY.Location = new System.Drawing.Point(634, 313);
            this.IDAPPLY.Name = "IDAPPLY";
            this.IDAPPLY.Size = new System.Drawing.Size(75, 23);
            this.IDAPPLY.TabIndex = 3;
            this.IDAPPLY.Text = "Apply";
            this.IDAPPLY.UseVisualStyleBackColor = true;
            this.IDAPPLY.Click += new System.EventHandler(this.IDAPPLY_Click);
            // 
            // dataGridViewTextBoxColumn5
            // 
            this.dataGridViewTextBoxColumn5.DataPropertyName = "ExpirationParameters";
            this.dataGridViewTextBoxColumn5.HeaderText = "Delay";
            this.dataGridViewTextBoxColumn5.Name = "dataGridViewTextBoxColumn5";
            this.dataGridViewTextBoxColumn5.Width = 50;
            // 
            // dataGridViewTextBoxColumn6
            // 
            this.dataGridViewTextBoxColumn6.DataPropertyName = "ExpirationParameters";
            this.dataGridViewTextBoxColumn6.HeaderText = "Delay";
            this.dataGridViewTextBoxColumn6.Name = "dataGridViewTextBoxColumn6";
            this.dataGridViewTextBoxColumn6.Width = 50;
            // 
            // View
            // 
            this.AcceptButton = this.IDOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.IDCANCEL;
            this.ClientSize = new System.Drawing.Size(725, 348);
            this.Controls.Add(this.IDAPPLY);
            this.Controls.Add(this.IDCANCEL);
            this.Controls.Add(this.IDOK);
            this.Controls.Add(tabControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "View";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Web Service Data Source Configuration";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.View_FormClosing);
            tabControl1.ResumeLayout(false);
            tabPageGeneral.ResumeLayout(false);
            tabPageGeneral.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            tabPageAuthentication.ResumeLayout(false);
            tabPageAuthentication.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            tabControl2.ResumeLayout(false);
            tabPageParametersAutoUpdate.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewLoginParametersAutoUpdateInfo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.loginParameterAutoUpdateInfoBindingSource)).EndInit();
            tabPageWindowsLogin.ResumeLayout(false);
            tabPageWindowsLogin.PerformLayout();
            tabPageCaching.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCachePolicies)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.appliesToPlusOneMethodCachingPolicyBindingSource1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            tabPageAdvanced.ResumeLayout(false);
            tabPageAdvanced.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
            tabPageSAP.ResumeLayout(false);
            tabPageSAP.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewBAPIListRO)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            this.tabPageM3.ResumeLayout(false);
            this.tabPageM3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewM3WebServicesListRO)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.appliesToPlusOneMethodCachingPolicyBindingSource)).EndInit();
            base.ResumeLayout(false);
        }
        
        #endregion
    }
}
