/*
 * Shows a late-bound parameter collection in a four-column list (Name, Type, Keyword, Value) and
 * lets the user change the value of the selected parameter. When the form loads it enumerates
 * m_oParameters and reads Name, Type, ValueKeyword and Value from each item by late binding.
 * Selecting a row copies its keyword into the text box. Leaving the text box writes that text to
 * the parameter's Value. Double-clicking a row or pressing the browse button opens
 * BrowseDataParamDialog and applies its value. Both edit paths look the parameter up again through
 * the collection's Item member, using the row's name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace CyvoVio
{
    /// <summary>
    /// Each control is exposed as a property. The setters that carry handlers detach them from the
    /// old control before attaching them to the new one, so assignments in InitializeComponent wire
    /// the events.
    /// </summary>
    [DesignerGenerated()]
    public class ParametersDialog : Form
    {

        // le formulaire remplace la méthode Dispose pour nettoyer la liste des composants.
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            // The finally block makes sure base.Dispose still runs if disposing the component
            // container throws.
            try
            {
                if (disposing && components is object)
                    components.Dispose();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        // requis par le Concepteur Windows Form
        private System.ComponentModel.IContainer components;

        // REMARQUE : la procédure suivante est requise par le Concepteur Windows Form
        // Elle peut être modifiée en utilisant le Concepteur Windows Form.  
        // Ne la modifiez pas en utilisant l'éditeur de code.
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            TableLayoutPanel1 = new TableLayoutPanel();
            Cancel_Button = new Button();
            ListView1 = new ListView();
            Label1 = new Label();
            edValue = new TextBox();
            btnBrowse = new Button();
            TableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // TableLayoutPanel1
            // 
            TableLayoutPanel1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            TableLayoutPanel1.ColumnCount = 2;
            TableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            TableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            TableLayoutPanel1.Controls.Add(Cancel_Button, 1, 0);
            TableLayoutPanel1.Location = new Point(268, 274);
            TableLayoutPanel1.Name = "TableLayoutPanel1";
            TableLayoutPanel1.RowCount = 1;
            TableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            TableLayoutPanel1.Size = new Size(146, 29);
            TableLayoutPanel1.TabIndex = 0;
            // 
            // Cancel_Button
            // 
            Cancel_Button.Anchor = AnchorStyles.None;
            Cancel_Button.DialogResult = DialogResult.Cancel;
            Cancel_Button.Location = new Point(76, 3);
            Cancel_Button.Name = "Cancel_Button";
            Cancel_Button.Size = new Size(67, 23);
            Cancel_Button.TabIndex = 1;
            Cancel_Button.Text = "Close";
            // 
            // ListView1
            // 
            ListView1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            ListView1.FullRowSelect = true;
            ListView1.HideSelection = false;
            ListView1.Location = new Point(10, 12);
            ListView1.Name = "ListView1";
            ListView1.Size = new Size(405, 202);
            ListView1.TabIndex = 1;
            ListView1.UseCompatibleStateImageBehavior = false;
            ListView1.View = View.Details;
            // 
            // Label1
            // 
            Label1.AutoSize = true;
            Label1.Location = new Point(12, 224);
            Label1.Name = "Label1";
            Label1.Size = new Size(37, 13);
            Label1.TabIndex = 2;
            Label1.Text = "Value:";
            // 
            // edValue
            // 
            edValue.Location = new Point(54, 221);
            edValue.Name = "edValue";
            edValue.Size = new Size(335, 20);
            edValue.TabIndex = 3;
            // 
            // btnBrowse
            // 
            btnBrowse.Location = new Point(391, 220);
            btnBrowse.Name = "btnBrowse";
            btnBrowse.Size = new Size(24, 23);
            btnBrowse.TabIndex = 4;
            btnBrowse.Text = "...";
            btnBrowse.UseVisualStyleBackColor = true;
            // 
            // ParametersDialog
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = Cancel_Button;
            ClientSize = new Size(426, 315);
            Controls.Add(btnBrowse);
            Controls.Add(edValue);
            Controls.Add(Label1);
            Controls.Add(ListView1);
            Controls.Add(TableLayoutPanel1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ParametersDialog";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Parameters";
            TableLayoutPanel1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        internal virtual TableLayoutPanel TableLayoutPanel1
        {
            get
            {
                return _TableLayoutPanel1;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _TableLayoutPanel1 = value;
            }
        }

        private TableLayoutPanel _TableLayoutPanel1;
        internal virtual Button Cancel_Button
        {
            get
            {
                return _Cancel_Button;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // Removing the handler from the previous button first means a replaced button no
                // longer triggers Cancel_Button_Click, and assigning the same button twice does
                // not register the handler twice.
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

        private Button _Cancel_Button;
        internal virtual ListView ListView1
        {
            get
            {
                return _ListView1;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // Both list handlers are moved together: SelectedIndexChanged feeds the text box
                // and MouseDoubleClick opens the browse dialog.
                EventHandler handler = ListView1_SelectedIndexChanged;
                MouseEventHandler MouseDoubleClick1 = ListView1_MouseDoubleClick;
                if (_ListView1 != null)
                {
                    _ListView1.SelectedIndexChanged -= handler;
                    _ListView1.MouseDoubleClick -= MouseDoubleClick1;
                }

                _ListView1 = value;
                if (_ListView1 != null)
                {
                    _ListView1.SelectedIndexChanged += handler;
                    _ListView1.MouseDoubleClick += MouseDoubleClick1;
                }
            }
        }

        private ListView _ListView1;
        internal virtual Label Label1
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
        internal virtual TextBox edValue
        {
            get
            {
                return _edValue;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // The Leave event is the only place where typed text is committed to a parameter.
                EventHandler handler = edValue_Leave;
                if (_edValue != null)
                {
                    _edValue.Leave -= handler;
                }

                _edValue = value;
                if (_edValue != null)
                {
                    _edValue.Leave += handler;
                }
            }
        }

        private TextBox _edValue;
        internal virtual Button btnBrowse
        {
            get
            {
                return _btnBrowse;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = btnBrowse_Click;
                if (_btnBrowse != null)
                {
                    _btnBrowse.Click -= handler;
                }

                _btnBrowse = value;
                if (_btnBrowse != null)
                {
                    _btnBrowse.Click += handler;
                }
            }
        }

        private Button _btnBrowse;

        /// <summary>
        /// The caller sets this before the form loads. Load enumerates it, and the edit paths call
        /// its Item member with a row name. When it is null the list shows only the column headers.
        /// </summary>
        public object m_oParameters;


        #region Constructeur
        public ParametersDialog()
        {
            // Parameters_Load is subscribed here, so the list is filled when the form is first
            // loaded rather than when it is constructed.
            this.Load += Parameters_Load;
            InitializeComponent();
        }
        #endregion


        #region Get Libel of ZalviRo constants
        /// <summary>
        /// Maps a numeric type code to a display label, for example 5 gives "Double" and 9 gives
        /// "Timestamp". Any code not listed, such as 1 or 3, gives "Unknown".
        /// </summary>
        private string GetLibelParamType(int nParamType)
        {
            switch (nParamType)
            {
                case 2:
                    {
                        return "String";
                    }
                case 4:
                    {
                        return "Long";
                    }
                case 5:
                    {
                        return "Double";
                    }
                case 7:
                    {
                        return "Date";
                    }
                case 8:
                    {
                        return "Time";
                    }
                case 9:
                    {
                        return "Timestamp";
                    }
                default:
                    {
                        return "Unknown";
                    }
            }
        }

        /// <summary>
        /// Keeps only the text before the first "|". For example "AB|CD" gives nPos 2 and returns
        /// "AB". Text without a bar, or with the bar at index 0, is returned whole.
        /// </summary>
        private string GetParamValueKeyword(object oParameter)
        {
            string strValue = Conversions.ToString(NewLateBinding.LateGet(oParameter, null, "ValueKeyword", new object[] {}, null, null, null));
            int nPos = strValue.IndexOf("|");
            if (nPos > 0)
            {
                return strValue.Substring(0, nPos);
            }
            else
            {
                return strValue;
            }
        }
        #endregion


        #region Browse Data Param
        /// <summary>
        /// Returns false when no row is selected or the browse dialog is not closed with OK. It
        /// returns true once the value has been applied and the row refreshed. Only the first
        /// selected row is used.
        /// </summary>
        private bool BrowseDataParam()
        {
            bool functionReturnValue = false;
            if (ListView1.SelectedItems.Count == 0)
                return functionReturnValue;
            ListViewItem lvwItem = ListView1.SelectedItems[0];
            BrowseDataParamDialog oDlg = new BrowseDataParamDialog();
            // The browse dialog receives the whole collection together with the selected row's
            // name.
            oDlg.m_oParameters = RuntimeHelpers.GetObjectValue(m_oParameters);
            oDlg.m_strParamName = lvwItem.Text;
            if (oDlg.ShowDialog() == DialogResult.OK)
            {
                // The late-bound Item call may write its by-reference argument back into args[0],
                // and copyBack[0] decides whether that value is copied into m_strParamName.
                object[] args = new object[] { oDlg.m_strParamName };
                object oParameters = m_oParameters;
                string text = "Item";
                object[] array = args;
                bool[] copyBack = new bool[] { true };
                object oParameter = NewLateBinding.LateGet(oParameters, null, text, array, null, null, copyBack);
                if (copyBack[0])
                {
                    oDlg.m_strParamName = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(args[0]), typeof(string));
                }
                // After the Value is set, the keyword and Value are read back from the parameter,
                // so the row shows what the parameter holds rather than the raw dialog text.
                NewLateBinding.LateSet(RuntimeHelpers.GetObjectValue(oParameter), null, "Value", new object[] { oDlg.m_strParamValue }, null, null);
                edValue.Text = GetParamValueKeyword(RuntimeHelpers.GetObjectValue(oParameter));
                // Sub-item indexes 2 and 3 are the Keyword and Value columns that Parameters_Load
                // creates, so each row is expected to have all four cells.
                lvwItem.SubItems[2].Text = edValue.Text;
                lvwItem.SubItems[3].Text = Conversions.ToString(NewLateBinding.LateGet(oParameter, null, "Value", new object[] {}, null, null, null));
                // Only the two changed columns are resized to fit their new content.
                ListView1.AutoResizeColumn(2, ColumnHeaderAutoResizeStyle.ColumnContent);
                ListView1.AutoResizeColumn(3, ColumnHeaderAutoResizeStyle.ColumnContent);
                functionReturnValue = true;
            }
            return functionReturnValue;
        }
        #endregion


        #region Event Management
        private void Parameters_Load(object sender, EventArgs e)
        {
            // The wait cursor covers the enumeration and late-bound reads, and is reset after the
            // columns are sized.
            this.Cursor = Cursors.WaitCursor;
            // Columns are added only when none exist, so loading the form again does not duplicate
            // the headers.
            if (ListView1.Columns.Count == 0)
            {
                ListView1.Columns.Add("Name");
                ListView1.Columns.Add("Type");
                ListView1.Columns.Add("Keyword");
                ListView1.Columns.Add("Value");
            }

            if (m_oParameters is object)
            {
                foreach (object oParameter in (System.Collections.IEnumerable)m_oParameters)
                {
                    // Items.Add is called late-bound with the parameter's Name, creating a row
                    // whose text is that name. If the argument is written back, it is assigned to
                    // the parameter's Name.
                    var args = new object[] { NewLateBinding.LateGet(oParameter, null, "Name", new object[] {}, null, null, null) };
                    object objectValue1 = RuntimeHelpers.GetObjectValue(ListView1.Items);
                    string text = "Add";
                    object[] array = args;
                    bool[] copyBack = new bool[] { true };
                    ListViewItem lvwItem = (ListViewItem)NewLateBinding.LateGet(objectValue1, null, text, array, null, null, copyBack);
                    if (copyBack[0])
                    {
                        NewLateBinding.LateSetComplex(RuntimeHelpers.GetObjectValue(oParameter), null, "Name", new object[] { args[0] }, null, null, true, false);
                    }

                    // Sub-items are appended in column order: type label, then keyword, then
                    // value.
                    lvwItem.SubItems.Add(GetLibelParamType(Conversions.ToInteger(NewLateBinding.LateGet(oParameter, null, "Type", new object[] {}, null, null, null))));
                    lvwItem.SubItems.Add(GetParamValueKeyword(RuntimeHelpers.GetObjectValue(oParameter)));
                    // A null Value shows "N/A" instead of adding an empty cell, which keeps the
                    // Value column at index 3.
                    if (NewLateBinding.LateGet(oParameter, null, "Value", new object[] {}, null, null, null) is null)
                    {
                        lvwItem.SubItems.Add("N/A");
                    }
                    else
                    {
                        args = new object[] { NewLateBinding.LateGet(oParameter, null, "Value", new object[] {}, null, null, null) };
                        objectValue1 = RuntimeHelpers.GetObjectValue(lvwItem.SubItems);
                        text = "Add";
                        array = args;
                        copyBack = new bool[] { true };
                        // SubItems.Add is called late-bound, so the overload is chosen at run time
                        // from the type of the Value. Any written-back argument is stored into the
                        // parameter's Value.
                        NewLateBinding.LateCall(objectValue1, null, text, array, null, null, copyBack, true);
                        if (copyBack[0])
                        {
                            NewLateBinding.LateSetComplex(RuntimeHelpers.GetObjectValue(oParameter), null, "Value", new object[] { args[0] }, null, null, true, false);
                        }
                    }
                }
            }

            // Columns are sized once, after all rows exist, so each width fits the widest cell.
            ListView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// The Keyword cell (index 2) is copied, not the Value cell. With no selection the text box
        /// keeps its previous text.
        /// </summary>
        private void ListView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ListView1.SelectedItems.Count == 0)
                return;
            edValue.Text = ListView1.SelectedItems[0].SubItems[2].Text;
        }

        /// <summary>
        /// The browse result is ignored because BrowseDataParam refreshes the row itself.
        /// </summary>
        private void ListView1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            BrowseDataParam();
        }

        /// <summary>
        /// Looks up the selected row's parameter, assigns the text box as its Value, then refreshes
        /// Keyword and Value from the parameter. The box is filled with the keyword on selection,
        /// so leaving it unedited writes that keyword as the Value.
        /// </summary>
        private void edValue_Leave(object sender, EventArgs e)
        {
            if (ListView1.SelectedItems.Count == 0)
                return;
            ListViewItem lvwItem = ListView1.SelectedItems[0];
            try
            {
                var args = new object[] { lvwItem.Text };
                object objectValue1 = RuntimeHelpers.GetObjectValue(m_oParameters);
                string text = "Item";
                object[] array = args;
                bool[] copyBack = new bool[] { true };
                object oParameter = NewLateBinding.LateGet(objectValue1, null, text, array, null, null, copyBack);
                // The write-back from the Item call can rename the row's text before the Value is
                // set.
                if (copyBack[0])
                    lvwItem.Text = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(args[0]), typeof(string));
                NewLateBinding.LateSet(RuntimeHelpers.GetObjectValue(oParameter), null, "Value", new object[] { edValue.Text }, null, null);
                lvwItem.SubItems[2].Text = GetParamValueKeyword(RuntimeHelpers.GetObjectValue(oParameter));
                lvwItem.SubItems[3].Text = Conversions.ToString(NewLateBinding.LateGet(oParameter, null, "Value", new object[] {}, null, null, null));
                ListView1.AutoResizeColumn(2, ColumnHeaderAutoResizeStyle.ColumnContent);
                ListView1.AutoResizeColumn(3, ColumnHeaderAutoResizeStyle.ColumnContent);
            }
            catch (Exception ex)
            {
                // A failed lookup or assignment is reported in a message box. Cells not yet
                // updated keep their previous text, and the dialog stays open.
                ProjectData.SetProjectError(ex);
                Interaction.MsgBox(ex.Message, MsgBoxStyle.OkOnly);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Shares BrowseDataParam with the double-click path, and the boolean result is not used.
        /// </summary>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            BrowseDataParam();
        }

        private void Cancel_Button_Click(object sender, EventArgs e)
        {
            // The form's CancelButton is this button, so Escape reaches this handler too and
            // closes the dialog with a Cancel result.
            DialogResult = DialogResult.Cancel;
            Close();
        }
        #endregion
    }
}
