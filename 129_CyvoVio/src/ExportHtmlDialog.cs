/*
 * Lets the user pick a target HTML file and export options for one project item, then export it
 * directly or hand the settings to a script handler. Both the Export button and the Script button
 * build the export settings object through GetObjectExportHTML, which reads the current control
 * values, so the settings always match what is on screen at click time. The iteration combo
 * decides which path is open: direct export is enabled only while it shows its first entry.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.ComponentModel;
using System.Windows.Forms;

namespace CyvoVio
{
	public partial class ExportHtmlDialog : DlgInfosBase
	{
		public delegate void ScriptExportHTMLEventHandler(object oExportHTMLInfos, CScriptInfos ScriptInfos, ref string strScriptOut);
		
		public event ScriptExportHTMLEventHandler ScriptExportHTML;

		public ExportHtmlDialog()
		{
			// The Load handler is attached before InitializeComponent, so it is in place before
			// the form is first shown.
			Load += ExportHtml_Load;
			InitializeComponent();
		}
		
		/// <summary>
		/// Drops the references to the project and the item so the dialog no longer holds them
		/// after Cancel.
		/// </summary>
		private void Clear()
		{
			m_oProject = null;
			m_oPrjItem = null;
		}
		
		// update object with dialog
		private object GetObjectExportHTML()
		{
			object functionReturnValue = null;
			// Takes the project's ExportHTMLInfos object through late binding and overwrites its
			// properties with the window handle and the checkbox states.
			object ret = NewLateBinding.LateGet(m_oProject, null, "ExportHTMLInfos", new object[] {}, null, null, null);
			object argobjet = this.Handle;
			NewLateBinding.LateSet(ret, null, "WndParent", new object[] {argobjet}, null, null);
			NewLateBinding.LateSet(ret, null, "FileName", new object[] {edFile.Text}, null, null);
			NewLateBinding.LateSet(ret, null, "ExportToWebServer", new object[] {chkExportToWebServer.Checked}, null, null);
			NewLateBinding.LateSet(ret, null, "CanAbort", new object[] {chkCanAbort.Checked}, null, null);
			NewLateBinding.LateSet(ret, null, "QuietMode", new object[] {chkQuietMode.Checked}, null, null);
			NewLateBinding.LateSet(ret, null, "RefreshDatas", new object[] {chkRefreshData.Checked}, null, null);
			NewLateBinding.LateSet(ret, null, "LevelsDefined", new object[] {chkLevelsDefined.Checked}, null, null);
			functionReturnValue = ret;
			return functionReturnValue;
		}
		
		
		// init dialog
		private void ExportHtml_Load(System.Object sender, System.EventArgs e)
		{
			gboxItemInfos.Text = My.MyProject.Forms.Main.PrjItemType2DialogLabel(Conversions.ToInteger(NewLateBinding.LateGet(m_oPrjItem, null, "Type", new object[] {}, null, null, null)));
			edItemInfos.Text = Conversions.ToString(NewLateBinding.LateGet(m_oPrjItem, null, "Name", new object[] {}, null, null, null));
			// Setting index 0 fires CbxIterateOn_SelectedIndexChanged, which enables the Export
			// button on first display.
			CbxIterateOn.SelectedIndex = 0;
			DlgUpdateComboFromParameters(cbxIterateTo);
			// Cube options are enabled only when the item Type equals 4 or 7; for any other type
			// they stay disabled, as set in the designer.
			if (Conversions.ToBoolean(Operators.OrObject(Operators.CompareObjectEqual(NewLateBinding.LateGet(m_oPrjItem, null, "Type", new object[] {}, null, null, null), 4, false), Operators.CompareObjectEqual(NewLateBinding.LateGet(m_oPrjItem, null, "Type", new object[] {}, null, null, null), 7, false))))
			{
				gboxOptions.Enabled = true;
			}
		}
		
		private void SaveFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			edFile.Text = SaveFileDialog1.FileName;
		}
		
		
		private void btnBrowseFile_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog1.Filter = "HTML Files|*.html||";
			SaveFileDialog1.ShowDialog();
		}
		
		// Manage iteration
		private void CbxIterateOn_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Index 0 is "<None>"; choosing "Parameter" or "Query" disables direct export, so
			// iteration can only go through a script.
			OnIterationTypeChanged(CbxIterateOn, cbxIterateFrom, cbxIterateTo);
			// no iteration = activate export button
			if (CbxIterateOn.SelectedIndex == 0)
			{
				OK_Button.Enabled = true;
			}
			else
			{
				OK_Button.Enabled = false;
			}
		}
		
		// Edit your Export HTML script 
		private void btnScript_Click(object sender, System.EventArgs e)
		{
			object oExportHTML = GetObjectExportHTML();
			SaveScriptDialog dlg = new SaveScriptDialog();
			// The iteration choice is stored in the shared script info before the event is raised,
			// so the handler sees the current selection.
			My.MyProject.Forms.Main.m_ScriptInfos.m_fIterateOnType = CbxIterateOn.SelectedIndex;
			My.MyProject.Forms.Main.m_ScriptInfos.m_strIterateOn = cbxIterateFrom.Text;
			My.MyProject.Forms.Main.m_ScriptInfos.m_strIterateTo = cbxIterateTo.Text;
			ScriptExportHTMLEventHandler handler = ScriptExportHTML;
			if (handler != null)
			{
				// The handler writes the script text into dlg.m_strScript through the ref argument
				// before that dialog is shown.
				handler(oExportHTML, My.MyProject.Forms.Main.m_ScriptInfos, ref dlg.m_strScript);
			}
			dlg.ShowDialog();
		}
		
		
		private void OK_Button_Click(System.Object sender, System.EventArgs e)
		{
			// only export if iteration is disabled
			if (CbxIterateOn.SelectedIndex == 0)
			{
				object oExportHTML = GetObjectExportHTML();
				{
					object tmp = m_oProject;
					string name = "Export";
					object[] args = {m_oPrjItem, oExportHTML};
					bool[] bTypes = {true, true};
					// Both arguments are passed with copy-back flags, so if Export replaces either
					// by reference, the new values are written back into m_oPrjItem and
					// oExportHTML.
					NewLateBinding.LateCall(tmp, null, name, args, null, null, bTypes, true);
					if (bTypes[0])
					{
						m_oPrjItem = args[0];
					}
					if (bTypes[1])
					{
						oExportHTML = args[1];
					}
				}
				Interaction.MsgBox("Export terminated!", MsgBoxStyle.Information);
			}
			else
			{
				Interaction.MsgBox("You must pass throw script file to use iteration.", MsgBoxStyle.Information);
			}
		}
		
		
		private void Cancel_Button_Click(System.Object sender, System.EventArgs e)
		{
			Clear();
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
