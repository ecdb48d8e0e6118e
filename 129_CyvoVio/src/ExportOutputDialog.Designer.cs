using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace CyvoVio
{
	[DesignerGenerated()]
	public class ExportOutputDialog : DlgInfosBase
	{
		public delegate void ScriptExportOutputEventHandler(object oExportOutputInfos, CScriptInfos ScriptInfos, ref string strScriptOut);

		public event ScriptExportOutputEventHandler ScriptExportOutput;
		
		//Form overrides dispose to clean up the component list.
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
		
		//Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;
		
		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			Cancel_Button = new System.Windows.Forms.Button();
			OK_Button = new System.Windows.Forms.Button();
			GroupBox1 = new System.Windows.Forms.GroupBox();
			chkSendFileByMail = new System.Windows.Forms.CheckBox();
			gpxIteration = new System.Windows.Forms.GroupBox();
			cbxIterateFrom = new System.Windows.Forms.ComboBox();
			Label3 = new System.Windows.Forms.Label();
			cbxIterateTo = new System.Windows.Forms.ComboBox();
			CbxIterateOn = new System.Windows.Forms.ComboBox();
			stParameters = new System.Windows.Forms.Label();
			edSheet = new System.Windows.Forms.TextBox();
			stSheet = new System.Windows.Forms.Label();
			edCell = new System.Windows.Forms.TextBox();
			stCell = new System.Windows.Forms.Label();
			btnBrowseTopic = new System.Windows.Forms.Button();
			cbxTopicName = new System.Windows.Forms.ComboBox();
			Label2 = new System.Windows.Forms.Label();
			edFile = new System.Windows.Forms.TextBox();
			stFilePDF = new System.Windows.Forms.Label();
			btnBrowseFile = new System.Windows.Forms.Button();
			gboxItemInfos = new System.Windows.Forms.GroupBox();
			edItemInfos = new System.Windows.Forms.TextBox();
			GroupBox2 = new System.Windows.Forms.GroupBox();
			cbxOutputAlias = new System.Windows.Forms.ComboBox();
			SaveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			btnScript = new System.Windows.Forms.Button();
			GroupBox3 = new System.Windows.Forms.GroupBox();
			chkCanAbort = new System.Windows.Forms.CheckBox();
			chkQuietMode = new System.Windows.Forms.CheckBox();
			gboxOptions = new System.Windows.Forms.GroupBox();
			Label1 = new System.Windows.Forms.Label();
			cbxCubeViewName = new System.Windows.Forms.ComboBox();
			chkLevelsDefined = new System.Windows.Forms.CheckBox();
			chkRefreshData = new System.Windows.Forms.CheckBox();
			OpenFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			GroupBox1.SuspendLayout();
			gpxIteration.SuspendLayout();
			gboxItemInfos.SuspendLayout();
			GroupBox2.SuspendLayout();
			GroupBox3.SuspendLayout();
			gboxOptions.SuspendLayout();
			SuspendLayout();
			//
			//Cancel_Button
			//
			Cancel_Button.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
			Cancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Cancel_Button.Location = new System.Drawing.Point(353, 554);
			Cancel_Button.Name = "Cancel_Button";
			Cancel_Button.Size = new System.Drawing.Size(67, 23);
			Cancel_Button.TabIndex = 1;
			Cancel_Button.Text = "Close";
			//
			//OK_Button
			//
			OK_Button.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left);
			OK_Button.Location = new System.Drawing.Point(95, 554);
			OK_Button.Name = "OK_Button";
			OK_Button.Size = new System.Drawing.Size(67, 23);
			OK_Button.TabIndex = 0;
			OK_Button.Text = "Export";
			//
			//GroupBox1
			//
			GroupBox1.Controls.Add(chkSendFileByMail);
			GroupBox1.Controls.Add(gpxIteration);
			GroupBox1.Controls.Add(edSheet);
			GroupBox1.Controls.Add(stSheet);
			GroupBox1.Controls.Add(edCell);
			GroupBox1.Controls.Add(stCell);
			GroupBox1.Controls.Add(btnBrowseTopic);
			GroupBox1.Controls.Add(cbxTopicName);
			GroupBox1.Controls.Add(Label2);
			GroupBox1.Controls.Add(edFile);
			GroupBox1.Controls.Add(stFilePDF);
			GroupBox1.Controls.Add(btnBrowseFile);
			GroupBox1.Location = new System.Drawing.Point(13, 133);
			GroupBox1.Name = "GroupBox1";
			GroupBox1.Size = new System.Drawing.Size(407, 208);
			GroupBox1.TabIndex = 24;
			GroupBox1.TabStop = false;
			GroupBox1.Text = "Destination";
			//
			//chkSendFileByMail
			//
			chkSendFileByMail.AutoSize = true;
			chkSendFileByMail.Location = new System.Drawing.Point(16, 180);
			chkSendFileByMail.Name = "chkSendFileByMail";
			chkSendFileByMail.Size = new System.Drawing.Size(106, 17);
			chkSendFileByMail.TabIndex = 35;
			chkSendFileByMail.Text = "Send File by Mail";
			chkSendFileByMail.UseVisualStyleBackColor = true;
			//
			//gpxIteration
			//
			gpxIteration.Controls.Add(cbxIterateFrom);
			gpxIteration.Controls.Add(Label3);
			gpxIteration.Controls.Add(cbxIterateTo);
			gpxIteration.Controls.Add(CbxIterateOn);
			gpxIteration.Controls.Add(stParameters);
			gpxIteration.Location = new System.Drawing.Point(53, 100);
			gpxIteration.Name = "gpxIteration";
			gpxIteration.Size = new System.Drawing.Size(335, 74);
			gpxIteration.TabIndex = 34;
			gpxIteration.TabStop = false;
			gpxIteration.Text = "Iteration";
			//
			//cbxIterateFrom
			//
			cbxIterateFrom.FormattingEnabled = true;
			cbxIterateFrom.Location = new System.Drawing.Point(113, 19);
			cbxIterateFrom.Name = "cbxIterateFrom";
			cbxIterateFrom.Size = new System.Drawing.Size(219, 21);
			cbxIterateFrom.Sorted = true;
			cbxIterateFrom.TabIndex = 33;
			//
			//Label3
			//
			Label3.AutoSize = true;
			Label3.Location = new System.Drawing.Point(6, 48);
			Label3.Name = "Label3";
			Label3.Size = new System.Drawing.Size(23, 13);
			Label3.TabIndex = 32;
			Label3.Text = "To:";
			//
			//cbxIterateTo
			//
			cbxIterateTo.FormattingEnabled = true;
			cbxIterateTo.Location = new System.Drawing.Point(31, 45);
			cbxIterateTo.Name = "cbxIterateTo";
			cbxIterateTo.Size = new System.Drawing.Size(301, 21);
			cbxIterateTo.TabIndex = 30;
			//
			//CbxIterateOn
			//
			CbxIterateOn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			CbxIterateOn.FormattingEnabled = true;
			CbxIterateOn.Items.AddRange(new object[] {
				"<None>",
				"Parameter",
				"Query"
			});
			CbxIterateOn.Location = new System.Drawing.Point(31, 19);
			CbxIterateOn.Name = "CbxIterateOn";
			CbxIterateOn.Size = new System.Drawing.Size(79, 21);
			CbxIterateOn.TabIndex = 31;
			//
			//stParameters
			//
			stParameters.AutoSize = true;
			stParameters.Location = new System.Drawing.Point(3, 22);
			stParameters.Name = "stParameters";
			stParameters.Size = new System.Drawing.Size(24, 13);
			stParameters.TabIndex = 29;
			stParameters.Text = "On:";
			//
			//edSheet
			//
			edSheet.Location = new System.Drawing.Point(51, 45);
			edSheet.Name = "edSheet";
			edSheet.Size = new System.Drawing.Size(100, 20);
			edSheet.TabIndex = 24;
			//
			//stSheet
			//
			stSheet.AutoSize = true;
			stSheet.Location = new System.Drawing.Point(13, 49);
			stSheet.Name = "stSheet";
			stSheet.Size = new System.Drawing.Size(38, 13);
			stSheet.TabIndex = 23;
			stSheet.Text = "Sheet:";
			//
			//edCell
			//
			edCell.Location = new System.Drawing.Point(265, 45);
			edCell.Name = "edCell";
			edCell.Size = new System.Drawing.Size(100, 20);
			edCell.TabIndex = 22;
			//
			//stCell
			//
			stCell.AutoSize = true;
			stCell.Location = new System.Drawing.Point(232, 49);
			stCell.Name = "stCell";
			stCell.Size = new System.Drawing.Size(27, 13);
			stCell.TabIndex = 21;
			stCell.Text = "Cell:";
			//
			//btnBrowseTopic
			//
			btnBrowseTopic.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
			btnBrowseTopic.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)(0));
			btnBrowseTopic.Location = new System.Drawing.Point(372, 72);
			btnBrowseTopic.Name = "btnBrowseTopic";
			btnBrowseTopic.Size = new System.Drawing.Size(27, 20);
			btnBrowseTopic.TabIndex = 20;
			btnBrowseTopic.Text = "...";
			btnBrowseTopic.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			btnBrowseTopic.UseVisualStyleBackColor = true;
			//
			//cbxTopicName
			//
			cbxTopicName.FormattingEnabled = true;
			cbxTopicName.Location = new System.Drawing.Point(51, 72);
			cbxTopicName.Name = "cbxTopicName";
			cbxTopicName.Size = new System.Drawing.Size(315, 21);
			cbxTopicName.TabIndex = 19;
			//
			//Label2
			//
			Label2.AutoSize = true;
			Label2.Location = new System.Drawing.Point(13, 75);
			Label2.Name = "Label2";
			Label2.Size = new System.Drawing.Size(37, 13);
			Label2.TabIndex = 18;
			Label2.Text = "Topic:";
			//
			//edFile
			//
			edFile.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			edFile.Location = new System.Drawing.Point(50, 19);
			edFile.Name = "edFile";
			edFile.Size = new System.Drawing.Size(316, 20);
			edFile.TabIndex = 15;
			//
			//stFilePDF
			//
			stFilePDF.AutoSize = true;
			stFilePDF.Location = new System.Drawing.Point(13, 23);
			stFilePDF.Name = "stFilePDF";
			stFilePDF.Size = new System.Drawing.Size(26, 13);
			stFilePDF.TabIndex = 14;
			stFilePDF.Text = "File:";
			//
			//btnBrowseFile
			//
			btnBrowseFile.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
			btnBrowseFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)(0));
			btnBrowseFile.Location = new System.Drawing.Point(372, 19);
			btnBrowseFile.Name = "btnBrowseFile";
			btnBrowseFile.Size = new System.Drawing.Size(27, 20);
			btnBrowseFile.TabIndex = 16;
			btnBrowseFile.Text = "...";
			btnBrowseFile.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			btnBrowseFile.UseVisualStyleBackColor = true;
			//
			//gboxItemInfos
			//
			gboxItemInfos.Controls.Add(edItemInfos);
			gboxItemInfos.Location = new System.Drawing.Point(14, 13);
			gboxItemInfos.Name = "gboxItemInfos";
			gboxItemInfos.Size = new System.Drawing.Size(407, 44);
			gboxItemInfos.TabIndex = 23;
			gboxItemInfos.TabStop = false;
			gboxItemInfos.Text = "...";
			//
			//edItemInfos
			//
			edItemInfos.BackColor = System.Drawing.SystemColors.Menu;
			edItemInfos.BorderStyle = System.Windows.Forms.BorderStyle.None;
			edItemInfos.Cursor = System.Windows.Forms.Cursors.Arrow;
			edItemInfos.Location = new System.Drawing.Point(6, 19);
			edItemInfos.Name = "edItemInfos";
			edItemInfos.ReadOnly = true;
			edItemInfos.Size = new System.Drawing.Size(396, 13);
			edItemInfos.TabIndex = 12;
			edItemInfos.Text = "...";
			edItemInfos.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			//
			//GroupBox2
			//
			GroupBox2.Controls.Add(cbxOutputAlias);
			GroupBox2.Location = new System.Drawing.Point(14, 73);
			GroupBox2.Name = "GroupBox2";
			GroupBox2.Size = new System.Drawing.Size(407, 44);
			GroupBox2.TabIndex = 24;
			GroupBox2.TabStop = false;
			GroupBox2.Text = "Output Alias";
			//
			//cbxOutputAlias
			//
			cbxOutputAlias.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			cbxOutputAlias.FormattingEnabled = true;
			cbxOutputAlias.Location = new System.Drawing.Point(50, 17);
			cbxOutputAlias.Name = "cbxOutputAlias";
			cbxOutputAlias.Size = new System.Drawing.Size(349, 21);
			cbxOutputAlias.Sorted = true;
			cbxOutputAlias.TabIndex = 0;

			//
			//btnScript
			//
			btnScript.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left);
			btnScript.Location = new System.Drawing.Point(14, 554);
			btnScript.Name = "btnScript";
			btnScript.Size = new System.Drawing.Size(75, 23);
			btnScript.TabIndex = 25;
			btnScript.Text = "Script...";
			btnScript.UseVisualStyleBackColor = true;
			//
			//GroupBox3
			//
			GroupBox3.Controls.Add(chkCanAbort);
			GroupBox3.Controls.Add(chkQuietMode);
			GroupBox3.Location = new System.Drawing.Point(14, 350);
			GroupBox3.Name = "GroupBox3";
			GroupBox3.Size = new System.Drawing.Size(407, 73);
			GroupBox3.TabIndex = 27;
			GroupBox3.TabStop = false;
			GroupBox3.Text = "Options";
			//
			//chkCanAbort
			//
			chkCanAbort.AutoSize = true;
			chkCanAbort.Location = new System.Drawing.Point(21, 26);
			chkCanAbort.Name = "chkCanAbort";
			chkCanAbort.Size = new System.Drawing.Size(73, 17);
			chkCanAbort.TabIndex = 17;
			chkCanAbort.Text = "Can Abort";
			chkCanAbort.UseVisualStyleBackColor = true;
			//
			//chkQuietMode
			//
			chkQuietMode.AutoSize = true;
			chkQuietMode.Location = new System.Drawing.Point(21, 49);
			chkQuietMode.Name = "chkQuietMode";
			chkQuietMode.Size = new System.Drawing.Size(81, 17);
			chkQuietMode.TabIndex = 18;
			chkQuietMode.Text = "Quiet Mode";
			chkQuietMode.UseVisualStyleBackColor = true;
			//
			//gboxOptions
			//
			gboxOptions.Controls.Add(Label1);
			gboxOptions.Controls.Add(cbxCubeViewName);
			gboxOptions.Controls.Add(chkLevelsDefined);
			gboxOptions.Controls.Add(chkRefreshData);
			gboxOptions.Enabled = false;
			gboxOptions.Location = new System.Drawing.Point(12, 435);
			gboxOptions.Name = "gboxOptions";
			gboxOptions.Size = new System.Drawing.Size(408, 110);
			gboxOptions.TabIndex = 26;
			gboxOptions.TabStop = false;
			gboxOptions.Text = "Cube options";
			//
			//Label1
			//
			Label1.AutoSize = true;
			Label1.Location = new System.Drawing.Point(20, 16);
			Label1.Name = "Label1";
			Label1.Size = new System.Drawing.Size(64, 13);
			Label1.TabIndex = 3;
			Label1.Text = "View Name:";
			//
			//cbxCubeViewName
			//
			cbxCubeViewName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			cbxCubeViewName.FormattingEnabled = true;
			cbxCubeViewName.Location = new System.Drawing.Point(22, 32);
			cbxCubeViewName.Name = "cbxCubeViewName";
			cbxCubeViewName.Size = new System.Drawing.Size(378, 21);
			cbxCubeViewName.TabIndex = 2;
			//
			//chkLevelsDefined
			//
			chkLevelsDefined.AutoSize = true;
			chkLevelsDefined.Location = new System.Drawing.Point(22, 83);
			chkLevelsDefined.Name = "chkLevelsDefined";
			chkLevelsDefined.Size = new System.Drawing.Size(113, 17);
			chkLevelsDefined.TabIndex = 1;
			chkLevelsDefined.Text = "Apply layout levels";
			chkLevelsDefined.UseVisualStyleBackColor = true;
			//
			//chkRefreshData
			//
			chkRefreshData.AutoSize = true;
			chkRefreshData.Location = new System.Drawing.Point(22, 60);
			chkRefreshData.Name = "chkRefreshData";
			chkRefreshData.Size = new System.Drawing.Size(87, 17);
			chkRefreshData.TabIndex = 0;
			chkRefreshData.Text = "Refresh data";
			chkRefreshData.UseVisualStyleBackColor = true;
			AcceptButton = OK_Button;
			AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = Cancel_Button;
			ClientSize = new System.Drawing.Size(435, 589);
			Controls.Add(Cancel_Button);
			Controls.Add(GroupBox3);
			Controls.Add(gboxOptions);
			Controls.Add(OK_Button);
			Controls.Add(btnScript);
			Controls.Add(GroupBox2);
			Controls.Add(GroupBox1);
			Controls.Add(gboxItemInfos);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ExportOutputDialog";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "ExportOutput";
			GroupBox1.ResumeLayout(false);
			GroupBox1.PerformLayout();
			gpxIteration.ResumeLayout(false);
			gpxIteration.PerformLayout();
			gboxItemInfos.ResumeLayout(false);
			gboxItemInfos.PerformLayout();
			GroupBox2.ResumeLayout(false);
			GroupBox3.ResumeLayout(false);
			GroupBox3.PerformLayout();
			gboxOptions.ResumeLayout(false);
			gboxOptions.PerformLayout();
			ResumeLayout(false);
		}
		
		internal virtual System.Windows.Forms.Button OK_Button
		{
			get
			{
				return _OK_Button;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				EventHandler value_Click = OK_Button_Click;
				Button withEventsField__OK_Button = _OK_Button;
				if (withEventsField__OK_Button != null)
				{
					withEventsField__OK_Button.Click -= value_Click;
				}
				_OK_Button = value;
				withEventsField__OK_Button = _OK_Button;
				if (withEventsField__OK_Button != null)
				{
					withEventsField__OK_Button.Click += value_Click;
				}
			}
		}
		private Button _OK_Button;
		
		internal virtual System.Windows.Forms.Button Cancel_Button
		{
			get
			{
				return _Cancel_Button;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				EventHandler value_Click = Cancel_Button_Click;
				Button withEventsField__Cancel_Button = _Cancel_Button;
				if (withEventsField__Cancel_Button != null)
				{
					withEventsField__Cancel_Button.Click -= value_Click;
				}
				_Cancel_Button = value;
				withEventsField__Cancel_Button = _Cancel_Button;
				if (withEventsField__Cancel_Button != null)
				{
					withEventsField__Cancel_Button.Click += value_Click;
				}
			}
		}
		private Button _Cancel_Button;
		
		internal virtual System.Windows.Forms.GroupBox GroupBox1
		{
			get
			{
				return _GroupBox1;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_GroupBox1 = value;
			}
		}
		private GroupBox _GroupBox1;
		
		internal virtual System.Windows.Forms.TextBox edFile
		{
			get
			{
				return _edFile;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_edFile = value;
			}
		}
		private TextBox _edFile;
		
		internal virtual System.Windows.Forms.Label stFilePDF
		{
			get
			{
				return _stFilePDF;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_stFilePDF = value;
			}
		}
		private Label _stFilePDF;
		
		internal virtual System.Windows.Forms.Button btnBrowseFile
		{
			get
			{
				return _btnBrowseFile;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				EventHandler value_Click = btnBrowseFile_Click;
				Button withEventsField__btnBrowseFile = _btnBrowseFile;
				if (withEventsField__btnBrowseFile != null)
				{
					withEventsField__btnBrowseFile.Click -= value_Click;
				}
				_btnBrowseFile = value;
				withEventsField__btnBrowseFile = _btnBrowseFile;
				if (withEventsField__btnBrowseFile != null)
				{
					withEventsField__btnBrowseFile.Click += value_Click;
				}
			}
		}
		private Button _btnBrowseFile;
		
		internal virtual System.Windows.Forms.GroupBox gboxItemInfos
		{
			get
			{
				return _gboxItemInfos;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_gboxItemInfos = value;
			}
		}
		private GroupBox _gboxItemInfos;
		
		internal virtual System.Windows.Forms.TextBox edItemInfos
		{
			get
			{
				return _edItemInfos;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_edItemInfos = value;
			}
		}
		private TextBox _edItemInfos;
		
		internal virtual System.Windows.Forms.GroupBox GroupBox2
		{
			get
			{
				return _GroupBox2;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_GroupBox2 = value;
			}
		}
		private GroupBox _GroupBox2;
		
		internal virtual System.Windows.Forms.ComboBox cbxOutputAlias
		{
			get
			{
				return _cbxOutputAlias;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				EventHandler value_SelectedIndexChanged = cbxOutputAlias_SelectedIndexChanged;
				ComboBox withEventsField__cbxOutputAlias = _cbxOutputAlias;
				if (withEventsField__cbxOutputAlias != null)
				{
					withEventsField__cbxOutputAlias.SelectedIndexChanged -= value_SelectedIndexChanged;
				}
				_cbxOutputAlias = value;
				withEventsField__cbxOutputAlias = _cbxOutputAlias;
				if (withEventsField__cbxOutputAlias != null)
				{
					withEventsField__cbxOutputAlias.SelectedIndexChanged += value_SelectedIndexChanged;
				}
			}
		}
		private ComboBox _cbxOutputAlias;
		
		internal virtual System.Windows.Forms.SaveFileDialog SaveFileDialog1
		{
			get
			{
				return _SaveFileDialog1;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				System.ComponentModel.CancelEventHandler value_FileOk = SaveFileDialog1_FileOk;
				SaveFileDialog withEventsField__SaveFileDialog1 = _SaveFileDialog1;
				if (withEventsField__SaveFileDialog1 != null)
				{
					withEventsField__SaveFileDialog1.FileOk -= value_FileOk;
				}
				_SaveFileDialog1 = value;
				withEventsField__SaveFileDialog1 = _SaveFileDialog1;
				if (withEventsField__SaveFileDialog1 != null)
				{
					withEventsField__SaveFileDialog1.FileOk += value_FileOk;
				}
			}
		}
		private SaveFileDialog _SaveFileDialog1;
		
		internal virtual System.Windows.Forms.Button btnScript
		{
			get
			{
				return _btnScript;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				EventHandler value_Click = btnScript_Click;
				Button withEventsField__btnScript = _btnScript;
				if (withEventsField__btnScript != null)
				{
					withEventsField__btnScript.Click -= value_Click;
				}
				_btnScript = value;
				withEventsField__btnScript = _btnScript;
				if (withEventsField__btnScript != null)
				{
					withEventsField__btnScript.Click += value_Click;
				}
			}
		}
		private Button _btnScript;
		
		internal virtual System.Windows.Forms.GroupBox GroupBox3
		{
			get
			{
				return _GroupBox3;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_GroupBox3 = value;
			}
		}
		private GroupBox _GroupBox3;
		
		internal virtual System.Windows.Forms.CheckBox chkCanAbort
		{
			get
			{
				return _chkCanAbort;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_chkCanAbort = value;
			}
		}
		private CheckBox _chkCanAbort;
		
		internal virtual System.Windows.Forms.CheckBox chkQuietMode
		{
			get
			{
				return _chkQuietMode;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_chkQuietMode = value;
			}
		}
		private CheckBox _chkQuietMode;
		
		internal virtual System.Windows.Forms.GroupBox gboxOptions
		{
			get
			{
				return _gboxOptions;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_gboxOptions = value;
			}
		}
		private GroupBox _gboxOptions;
		
		internal virtual System.Windows.Forms.CheckBox chkLevelsDefined
		{
			get
			{
				return _chkLevelsDefined;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_chkLevelsDefined = value;
			}
		}
		private CheckBox _chkLevelsDefined;
		
		internal virtual System.Windows.Forms.CheckBox chkRefreshData
		{
			get
			{
				return _chkRefreshData;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_chkRefreshData = value;
			}
		}
		private CheckBox _chkRefreshData;
		
		internal virtual System.Windows.Forms.Label Label1
		{
			get
			{
				return _Label1;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_Label1 = value;
			}
		}
		private Label _Label1;
		
		internal virtual System.Windows.Forms.ComboBox cbxCubeViewName
		{
			get
			{
				return _cbxCubeViewName;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_cbxCubeViewName = value;
			}
		}
		private ComboBox _cbxCubeViewName;
		
		internal virtual System.Windows.Forms.Label Label2
		{
			get
			{
				return _Label2;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_Label2 = value;
			}
		}
		private Label _Label2;
		
		internal virtual System.Windows.Forms.ComboBox cbxTopicName
		{
			get
			{
				return _cbxTopicName;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_cbxTopicName = value;
			}
		}
		private ComboBox _cbxTopicName;
		
		internal virtual System.Windows.Forms.Button btnBrowseTopic
		{
			get
			{
				return _btnBrowseTopic;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				EventHandler value_Click = btnBrowseTopic_Click;
				Button withEventsField__btnBrowseTopic = _btnBrowseTopic;
				if (withEventsField__btnBrowseTopic != null)
				{
					withEventsField__btnBrowseTopic.Click -= value_Click;
				}
				_btnBrowseTopic = value;
				withEventsField__btnBrowseTopic = _btnBrowseTopic;
				if (withEventsField__btnBrowseTopic != null)
				{
					withEventsField__btnBrowseTopic.Click += value_Click;
				}
			}
		}
		private Button _btnBrowseTopic;
		
		internal virtual System.Windows.Forms.OpenFileDialog OpenFileDialog1
		{
			get
			{
				return _OpenFileDialog1;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				System.ComponentModel.CancelEventHandler value_FileOk = OpenFileDialog1_FileOk;
				OpenFileDialog withEventsField__OpenFileDialog1 = _OpenFileDialog1;
				if (withEventsField__OpenFileDialog1 != null)
				{
					withEventsField__OpenFileDialog1.FileOk -= value_FileOk;
				}
				_OpenFileDialog1 = value;
				withEventsField__OpenFileDialog1 = _OpenFileDialog1;
				if (withEventsField__OpenFileDialog1 != null)
				{
					withEventsField__OpenFileDialog1.FileOk += value_FileOk;
				}
			}
		}
		private OpenFileDialog _OpenFileDialog1;
		
		internal virtual System.Windows.Forms.TextBox edCell
		{
			get
			{
				return _edCell;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_edCell = value;
			}
		}
		private TextBox _edCell;
		
		internal virtual System.Windows.Forms.Label stCell
		{
			get
			{
				return _stCell;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_stCell = value;
			}
		}
		private Label _stCell;
		
		internal virtual System.Windows.Forms.TextBox edSheet
		{
			get
			{
				return _edSheet;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_edSheet = value;
			}
		}
		private TextBox _edSheet;
		
		internal virtual System.Windows.Forms.Label stSheet
		{
			get
			{
				return _stSheet;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_stSheet = value;
			}
		}
		private Label _stSheet;
		
		internal virtual System.Windows.Forms.GroupBox gpxIteration
		{
			get
			{
				return _gpxIteration;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_gpxIteration = value;
			}
		}
		private GroupBox _gpxIteration;
		
		internal virtual System.Windows.Forms.ComboBox cbxIterateFrom
		{
			get
			{
				return _cbxIterateFrom;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_cbxIterateFrom = value;
			}
		}
		private ComboBox _cbxIterateFrom;
		
		internal virtual System.Windows.Forms.Label Label3
		{
			get
			{
				return _Label3;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_Label3 = value;
			}
		}
		private Label _Label3;
		
		internal virtual System.Windows.Forms.ComboBox cbxIterateTo
		{
			get
			{
				return _cbxIterateTo;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_cbxIterateTo = value;
			}
		}
		private ComboBox _cbxIterateTo;
		
		internal virtual System.Windows.Forms.ComboBox CbxIterateOn
		{
			get
			{
				return _CbxIterateOn;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				EventHandler value_SelectedIndexChanged = CbxIterateOn_SelectedIndexChanged;
				ComboBox withEventsField__CbxIterateOn = _CbxIterateOn;
				if (withEventsField__CbxIterateOn != null)
				{
					withEventsField__CbxIterateOn.SelectedIndexChanged -= value_SelectedIndexChanged;
				}
				_CbxIterateOn = value;
				withEventsField__CbxIterateOn = _CbxIterateOn;
				if (withEventsField__CbxIterateOn != null)
				{
					withEventsField__CbxIterateOn.SelectedIndexChanged += value_SelectedIndexChanged;
				}
			}
		}
		private ComboBox _CbxIterateOn;
		
		internal virtual System.Windows.Forms.Label stParameters
		{
			get
			{
				return _stParameters;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_stParameters = value;
			}
		}
		private Label _stParameters;
		
		internal virtual System.Windows.Forms.CheckBox chkSendFileByMail
		{
			get
			{
				return _chkSendFileByMail;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				EventHandler value_Click = chkSendFileByMail_Click;
				CheckBox withEventsField__chkSendFileByMail = _chkSendFileByMail;
				if (withEventsField__chkSendFileByMail != null)
				{
					withEventsField__chkSendFileByMail.Click -= value_Click;
				}
				_chkSendFileByMail = value;
				withEventsField__chkSendFileByMail = _chkSendFileByMail;
				if (withEventsField__chkSendFileByMail != null)
				{
					withEventsField__chkSendFileByMail.Click += value_Click;
				}
			}
		}
		private CheckBox _chkSendFileByMail;
		private string m_strRegistryHKey;
		
		public ExportOutputDialog() : base()
		{
			Load += ExportOutput_Load;
			
			//This call is required by the Windows Form Designer.
			m_strRegistryHKey = "HKEY_CURRENT_USER";
			InitializeComponent();
		}
		
		private void Clear()
		{
			m_oProject = null;
			m_oPrjItem = null;
		}
		
		private bool IsItemCube()
		{
			bool result = false;
			
			if (m_oPrjItem != null && Conversions.ToBoolean(Operators.OrObject(Operators.CompareObjectEqual(NewLateBinding.LateGet(m_oPrjItem, null, "Type", new object[] {}, null, null, null), 4, false), Operators.CompareObjectEqual(NewLateBinding.LateGet(m_oPrjItem, null, "Type", new object[] {}, null, null, null), 7, false))))
			{
				result = true;
			}
			
			return result;
		}
		
		private object GetObjectExportOutput()
		{
			object result;
			 // Exportation paramétrable
			object oExportOutputInfos = NewLateBinding.LateGet(m_oProject, null, "ExportOutputInfos", new object[] {}, null, null, null);
			// Positionne le Handle de la boite de dialogue courante
			NewLateBinding.LateSet(oExportOutputInfos, null, "WndParent", new object[] {this.Handle}, null, null);
			// Initialise l'alias d'exportation
			NewLateBinding.LateSet(oExportOutputInfos, null, "OutputAlias", new object[] {cbxOutputAlias.Text}, null, null);
			// Initialise les champs vide
			NewLateBinding.LateSet(oExportOutputInfos, null, "FileName", new object[] {""}, null, null);
			NewLateBinding.LateSet(oExportOutputInfos, null, "TopicName", new object[] {""}, null, null);
			
			if (IsCurAliasExcel())
			{
				if (Operators.CompareString(edSheet.Text, "", false) != 0)
				{
					// Ajoute l'alias de la feuille
					NewLateBinding.LateSet(oExportOutputInfos, null, "FileName", new object[] {"[" + edFile.Text + "]" + edSheet.Text}, null, null);
				}
				if (Operators.CompareString(edCell.Text, "", false) != 0)
				{
					// Ajoute l'alias de la cellule
					NewLateBinding.LateSet(oExportOutputInfos, null, "TopicName", new object[] {edCell.Text + "[" + cbxTopicName.Text + "]"}, null, null);
				}
			}
			
			if (Operators.ConditionalCompareObjectEqual(NewLateBinding.LateGet(oExportOutputInfos, null, "FileName", new object[] {}, null, null, null), "", false))
			{
				// Ajoute le nom du fichier
				NewLateBinding.LateSet(oExportOutputInfos, null, "FileName", new object[] {edFile.Text}, null, null);
			}
			
			if (Operators.ConditionalCompareObjectEqual(NewLateBinding.LateGet(oExportOutputInfos, null, "TopicName", new object[] {}, null, null, null), "", false))
			{
				// Ajoute le nom du topic
				NewLateBinding.LateSet(oExportOutputInfos, null, "TopicName", new object[] {cbxTopicName.Text}, null, null);
			}
			
			// Positionne abort
			NewLateBinding.LateSet(oExportOutputInfos, null, "CanAbort", new object[] {chkCanAbort.Checked}, null, null);
			// Positionne la valeur du miode silencieux
			NewLateBinding.LateSet(oExportOutputInfos, null, "QuietMode", new object[] {chkQuietMode.Checked}, null, null);
			
			// Positionne les valeurs des options cube
			NewLateBinding.LateSet(oExportOutputInfos, null, "RefreshDatas", new object[] {chkRefreshData.Checked}, null, null);
			NewLateBinding.LateSet(oExportOutputInfos, null, "LevelsDefined", new object[] {chkLevelsDefined.Checked}, null, null);
			NewLateBinding.LateSet(oExportOutputInfos, null, "ViewName", new object[] {cbxCubeViewName.Text}, null, null);
			
			result = oExportOutputInfos;
			
			return result;
		}
		
		private void ExportOutput_Load(object sender, EventArgs e)
		{
			// Affiche le nom de l'élément à imprimer
			gboxItemInfos.Text = CyvoVio.My.MyProject.Forms.Main.PrjItemType2DialogLabel(Conversions.ToInteger(NewLateBinding.LateGet(m_oPrjItem, null, "Type", new object[] {}, null, null, null)));
			edItemInfos.Text = Conversions.ToString(NewLateBinding.LateGet(m_oPrjItem, null, "Name", new object[] {}, null, null, null));
			
			bool bCube = false;
			if (Conversions.ToBoolean(Operators.OrObject(Operators.CompareObjectEqual(NewLateBinding.LateGet(m_oPrjItem, null, "Type", new object[] {}, null, null, null), 4, false), Operators.CompareObjectEqual(NewLateBinding.LateGet(m_oPrjItem, null, "Type", new object[] {}, null, null, null), 7, false))))
			{
				bCube = true;
			}
			
			cbxOutputAlias.Items.Clear();
			RegistryKey oAliasKey = Registry.CurrentUser.OpenSubKey("Software\\DataSet\\Output\\Alias", false);
			
			if (oAliasKey == null)
			{
				m_strRegistryHKey = "HKEY_LOCAL_MACHINE";
				oAliasKey = Registry.LocalMachine.OpenSubKey("Software\\DataSet\\Output\\Alias", false);
			}
			
			foreach (string strKey in oAliasKey?.GetValueNames() ?? new string[0])
			{
				if (strKey.Length > 0)
				{
					cbxOutputAlias.Items.Add(strKey);
				}
			}
			
			if (bCube)
			{
				cbxOutputAlias.Items.Add("EXCEL\\PIVOTEXCEL");
				cbxOutputAlias.Items.Add("EXCEL\\ROAMBIFORMAT");
			}
			
			edSheet.Text = "Sheet1";
			edCell.Text = "A1";
			
			CbxIterateOn.SelectedIndex = 0;
			DlgUpdateComboFromParameters(cbxIterateTo);
			
			chkSendFileByMail.Checked = CyvoVio.My.MyProject.Forms.Main.m_ScriptInfos.m_bSendMail;
			
			cbxCubeViewName.Items.Clear();
			if (bCube)
			{
				gboxOptions.Enabled = true;
				System.Collections.IEnumerator enumerator = default(System.Collections.IEnumerator);
				try
				{
					enumerator = ((System.Collections.IEnumerable) NewLateBinding.LateGet(m_oPrjItem, null, "Views", new object[] {}, null, null, null)).GetEnumerator();
					while (enumerator.MoveNext())
					{
						object oView = enumerator.Current;
						if (Operators.ConditionalCompareObjectEqual(NewLateBinding.LateGet(oView, null, "Type", new object[] {}, null, null, null), 0, false))
						{
							cbxCubeViewName.Items.Add(NewLateBinding.LateGet(oView, null, "Name", new object[] {}, null, null, null));
						}
					}
				}
				finally
				{
					if (enumerator is IDisposable)
					{
						(enumerator as IDisposable).Dispose();
					}
				}
				
				if (cbxCubeViewName.Items.Count > 0)
				{
					cbxCubeViewName.SelectedIndex = 0;
				}
			}
			else
			{
				cbxCubeViewName.Enabled = false;
			}
		}
		
		private string GetRegCurBaseCfgName()
		{
			object Value = CyvoVio.My.MyProject.Computer.Registry.GetValue(m_strRegistryHKey + "\\Software\\DataSet\\Output\\Alias", cbxOutputAlias.Text, null);
			
			return Conversions.ToString(Value);
		}
		
		private string GetRegCurCfgInfos(string strInfosName, string strDefault = null)
		{
			string strCurKey = m_strRegistryHKey + "\\Software\\DataSet\\Output\\Config\\" + cbxOutputAlias.Text;
			object Key = CyvoVio.My.MyProject.Computer.Registry.GetValue(strCurKey, strInfosName, strDefault);
			
			return Conversions.ToString(Key);
		}
		
		private bool IsOutputAliasExportCubeToExcel()
		{
			return Operators.CompareString(cbxOutputAlias.Text, "EXCEL\\PIVOTEXCEL", false) == 0 | Operators.CompareString(cbxOutputAlias.Text, "EXCEL\\ROAMBIFORMAT", false) == 0;
		}
		
		private bool IsCurAliasExcel()
		{
			bool result;
			
			string strCurBaseCfgName = GetRegCurBaseCfgName();
			if (Operators.CompareString(strCurBaseCfgName, "Excel", false) == 0 | Operators.CompareString(strCurBaseCfgName, "XLSX", false) == 0 | Operators.CompareString(strCurBaseCfgName, "Excel XLS", false) == 0 | Operators.CompareString(strCurBaseCfgName, "Excel XLSX", false) == 0)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			
			return result;
		}
		
		private void cbxOutputAlias_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (GetRegCurCfgInfos("Filter") == null & !IsOutputAliasExportCubeToExcel())
			{
				btnBrowseFile.Enabled = false;
			}
			else
			{
				btnBrowseFile.Enabled = true;
			}
			
			// Si dans la cadre d'un export PIVOTABLE ne propose pas d'édition
			bool bCell = false;
			edCell.Enabled = false;
			
			cbxTopicName.Items.Clear();
			
			string strCurBaseCfgName = GetRegCurBaseCfgName();
			
			if (Operators.CompareString(strCurBaseCfgName, "Database", false) == 0)
			{
				cbxTopicName.Items.Add("CREATE");
				cbxTopicName.Items.Add("INSERT");
				cbxTopicName.Items.Add("APPEND");
				cbxTopicName.Items.Add("DELETE");
				cbxTopicName.Items.Add("DROP");
				
				btnBrowseTopic.Enabled = true;
			}
			else
			{
				if (Operators.CompareString(strCurBaseCfgName, "ASCII", false) == 0 | Operators.CompareString(strCurBaseCfgName, "File Text Format", false) == 0 | Operators.CompareString(strCurBaseCfgName, "XML", false) == 0)
				{
					cbxTopicName.Items.Add("ERASE");
					cbxTopicName.Items.Add("APPEND");
				}
				else if (IsCurAliasExcel())
				{
					cbxTopicName.Items.Add("ERASESHEET");
					cbxTopicName.Items.Add("ERASEFILE");
					cbxTopicName.Items.Add("INSERT");
					cbxTopicName.Items.Add("REPLACE");
					
					bCell = true;
				}
				
				btnBrowseTopic.Enabled = false;
			}
			
			if (cbxTopicName.Items.Count > 0)
			{
				cbxTopicName.SelectedIndex = 0;
			}
			
			// Si pas d'export excel, gake le masque de la cellule et de la feuille
			stSheet.Enabled = bCell;
			edSheet.Enabled = bCell;
			stCell.Enabled = bCell;
			edCell.Enabled = bCell;
		}
		
		private void chkSendFileByMail_Click(object sender, EventArgs e)
		{
			if (chkSendFileByMail.Checked)
			{
				CyvoVio.My.MyProject.Forms.DlgInfosBase.chkSendFileByMail();
			}
		}
		
		private void CbxIterateOn_SelectedIndexChanged(object sender, EventArgs e)
		{
			OnIterationTypeChanged(CbxIterateOn, cbxIterateFrom, cbxIterateTo);
			
			if (CbxIterateOn.SelectedIndex == 0)
			{
				// Quand pas d'itérations lance le traitement rapidement
				OK_Button.Enabled = true;
			}
			else
			{
				OK_Button.Enabled = false;
			}
		}
		
		private void SaveFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			edFile.Text = SaveFileDialog1.FileName;
		}
		
		private void btnBrowseFile_Click(object sender, EventArgs e)
		{
			SaveFileDialog1.Filter = GetRegCurCfgInfos("Filter");
			if (Operators.CompareString(SaveFileDialog1.Filter, "", false) == 0)
			{
				SaveFileDialog1.Filter = "All files|*.*||";
				if (IsItemCube())
				{
					SaveFileDialog1.Filter = "Excel 2007 Files|*.xlsm|" + SaveFileDialog1.Filter;
				}
			}
			
			SaveFileDialog1.ShowDialog();
		}
		
		private void OpenFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			cbxTopicName.Text = OpenFileDialog1.FileName;
		}
		
		private void btnBrowseTopic_Click(object sender, EventArgs e)
		{
			OpenFileDialog1.Filter = "FMT Files|*.fmt||";
			OpenFileDialog1.ShowDialog();
		}
		
		private void btnScript_Click(object sender, EventArgs e)
		{
			object oExportOutput = GetObjectExportOutput();
			
			SaveScriptDialog SaveDlg = new SaveScriptDialog();
			CyvoVio.My.MyProject.Forms.Main.m_ScriptInfos.m_bSendMail = chkSendFileByMail.Checked;
			CyvoVio.My.MyProject.Forms.Main.m_ScriptInfos.m_fIterateOnType = CbxIterateOn.SelectedIndex;
			CyvoVio.My.MyProject.Forms.Main.m_ScriptInfos.m_strIterateOn = cbxIterateFrom.Text;
			CyvoVio.My.MyProject.Forms.Main.m_ScriptInfos.m_strIterateTo = cbxIterateTo.Text;
			ScriptExportOutput?.Invoke(oExportOutput, CyvoVio.My.MyProject.Forms.Main.m_ScriptInfos, ref SaveDlg.m_strScript);
			SaveDlg.ShowDialog();
		}
		
		private void OK_Button_Click(object sender, EventArgs e)
		{
			if (CbxIterateOn.SelectedIndex == 0)
			{
				object oExportOutput = GetObjectExportOutput();
				
				// Lance l'exportation SANS script
				NewLateBinding.LateCall(m_oProject, null, "Export", new object[] {m_oPrjItem, oExportOutput}, null, null, null, true);
				
				Interaction.MsgBox("Export terminated!");
			}
			else
			{
				Interaction.MsgBox("You must pass throw script file to use iteration.");
			}
		}
		
		private void Cancel_Button_Click(object sender, EventArgs e)
		{
			object oExportOutputInfos = GetObjectExportOutput();
			Clear();
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Close();
		}
	}
}
