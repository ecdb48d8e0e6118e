/*
 * Shows a modal print dialog for one project item and turns its choices into a late-bound
 * print-settings object taken from the project. Both project references are inherited fields, and
 * the caller must set them before showing the form. On load, the dialog labels the item and shows
 * cube options for item types 3, 4 and 7. It fills the iteration target list and sets control
 * enabling from the designer's default radio choices. Print builds the settings with
 * GetObjectPrintInfos and passes them with the item to the project's d7Print, checking ReturnCode
 * before and after. Script builds the same settings and copies the mail and iteration choices into
 * the main form's shared m_ScriptInfos. It then raises ScriptPrint so a subscriber can write the
 * script text into a SaveScriptDialog. While iteration is anything but <None>, Print is disabled,
 * so iteration reaches only the script path.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace CyvoVio
{
    [DesignerGenerated()]
    public class PrintDialog : DlgInfosBase
    {
        /// <summary>
        /// strScript is passed by ref, so a handler writes the generated script straight into the
        /// SaveScriptDialog's m_strScript field. oPrintInfos is the object built by
        /// GetObjectPrintInfos, and ScriptInfos is the main form's shared instance after this
        /// dialog has updated it.
        /// </summary>
        public delegate void ScriptPrintEventHandler(object oPrintInfos, CScriptInfos ScriptInfos, ref string strScriptOut);
        /// <summary>
        /// Raised only from btnScript_Click. With no subscriber, the save dialog opens with
        /// whatever script text it started with.
        /// </summary>
        public event ScriptPrintEventHandler ScriptPrint;

        public PrintDialog() : base()
        {
            // Attached before InitializeComponent. PrintDialog_Load immediately late-binds on
            // m_oPrjItem, so the item must already be assigned when the form is shown.
            Load += PrintDialog_Load;

            // This call is required by the designer.
            InitializeComponent();
        }

        // Form overrides dispose to clean up the component list.
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            // The standard designer dispose pattern: components is disposed only on an explicit
            // dispose, not from a finalizer.
            try
            {
                if (disposing && components is object)
                {
                    // components is never assigned in InitializeComponent, so the null test
                    // normally skips this call.
                    components.Dispose();
                }
            }
            finally
            {
                // Placed in finally so the base form is disposed even if disposing the component
                // container throws.
                base.Dispose(disposing);
            }
        }

        // Required by the Windows Form Designer
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Each control's backing field is reached only through the same-named property below.
        /// InitializeComponent assigns through those properties, so their setters are what attach
        /// the event handlers.
        /// </summary>
        [AccessedThroughProperty("OK_Button")]
        private Button _OK_Button;
        [AccessedThroughProperty("radAllPages")]
        private RadioButton _radAllPages;
        [AccessedThroughProperty("radPages")]
        private RadioButton _radPages;
        [AccessedThroughProperty("edFrom")]
        private TextBox _edFrom;
        [AccessedThroughProperty("edTo")]
        private TextBox _edTo;
        [AccessedThroughProperty("GroupBox1")]
        private GroupBox _GroupBox1;
        [AccessedThroughProperty("radptChoosePrinter")]
        private RadioButton _radptChoosePrinter;
        [AccessedThroughProperty("radptPDF")]
        private RadioButton _radptPDF;
        [AccessedThroughProperty("radptDefault")]
        private RadioButton _radptDefault;
        [AccessedThroughProperty("GroupBox2")]
        private GroupBox _GroupBox2;
        [AccessedThroughProperty("stTo")]
        private Label _stTo;
        [AccessedThroughProperty("stFrom")]
        private Label _stFrom;
        [AccessedThroughProperty("btnBrowseFilePDF")]
        private Button _btnBrowseFilePDF;
        [AccessedThroughProperty("edFilePDF")]
        private TextBox _edFilePDF;
        [AccessedThroughProperty("stFilePDF")]
        private Label _stFilePDF;
        [AccessedThroughProperty("gboxOptions")]
        private GroupBox _gboxOptions;
        [AccessedThroughProperty("chkLevelsDefined")]
        private CheckBox _chkLevelsDefined;
        [AccessedThroughProperty("chkRefreshData")]
        private CheckBox _chkRefreshData;
        [AccessedThroughProperty("gboxItemInfos")]
        private GroupBox _gboxItemInfos;
        [AccessedThroughProperty("edItemInfos")]
        private TextBox _edItemInfos;
        [AccessedThroughProperty("SaveFileDialog1")]
        private SaveFileDialog _SaveFileDialog1;
        [AccessedThroughProperty("btnScript")]
        private Button _btnScript;
        [AccessedThroughProperty("chkQuietMode")]
        private CheckBox _chkQuietMode;
        [AccessedThroughProperty("cbxIterateTo")]
        private ComboBox _cbxIterateTo;
        [AccessedThroughProperty("stParameters")]
        private Label _stParameters;
        [AccessedThroughProperty("Cancel_Button")]
        private Button _Cancel_Button;
        [AccessedThroughProperty("Label1")]
        private Label _Label1;
        [AccessedThroughProperty("CbxIterateOn")]
        private ComboBox _CbxIterateOn;
        [AccessedThroughProperty("gpxIteration")]
        private GroupBox _gpxIteration;
        [AccessedThroughProperty("cbxIterateFrom")]
        private ComboBox _cbxIterateFrom;
        [AccessedThroughProperty("chkSendFileByMail")]
        private CheckBox _chkSendFileByMail;

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            OK_Button = new Button();
            radAllPages = new RadioButton();
            radPages = new RadioButton();
            edFrom = new TextBox();
            edTo = new TextBox();
            GroupBox1 = new GroupBox();
            stTo = new Label();
            stFrom = new Label();
            radptChoosePrinter = new RadioButton();
            radptPDF = new RadioButton();
            radptDefault = new RadioButton();
            GroupBox2 = new GroupBox();
            chkSendFileByMail = new CheckBox();
            gpxIteration = new GroupBox();
            cbxIterateFrom = new ComboBox();
            Label1 = new Label();
            cbxIterateTo = new ComboBox();
            CbxIterateOn = new ComboBox();
            stParameters = new Label();
            chkQuietMode = new CheckBox();
            btnBrowseFilePDF = new Button();
            edFilePDF = new TextBox();
            stFilePDF = new Label();
            gboxOptions = new GroupBox();
            chkLevelsDefined = new CheckBox();
            chkRefreshData = new CheckBox();
            gboxItemInfos = new GroupBox();
            edItemInfos = new TextBox();
            SaveFileDialog1 = new SaveFileDialog();
            btnScript = new Button();
            Cancel_Button = new Button();
            GroupBox1.SuspendLayout();
            GroupBox2.SuspendLayout();
            gpxIteration.SuspendLayout();
            gboxOptions.SuspendLayout();
            gboxItemInfos.SuspendLayout();
            SuspendLayout();
            // 
            // OK_Button
            // 
            OK_Button.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            OK_Button.Location = new Point(99, 502);
            OK_Button.Name = "OK_Button";
            OK_Button.Size = new Size(67, 23);
            OK_Button.TabIndex = 0;
            OK_Button.Text = "Print";
            // 
            // radAllPages
            // 
            radAllPages.AutoSize = true;
            radAllPages.Checked = true;
            radAllPages.Location = new Point(17, 23);
            radAllPages.Name = "radAllPages";
            radAllPages.Size = new Size(69, 17);
            radAllPages.TabIndex = 1;
            radAllPages.TabStop = true;
            radAllPages.Text = "&All Pages";
            radAllPages.UseVisualStyleBackColor = true;
            // 
            // radPages
            // 
            radPages.AutoSize = true;
            radPages.Location = new Point(17, 47);
            radPages.Name = "radPages";
            radPages.Size = new Size(55, 17);
            radPages.TabIndex = 2;
            radPages.TabStop = true;
            radPages.Text = "&Pages";
            radPages.UseVisualStyleBackColor = true;
            // 
            // edFrom
            // 
            edFrom.Location = new Point(133, 48);
            edFrom.Name = "edFrom";
            edFrom.Size = new Size(38, 20);
            edFrom.TabIndex = 4;
            // 
            // edTo
            // 
            edTo.Location = new Point(194, 48);
            edTo.Name = "edTo";
            edTo.Size = new Size(38, 20);
            edTo.TabIndex = 4;
            // 
            // GroupBox1
            // 
            GroupBox1.Controls.Add(stTo);
            GroupBox1.Controls.Add(stFrom);
            GroupBox1.Controls.Add(edTo);
            GroupBox1.Controls.Add(radAllPages);
            GroupBox1.Controls.Add(edFrom);
            GroupBox1.Controls.Add(radPages);
            GroupBox1.Location = new Point(12, 330);
            GroupBox1.Name = "GroupBox1";
            GroupBox1.Size = new Size(408, 78);
            GroupBox1.TabIndex = 5;
            GroupBox1.TabStop = false;
            GroupBox1.Text = "Print range";
            // 
            // stTo
            // 
            stTo.AutoSize = true;
            stTo.Location = new Point(174, 51);
            stTo.Name = "stTo";
            stTo.Size = new Size(19, 13);
            stTo.TabIndex = 6;
            stTo.Text = "to:";
            // 
            // stFrom
            // 
            stFrom.AutoSize = true;
            stFrom.Location = new Point(97, 51);
            stFrom.Name = "stFrom";
            stFrom.Size = new Size(30, 13);
            stFrom.TabIndex = 5;
            stFrom.Text = "from:";
            // 
            // radptChoosePrinter
            // 
            radptChoosePrinter.AutoSize = true;
            radptChoosePrinter.Location = new Point(17, 48);
            radptChoosePrinter.Name = "radptChoosePrinter";
            radptChoosePrinter.Size = new Size(93, 17);
            radptChoosePrinter.TabIndex = 6;
            radptChoosePrinter.TabStop = true;
            radptChoosePrinter.Text = "Choose printer";
            radptChoosePrinter.UseVisualStyleBackColor = true;
            // 
            // radptPDF
            // 
            radptPDF.AutoSize = true;
            radptPDF.Location = new Point(17, 73);
            radptPDF.Name = "radptPDF";
            radptPDF.Size = new Size(70, 17);
            radptPDF.TabIndex = 7;
            radptPDF.TabStop = true;
            radptPDF.Text = "Print PDF";
            radptPDF.UseVisualStyleBackColor = true;
            // 
            // radptDefault
            // 
            radptDefault.AutoSize = true;
            radptDefault.Checked = true;
            radptDefault.Location = new Point(17, 23);
            radptDefault.Name = "radptDefault";
            radptDefault.Size = new Size(59, 17);
            radptDefault.TabIndex = 8;
            radptDefault.TabStop = true;
            radptDefault.Text = "Default";
            radptDefault.UseVisualStyleBackColor = true;
            // 
            // GroupBox2
            // 
            GroupBox2.Controls.Add(chkSendFileByMail);
            GroupBox2.Controls.Add(gpxIteration);
            GroupBox2.Controls.Add(chkQuietMode);
            GroupBox2.Controls.Add(btnBrowseFilePDF);
            GroupBox2.Controls.Add(edFilePDF);
            GroupBox2.Controls.Add(stFilePDF);
            GroupBox2.Controls.Add(radptPDF);
            GroupBox2.Controls.Add(radptDefault);
            GroupBox2.Controls.Add(radptChoosePrinter);
            GroupBox2.Location = new Point(12, 64);
            GroupBox2.Name = "GroupBox2";
            GroupBox2.Size = new Size(408, 256);
            GroupBox2.TabIndex = 9;
            GroupBox2.TabStop = false;
            GroupBox2.Text = "Print type";
            // 
            // chkSendFileByMail
            // 
            chkSendFileByMail.AutoSize = true;
            chkSendFileByMail.Location = new Point(38, 199);
            chkSendFileByMail.Name = "chkSendFileByMail";
            chkSendFileByMail.Size = new Size(106, 17);
            chkSendFileByMail.TabIndex = 34;
            chkSendFileByMail.Text = "Send File by Mail";
            chkSendFileByMail.UseVisualStyleBackColor = true;
            // 
            // gpxIteration
            // 
            gpxIteration.Controls.Add(cbxIterateFrom);
            gpxIteration.Controls.Add(Label1);
            gpxIteration.Controls.Add(cbxIterateTo);
            gpxIteration.Controls.Add(CbxIterateOn);
            gpxIteration.Controls.Add(stParameters);
            gpxIteration.Location = new Point(67, 118);
            gpxIteration.Name = "gpxIteration";
            gpxIteration.Size = new Size(335, 74);
            gpxIteration.TabIndex = 33;
            gpxIteration.TabStop = false;
            gpxIteration.Text = "Iteration";
            // 
            // cbxIterateFrom
            // 
            cbxIterateFrom.FormattingEnabled = true;
            cbxIterateFrom.Location = new Point(113, 19);
            cbxIterateFrom.Name = "cbxIterateFrom";
            cbxIterateFrom.Size = new Size(219, 21);
            cbxIterateFrom.Sorted = true;
            cbxIterateFrom.TabIndex = 33;
            // 
            // Label1
            // 
            Label1.AutoSize = true;
            Label1.Location = new Point(6, 48);
            Label1.Name = "Label1";
            Label1.Size = new Size(23, 13);
            Label1.TabIndex = 32;
            Label1.Text = "To:";
            // 
            // cbxIterateTo
            // 
            cbxIterateTo.FormattingEnabled = true;
            cbxIterateTo.Location = new Point(31, 45);
            cbxIterateTo.Name = "cbxIterateTo";
            cbxIterateTo.Size = new Size(301, 21);
            cbxIterateTo.TabIndex = 30;
            // 
            // CbxIterateOn
            // 
            CbxIterateOn.DropDownStyle = ComboBoxStyle.DropDownList;
            CbxIterateOn.FormattingEnabled = true;
            CbxIterateOn.Items.AddRange(new object[] { "<None>", "Parameter", "Query" });
            CbxIterateOn.Location = new Point(31, 19);
            CbxIterateOn.Name = "CbxIterateOn";
            CbxIterateOn.Size = new Size(79, 21);
            CbxIterateOn.TabIndex = 31;
            // 
            // stParameters
            // 
            stParameters.AutoSize = true;
            stParameters.Location = new Point(3, 22);
            stParameters.Name = "stParameters";
            stParameters.Size = new Size(24, 13);
            stParameters.TabIndex = 29;
            stParameters.Text = "On:";
            // 
            // chkQuietMode
            // 
            chkQuietMode.AutoSize = true;
            chkQuietMode.Location = new Point(17, 230);
            chkQuietMode.Name = "chkQuietMode";
            chkQuietMode.Size = new Size(81, 17);
            chkQuietMode.TabIndex = 19;
            chkQuietMode.Text = "Quiet Mode";
            chkQuietMode.UseVisualStyleBackColor = true;
            // 
            // btnBrowseFilePDF
            // 
            btnBrowseFilePDF.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            btnBrowseFilePDF.Location = new Point(375, 92);
            btnBrowseFilePDF.Name = "btnBrowseFilePDF";
            btnBrowseFilePDF.Size = new Size(27, 20);
            btnBrowseFilePDF.TabIndex = 11;
            btnBrowseFilePDF.Text = "...";
            btnBrowseFilePDF.TextAlign = ContentAlignment.TopCenter;
            btnBrowseFilePDF.UseVisualStyleBackColor = true;
            // 
            // edFilePDF
            // 
            edFilePDF.Location = new Point(67, 92);
            edFilePDF.Name = "edFilePDF";
            edFilePDF.Size = new Size(302, 20);
            edFilePDF.TabIndex = 10;
            // 
            // stFilePDF
            // 
            stFilePDF.AutoSize = true;
            stFilePDF.Location = new Point(35, 95);
            stFilePDF.Name = "stFilePDF";
            stFilePDF.Size = new Size(26, 13);
            stFilePDF.TabIndex = 9;
            stFilePDF.Text = "File:";
            // 
            // gboxOptions
            // 
            gboxOptions.Controls.Add(chkLevelsDefined);
            gboxOptions.Controls.Add(chkRefreshData);
            gboxOptions.Enabled = false;
            gboxOptions.Location = new Point(12, 419);
            gboxOptions.Name = "gboxOptions";
            gboxOptions.Size = new Size(408, 71);
            gboxOptions.TabIndex = 10;
            gboxOptions.TabStop = false;
            gboxOptions.Text = "Cube options";
            // 
            // chkLevelsDefined
            // 
            chkLevelsDefined.AutoSize = true;
            chkLevelsDefined.Location = new Point(17, 42);
            chkLevelsDefined.Name = "chkLevelsDefined";
            chkLevelsDefined.Size = new Size(113, 17);
            chkLevelsDefined.TabIndex = 1;
            chkLevelsDefined.Text = "Apply layout levels";
            chkLevelsDefined.UseVisualStyleBackColor = true;
            // 
            // chkRefreshData
            // 
            chkRefreshData.AutoSize = true;
            chkRefreshData.Location = new Point(17, 20);
            chkRefreshData.Name = "chkRefreshData";
            chkRefreshData.Size = new Size(87, 17);
            chkRefreshData.TabIndex = 0;
            chkRefreshData.Text = "Refresh data";
            chkRefreshData.UseVisualStyleBackColor = true;
            // 
            // gboxItemInfos
            // 
            gboxItemInfos.Controls.Add(edItemInfos);
            gboxItemInfos.Location = new Point(12, 5);
            gboxItemInfos.Name = "gboxItemInfos";
            gboxItemInfos.Size = new Size(407, 44);
            gboxItemInfos.TabIndex = 12;
            gboxItemInfos.TabStop = false;
            gboxItemInfos.Text = "...";
            // 
            // edItemInfos
            // 
            edItemInfos.BackColor = SystemColors.Menu;
            edItemInfos.BorderStyle = BorderStyle.None;
            edItemInfos.Cursor = Cursors.Arrow;
            edItemInfos.Location = new Point(6, 19);
            edItemInfos.Name = "edItemInfos";
            edItemInfos.ReadOnly = true;
            edItemInfos.Size = new Size(396, 13);
            edItemInfos.TabIndex = 12;
            edItemInfos.Text = "...";
            edItemInfos.TextAlign = HorizontalAlignment.Center;
            // 
            // btnScript
            // 
            btnScript.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnScript.Location = new Point(18, 502);
            btnScript.Name = "btnScript";
            btnScript.Size = new Size(75, 23);
            btnScript.TabIndex = 13;
            btnScript.Text = "Script...";
            btnScript.UseVisualStyleBackColor = true;
            // 
            // Cancel_Button
            // 
            Cancel_Button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Cancel_Button.DialogResult = DialogResult.Cancel;
            Cancel_Button.Location = new Point(353, 502);
            Cancel_Button.Name = "Cancel_Button";
            Cancel_Button.Size = new Size(67, 23);
            Cancel_Button.TabIndex = 1;
            Cancel_Button.Text = "Close";
            // 
            // PrintDialog
            // 
            AcceptButton = OK_Button;
            AutoScaleDimensions = new SizeF(6.0f, 13.0f);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = Cancel_Button;
            ClientSize = new Size(431, 537);
            Controls.Add(Cancel_Button);
            Controls.Add(OK_Button);
            Controls.Add(btnScript);
            Controls.Add(gboxItemInfos);
            Controls.Add(gboxOptions);
            Controls.Add(GroupBox2);
            Controls.Add(GroupBox1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PrintDialog";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Print";

            GroupBox1.ResumeLayout(false);
            GroupBox1.PerformLayout();
            GroupBox2.ResumeLayout(false);
            GroupBox2.PerformLayout();
            gpxIteration.ResumeLayout(false);
            gpxIteration.PerformLayout();
            gboxOptions.ResumeLayout(false);
            gboxOptions.PerformLayout();
            gboxItemInfos.ResumeLayout(false);
            gboxItemInfos.PerformLayout();
            ResumeLayout(false);
        }

        /// <summary>
        /// Exposes the Print button. Its setter keeps OK_Button_Click attached to whichever button
        /// is current.
        /// </summary>
        internal virtual Button OK_Button
        {
            get
            {
                return _OK_Button;
            }

            // Synchronized locks the form instance for the duration of the setter, so two
            // assignments cannot interleave their unhook and hook steps.
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // The handler delegate is built once and used both to remove and to add. Removal
                // matches by target and method, so this unhooks the handler attached by an earlier
                // assignment.
                EventHandler eventHandler = OK_Button_Click;
                if (_OK_Button is object)
                {
                    // The handler is unhooked from the outgoing button first. Without this, a
                    // replaced button would keep invoking OK_Button_Click.
                    _OK_Button.Click -= eventHandler;
                }

                _OK_Button = value;
                // A null value is allowed: the field is cleared and no handler is attached.
                if (_OK_Button is object)
                {
                    _OK_Button.Click += eventHandler;
                }
            }
        }

        internal virtual RadioButton radAllPages
        {
            get
            {
                return _radAllPages;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // radAllPages and radPages share this handler. Switching between them raises
                // CheckedChanged on both, so onPrintRangeChanged runs twice, with the same result
                // each time.
                EventHandler eventHandler = radAllPages_CheckedChanged;
                if (_radAllPages is object)
                {
                    _radAllPages.CheckedChanged -= eventHandler;
                }

                _radAllPages = value;
                if (_radAllPages is object)
                {
                    _radAllPages.CheckedChanged += eventHandler;
                }
            }
        }

        internal virtual RadioButton radPages
        {
            get
            {
                return _radPages;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // Uses radAllPages_CheckedChanged as well, so selecting Pages also refreshes the
                // enabled state of the range fields.
                EventHandler eventHandler = radAllPages_CheckedChanged;
                if (_radPages is object)
                {
                    _radPages.CheckedChanged -= eventHandler;
                }

                _radPages = value;
                if (_radPages is object)
                {
                    _radPages.CheckedChanged += eventHandler;
                }
            }
        }

        internal virtual TextBox edFrom
        {
            get
            {
                return _edFrom;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // Plain setter with no event wiring; the page range text is read only when the
                // settings object is built.
                _edFrom = value;
            }
        }

        internal virtual TextBox edTo
        {
            get
            {
                return _edTo;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _edTo = value;
            }
        }

        internal virtual GroupBox GroupBox1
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

        internal virtual RadioButton radptChoosePrinter
        {
            get
            {
                return _radptChoosePrinter;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // All three print-type radios share PrintType_CheckedChanged, so any change of
                // print type re-evaluates the PDF-related controls.
                EventHandler eventHandler = PrintType_CheckedChanged;
                if (_radptChoosePrinter is object)
                {
                    _radptChoosePrinter.CheckedChanged -= eventHandler;
                }

                _radptChoosePrinter = value;
                if (_radptChoosePrinter is object)
                {
                    _radptChoosePrinter.CheckedChanged += eventHandler;
                }
            }
        }

        internal virtual RadioButton radptPDF
        {
            get
            {
                return _radptPDF;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = PrintType_CheckedChanged;
                if (_radptPDF is object)
                {
                    _radptPDF.CheckedChanged -= eventHandler;
                }

                _radptPDF = value;
                if (_radptPDF is object)
                {
                    _radptPDF.CheckedChanged += eventHandler;
                }
            }
        }

        internal virtual RadioButton radptDefault
        {
            get
            {
                return _radptDefault;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler eventHandler = PrintType_CheckedChanged;
                if (_radptDefault is object)
                {
                    _radptDefault.CheckedChanged -= eventHandler;
                }

                _radptDefault = value;
                if (_radptDefault is object)
                {
                    _radptDefault.CheckedChanged += eventHandler;
                }
            }
        }

        internal virtual GroupBox GroupBox2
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

        internal virtual Label stTo
        {
            get
            {
                return _stTo;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _stTo = value;
            }
        }

        internal virtual Label stFrom
        {
            get
            {
                return _stFrom;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _stFrom = value;
            }
        }

        internal virtual Button btnBrowseFilePDF
        {
            get
            {
                return _btnBrowseFilePDF;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // Hooks the "..." button, which opens the save dialog for the PDF path.
                EventHandler eventHandler = btnBrowseFilePDF_Click;
                if (_btnBrowseFilePDF is object)
                {
                    _btnBrowseFilePDF.Click -= eventHandler;
                }

                _btnBrowseFilePDF = value;
                if (_btnBrowseFilePDF is object)
                {
                    _btnBrowseFilePDF.Click += eventHandler;
                }
            }
        }

        internal virtual TextBox edFilePDF
        {
            get
            {
                return _edFilePDF;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _edFilePDF = value;
            }
        }

        internal virtual Label stFilePDF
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

        internal virtual GroupBox gboxOptions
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

        internal virtual CheckBox chkLevelsDefined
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

        internal virtual CheckBox chkRefreshData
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

        internal virtual GroupBox gboxItemInfos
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

        internal virtual TextBox edItemInfos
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

        internal virtual SaveFileDialog SaveFileDialog1
        {
            get
            {
                return _SaveFileDialog1;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // FileOk rather than the ShowDialog result is what copies the chosen file name
                // into edFilePDF.
                CancelEventHandler cancelEventHandler = SaveFileDialog1_FileOk;
                if (_SaveFileDialog1 is object)
                {
                    _SaveFileDialog1.FileOk -= cancelEventHandler;
                }

                _SaveFileDialog1 = value;
                if (_SaveFileDialog1 is object)
                {
                    _SaveFileDialog1.FileOk += cancelEventHandler;
                }
            }
        }

        internal virtual Button btnScript
        {
            get
            {
                return _btnScript;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // Hooks the Script... button, the only path that raises ScriptPrint.
                EventHandler eventHandler = btnScript_Click;
                if (_btnScript is object)
                {
                    _btnScript.Click -= eventHandler;
                }

                _btnScript = value;
                if (_btnScript is object)
                {
                    _btnScript.Click += eventHandler;
                }
            }
        }

        internal virtual CheckBox chkQuietMode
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

        internal virtual ComboBox cbxIterateTo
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

        internal virtual Label stParameters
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

        internal virtual Button Cancel_Button
        {
            get
            {
                return _Cancel_Button;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // The Close button also has DialogResult.Cancel from the designer, and this
                // handler additionally clears the project references.
                EventHandler eventHandler = Cancel_Button_Click;
                if (_Cancel_Button is object)
                {
                    _Cancel_Button.Click -= eventHandler;
                }

                _Cancel_Button = value;
                if (_Cancel_Button is object)
                {
                    _Cancel_Button.Click += eventHandler;
                }
            }
        }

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

        internal virtual ComboBox CbxIterateOn
        {
            get
            {
                return _CbxIterateOn;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // Wired to SelectedIndexChanged, so the assignment in PrintDialog_Load runs this
                // handler too, not only user choices.
                EventHandler eventHandler = CbxIterateOn_SelectedIndexChanged;
                if (_CbxIterateOn is object)
                {
                    _CbxIterateOn.SelectedIndexChanged -= eventHandler;
                }

                _CbxIterateOn = value;
                if (_CbxIterateOn is object)
                {
                    _CbxIterateOn.SelectedIndexChanged += eventHandler;
                }
            }
        }

        internal virtual GroupBox gpxIteration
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

        internal virtual ComboBox cbxIterateFrom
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

        internal virtual CheckBox chkSendFileByMail
        {
            get
            {
                return _chkSendFileByMail;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // Wired to Click, not CheckedChanged. Setting Checked from code in
                // PrintDialog_Load therefore does not open the SMTP settings window; only a user
                // click does.
                EventHandler eventHandler = chkSendFileByMail_Click;
                if (_chkSendFileByMail is object)
                {
                    _chkSendFileByMail.Click -= eventHandler;
                }

                _chkSendFileByMail = value;
                if (_chkSendFileByMail is object)
                {
                    _chkSendFileByMail.Click += eventHandler;
                }
            }
        }

        
        // Function to clear member
        private void Clear()
        {
            // Drops both project references. It is called only from the Close button, after which
            // the dialog cannot build settings or print.
            m_oProject = null;
            m_oPrjItem = null;
        }

        /// <summary>
        /// Reads the project's PrintInfos object, writes every dialog choice onto it by late-bound
        /// property sets, and returns that same object. Both Print and Script use it, so the two
        /// paths send identical settings.
        /// </summary>
        private object GetObjectPrintInfos()
        {
            // The return value is only ever the object read from the project. The default here is
            // overwritten before returning.
            object GetObjectPrintInfosRet = default;
            // Object enregistreur d'information 1
            object oPrintInfos = NewLateBinding.LateGet(m_oProject, null, "PrintInfos", new object[] { }, null, null, null);

            // Give parent window hwnd to printinfos
            NewLateBinding.LateSet(oPrintInfos, null, "WndParent", new object[] { Handle }, null, null);
            // With Pages selected, the raw text of the from and to boxes is passed unconverted.
            // Any conversion or validation happens on the receiving object's side.
            if (radPages.Checked)
            {
                NewLateBinding.LateSet(oPrintInfos, null, "FromPage", new object[] { edFrom.Text }, null, null);
                NewLateBinding.LateSet(oPrintInfos, null, "ToPage", new object[] { edTo.Text }, null, null);
            }
            else
            {
                // When All Pages is selected, the fixed pair 0 and -1 is sent as the range,
                // whatever the text boxes contain.
                NewLateBinding.LateSet(oPrintInfos, null, "FromPage", new object[] { 0 }, null, null);
                NewLateBinding.LateSet(oPrintInfos, null, "ToPage", new object[] { -1 }, null, null);
            }

            // PrintDirect
            NewLateBinding.LateSet(oPrintInfos, null, "PrintDirect", new object[] { !(radptChoosePrinter.Checked) }, null, null);
            // PrintToFile
            NewLateBinding.LateSet(oPrintInfos, null, "PrintToFile", new object[] { radptPDF.Checked }, null, null);
            // PrintDirect above is false only for Choose printer, so Default and Print PDF both
            // count as direct. The output file name is written only in PDF mode and is left
            // untouched otherwise.
            if (radptPDF.Checked)
                NewLateBinding.LateSet(oPrintInfos, null, "OutFileName", new object[] { edFilePDF.Text }, null, null);

            // FormatPDF
            NewLateBinding.LateSet(oPrintInfos, null, "FormatPDF", new object[] { radptPDF.Checked }, null, null);
            // QuietMode
            NewLateBinding.LateSet(oPrintInfos, null, "QuietMode", new object[] { chkQuietMode.Checked }, null, null);
            // Cube options
            NewLateBinding.LateSet(oPrintInfos, null, "RefreshDatas", new object[] { chkRefreshData.Checked }, null, null);
            // Both cube options are sent for every item type, even when gboxOptions was hidden at
            // load. In that case their designer default (unchecked) is what gets sent.
            NewLateBinding.LateSet(oPrintInfos, null, "LevelsDefined", new object[] { chkLevelsDefined.Checked }, null, null);
            // The same object the project handed out is returned, already modified, so the project
            // sees these settings even before d7Print is called.
            GetObjectPrintInfosRet = oPrintInfos;
            return GetObjectPrintInfosRet;
        }


        /// <summary>
        /// Prepares the dialog from m_oPrjItem. It titles the group from the item type, shows the
        /// name, resets iteration and sets all dependent enabled states from the current radio
        /// choices.
        /// </summary>
        private void PrintDialog_Load(object sender, EventArgs e)
        {
            // Hidden first so that only the three matched types below turn the cube options on.
            // Every other type keeps them hidden.
            gboxOptions.Visible = false;
            // The main form maps the item's numeric type to the caption of the item group box.
            gboxItemInfos.Text = My.MyProject.Forms.Main.PrjItemType2DialogLabel(Conversions.ToInteger(NewLateBinding.LateGet(m_oPrjItem, null, "Type", new object[] { }, null, null, null)));
            object Type = NewLateBinding.LateGet(m_oPrjItem, null, "Type", new object[] { }, null, null, null);
            // The VB object comparison lets Type arrive as any boxed numeric type. For example, a
            // type of 4 matches here as an integer or as a double.
            if (Operators.ConditionalCompareObjectEqual(Type, 3, false))
            {
                // dim
                gboxOptions.Visible = true;
            }
            else if (Operators.ConditionalCompareObjectEqual(Type, 4, false))
            {
                // cube
                gboxOptions.Visible = true;
            }
            else if (Operators.ConditionalCompareObjectEqual(Type, 7, false))
            {
                // sheet
                gboxOptions.Visible = true;
            }

            // The item name is shown in a read-only, borderless text box styled like a label.
            edItemInfos.Text = Conversions.ToString(NewLateBinding.LateGet(m_oPrjItem, null, "Name", new object[] { }, null, null, null));
            // Index 0 is "<None>". Setting it raises CbxIterateOn_SelectedIndexChanged, which
            // resets the iteration combos and enables Print.
            CbxIterateOn.SelectedIndex = 0;
            // Fills the iteration target combo from the project parameters, using a helper the
            // dialog inherits.
            DlgUpdateComboFromParameters(cbxIterateTo);
            // The designer creates this group disabled; it is enabled here, while its visibility
            // was already decided above.
            gboxOptions.Enabled = true;
            // The designer defaults are Default print type and All Pages. These two calls
            // therefore start with the PDF file, iteration, mail and page-number controls
            // disabled.
            OnPrintTypeChanged();
            onPrintRangeChanged();
            // Restores the mail choice last stored in the shared script settings, so it carries
            // over between openings of the dialog.
            chkSendFileByMail.Checked = My.MyProject.Forms.Main.m_ScriptInfos.m_bSendMail;
            // The mail option stays usable only in PDF mode, matching what OnPrintTypeChanged
            // sets.
            chkSendFileByMail.Enabled = radptPDF.Checked;
        }

        /// <summary>
        /// Runs only on a user click that leaves the box checked. Unchecking does nothing further,
        /// and the SMTP settings are requested on the shared default DlgInfosBase form instance.
        /// </summary>
        private void chkSendFileByMail_Click(object sender, EventArgs e)
        {
            if (chkSendFileByMail.Checked)
            {
                // Ouverture de la fenêtre de saisie des paramètres de connexion au serveur SMTP
                My.MyProject.Forms.DlgInfosBase.chkSendFileByMail();
            }
        }

        /// <summary>
        /// Every PDF-only control follows radptPDF: file label, path box, browse button, iteration
        /// group and mail option.
        /// </summary>
        private void OnPrintTypeChanged()
        {
            stFilePDF.Enabled = radptPDF.Checked;
            edFilePDF.Enabled = radptPDF.Checked;
            btnBrowseFilePDF.Enabled = radptPDF.Checked;
            gpxIteration.Enabled = radptPDF.Checked;
            chkSendFileByMail.Enabled = radptPDF.Checked;
        }

        /// <summary>
        /// Also raised for the radio being unchecked. Reading current state rather than the sender
        /// keeps the result correct whichever event arrives last.
        /// </summary>
        private void PrintType_CheckedChanged(object sender, EventArgs e)
        {
            OnPrintTypeChanged();
        }

        /// <summary>
        /// FileOk fires only when the user confirms a file, so cancelling the save dialog leaves
        /// the previous path in place.
        /// </summary>
        private void SaveFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            edFilePDF.Text = SaveFileDialog1.FileName;
        }

        private void btnBrowseFilePDF_Click(object sender, EventArgs e)
        {
            // The filter is reset on every browse before the dialog is shown. The ShowDialog
            // result is ignored because FileOk already copies the path.
            SaveFileDialog1.Filter = "PDF Files|*.pdf||";
            SaveFileDialog1.ShowDialog();
        }

        private void CbxIterateOn_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The inherited helper gets the type combo plus both target combos and reconfigures
            // them for the chosen iteration type.
            OnIterationTypeChanged(CbxIterateOn, cbxIterateFrom, cbxIterateTo);
            // Only "<None>" keeps Print enabled. Choosing Parameter or Query disables it, so
            // iterated output has to go through the script path.
            if (CbxIterateOn.SelectedIndex == 0)
                OK_Button.Enabled = true;
            else
                OK_Button.Enabled = false;
        }

        /// <summary>
        /// The from and to labels and boxes are editable only while Pages is selected.
        /// </summary>
        private void onPrintRangeChanged()
        {
            stFrom.Enabled = radPages.Checked;
            edFrom.Enabled = radPages.Checked;
            stTo.Enabled = radPages.Checked;
            edTo.Enabled = radPages.Checked;
        }

        private void radAllPages_CheckedChanged(object sender, EventArgs e)
        {
            onPrintRangeChanged();
        }

        private void btnScript_Click(object sender, EventArgs e)
        {
            // Built from the same settings as a real print, so the script reflects exactly what
            // Print would have sent.
            object oPrintInfos = GetObjectPrintInfos();
            var qscriptsavedlg = new SaveScriptDialog();

            // Récupération des data
            My.MyProject.Forms.Main.m_ScriptInfos.m_bSendMail = chkSendFileByMail.Checked;
            // The index is stored as is: 0 for <None>, 1 for Parameter, 2 for Query, in the
            // combo's designer order.
            My.MyProject.Forms.Main.m_ScriptInfos.m_fIterateOnType = CbxIterateOn.SelectedIndex;
            // The text of cbxIterateFrom is stored as the iterate-on value and cbxIterateTo's text
            // as the target. Typed text counts as well as picked entries.
            My.MyProject.Forms.Main.m_ScriptInfos.m_strIterateOn = cbxIterateFrom.Text;
            My.MyProject.Forms.Main.m_ScriptInfos.m_strIterateTo = cbxIterateTo.Text;

            // sending GenerateScript event
            ScriptPrint?.Invoke(oPrintInfos, My.MyProject.Forms.Main.m_ScriptInfos, ref qscriptsavedlg.m_strScript);
            // Shows the save dialog with whatever script the ScriptPrint handler wrote through the
            // ref parameter.
            qscriptsavedlg.ShowDialog();
        }

        #region Dialog Buttons

        /// <summary>
        /// Prints only when no iteration is selected. It rebuilds the settings, checks them, calls
        /// d7Print and reports the outcome. The dialog stays open afterwards for further prints.
        /// </summary>
        private void OK_Button_Click(object sender, EventArgs e)
        {
            if (CbxIterateOn.SelectedIndex == 0)
            {
                object oPrintInfos = GetObjectPrintInfos();
                // A null result is reported and nothing is printed.
                if (oPrintInfos is null)
                {
                    Interaction.MsgBox("Print PDF process from Runtime failed!", MsgBoxStyle.Information, null);
                    return;
                }
                else if (Conversions.ToInteger(NewLateBinding.LateGet(oPrintInfos, null, "ReturnCode", new object[] { }, null, null, null)) < 0)
                {
                    // A negative ReturnCode read from the settings before printing stops the print
                    // with this message.
                    Interaction.MsgBox("Process Failed!", MsgBoxStyle.Information, null);
                    return;
                }

                // Print
                object argoPrjItem = m_oPrjItem;
                // The arguments go in an array so values written back by the late-bound call can
                // be read from it afterwards.
                object[] printArgs = new object[] { argoPrjItem, oPrintInfos };
                // The copy-back flags mark both arguments for copying back, so a by-reference
                // d7Print can replace the item or the settings object in printArgs.
                NewLateBinding.LateCall(m_oProject, null, "d7Print", printArgs, null, null, new bool[] { true, true }, true);
                // Picks up a settings object that d7Print may have replaced, so the result check
                // below reads the post-print state.
                oPrintInfos = printArgs[1];
                // After printing, either a null settings object or a negative ReturnCode counts as
                // failure.
                if (oPrintInfos is null || Conversions.ToInteger(NewLateBinding.LateGet(oPrintInfos, null, "ReturnCode", new object[] { }, null, null, null)) < 0)
                {
                    Interaction.MsgBox("Process Failed!", MsgBoxStyle.Information, null);
                    return;
                }

                // Reached only when both the pre-print and post-print checks pass.
                Interaction.MsgBox("Print terminated!", MsgBoxStyle.Information, null);
            }
            else
                Interaction.MsgBox("You must pass throw script file to use iteration.", MsgBoxStyle.Information, null);

        }

        private void Cancel_Button_Click(object sender, EventArgs e)
        {
            // Clear
            Clear();
            // Sets the cancel result explicitly before closing, matching the button's designer
            // DialogResult.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #endregion
    }
}
