using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace CyvoVio
{
	[DesignerGenerated()]
	public partial class ExportHtmlDialog : DlgInfosBase
	{
		
		// Form remplace la méthode Dispose pour nettoyer la liste des composants.
		[DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing && components != null)
				{
					components.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		
		// Requis par le Concepteur Windows Form
		private System.ComponentModel.IContainer components;

		[AccessedThroughProperty("OK_Button")]
		private Button _OK_Button;
		[AccessedThroughProperty("Cancel_Button")]
		private Button _Cancel_Button;
		[AccessedThroughProperty("gboxItemInfos")]
		private GroupBox _gboxItemInfos;
		[AccessedThroughProperty("edItemInfos")]
		private TextBox _edItemInfos;
		[AccessedThroughProperty("btnBrowseFile")]
		private Button _btnBrowseFile;
		[AccessedThroughProperty("edFile")]
		private TextBox _edFile;
		[AccessedThroughProperty("stFilePDF")]
		private Label _stFilePDF;
		[AccessedThroughProperty("chkCanAbort")]
		private CheckBox _chkCanAbort;
		[AccessedThroughProperty("chkQuietMode")]
		private CheckBox _chkQuietMode;
		[AccessedThroughProperty("gboxOptions")]
		private GroupBox _gboxOptions;
		[AccessedThroughProperty("chkLevelsDefined")]
		private CheckBox _chkLevelsDefined;
		[AccessedThroughProperty("chkRefreshData")]
		private CheckBox _chkRefreshData;
		[AccessedThroughProperty("GroupBox1")]
		private GroupBox _GroupBox1;
		[AccessedThroughProperty("GroupBox2")]
		private GroupBox _GroupBox2;
		[AccessedThroughProperty("chkExportToWebServer")]
		private CheckBox _chkExportToWebServer;
		[AccessedThroughProperty("SaveFileDialog1")]
		private SaveFileDialog _SaveFileDialog1;
		[AccessedThroughProperty("btnScript")]
		private Button _btnScript;
		[AccessedThroughProperty("gpxIteration")]
		private GroupBox _gpxIteration;
		[AccessedThroughProperty("cbxIterateFrom")]
		private ComboBox _cbxIterateFrom;
		[AccessedThroughProperty("Label1")]
		private Label _Label1;
		[AccessedThroughProperty("cbxIterateTo")]
		private ComboBox _cbxIterateTo;
		[AccessedThroughProperty("CbxIterateOn")]
		private ComboBox _CbxIterateOn;
		[AccessedThroughProperty("stParameters")]
		private Label _stParameters;
		
		// REMARQUE : la procédure suivante est requise par le Concepteur Windows Form
		// Elle peut être modifiée en utilisant le Concepteur Windows Form.  
		// Ne la modifiez pas en utilisant l'éditeur de code.
		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
            this.Cancel_Button = new System.Windows.Forms.Button();
            this.OK_Button = new System.Windows.Forms.Button();
            this.gboxItemInfos = new System.Windows.Forms.GroupBox();
            this.edItemInfos = new System.Windows.Forms.TextBox();
            this.btnBrowseFile = new System.Windows.Forms.Button();
            this.edFile = new System.Windows.Forms.TextBox();
            this.stFilePDF = new System.Windows.Forms.Label();
            this.chkCanAbort = new System.Windows.Forms.CheckBox();
            this.chkQuietMode = new System.Windows.Forms.CheckBox();
            this.gboxOptions = new System.Windows.Forms.GroupBox();
            this.chkLevelsDefined = new System.Windows.Forms.CheckBox();
            this.chkRefreshData = new System.Windows.Forms.CheckBox();
            this.GroupBox1 = new System.Windows.Forms.GroupBox();
            this.GroupBox2 = new System.Windows.Forms.GroupBox();
            this.chkExportToWebServer = new System.Windows.Forms.CheckBox();
            this.SaveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.btnScript = new System.Windows.Forms.Button();
            this.gpxIteration = new System.Windows.Forms.GroupBox();
            this.cbxIterateFrom = new System.Windows.Forms.ComboBox();
            this.Label1 = new System.Windows.Forms.Label();
            this.cbxIterateTo = new System.Windows.Forms.ComboBox();
            this.CbxIterateOn = new System.Windows.Forms.ComboBox();
            this.stParameters = new System.Windows.Forms.Label();
            this.gboxItemInfos.SuspendLayout();
            this.gboxOptions.SuspendLayout();
            this.GroupBox1.SuspendLayout();
            this.GroupBox2.SuspendLayout();
            this.gpxIteration.SuspendLayout();
            this.SuspendLayout();
            // 
            // Cancel_Button
            // 
            this.Cancel_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Cancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel_Button.Location = new System.Drawing.Point(352, 404);
            this.Cancel_Button.Name = "Cancel_Button";
            this.Cancel_Button.Size = new System.Drawing.Size(67, 23);
            this.Cancel_Button.TabIndex = 1;
            this.Cancel_Button.Text = "Close";
            // 
            // OK_Button
            // 
            this.OK_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.OK_Button.Location = new System.Drawing.Point(93, 404);
            this.OK_Button.Name = "OK_Button";
            this.OK_Button.Size = new System.Drawing.Size(67, 23);
            this.OK_Button.TabIndex = 0;
            this.OK_Button.Text = "Export";
            // 
            // gboxItemInfos
            // 
            this.gboxItemInfos.Controls.Add(this.edItemInfos);
            this.gboxItemInfos.Location = new System.Drawing.Point(12, 12);
            this.gboxItemInfos.Name = "gboxItemInfos";
            this.gboxItemInfos.Size = new System.Drawing.Size(407, 44);
            this.gboxItemInfos.TabIndex = 13;
            this.gboxItemInfos.TabStop = false;
            this.gboxItemInfos.Text = "...";
            // 
            // edItemInfos
            // 
            this.edItemInfos.BackColor = System.Drawing.SystemColors.Menu;
            this.edItemInfos.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.edItemInfos.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.edItemInfos.Location = new System.Drawing.Point(6, 19);
            this.edItemInfos.Name = "edItemInfos";
            this.edItemInfos.ReadOnly = true;
            this.edItemInfos.Size = new System.Drawing.Size(396, 13);
            this.edItemInfos.TabIndex = 12;
            this.edItemInfos.Text = "...";
            this.edItemInfos.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // btnBrowseFile
            // 
            this.btnBrowseFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBrowseFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBrowseFile.Location = new System.Drawing.Point(372, 19);
            this.btnBrowseFile.Name = "btnBrowseFile";
            this.btnBrowseFile.Size = new System.Drawing.Size(27, 20);
            this.btnBrowseFile.TabIndex = 16;
            this.btnBrowseFile.Text = "...";
            this.btnBrowseFile.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnBrowseFile.UseVisualStyleBackColor = true;
            // 
            // edFile
            // 
            this.edFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edFile.Location = new System.Drawing.Point(50, 19);
            this.edFile.Name = "edFile";
            this.edFile.Size = new System.Drawing.Size(316, 20);
            this.edFile.TabIndex = 15;
            // 
            // stFilePDF
            // 
            this.stFilePDF.AutoSize = true;
            this.stFilePDF.Location = new System.Drawing.Point(18, 22);
            this.stFilePDF.Name = "stFilePDF";
            this.stFilePDF.Size = new System.Drawing.Size(26, 13);
            this.stFilePDF.TabIndex = 14;
            this.stFilePDF.Text = "File:";
            // 
            // chkCanAbort
            // 
            this.chkCanAbort.AutoSize = true;
            this.chkCanAbort.Location = new System.Drawing.Point(21, 50);
            this.chkCanAbort.Name = "chkCanAbort";
            this.chkCanAbort.Size = new System.Drawing.Size(73, 17);
            this.chkCanAbort.TabIndex = 17;
            this.chkCanAbort.Text = "Can Abort";
            this.chkCanAbort.UseVisualStyleBackColor = true;
            // 
            // chkQuietMode
            // 
            this.chkQuietMode.AutoSize = true;
            this.chkQuietMode.Location = new System.Drawing.Point(21, 73);
            this.chkQuietMode.Name = "chkQuietMode";
            this.chkQuietMode.Size = new System.Drawing.Size(81, 17);
            this.chkQuietMode.TabIndex = 18;
            this.chkQuietMode.Text = "Quiet Mode";
            this.chkQuietMode.UseVisualStyleBackColor = true;
            // 
            // gboxOptions
            // 
            this.gboxOptions.Controls.Add(this.chkLevelsDefined);
            this.gboxOptions.Controls.Add(this.chkRefreshData);
            this.gboxOptions.Enabled = false;
            this.gboxOptions.Location = new System.Drawing.Point(11, 323);
            this.gboxOptions.Name = "gboxOptions";
            this.gboxOptions.Size = new System.Drawing.Size(408, 71);
            this.gboxOptions.TabIndex = 19;
            this.gboxOptions.TabStop = false;
            this.gboxOptions.Text = "Cube options";
            // 
            // chkLevelsDefined
            // 
            this.chkLevelsDefined.AutoSize = true;
            this.chkLevelsDefined.Location = new System.Drawing.Point(22, 42);
            this.chkLevelsDefined.Name = "chkLevelsDefined";
            this.chkLevelsDefined.Size = new System.Drawing.Size(113, 17);
            this.chkLevelsDefined.TabIndex = 1;
            this.chkLevelsDefined.Text = "Apply layout levels";
            this.chkLevelsDefined.UseVisualStyleBackColor = true;
            // 
            // chkRefreshData
            // 
            this.chkRefreshData.AutoSize = true;
            this.chkRefreshData.Location = new System.Drawing.Point(22, 19);
            this.chkRefreshData.Name = "chkRefreshData";
            this.chkRefreshData.Size = new System.Drawing.Size(87, 17);
            this.chkRefreshData.TabIndex = 0;
            this.chkRefreshData.Text = "Refresh data";
            this.chkRefreshData.UseVisualStyleBackColor = true;
            // 
            // GroupBox1
            // 
            this.GroupBox1.Controls.Add(this.gpxIteration);
            this.GroupBox1.Controls.Add(this.edFile);
            this.GroupBox1.Controls.Add(this.stFilePDF);
            this.GroupBox1.Controls.Add(this.btnBrowseFile);
            this.GroupBox1.Location = new System.Drawing.Point(12, 71);
            this.GroupBox1.Name = "GroupBox1";
            this.GroupBox1.Size = new System.Drawing.Size(407, 122);
            this.GroupBox1.TabIndex = 22;
            this.GroupBox1.TabStop = false;
            this.GroupBox1.Text = "Destination";
            // 
            // GroupBox2
            // 
            this.GroupBox2.Controls.Add(this.chkExportToWebServer);
            this.GroupBox2.Controls.Add(this.chkCanAbort);
            this.GroupBox2.Controls.Add(this.chkQuietMode);
            this.GroupBox2.Location = new System.Drawing.Point(13, 205);
            this.GroupBox2.Name = "GroupBox2";
            this.GroupBox2.Size = new System.Drawing.Size(407, 99);
            this.GroupBox2.TabIndex = 23;
            this.GroupBox2.TabStop = false;
            this.GroupBox2.Text = "Options";
            // 
            // chkExportToWebServer
            // 
            this.chkExportToWebServer.AutoSize = true;
            this.chkExportToWebServer.Location = new System.Drawing.Point(20, 27);
            this.chkExportToWebServer.Name = "chkExportToWebServer";
            this.chkExportToWebServer.Size = new System.Drawing.Size(129, 17);
            this.chkExportToWebServer.TabIndex = 19;
            this.chkExportToWebServer.Text = "Export To WebServer";
            this.chkExportToWebServer.UseVisualStyleBackColor = true;
            // 
            // btnScript
            // 
            this.btnScript.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnScript.Location = new System.Drawing.Point(12, 404);
            this.btnScript.Name = "btnScript";
            this.btnScript.Size = new System.Drawing.Size(75, 23);
            this.btnScript.TabIndex = 24;
            this.btnScript.Text = "Script...";
            this.btnScript.UseVisualStyleBackColor = true;
            // 
            // gpxIteration
            // 
            this.gpxIteration.Controls.Add(this.cbxIterateFrom);
            this.gpxIteration.Controls.Add(this.Label1);
            this.gpxIteration.Controls.Add(this.cbxIterateTo);
            this.gpxIteration.Controls.Add(this.CbxIterateOn);
            this.gpxIteration.Controls.Add(this.stParameters);
            this.gpxIteration.Location = new System.Drawing.Point(51, 44);
            this.gpxIteration.Name = "gpxIteration";
            this.gpxIteration.Size = new System.Drawing.Size(335, 74);
            this.gpxIteration.TabIndex = 34;
            this.gpxIteration.TabStop = false;
            this.gpxIteration.Text = "Iteration";
            // 
            // cbxIterateFrom
            // 
            this.cbxIterateFrom.FormattingEnabled = true;
            this.cbxIterateFrom.Location = new System.Drawing.Point(113, 19);
            this.cbxIterateFrom.Name = "cbxIterateFrom";
            this.cbxIterateFrom.Size = new System.Drawing.Size(219, 21);
            this.cbxIterateFrom.Sorted = true;
            this.cbxIterateFrom.TabIndex = 33;
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Location = new System.Drawing.Point(6, 48);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(23, 13);
            this.Label1.TabIndex = 32;
            this.Label1.Text = "To:";
            // 
            // cbxIterateTo
            // 
            this.cbxIterateTo.FormattingEnabled = true;
            this.cbxIterateTo.Location = new System.Drawing.Point(31, 45);
            this.cbxIterateTo.Name = "cbxIterateTo";
            this.cbxIterateTo.Size = new System.Drawing.Size(301, 21);
            this.cbxIterateTo.TabIndex = 30;
            // 
            // CbxIterateOn
            // 
            this.CbxIterateOn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CbxIterateOn.FormattingEnabled = true;
            this.CbxIterateOn.Items.AddRange(new object[] {
            "<None>",
            "Parameter",
            "Query"});
            this.CbxIterateOn.Location = new System.Drawing.Point(31, 19);
            this.CbxIterateOn.Name = "CbxIterateOn";
            this.CbxIterateOn.Size = new System.Drawing.Size(79, 21);
            this.CbxIterateOn.TabIndex = 31;
            // 
            // stParameters
            // 
            this.stParameters.AutoSize = true;
            this.stParameters.Location = new System.Drawing.Point(3, 22);
            this.stParameters.Name = "stParameters";
            this.stParameters.Size = new System.Drawing.Size(24, 13);
            this.stParameters.TabIndex = 29;
            this.stParameters.Text = "On:";
            // 
            // ExportHtmlDialog
            // 
            this.AcceptButton = this.OK_Button;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel_Button;
            this.ClientSize = new System.Drawing.Size(435, 439);
            this.Controls.Add(this.Cancel_Button);
            this.Controls.Add(this.OK_Button);
            this.Controls.Add(this.btnScript);
            this.Controls.Add(this.GroupBox2);
            this.Controls.Add(this.GroupBox1);
            this.Controls.Add(this.gboxOptions);
            this.Controls.Add(this.gboxItemInfos);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportHtmlDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export HTML";
            this.gboxItemInfos.ResumeLayout(false);
            this.gboxItemInfos.PerformLayout();
            this.gboxOptions.ResumeLayout(false);
            this.gboxOptions.PerformLayout();
            this.GroupBox1.ResumeLayout(false);
            this.GroupBox1.PerformLayout();
            this.GroupBox2.ResumeLayout(false);
            this.GroupBox2.PerformLayout();
            this.gpxIteration.ResumeLayout(false);
            this.gpxIteration.PerformLayout();
            this.ResumeLayout(false);

		}
		internal virtual Button OK_Button {
			get {
				return _OK_Button;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				EventHandler handler = OK_Button_Click;
				if (_OK_Button != null)
				{
					_OK_Button.Click -= handler;
				}
				_OK_Button = value;
				if (_OK_Button != null)
				{
					_OK_Button.Click += handler;
				}
			}
		}
		
		internal virtual Button Cancel_Button {
			get {
				return _Cancel_Button;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				EventHandler handler = Cancel_Button_Click;
				if (_Cancel_Button != null)
				{
					_Cancel_Button.Click -= handler;
				}
				_Cancel_Button = value;
				if (_Cancel_Button != null)
				{
					_Cancel_Button.Click += handler;
				}
			}
		}

		internal virtual System.Windows.Forms.GroupBox gboxItemInfos {
			get {
				return _gboxItemInfos;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_gboxItemInfos = value;
			}
		}
        internal virtual TextBox edItemInfos {
			get {
				return _edItemInfos;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_edItemInfos = value;
			}
		}
		internal virtual Button btnBrowseFile {
			get {
				return _btnBrowseFile;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				EventHandler handler = btnBrowseFile_Click;
				if (_btnBrowseFile != null)
				{
					_btnBrowseFile.Click -= handler;
				}
				_btnBrowseFile = value;
				if (_btnBrowseFile != null)
				{
					_btnBrowseFile.Click += handler;
				}
			}
		}
		internal virtual TextBox edFile {
			get {
				return _edFile;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_edFile = value;
			}
		}
		internal virtual Label stFilePDF {
			get {
				return _stFilePDF;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_stFilePDF = value;
			}
		}
		internal virtual CheckBox chkCanAbort {
			get {
				return _chkCanAbort;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_chkCanAbort = value;
			}
		}
		internal virtual CheckBox chkQuietMode {
			get {
				return _chkQuietMode;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_chkQuietMode = value;
			}
		}
		internal virtual GroupBox gboxOptions {
			get {
				return _gboxOptions;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_gboxOptions = value;
			}
		}
		internal virtual CheckBox chkLevelsDefined {
			get {
				return _chkLevelsDefined;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_chkLevelsDefined = value;
			}
		}
		internal virtual CheckBox chkRefreshData {
			get {
				return _chkRefreshData;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_chkRefreshData = value;
			}
		}
		internal virtual GroupBox GroupBox1 {
			get {
				return _GroupBox1;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_GroupBox1 = value;
			}
		}
		internal virtual GroupBox GroupBox2 {
			get {
				return _GroupBox2;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_GroupBox2 = value;
			}
		}
		internal virtual CheckBox chkExportToWebServer {
			get {
				return _chkExportToWebServer;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_chkExportToWebServer = value;
			}
		}
		internal virtual SaveFileDialog SaveFileDialog1 {
			get {
				return _SaveFileDialog1;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				System.ComponentModel.CancelEventHandler handler = SaveFileDialog1_FileOk;
				if (_SaveFileDialog1 != null)
				{
					_SaveFileDialog1.FileOk -= handler;
				}
				_SaveFileDialog1 = value;
				if (_SaveFileDialog1 != null)
				{
					_SaveFileDialog1.FileOk += handler;
				}
			}
		}
		internal virtual Button btnScript {
			get {
				return _btnScript;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				EventHandler handler = btnScript_Click;
				if (_btnScript != null)
				{
					_btnScript.Click -= handler;
				}
				_btnScript = value;
				if (_btnScript != null)
				{
					_btnScript.Click += handler;
				}
			}
		}
		internal virtual GroupBox gpxIteration {
			get {
				return _gpxIteration;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_gpxIteration = value;
			}
		}
		internal virtual ComboBox cbxIterateFrom {
			get {
				return _cbxIterateFrom;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_cbxIterateFrom = value;
			}
		}
		internal virtual Label Label1 {
			get {
				return _Label1;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_Label1 = value;
			}
		}
		internal virtual ComboBox cbxIterateTo {
			get {
				return _cbxIterateTo;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_cbxIterateTo = value;
			}
		}
		internal virtual ComboBox CbxIterateOn {
			get {
				return _CbxIterateOn;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				EventHandler handler = CbxIterateOn_SelectedIndexChanged;
				if (_CbxIterateOn != null)
				{
					_CbxIterateOn.SelectedIndexChanged -= handler;
				}
				_CbxIterateOn = value;
				if (_CbxIterateOn != null)
				{
					_CbxIterateOn.SelectedIndexChanged += handler;
				}
			}
		}
		internal virtual Label stParameters {
			get {
				return _stParameters;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set {
				_stParameters = value;
			}
		}
	}
}
