namespace ZalviRo.Sap.Client.Data.Ddi.IDdi.UI.Config
{
	partial class View
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(View));
			this.tabPageRFC = new System.Windows.Forms.TabControl();
			this.tabPageGeneral = new System.Windows.Forms.TabPage();
			this.button1 = new System.Windows.Forms.Button();
			this.panelGeneral = new System.Windows.Forms.Panel();
			this.comboBoxLanguage = new System.Windows.Forms.ComboBox();
			this.panelConfiguration = new System.Windows.Forms.Panel();
			this.textBoxSID = new System.Windows.Forms.TextBox();
			this.textBoxLogonGroup = new System.Windows.Forms.TextBox();
			this.labelSID = new System.Windows.Forms.Label();
			this.comboBoxSystemNumber = new System.Windows.Forms.ComboBox();
			this.textBoxHostOrIP = new System.Windows.Forms.TextBox();
			this.labelSystemNumber = new System.Windows.Forms.Label();
			this.labelHostOrIP = new System.Windows.Forms.Label();
			this.checkBoxUseLoadBalancing = new System.Windows.Forms.CheckBox();
			this.checkBoxUseSapGuiConfiguration = new System.Windows.Forms.CheckBox();
			this.textBoxSapClient = new System.Windows.Forms.TextBox();
			this.panelSAPGUIConfiguration = new System.Windows.Forms.Panel();
			this.buttonSelectSapLogonINI = new System.Windows.Forms.Button();
			this.buttonImportSAPGUIConfig = new System.Windows.Forms.Button();
			this.label5 = new System.Windows.Forms.Label();
			this.comboBoxSaplogonAlias = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.labelVersionTxt = new System.Windows.Forms.Label();
			this.labelVersion = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.tabPageCubes = new System.Windows.Forms.TabPage();
			this.checkBoxEnableFlatCatalog = new System.Windows.Forms.CheckBox();
			this.checkBoxCubeQueryColumnsCacheEnabled = new System.Windows.Forms.CheckBox();
			this.checkBoxCubeColumnsCacheEnabled = new System.Windows.Forms.CheckBox();
			this.checkBoxCubeQueryListCacheEnabled = new System.Windows.Forms.CheckBox();
			this.checkBoxCubeListCacheEnabled = new System.Windows.Forms.CheckBox();
			this.labelShowCubes = new System.Windows.Forms.Label();
			this.checkBoxShowCubes = new System.Windows.Forms.CheckBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.tabPageQueries = new System.Windows.Forms.TabPage();
			this.checkBoxPersistentQueryUserGroupList = new System.Windows.Forms.CheckBox();
			this.buttonQueryUserGroupListPersistentCache = new System.Windows.Forms.Button();
			this.checkBoxQueryColumnsCacheEnabled = new System.Windows.Forms.CheckBox();
			this.checkBoxQueryListCacheEnabled = new System.Windows.Forms.CheckBox();
			this.checkBoxQueryUserGroupListCacheEnabled = new System.Windows.Forms.CheckBox();
			this.labelSapQuery = new System.Windows.Forms.Label();
			this.checkBoxGlobalArea = new System.Windows.Forms.CheckBox();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.panelRFCCacheOptions = new System.Windows.Forms.Panel();
			this.checkBoxRFCListCacheEnabled = new System.Windows.Forms.CheckBox();
			this.checkBoxRFCColumnsCacheEnabled = new System.Windows.Forms.CheckBox();
			this.checkBoxRFCTableListCacheEnabled = new System.Windows.Forms.CheckBox();
			this.dataGridViewCurrentRFCs = new System.Windows.Forms.DataGridView();
			this.buttonClearDefinitionCache = new System.Windows.Forms.Button();
			this.buttonClearDescriptionCache = new System.Windows.Forms.Button();
			this.buttonRFCBrowser = new System.Windows.Forms.Button();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.tabPageMisc = new System.Windows.Forms.TabPage();
			this.buttonDisableAllMemoryCaches = new System.Windows.Forms.Button();
			this.buttonEnableAllMemoryCaches = new System.Windows.Forms.Button();
			this.comboBoxDataSources = new System.Windows.Forms.ComboBox();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.pictureBox5 = new System.Windows.Forms.PictureBox();
			this.IDOK = new System.Windows.Forms.Button();
			this.IDCANCEL = new System.Windows.Forms.Button();
			this.IDAPPLY = new System.Windows.Forms.Button();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this.tabPageRFC.SuspendLayout();
			this.tabPageGeneral.SuspendLayout();
			this.panelGeneral.SuspendLayout();
			this.panelConfiguration.SuspendLayout();
			this.panelSAPGUIConfiguration.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.tabPageCubes.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.tabPageQueries.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			this.tabPage1.SuspendLayout();
			this.panelRFCCacheOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewCurrentRFCs)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
			this.tabPageMisc.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.SuspendLayout();
			// 
			// tabPageRFC
			// 
			this.tabPageRFC.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tabPageRFC.Controls.Add(this.tabPageGeneral);
			this.tabPageRFC.Controls.Add(this.tabPageCubes);
			this.tabPageRFC.Controls.Add(this.tabPageQueries);
			this.tabPageRFC.Controls.Add(this.tabPage1);
			this.tabPageRFC.Controls.Add(this.tabPageMisc);
			this.tabPageRFC.Location = new System.Drawing.Point(3, 1);
			this.tabPageRFC.Name = "tabPageRFC";
			this.tabPageRFC.SelectedIndex = 0;
			this.tabPageRFC.Size = new System.Drawing.Size(565, 242);
			this.tabPageRFC.TabIndex = 0;
			// 
			// tabPageGeneral
			// 
			this.tabPageGeneral.BackColor = System.Drawing.Color.Transparent;
			this.tabPageGeneral.Controls.Add(this.button1);
			this.tabPageGeneral.Controls.Add(this.panelGeneral);
			this.tabPageGeneral.Controls.Add(this.labelVersionTxt);
			this.tabPageGeneral.Controls.Add(this.labelVersion);
			this.tabPageGeneral.Controls.Add(this.pictureBox1);
			this.tabPageGeneral.Location = new System.Drawing.Point(4, 22);
			this.tabPageGeneral.Name = "tabPageGeneral";
			this.tabPageGeneral.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
			this.tabPageGeneral.Size = new System.Drawing.Size(557, 216);
			this.tabPageGeneral.TabIndex = 0;
			this.tabPageGeneral.Text = "General";
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(497, 194);
			this.button1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(56, 19);
			this.button1.TabIndex = 4;
			this.button1.Text = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Visible = false;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// panelGeneral
			// 
			this.panelGeneral.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelGeneral.Controls.Add(this.comboBoxLanguage);
			this.panelGeneral.Controls.Add(this.panelConfiguration);
			this.panelGeneral.Controls.Add(this.checkBoxUseSapGuiConfiguration);
			this.panelGeneral.Controls.Add(this.textBoxSapClient);
			this.panelGeneral.Controls.Add(this.panelSAPGUIConfiguration);
			this.panelGeneral.Controls.Add(this.label4);
			this.panelGeneral.Controls.Add(this.label3);
			this.panelGeneral.Location = new System.Drawing.Point(3, 6);
			this.panelGeneral.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.panelGeneral.Name = "panelGeneral";
			this.panelGeneral.Size = new System.Drawing.Size(462, 167);
			this.panelGeneral.TabIndex = 3;
			// 
			// comboBoxLanguage
			// 
			this.comboBoxLanguage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxLanguage.FormattingEnabled = true;
			this.comboBoxLanguage.Location = new System.Drawing.Point(226, 115);
			this.comboBoxLanguage.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.comboBoxLanguage.Name = "comboBoxLanguage";
			this.comboBoxLanguage.Size = new System.Drawing.Size(149, 21);
			this.comboBoxLanguage.TabIndex = 9;
			this.comboBoxLanguage.Validated += new System.EventHandler(this.comboBoxLanguage_Validated);
			// 
			// panelConfiguration
			// 
			this.panelConfiguration.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelConfiguration.Controls.Add(this.textBoxSID);
			this.panelConfiguration.Controls.Add(this.textBoxLogonGroup);
			this.panelConfiguration.Controls.Add(this.labelSID);
			this.panelConfiguration.Controls.Add(this.comboBoxSystemNumber);
			this.panelConfiguration.Controls.Add(this.textBoxHostOrIP);
			this.panelConfiguration.Controls.Add(this.labelSystemNumber);
			this.panelConfiguration.Controls.Add(this.labelHostOrIP);
			this.panelConfiguration.Controls.Add(this.checkBoxUseLoadBalancing);
			this.panelConfiguration.Location = new System.Drawing.Point(14, 38);
			this.panelConfiguration.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.panelConfiguration.Name = "panelConfiguration";
			this.panelConfiguration.Size = new System.Drawing.Size(436, 72);
			this.panelConfiguration.TabIndex = 4;
			// 
			// textBoxSID
			// 
			this.textBoxSID.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxSID.Location = new System.Drawing.Point(374, 50);
			this.textBoxSID.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.textBoxSID.Name = "textBoxSID";
			this.textBoxSID.Size = new System.Drawing.Size(61, 20);
			this.textBoxSID.TabIndex = 23;
			this.textBoxSID.Visible = false;
			this.textBoxSID.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxSID_Validating);
			this.textBoxSID.Validated += new System.EventHandler(this.textBoxSID_Validated);
			// 
			// textBoxLogonGroup
			// 
			this.textBoxLogonGroup.Location = new System.Drawing.Point(215, 50);
			this.textBoxLogonGroup.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.textBoxLogonGroup.Name = "textBoxLogonGroup";
			this.textBoxLogonGroup.Size = new System.Drawing.Size(149, 20);
			this.textBoxLogonGroup.TabIndex = 22;
			this.textBoxLogonGroup.Visible = false;
			this.textBoxLogonGroup.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxLogonGroup_Validating);
			this.textBoxLogonGroup.Validated += new System.EventHandler(this.textBoxLogonGroup_Validated);
			// 
			// labelSID
			// 
			this.labelSID.AutoSize = true;
			this.labelSID.Location = new System.Drawing.Point(303, 51);
			this.labelSID.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelSID.Name = "labelSID";
			this.labelSID.Size = new System.Drawing.Size(25, 13);
			this.labelSID.TabIndex = 21;
			this.labelSID.Text = "SID";
			this.labelSID.Visible = false;
			// 
			// comboBoxSystemNumber
			// 
			this.comboBoxSystemNumber.FormattingEnabled = true;
			this.comboBoxSystemNumber.Location = new System.Drawing.Point(215, 49);
			this.comboBoxSystemNumber.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.comboBoxSystemNumber.Name = "comboBoxSystemNumber";
			this.comboBoxSystemNumber.Size = new System.Drawing.Size(50, 21);
			this.comboBoxSystemNumber.TabIndex = 11;
			this.comboBoxSystemNumber.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxSystemNumber_Validating);
			this.comboBoxSystemNumber.Validated += new System.EventHandler(this.comboBoxSystemNumber_Validated);
			// 
			// textBoxHostOrIP
			// 
			this.textBoxHostOrIP.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxHostOrIP.Location = new System.Drawing.Point(215, 31);
			this.textBoxHostOrIP.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.textBoxHostOrIP.Name = "textBoxHostOrIP";
			this.textBoxHostOrIP.Size = new System.Drawing.Size(219, 20);
			this.textBoxHostOrIP.TabIndex = 7;
			this.textBoxHostOrIP.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxHostOrIP_Validating);
			this.textBoxHostOrIP.Validated += new System.EventHandler(this.textBoxHostOrIP_Validated);
			// 
			// labelSystemNumber
			// 
			this.labelSystemNumber.AutoSize = true;
			this.labelSystemNumber.Location = new System.Drawing.Point(16, 54);
			this.labelSystemNumber.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelSystemNumber.Name = "labelSystemNumber";
			this.labelSystemNumber.Size = new System.Drawing.Size(81, 13);
			this.labelSystemNumber.TabIndex = 3;
			this.labelSystemNumber.Text = "System Number";
			// 
			// labelHostOrIP
			// 
			this.labelHostOrIP.AutoSize = true;
			this.labelHostOrIP.Location = new System.Drawing.Point(16, 32);
			this.labelHostOrIP.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelHostOrIP.Name = "labelHostOrIP";
			this.labelHostOrIP.Size = new System.Drawing.Size(194, 13);
			this.labelHostOrIP.TabIndex = 2;
			this.labelHostOrIP.Text = "Host Name or IP Address, Router String";
			// 
			// checkBoxUseLoadBalancing
			// 
			this.checkBoxUseLoadBalancing.AutoSize = true;
			this.checkBoxUseLoadBalancing.Location = new System.Drawing.Point(19, 9);
			this.checkBoxUseLoadBalancing.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.checkBoxUseLoadBalancing.Name = "checkBoxUseLoadBalancing";
			this.checkBoxUseLoadBalancing.Size = new System.Drawing.Size(122, 17);
			this.checkBoxUseLoadBalancing.TabIndex = 20;
			this.checkBoxUseLoadBalancing.Text = "Use Load Balancing";
			this.checkBoxUseLoadBalancing.UseVisualStyleBackColor = true;
			this.checkBoxUseLoadBalancing.CheckedChanged += new System.EventHandler(this.checkBoxUseLoadBalancing_CheckedChanged);
			// 
			// checkBoxUseSapGuiConfiguration
			// 
			this.checkBoxUseSapGuiConfiguration.AutoSize = true;
			this.checkBoxUseSapGuiConfiguration.Location = new System.Drawing.Point(14, 15);
			this.checkBoxUseSapGuiConfiguration.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.checkBoxUseSapGuiConfiguration.Name = "checkBoxUseSapGuiConfiguration";
			this.checkBoxUseSapGuiConfiguration.Size = new System.Drawing.Size(161, 17);
			this.checkBoxUseSapGuiConfiguration.TabIndex = 0;
			this.checkBoxUseSapGuiConfiguration.Text = "Use a SAPGUI configuration";
			this.checkBoxUseSapGuiConfiguration.UseVisualStyleBackColor = true;
			this.checkBoxUseSapGuiConfiguration.CheckedChanged += new System.EventHandler(this.checkBoxUseSapGuiConfiguration_CheckedChanged);
			this.checkBoxUseSapGuiConfiguration.Validating += new System.ComponentModel.CancelEventHandler(this.checkBoxUseSapGuiConfiguration_Validating);
			this.checkBoxUseSapGuiConfiguration.Validated += new System.EventHandler(this.checkBoxUseSapGuiConfiguration_Validated);
			// 
			// textBoxSapClient
			// 
			this.textBoxSapClient.Location = new System.Drawing.Point(226, 139);
			this.textBoxSapClient.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.textBoxSapClient.Name = "textBoxSapClient";
			this.textBoxSapClient.Size = new System.Drawing.Size(50, 20);
			this.textBoxSapClient.TabIndex = 12;
			this.textBoxSapClient.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxSapClient_Validating);
			this.textBoxSapClient.Validated += new System.EventHandler(this.textBoxSapClient_Validated);
			// 
			// panelSAPGUIConfiguration
			// 
			this.panelSAPGUIConfiguration.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelSAPGUIConfiguration.Controls.Add(this.buttonSelectSapLogonINI);
			this.panelSAPGUIConfiguration.Controls.Add(this.buttonImportSAPGUIConfig);
			this.panelSAPGUIConfiguration.Controls.Add(this.label5);
			this.panelSAPGUIConfiguration.Controls.Add(this.comboBoxSaplogonAlias);
			this.panelSAPGUIConfiguration.Location = new System.Drawing.Point(14, 37);
			this.panelSAPGUIConfiguration.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.panelSAPGUIConfiguration.Name = "panelSAPGUIConfiguration";
			this.panelSAPGUIConfiguration.Size = new System.Drawing.Size(470, 59);
			this.panelSAPGUIConfiguration.TabIndex = 50;
			this.panelSAPGUIConfiguration.Visible = false;
			// 
			// buttonSelectSapLogonINI
			// 
			this.buttonSelectSapLogonINI.Location = new System.Drawing.Point(178, 33);
			this.buttonSelectSapLogonINI.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.buttonSelectSapLogonINI.Name = "buttonSelectSapLogonINI";
			this.buttonSelectSapLogonINI.Size = new System.Drawing.Size(194, 19);
			this.buttonSelectSapLogonINI.TabIndex = 53;
			this.buttonSelectSapLogonINI.Text = "Select saplogon.ini File...";
			this.buttonSelectSapLogonINI.UseVisualStyleBackColor = true;
			this.buttonSelectSapLogonINI.Click += new System.EventHandler(this.buttonSelectSapLogonINI_Click);
			// 
			// buttonImportSAPGUIConfig
			// 
			this.buttonImportSAPGUIConfig.Location = new System.Drawing.Point(389, 33);
			this.buttonImportSAPGUIConfig.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.buttonImportSAPGUIConfig.Name = "buttonImportSAPGUIConfig";
			this.buttonImportSAPGUIConfig.Size = new System.Drawing.Size(46, 19);
			this.buttonImportSAPGUIConfig.TabIndex = 52;
			this.buttonImportSAPGUIConfig.Text = "Import";
			this.buttonImportSAPGUIConfig.UseVisualStyleBackColor = true;
			this.buttonImportSAPGUIConfig.Click += new System.EventHandler(this.buttonImportSAPGUIConfig_Click);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(16, 11);
			this.label5.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(113, 13);
			this.label5.TabIndex = 1;
			this.label5.Text = "Sap GUI Configuration";
			// 
			// comboBoxSaplogonAlias
			// 
			this.comboBoxSaplogonAlias.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxSaplogonAlias.FormattingEnabled = true;
			this.comboBoxSaplogonAlias.Location = new System.Drawing.Point(178, 9);
			this.comboBoxSaplogonAlias.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.comboBoxSaplogonAlias.Name = "comboBoxSaplogonAlias";
			this.comboBoxSaplogonAlias.Size = new System.Drawing.Size(257, 21);
			this.comboBoxSaplogonAlias.TabIndex = 51;
			this.comboBoxSaplogonAlias.SelectedIndexChanged += new System.EventHandler(this.comboBoxSaplogonAlias_SelectedIndexChanged);
			this.comboBoxSaplogonAlias.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxSaplogonAlias_Validating);
			this.comboBoxSaplogonAlias.Validated += new System.EventHandler(this.comboBoxSaplogonAlias_Validated);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(30, 115);
			this.label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(55, 13);
			this.label4.TabIndex = 5;
			this.label4.Text = "Language";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(30, 139);
			this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(57, 13);
			this.label3.TabIndex = 4;
			this.label3.Text = "SAP Client";
			// 
			// labelVersionTxt
			// 
			this.labelVersionTxt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.labelVersionTxt.AutoSize = true;
			this.labelVersionTxt.Location = new System.Drawing.Point(54, 194);
			this.labelVersionTxt.Name = "labelVersionTxt";
			this.labelVersionTxt.Size = new System.Drawing.Size(40, 13);
			this.labelVersionTxt.TabIndex = 200;
			this.labelVersionTxt.Text = "1.0.0.0";
			// 
			// labelVersion
			// 
			this.labelVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.labelVersion.AutoSize = true;
			this.labelVersion.Location = new System.Drawing.Point(6, 194);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Size = new System.Drawing.Size(42, 13);
			this.labelVersion.TabIndex = 1;
			this.labelVersion.Text = "Version";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.InitialImage = null;
			this.pictureBox1.Location = new System.Drawing.Point(497, 21);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(40, 42);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// tabPageCubes
			// 
			this.tabPageCubes.BackColor = System.Drawing.SystemColors.Control;
			this.tabPageCubes.Controls.Add(this.checkBoxEnableFlatCatalog);
			this.tabPageCubes.Controls.Add(this.checkBoxCubeQueryColumnsCacheEnabled);
			this.tabPageCubes.Controls.Add(this.checkBoxCubeColumnsCacheEnabled);
			this.tabPageCubes.Controls.Add(this.checkBoxCubeQueryListCacheEnabled);
			this.tabPageCubes.Controls.Add(this.checkBoxCubeListCacheEnabled);
			this.tabPageCubes.Controls.Add(this.labelShowCubes);
			this.tabPageCubes.Controls.Add(this.checkBoxShowCubes);
			this.tabPageCubes.Controls.Add(this.pictureBox2);
			this.tabPageCubes.Location = new System.Drawing.Point(4, 22);
			this.tabPageCubes.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.tabPageCubes.Name = "tabPageCubes";
			this.tabPageCubes.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.tabPageCubes.Size = new System.Drawing.Size(557, 216);
			this.tabPageCubes.TabIndex = 1;
			this.tabPageCubes.Text = "Cubes";
			// 
			// checkBoxEnableFlatCatalog
			// 
			this.checkBoxEnableFlatCatalog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.checkBoxEnableFlatCatalog.AutoSize = true;
			this.checkBoxEnableFlatCatalog.Location = new System.Drawing.Point(14, 104);
			this.checkBoxEnableFlatCatalog.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.checkBoxEnableFlatCatalog.Name = "checkBoxEnableFlatCatalog";
			this.checkBoxEnableFlatCatalog.Size = new System.Drawing.Size(196, 17);
			this.checkBoxEnableFlatCatalog.TabIndex = 8;
			this.checkBoxEnableFlatCatalog.Text = "Flat Cube Listing (no Info Area level)";
			this.checkBoxEnableFlatCatalog.UseVisualStyleBackColor = true;
			this.checkBoxEnableFlatCatalog.CheckedChanged += new System.EventHandler(this.checkBoxEnableFlatCatalog_CheckedChanged);
			// 
			// checkBoxCubeQueryColumnsCacheEnabled
			// 
			this.checkBoxCubeQueryColumnsCacheEnabled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.checkBoxCubeQueryColumnsCacheEnabled.AutoSize = true;
			this.checkBoxCubeQueryColumnsCacheEnabled.Location = new System.Drawing.Point(14, 192);
			this.checkBoxCubeQueryColumnsCacheEnabled.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.checkBoxCubeQueryColumnsCacheEnabled.Name = "checkBoxCubeQueryColumnsCacheEnabled";
			this.checkBoxCubeQueryColumnsCacheEnabled.Size = new System.Drawing.Size(200, 17);
			this.checkBoxCubeQueryColumnsCacheEnabled.TabIndex = 7;
			this.checkBoxCubeQueryColumnsCacheEnabled.Text = "Enable Cubes Query Columns Cache";
			this.checkBoxCubeQueryColumnsCacheEnabled.UseVisualStyleBackColor = true;
			this.checkBoxCubeQueryColumnsCacheEnabled.CheckedChanged += new System.EventHandler(this.checkBoxCacheEnabled_CheckedChanged);
			// 
			// checkBoxCubeColumnsCacheEnabled
			// 
			this.checkBoxCubeColumnsCacheEnabled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.checkBoxCubeColumnsCacheEnabled.AutoSize = true;
			this.checkBoxCubeColumnsCacheEnabled.Location = new System.Drawing.Point(14, 172);
			this.checkBoxCubeColumnsCacheEnabled.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.checkBoxCubeColumnsCacheEnabled.Name = "checkBoxCubeColumnsCacheEnabled";
			this.checkBoxCubeColumnsCacheEnabled.Size = new System.Drawing.Size(169, 17);
			this.checkBoxCubeColumnsCacheEnabled.TabIndex = 6;
			this.checkBoxCubeColumnsCacheEnabled.Text = "Enable Cubes Columns Cache";
			this.checkBoxCubeColumnsCacheEnabled.UseVisualStyleBackColor = true;
			this.checkBoxCubeColumnsCacheEnabled.CheckedChanged += new System.EventHandler(this.checkBoxCacheEnabled_CheckedChanged);
			// 
			// checkBoxCubeQueryListCacheEnabled
			// 
			this.checkBoxCubeQueryListCacheEnabled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.checkBoxCubeQueryListCacheEnabled.AutoSize = true;
			this.checkBoxCubeQueryListCacheEnabled.Location = new System.Drawing.Point(14, 150);
			this.checkBoxCubeQueryListCacheEnabled.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.checkBoxCubeQueryListCacheEnabled.Name = "checkBoxCubeQueryListCacheEnabled";
			this.checkBoxCubeQueryListCacheEnabled.Size = new System.Drawing.Size(176, 17);
			this.checkBoxCubeQueryListCacheEnabled.TabIndex = 5;
			this.checkBoxCubeQueryListCacheEnabled.Text = "Enable Cubes Query List Cache";
			this.checkBoxCubeQueryListCacheEnabled.UseVisualStyleBackColor = true;
			this.checkBoxCubeQueryListCacheEnabled.CheckedChanged += new System.EventHandler(this.checkBoxCacheEnabled_CheckedChanged);
			// 
			// checkBoxCubeListCacheEnabled
			// 
			this.checkBoxCubeListCacheEnabled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.checkBoxCubeListCacheEnabled.AutoSize = true;
			this.checkBoxCubeListCacheEnabled.Location = new System.Drawing.Point(14, 128);
			this.checkBoxCubeListCacheEnabled.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.checkBoxCubeListCacheEnabled.Name = "checkBoxCubeListCacheEnabled";
			this.checkBoxCubeListCacheEnabled.Size = new System.Drawing.Size(145, 17);
			this.checkBoxCubeListCacheEnabled.TabIndex = 4;
			this.checkBoxCubeListCacheEnabled.Text = "Enable Cubes List Cache";
			this.checkBoxCubeListCacheEnabled.UseVisualStyleBackColor = true;
			this.checkBoxCubeListCacheEnabled.CheckedChanged += new System.EventHandler(this.checkBoxCacheEnabled_CheckedChanged);
			// 
			// labelShowCubes
			// 
			this.labelShowCubes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.labelShowCubes.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelShowCubes.Location = new System.Drawing.Point(28, 44);
			this.labelShowCubes.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelShowCubes.Name = "labelShowCubes";
			this.labelShowCubes.Size = new System.Drawing.Size(446, 58);
			this.labelShowCubes.TabIndex = 3;
			this.labelShowCubes.Text = "The SAP Open Hub license may be required to access SAP Cubes according to the scenario. Please contact your SAP account manager if needed.";
			// 
			// checkBoxShowCubes
			// 
			this.checkBoxShowCubes.AutoSize = true;
			this.checkBoxShowCubes.Location = new System.Drawing.Point(14, 21);
			this.checkBoxShowCubes.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.checkBoxShowCubes.Name = "checkBoxShowCubes";
			this.checkBoxShowCubes.Size = new System.Drawing.Size(212, 17);
			this.checkBoxShowCubes.TabIndex = 2;
			this.checkBoxShowCubes.Text = "Enable Cubes and BEx Queries support";
			this.checkBoxShowCubes.UseVisualStyleBackColor = true;
			this.checkBoxShowCubes.CheckedChanged += new System.EventHandler(this.checkBoxShowCubes_CheckedChanged);
			// 
			// pictureBox2
			// 
			this.pictureBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.InitialImage = null;
			this.pictureBox2.Location = new System.Drawing.Point(497, 21);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(40, 42);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox2.TabIndex = 1;
			this.pictureBox2.TabStop = false;
			// 
			// tabPageQueries
			// 
			this.tabPageQueries.BackColor = System.Drawing.SystemColors.Control;
			this.tabPageQueries.Controls.Add(this.checkBoxPersistentQueryUserGroupList);
			this.tabPageQueries.Controls.Add(this.buttonQueryUserGroupListPersistentCache);
			this.tabPageQueries.Controls.Add(this.checkBoxQueryColumnsCacheEnabled);
			this.tabPageQueries.Controls.Add(this.checkBoxQueryListCacheEnabled);
			this.tabPageQueries.Controls.Add(this.checkBoxQueryUserGroupListCacheEnabled);
			this.tabPageQueries.Controls.Add(this.labelSapQuery);
			this.tabPageQueries.Controls.Add(this.checkBoxGlobalArea);
			this.tabPageQueries.Controls.Add(this.pictureBox3);
			this.tabPageQueries.Location = new System.Drawing.Point(4, 22);
			this.tabPageQueries.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.tabPageQueries.Name = "tabPageQueries";
			this.tabPageQueries.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.tabPageQueries.Size = new System.Drawing.Size(557, 216);
			this.tabPageQueries.TabIndex = 2;
			this.tabPageQueries.Text = "Queries";
			// 
			// checkBoxPersistentQueryUserGroupList
			// 
			this.checkBoxPersistentQueryUserGroupList.AutoSize = true;
			this.checkBoxPersistentQueryUserGroupList.Location = new System.Drawing.Point(238, 147);
			this.checkBoxPersistentQueryUserGroupList.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.checkBoxPersistentQueryUserGroupList.Name = "checkBoxPersistentQueryUserGroupList";
			this.checkBoxPersistentQueryUserGroupList.Size = new System.Drawing.Size(72, 17);
			this.checkBoxPersistentQueryUserGroupList.TabIndex = 11;
			this.checkBoxPersistentQueryUserGroupList.Text = "Persistent";
			this.checkBoxPersistentQueryUserGroupList.UseVisualStyleBackColor = true;
			this.checkBoxPersistentQueryUserGroupList.CheckedChanged += new System.EventHandler(this.checkBoxPersistentQueryUserGroupList_CheckedChanged);
			// 
			// buttonQueryUserGroupListPersistentCache
			// 
			this.buttonQueryUserGroupListPersistentCache.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonQueryUserGroupListPersistentCache.Location = new System.Drawing.Point(321, 147);
			this.buttonQueryUserGroupListPersistentCache.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.buttonQueryUserGroupListPersistentCache.Name = "buttonQueryUserGroupListPersistentCache";
			this.buttonQueryUserGroupListPersistentCache.Size = new System.Drawing.Size(62, 19);
			this.buttonQueryUserGroupListPersistentCache.TabIndex = 10;
			this.buttonQueryUserGroupListPersistentCache.Text = "Update...";
			this.buttonQueryUserGroupListPersistentCache.UseVisualStyleBackColor = true;
			this.buttonQueryUserGroupListPersistentCache.Click += new System.EventHandler(this.buttonQueryUserGroupListPersistentCache_Click);
			// 
			// checkBoxQueryColumnsCacheEnabled
			// 
			this.checkBoxQueryColumnsCacheEnabled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.checkBoxQueryColumnsCacheEnabled.AutoSize = true;
			this.checkBoxQueryColumnsCacheEnabled.Location = new System.Drawing.Point(14, 191);
			this.checkBoxQueryColumnsCacheEnabled.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.checkBoxQueryColumnsCacheEnabled.Name = "checkBoxQueryColumnsCacheEnabled";
			this.checkBoxQueryColumnsCacheEnabled.Size = new System.Drawing.Size(167, 17);
			this.checkBoxQueryColumnsCacheEnabled.TabIndex = 9;
			this.checkBoxQueryColumnsCacheEnabled.Text = "Enable Query Columns Cache";
			this.checkBoxQueryColumnsCacheEnabled.UseVisualStyleBackColor = true;
			this.checkBoxQueryColumnsCacheEnabled.CheckedChanged += new System.EventHandler(this.checkBoxCacheEnabled_CheckedChanged);
			// 
			// checkBoxQueryListCacheEnabled
			// 
			this.checkBoxQueryListCacheEnabled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.checkBoxQueryListCacheEnabled.AutoSize = true;
			this.checkBoxQueryListCacheEnabled.Location = new System.Drawing.Point(14, 169);
			this.checkBoxQueryListCacheEnabled.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.checkBoxQueryListCacheEnabled.Name = "checkBoxQueryListCacheEnabled";
			this.checkBoxQueryListCacheEnabled.Size = new System.Drawing.Size(143, 17);
			this.checkBoxQueryListCacheEnabled.TabIndex = 8;
			this.checkBoxQueryListCacheEnabled.Text = "Enable Query List Cache";
			this.checkBoxQueryListCacheEnabled.UseVisualStyleBackColor = true;
			this.checkBoxQueryListCacheEnabled.CheckedChanged += new System.EventHandler(this.checkBoxCacheEnabled_CheckedChanged);
			// 
			// checkBoxQueryUserGroupListCacheEnabled
			// 
			this.checkBoxQueryUserGroupListCacheEnabled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.checkBoxQueryUserGroupListCacheEnabled.AutoSize = true;
			this.checkBoxQueryUserGroupListCacheEnabled.Location = new System.Drawing.Point(14, 147);
			this.checkBoxQueryUserGroupListCacheEnabled.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.checkBoxQueryUserGroupListCacheEnabled.Name = "checkBoxQueryUserGroupListCacheEnabled";
			this.checkBoxQueryUserGroupListCacheEnabled.Size = new System.Drawing.Size(200, 17);
			this.checkBoxQueryUserGroupListCacheEnabled.TabIndex = 7;
			this.checkBoxQueryUserGroupListCacheEnabled.Text = "Enable Query User Group List Cache";
			this.checkBoxQueryUserGroupListCacheEnabled.UseVisualStyleBackColor = true;
			this.checkBoxQueryUserGroupListCacheEnabled.CheckedChanged += new System.EventHandler(this.checkBoxCacheEnabled_CheckedChanged);
			// 
			// labelSapQuery
			// 
			this.labelSapQuery.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.labelSapQuery.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelSapQuery.Location = new System.Drawing.Point(28, 44);
			this.labelSapQuery.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelSapQuery.Name = "labelSapQuery";
			this.labelSapQuery.Size = new System.Drawing.Size(446, 101);
			this.labelSapQuery.TabIndex = 4;
			this.labelSapQuery.Text = "Note: \"Queries\" refers to Sap Queries (SQ01), not BEx Queries.";
			// 
			// checkBoxGlobalArea
			// 
			this.checkBoxGlobalArea.AutoSize = true;
			this.checkBoxGlobalArea.Location = new System.Drawing.Point(14, 21);
			this.checkBoxGlobalArea.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.checkBoxGlobalArea.Name = "checkBoxGlobalArea";
			this.checkBoxGlobalArea.Size = new System.Drawing.Size(211, 17);
			this.checkBoxGlobalArea.TabIndex = 3;
			this.checkBoxGlobalArea.Text = "Read Queries Catalog from Global Area";
			this.checkBoxGlobalArea.UseVisualStyleBackColor = true;
			this.checkBoxGlobalArea.CheckedChanged += new System.EventHandler(this.checkBoxGlobalArea_CheckedChanged);
			// 
			// pictureBox3
			// 
			this.pictureBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
			this.pictureBox3.InitialImage = null;
			this.pictureBox3.Location = new System.Drawing.Point(497, 21);
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.Size = new System.Drawing.Size(40, 42);
			this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox3.TabIndex = 2;
			this.pictureBox3.TabStop = false;
			// 
			// tabPage1
			// 
			this.tabPage1.BackColor = System.Drawing.SystemColors.Control;
			this.tabPage1.Controls.Add(this.panelRFCCacheOptions);
			this.tabPage1.Controls.Add(this.dataGridViewCurrentRFCs);
			this.tabPage1.Controls.Add(this.buttonClearDefinitionCache);
			this.tabPage1.Controls.Add(this.buttonClearDescriptionCache);
			this.tabPage1.Controls.Add(this.buttonRFCBrowser);
			this.tabPage1.Controls.Add(this.pictureBox4);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.tabPage1.Size = new System.Drawing.Size(557, 216);
			this.tabPage1.TabIndex = 3;
			this.tabPage1.Text = "BAPI/RFC";
			// 
			// panelRFCCacheOptions
			// 
			this.panelRFCCacheOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panelRFCCacheOptions.Controls.Add(this.checkBoxRFCListCacheEnabled);
			this.panelRFCCacheOptions.Controls.Add(this.checkBoxRFCColumnsCacheEnabled);
			this.panelRFCCacheOptions.Controls.Add(this.checkBoxRFCTableListCacheEnabled);
			this.panelRFCCacheOptions.Location = new System.Drawing.Point(328, 120);
			this.panelRFCCacheOptions.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.panelRFCCacheOptions.Name = "panelRFCCacheOptions";
			this.panelRFCCacheOptions.Size = new System.Drawing.Size(208, 81);
			this.panelRFCCacheOptions.TabIndex = 13;
			// 
			// checkBoxRFCListCacheEnabled
			// 
			this.checkBoxRFCListCacheEnabled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.checkBoxRFCListCacheEnabled.AutoSize = true;
			this.checkBoxRFCListCacheEnabled.Location = new System.Drawing.Point(14, 12);
			this.checkBoxRFCListCacheEnabled.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.checkBoxRFCListCacheEnabled.Name = "checkBoxRFCListCacheEnabled";
			this.checkBoxRFCListCacheEnabled.Size = new System.Drawing.Size(136, 17);
			this.checkBoxRFCListCacheEnabled.TabIndex = 10;
			this.checkBoxRFCListCacheEnabled.Text = "Enable RFC List Cache";
			this.checkBoxRFCListCacheEnabled.UseVisualStyleBackColor = true;
			this.checkBoxRFCListCacheEnabled.CheckedChanged += new System.EventHandler(this.checkBoxCacheEnabled_CheckedChanged);
			// 
			// checkBoxRFCColumnsCacheEnabled
			// 
			this.checkBoxRFCColumnsCacheEnabled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.checkBoxRFCColumnsCacheEnabled.AutoSize = true;
			this.checkBoxRFCColumnsCacheEnabled.Location = new System.Drawing.Point(14, 55);
			this.checkBoxRFCColumnsCacheEnabled.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.checkBoxRFCColumnsCacheEnabled.Name = "checkBoxRFCColumnsCacheEnabled";
			this.checkBoxRFCColumnsCacheEnabled.Size = new System.Drawing.Size(160, 17);
			this.checkBoxRFCColumnsCacheEnabled.TabIndex = 12;
			this.checkBoxRFCColumnsCacheEnabled.Text = "Enable RFC Columns Cache";
			this.checkBoxRFCColumnsCacheEnabled.UseVisualStyleBackColor = true;
			this.checkBoxRFCColumnsCacheEnabled.CheckedChanged += new System.EventHandler(this.checkBoxCacheEnabled_CheckedChanged);
			// 
			// checkBoxRFCTableListCacheEnabled
			// 
			this.checkBoxRFCTableListCacheEnabled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.checkBoxRFCTableListCacheEnabled.AutoSize = true;
			this.checkBoxRFCTableListCacheEnabled.Location = new System.Drawing.Point(14, 34);
			this.checkBoxRFCTableListCacheEnabled.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.checkBoxRFCTableListCacheEnabled.Name = "checkBoxRFCTableListCacheEnabled";
			this.checkBoxRFCTableListCacheEnabled.Size = new System.Drawing.Size(128, 17);
			this.checkBoxRFCTableListCacheEnabled.TabIndex = 11;
			this.checkBoxRFCTableListCacheEnabled.Text = "Enable Tables Cache";
			this.checkBoxRFCTableListCacheEnabled.UseVisualStyleBackColor = true;
			this.checkBoxRFCTableListCacheEnabled.CheckedChanged += new System.EventHandler(this.checkBoxCacheEnabled_CheckedChanged);
			// 
			// dataGridViewCurrentRFCs
			// 
			this.dataGridViewCurrentRFCs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.dataGridViewCurrentRFCs.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewCurrentRFCs.Location = new System.Drawing.Point(13, 21);
			this.dataGridViewCurrentRFCs.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.dataGridViewCurrentRFCs.Name = "dataGridViewCurrentRFCs";
			this.dataGridViewCurrentRFCs.ReadOnly = true;
			this.dataGridViewCurrentRFCs.RowTemplate.Height = 24;
			this.dataGridViewCurrentRFCs.Size = new System.Drawing.Size(311, 180);
			this.dataGridViewCurrentRFCs.TabIndex = 7;
			// 
			// buttonClearDefinitionCache
			// 
			this.buttonClearDefinitionCache.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonClearDefinitionCache.Location = new System.Drawing.Point(339, 68);
			this.buttonClearDefinitionCache.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.buttonClearDefinitionCache.Name = "buttonClearDefinitionCache";
			this.buttonClearDefinitionCache.Size = new System.Drawing.Size(135, 19);
			this.buttonClearDefinitionCache.TabIndex = 6;
			this.buttonClearDefinitionCache.Text = "Clear Definition Cache";
			this.buttonClearDefinitionCache.UseVisualStyleBackColor = true;
			this.buttonClearDefinitionCache.Click += new System.EventHandler(this.buttonClearDefinitionCache_Click);
			// 
			// buttonClearDescriptionCache
			// 
			this.buttonClearDescriptionCache.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonClearDescriptionCache.Location = new System.Drawing.Point(339, 45);
			this.buttonClearDescriptionCache.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.buttonClearDescriptionCache.Name = "buttonClearDescriptionCache";
			this.buttonClearDescriptionCache.Size = new System.Drawing.Size(135, 19);
			this.buttonClearDescriptionCache.TabIndex = 5;
			this.buttonClearDescriptionCache.Text = "Clear Description Cache...";
			this.buttonClearDescriptionCache.UseVisualStyleBackColor = true;
			this.buttonClearDescriptionCache.Click += new System.EventHandler(this.buttonClearDescriptionCache_Click);
			// 
			// buttonRFCBrowser
			// 
			this.buttonRFCBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonRFCBrowser.Location = new System.Drawing.Point(339, 21);
			this.buttonRFCBrowser.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.buttonRFCBrowser.Name = "buttonRFCBrowser";
			this.buttonRFCBrowser.Size = new System.Drawing.Size(135, 19);
			this.buttonRFCBrowser.TabIndex = 4;
			this.buttonRFCBrowser.Text = "BAPI/RFC Browser...";
			this.buttonRFCBrowser.UseVisualStyleBackColor = true;
			this.buttonRFCBrowser.Click += new System.EventHandler(this.buttonRFCBrowser_Click);
			// 
			// pictureBox4
			// 
			this.pictureBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox4.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox4.Image")));
			this.pictureBox4.InitialImage = null;
			this.pictureBox4.Location = new System.Drawing.Point(497, 21);
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.Size = new System.Drawing.Size(40, 42);
			this.pictureBox4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox4.TabIndex = 3;
			this.pictureBox4.TabStop = false;
			// 
			// tabPageMisc
			// 
			this.tabPageMisc.BackColor = System.Drawing.SystemColors.Control;
			this.tabPageMisc.Controls.Add(this.buttonDisableAllMemoryCaches);
			this.tabPageMisc.Controls.Add(this.buttonEnableAllMemoryCaches);
			this.tabPageMisc.Controls.Add(this.comboBoxDataSources);
			this.tabPageMisc.Controls.Add(this.textBox1);
			this.tabPageMisc.Controls.Add(this.pictureBox5);
			this.tabPageMisc.Location = new System.Drawing.Point(4, 22);
			this.tabPageMisc.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.tabPageMisc.Name = "tabPageMisc";
			this.tabPageMisc.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.tabPageMisc.Size = new System.Drawing.Size(557, 216);
			this.tabPageMisc.TabIndex = 4;
			this.tabPageMisc.Text = "Miscellaneous";
			// 
			// buttonDisableAllMemoryCaches
			// 
			this.buttonDisableAllMemoryCaches.Location = new System.Drawing.Point(5, 82);
			this.buttonDisableAllMemoryCaches.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.buttonDisableAllMemoryCaches.Name = "buttonDisableAllMemoryCaches";
			this.buttonDisableAllMemoryCaches.Size = new System.Drawing.Size(184, 19);
			this.buttonDisableAllMemoryCaches.TabIndex = 8;
			this.buttonDisableAllMemoryCaches.Text = "Disable All Memory Caches";
			this.buttonDisableAllMemoryCaches.UseVisualStyleBackColor = true;
			this.buttonDisableAllMemoryCaches.Click += new System.EventHandler(this.buttonDisableAllMemoryCaches_Click);
			// 
			// buttonEnableAllMemoryCaches
			// 
			this.buttonEnableAllMemoryCaches.Location = new System.Drawing.Point(5, 58);
			this.buttonEnableAllMemoryCaches.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.buttonEnableAllMemoryCaches.Name = "buttonEnableAllMemoryCaches";
			this.buttonEnableAllMemoryCaches.Size = new System.Drawing.Size(184, 19);
			this.buttonEnableAllMemoryCaches.TabIndex = 7;
			this.buttonEnableAllMemoryCaches.Text = "Enable All Memory Caches";
			this.buttonEnableAllMemoryCaches.UseVisualStyleBackColor = true;
			this.buttonEnableAllMemoryCaches.Click += new System.EventHandler(this.buttonEnableAllMemoryCaches_Click);
			// 
			// comboBoxDataSources
			// 
			this.comboBoxDataSources.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxDataSources.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDataSources.Font = new System.Drawing.Font("MS Reference Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.comboBoxDataSources.FormattingEnabled = true;
			this.comboBoxDataSources.Location = new System.Drawing.Point(194, 21);
			this.comboBoxDataSources.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.comboBoxDataSources.Name = "comboBoxDataSources";
			this.comboBoxDataSources.Size = new System.Drawing.Size(289, 21);
			this.comboBoxDataSources.Sorted = true;
			this.comboBoxDataSources.TabIndex = 6;
			this.comboBoxDataSources.Validated += new System.EventHandler(this.comboBoxDataSources_Validated);
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(5, 21);
			this.textBox1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.Size = new System.Drawing.Size(185, 20);
			this.textBox1.TabIndex = 5;
			this.textBox1.Text = "SQL Server Data Source";
			// 
			// pictureBox5
			// 
			this.pictureBox5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox5.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox5.Image")));
			this.pictureBox5.InitialImage = null;
			this.pictureBox5.Location = new System.Drawing.Point(497, 21);
			this.pictureBox5.Name = "pictureBox5";
			this.pictureBox5.Size = new System.Drawing.Size(40, 42);
			this.pictureBox5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox5.TabIndex = 4;
			this.pictureBox5.TabStop = false;
			// 
			// IDOK
			// 
			this.IDOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.IDOK.Location = new System.Drawing.Point(327, 250);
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
			this.IDCANCEL.Location = new System.Drawing.Point(405, 250);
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
			this.IDAPPLY.Location = new System.Drawing.Point(483, 250);
			this.IDAPPLY.Name = "IDAPPLY";
			this.IDAPPLY.Size = new System.Drawing.Size(75, 23);
			this.IDAPPLY.TabIndex = 3;
			this.IDAPPLY.Text = "Apply";
			this.IDAPPLY.UseVisualStyleBackColor = true;
			this.IDAPPLY.Click += new System.EventHandler(this.IDAPPLY_Click);
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			// 
			// View
			// 
			this.AcceptButton = this.IDOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.IDCANCEL;
			this.ClientSize = new System.Drawing.Size(571, 281);
			this.Controls.Add(this.IDAPPLY);
			this.Controls.Add(this.IDCANCEL);
			this.Controls.Add(this.IDOK);
			this.Controls.Add(this.tabPageRFC);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimizeBox = false;
			this.Name = "View";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "SAP Source Configuration";
			this.Load += new System.EventHandler(this.View_Load);
			this.Shown += new System.EventHandler(this.View_Shown);
			this.tabPageRFC.ResumeLayout(false);
			this.tabPageGeneral.ResumeLayout(false);
			this.tabPageGeneral.PerformLayout();
			this.panelGeneral.ResumeLayout(false);
			this.panelGeneral.PerformLayout();
			this.panelConfiguration.ResumeLayout(false);
			this.panelConfiguration.PerformLayout();
			this.panelSAPGUIConfiguration.ResumeLayout(false);
			this.panelSAPGUIConfiguration.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.tabPageCubes.ResumeLayout(false);
			this.tabPageCubes.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.tabPageQueries.ResumeLayout(false);
			this.tabPageQueries.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			this.tabPage1.ResumeLayout(false);
			this.panelRFCCacheOptions.ResumeLayout(false);
			this.panelRFCCacheOptions.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewCurrentRFCs)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
			this.tabPageMisc.ResumeLayout(false);
			this.tabPageMisc.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.TabControl tabPageRFC;
		private System.Windows.Forms.TabPage tabPageGeneral;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button IDOK;
		private System.Windows.Forms.Button IDCANCEL;
		private System.Windows.Forms.Button IDAPPLY;
		private System.Windows.Forms.Label labelVersionTxt;
		private System.Windows.Forms.Label labelVersion;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Panel panelGeneral;
		private System.Windows.Forms.Panel panelConfiguration;
		private System.Windows.Forms.ComboBox comboBoxSaplogonAlias;
		private System.Windows.Forms.Panel panelSAPGUIConfiguration;
		private System.Windows.Forms.CheckBox checkBoxUseSapGuiConfiguration;
		private System.Windows.Forms.CheckBox checkBoxUseLoadBalancing;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label labelSystemNumber;
		private System.Windows.Forms.Label labelHostOrIP;
		private System.Windows.Forms.ComboBox comboBoxLanguage;
		private System.Windows.Forms.ComboBox comboBoxSystemNumber;
		private System.Windows.Forms.TextBox textBoxSapClient;
		private System.Windows.Forms.TextBox textBoxHostOrIP;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ErrorProvider errorProvider1;
		private System.Windows.Forms.Label labelSID;
		private System.Windows.Forms.TextBox textBoxSID;
		private System.Windows.Forms.TextBox textBoxLogonGroup;
		private System.Windows.Forms.TabPage tabPageCubes;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.TabPage tabPageQueries;
		private System.Windows.Forms.CheckBox checkBoxGlobalArea;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.Button buttonRFCBrowser;
		private System.Windows.Forms.PictureBox pictureBox4;
		private System.Windows.Forms.Button buttonClearDefinitionCache;
		private System.Windows.Forms.Button buttonClearDescriptionCache;
		private System.Windows.Forms.DataGridView dataGridViewCurrentRFCs;
		private System.Windows.Forms.Button buttonImportSAPGUIConfig;
		private System.Windows.Forms.Button buttonSelectSapLogonINI;
		private System.Windows.Forms.Label labelShowCubes;
		private System.Windows.Forms.CheckBox checkBoxShowCubes;
		private System.Windows.Forms.Label labelSapQuery;
		private System.Windows.Forms.CheckBox checkBoxCubeListCacheEnabled;
		private System.Windows.Forms.CheckBox checkBoxCubeQueryColumnsCacheEnabled;
		private System.Windows.Forms.CheckBox checkBoxCubeColumnsCacheEnabled;
		private System.Windows.Forms.CheckBox checkBoxCubeQueryListCacheEnabled;
		private System.Windows.Forms.CheckBox checkBoxQueryColumnsCacheEnabled;
		private System.Windows.Forms.CheckBox checkBoxQueryListCacheEnabled;
		private System.Windows.Forms.CheckBox checkBoxQueryUserGroupListCacheEnabled;
		private System.Windows.Forms.CheckBox checkBoxRFCColumnsCacheEnabled;
		private System.Windows.Forms.CheckBox checkBoxRFCTableListCacheEnabled;
		private System.Windows.Forms.CheckBox checkBoxRFCListCacheEnabled;
		private System.Windows.Forms.TabPage tabPageMisc;
		private System.Windows.Forms.Button buttonEnableAllMemoryCaches;
		private System.Windows.Forms.ComboBox comboBoxDataSources;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.PictureBox pictureBox5;
		private System.Windows.Forms.Button buttonDisableAllMemoryCaches;
		private System.Windows.Forms.Panel panelRFCCacheOptions;
		private System.Windows.Forms.CheckBox checkBoxEnableFlatCatalog;
		private System.Windows.Forms.Button buttonQueryUserGroupListPersistentCache;
		private System.Windows.Forms.CheckBox checkBoxPersistentQueryUserGroupList;
	}
}
