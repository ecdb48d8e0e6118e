/*
 * Shows one table, read through an IRFCExtractorHelper, in a read-only grid. The constructor loads
 * the data at once, then registers the form in a dictionary shared with the caller under the key
 * bapiName.parameter. Closing the form removes that entry. Read errors appear in a warning box
 * instead of propagating.
 */
using ZalviRo.dordelix.Gui;
using ZalviRo.dordelix.Gui.Misc;
using ZalviRo.Core.Forms;
using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Sap.MethodsViewer;
using DDIXLib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Sap.MethodsViewer
{
	public class FormTableView : Form
	{

		IRFCExtractorHelper iRFCExtractorHelper;
		string bapiName;
		string tableName;
		/// <summary>
		/// Keeps the registration key so FormClosed removes exactly the entry this instance added.
		/// </summary>
		string windowKey;
		/// <summary>
		/// Shared with the opener and other instances.
		/// </summary>
		Dictionary<string, Form> mapOpenedTableViewWindowsWindows;

		private IContainer components = null;
		private DataGridView dataGridView1;

		public FormTableView(IRFCExtractorHelper iRFCExtractorHelper, string bapiName, string parameter, string tableName, Dictionary<string, Form> mapOpenedTableViewWindowsWindows)
		{
			InitializeComponent();
			this.iRFCExtractorHelper = iRFCExtractorHelper;
			this.bapiName = bapiName;
			this.tableName = tableName;
			Text = $"{bapiName}(... {parameter} {tableName}[] ...)";
			this.mapOpenedTableViewWindowsWindows = mapOpenedTableViewWindowsWindows;
			// Runs before registration, so a form whose read fails is still registered.
			updateGrid();

			// register the window in order to show only one instance per (bapi,parameter) combination.
			var key = bapiName + @"." + parameter;
			windowKey = key;
			// Indexer assignment overwrites an existing entry for the same key, where Add would
			// throw.
			this.mapOpenedTableViewWindowsWindows[key] = this;
		}

		private void FormTableView_Load(object sender, EventArgs e)
		{
			// Widths follow cell contents only and ignore header text.
			dataGridView1.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCellsExceptHeader);
		}

		private void updateGrid()
		{
			using (new WaitCursor())
				try
				{

					DataTable table = iRFCExtractorHelper.ReadTable(tableName);

					var mySourceSet = new DataSet();
					mySourceSet.Tables.Add(table);

					dataGridView1.DataSource = mySourceSet;
					// Binds only if ReadTable returned a table whose TableName is "data".
					dataGridView1.DataMember = @"data";
					dataGridView1.ReadOnly = true;
					return;
				}
				catch (Exception e)
				{
					// After a failed read the grid stays empty, but the form still opens.
					MessageBox.Show(e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
		}

		private void FormTableView_FormClosed(object sender, FormClosedEventArgs e)
		{
			// unregister this instance of the Form.
			mapOpenedTableViewWindowsWindows.Remove(windowKey);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FormTableView));
			dataGridView1 = new DataGridView();
			((ISupportInitialize)dataGridView1).BeginInit();
			SuspendLayout();

			dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridView1.Dock = DockStyle.Fill;
			dataGridView1.Location = new Point(0, 0);
			dataGridView1.Name = @"dataGridView1";
			dataGridView1.ReadOnly = true;
			dataGridView1.Size = new Size(749, 303);
			dataGridView1.TabIndex = 0;

			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(749, 303);
			Controls.Add(dataGridView1);
			Icon = (Icon)resources.GetObject(@"$this.Icon");
			Name = @"FormTableView";
			SizeGripStyle = SizeGripStyle.Show;
			Text = @"FormTableView";
			Load += FormTableView_Load;
			FormClosed += FormTableView_FormClosed;
			((ISupportInitialize)dataGridView1).EndInit();
			ResumeLayout(false);
		}
	}
}
