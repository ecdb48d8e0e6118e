/*
 * Hooks a long list of one DataGridView's events (property changes, cells, rows, columns, mouse,
 * keyboard, drag, painting and validation) to handlers in one object, so the grid's event traffic
 * can be watched from one place. The constructor does all the wiring. After that, control only
 * comes in when the grid raises an event. Each handler passes a literal event name, the Default
 * category, the sender and the event args to trace, which tests the category against the
 * categoryFilter mask. The DataError handler also puts the exception text in a message box, and
 * the filter mask is the only state the handlers share.
 */
using System;
using System.Windows.Forms;

namespace ZalviRo.dordelix.Gui.Misc {
    /// <summary>
    /// Keeps no reference to the grid it watches. The grid's event lists hold delegates bound to
    /// this instance, so the tracer stays reachable as long as the grid does, even if the caller
    /// drops the object it constructed. Nothing in the class detaches the handlers, so they stay
    /// attached for the grid's lifetime.
    /// </summary>
    public class DataGridViewEventsTracer {
        private int counter = 0;
        /// <summary>
        /// A bit-mask type: categories combine with | and are tested with &amp;, as trace does. It
        /// is backed by uint so the all-ones pattern 0xffffffff is an ordinary positive value.
        /// </summary>
        [Flags]
        public enum CategoryFilterEnum : uint {
            /// <summary>
            /// Default has the same bit pattern as All, so the two names behave the same in masks
            /// and comparisons. Every handler in the class tags its call with Default, so every
            /// call carries all 32 bits.
            /// </summary>
            Default = 0xffffffffu,
            All     = 0xffffffffu,
            /// <summary>
            /// A mask of zero. ANDed with any category it gives 0, so a filter of None makes the
            /// test in trace fail for every call, and a call tagged None fails under any filter.
            /// </summary>
            None    = 0x00000000u,
        }
        /// <summary>
        /// The mask that trace ANDs each call's category against. It starts as Default (all bits
        /// set) and nothing in the class reassigns it, so with every handler tagging Default the
        /// test in trace passes on every call.
        /// </summary>
        private CategoryFilterEnum categoryFilter = CategoryFilterEnum.Default;
        #region ' -> Subscribe
        /// <summary>
        /// Attaches the handlers to dgv in the order listed. A null dgv throws
        /// NullReferenceException at the first +=, before any handler is attached. Multicast
        /// delegates run in subscription order, so handlers the program attached to the same events
        /// earlier run before these, and later ones run after. Events the grid raised before this
        /// constructor ran, such as ColumnAdded for columns created earlier, are never seen.
        /// </summary>
        public DataGridViewEventsTracer(DataGridView dgv) {
            dgv.AllowUserToAddRowsChanged += new System.EventHandler(dgv_AllowUserToAddRowsChanged);

            dgv.AllowUserToAddRowsChanged += new System.EventHandler(dgv_AllowUserToAddRowsChanged);

            dgv.AllowUserToDeleteRowsChanged += new System.EventHandler(dgv_AllowUserToDeleteRowsChanged);

            dgv.AllowUserToOrderColumnsChanged += new System.EventHandler(dgv_AllowUserToOrderColumnsChanged);

            dgv.AllowUserToResizeColumnsChanged +=
                new System.EventHandler(dgv_AllowUserToResizeColumnsChanged);

            dgv.AllowUserToResizeRowsChanged += new System.EventHandler(dgv_AllowUserToResizeRowsChanged);

            dgv.AlternatingRowsDefaultCellStyleChanged +=
                new System.EventHandler(dgv_AlternatingRowsDefaultCellStyleChanged);

            // This and the next two subscriptions use three different delegate types. A per-column
            // AutoSizeMode change carries the column and its previous mode. The grid-wide
            // AutoSizeColumnsMode change carries an array of previous column modes.
            // AutoSizeRowsMode carries a flag for whether the previous mode auto-sized. Each
            // handler's parameter type has to match its delegate or this will not compile.
            dgv.AutoSizeColumnModeChanged +=
                new System.Windows.Forms.DataGridViewAutoSizeColumnModeEventHandler(
                dgv_AutoSizeColumnModeChanged);

            dgv.AutoSizeColumnsModeChanged +=
                new System.Windows.Forms.DataGridViewAutoSizeColumnsModeEventHandler(
                dgv_AutoSizeColumnsModeChanged);

            dgv.AutoSizeRowsModeChanged +=
                new System.Windows.Forms.DataGridViewAutoSizeModeEventHandler(
                    dgv_AutoSizeRowsModeChanged);

            dgv.BackgroundColorChanged += new System.EventHandler(dgv_BackgroundColorChanged);

            dgv.BindingContextChanged += new System.EventHandler(dgv_BindingContextChanged);

            dgv.BorderStyleChanged += new System.EventHandler(dgv_BorderStyleChanged);

            // CancelRowEdit is a virtual-mode event, like CellValueNeeded, CellValuePushed,
            // NewRowNeeded and RowDirtyStateNeeded below. The grid raises these only while its
            // VirtualMode is true, so on an ordinary grid their handlers never run.
            dgv.CancelRowEdit += new System.Windows.Forms.QuestionEventHandler(dgv_CancelRowEdit);

            dgv.CausesValidationChanged += new System.EventHandler(dgv_CausesValidationChanged);

            dgv.CellBeginEdit +=
                new System.Windows.Forms.DataGridViewCellCancelEventHandler(dgv_CellBeginEdit);

            dgv.CellBorderStyleChanged += new System.EventHandler(dgv_CellBorderStyleChanged);

            dgv.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(dgv_CellClick);

            dgv.CellContentClick +=
                new System.Windows.Forms.DataGridViewCellEventHandler(dgv_CellContentClick);

            dgv.CellContentDoubleClick +=
                new System.Windows.Forms.DataGridViewCellEventHandler(dgv_CellContentDoubleClick);

            dgv.CellContextMenuStripChanged +=
                new System.Windows.Forms.DataGridViewCellEventHandler(dgv_CellContextMenuStripChanged);

            dgv.CellContextMenuStripNeeded +=
                new System.Windows.Forms.DataGridViewCellContextMenuStripNeededEventHandler(
                dgv_CellContextMenuStripNeeded);

            dgv.CellDoubleClick +=
                new System.Windows.Forms.DataGridViewCellEventHandler(dgv_CellDoubleClick);

            dgv.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(dgv_CellEndEdit);

            dgv.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(dgv_CellEnter);

            dgv.CellErrorTextChanged +=
                new System.Windows.Forms.DataGridViewCellEventHandler(dgv_CellErrorTextChanged);

            // CellErrorTextNeeded is raised only when the grid has a DataSource or is in virtual
            // mode, as are CellToolTipTextNeeded, CellContextMenuStripNeeded, RowErrorTextNeeded
            // and RowContextMenuStripNeeded. On an unbound, non-virtual grid these handlers stay
            // silent.
            dgv.CellErrorTextNeeded +=
                new System.Windows.Forms.DataGridViewCellErrorTextNeededEventHandler(
                dgv_CellErrorTextNeeded);

            // CellFormatting is raised whenever a cell's value is formatted for display, which
            // happens for painted cells on each repaint. This handler and trace therefore run far
            // more often than most others here.
            dgv.CellFormatting +=
                new System.Windows.Forms.DataGridViewCellFormattingEventHandler(dgv_CellFormatting);
            dgv.CellLeave += new System.Windows.Forms.DataGridViewCellEventHandler(dgv_CellLeave);

            dgv.CellMouseClick +=
                new System.Windows.Forms.DataGridViewCellMouseEventHandler(dgv_CellMouseClick);

            dgv.CellMouseDoubleClick +=
                new System.Windows.Forms.DataGridViewCellMouseEventHandler(dgv_CellMouseDoubleClick);

            dgv.CellMouseDown +=
                new System.Windows.Forms.DataGridViewCellMouseEventHandler(dgv_CellMouseDown);

            dgv.CellMouseEnter +=
                new System.Windows.Forms.DataGridViewCellEventHandler(dgv_CellMouseEnter);

            dgv.CellMouseLeave +=
                new System.Windows.Forms.DataGridViewCellEventHandler(dgv_CellMouseLeave);

            dgv.CellMouseMove +=
                new System.Windows.Forms.DataGridViewCellMouseEventHandler(dgv_CellMouseMove);

            dgv.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(dgv_CellMouseUp);

            // CellPainting fires inside the grid's paint cycle, as do Paint, RowPrePaint and
            // RowPostPaint. Any work added to trace runs during painting for these events and
            // slows every redraw.
            dgv.CellPainting +=
                new System.Windows.Forms.DataGridViewCellPaintingEventHandler(dgv_CellPainting);
            dgv.CellParsing +=
                new System.Windows.Forms.DataGridViewCellParsingEventHandler(dgv_CellParsing);

            dgv.CellStateChanged += new
                System.Windows.Forms.DataGridViewCellStateChangedEventHandler(dgv_CellStateChanged);

            dgv.CellStyleChanged += new System.Windows.Forms.DataGridViewCellEventHandler(
                dgv_CellStyleChanged);

            dgv.CellStyleContentChanged +=
                new System.Windows.Forms.DataGridViewCellStyleContentChangedEventHandler(
                dgv_CellStyleContentChanged);

            dgv.CellToolTipTextChanged +=
                new System.Windows.Forms.DataGridViewCellEventHandler(dgv_CellToolTipTextChanged);

            dgv.CellToolTipTextNeeded +=
                new System.Windows.Forms.DataGridViewCellToolTipTextNeededEventHandler(
                dgv_CellToolTipTextNeeded);

            dgv.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(dgv_CellValidated);

            dgv.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(
                dgv_CellValidating);

            dgv.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(
                dgv_CellValueChanged);

            // The grid calls this handler from CellValueNeeded to ask for each displayed cell's
            // value in virtual mode, and calls the CellValuePushed handler below when an edited
            // value is committed.
            dgv.CellValueNeeded +=
                new System.Windows.Forms.DataGridViewCellValueEventHandler(dgv_CellValueNeeded);

            dgv.CellValuePushed += new System.Windows.Forms.DataGridViewCellValueEventHandler(
                dgv_CellValuePushed);

            dgv.ChangeUICues += new System.Windows.Forms.UICuesEventHandler(dgv_ChangeUICues);

            dgv.Click += new System.EventHandler(dgv_Click);

            dgv.ClientSizeChanged += new System.EventHandler(dgv_ClientSizeChanged);

            dgv.ColumnAdded += new System.Windows.Forms.DataGridViewColumnEventHandler(dgv_ColumnAdded);

            dgv.ColumnContextMenuStripChanged +=
                new System.Windows.Forms.DataGridViewColumnEventHandler(
                    dgv_ColumnContextMenuStripChanged);

            dgv.ColumnDataPropertyNameChanged +=
                new System.Windows.Forms.DataGridViewColumnEventHandler(dgv_ColumnDataPropertyNameChanged);

            dgv.ColumnDefaultCellStyleChanged +=
                new System.Windows.Forms.DataGridViewColumnEventHandler(dgv_ColumnDefaultCellStyleChanged);

            dgv.ColumnDisplayIndexChanged +=
                new System.Windows.Forms.DataGridViewColumnEventHandler(dgv_ColumnDisplayIndexChanged);

            dgv.ColumnDividerDoubleClick +=
                new
                    System.Windows.Forms.DataGridViewColumnDividerDoubleClickEventHandler(
                dgv_ColumnDividerDoubleClick);

            dgv.ColumnDividerWidthChanged +=
                new System.Windows.Forms.DataGridViewColumnEventHandler(
                dgv_ColumnDividerWidthChanged);

            dgv.ColumnHeaderCellChanged +=
                new System.Windows.Forms.DataGridViewColumnEventHandler(dgv_ColumnHeaderCellChanged);

            dgv.ColumnHeaderMouseClick +=
                new System.Windows.Forms.DataGridViewCellMouseEventHandler(dgv_ColumnHeaderMouseClick);

            dgv.ColumnHeaderMouseDoubleClick +=
                new System.Windows.Forms.DataGridViewCellMouseEventHandler(
                dgv_ColumnHeaderMouseDoubleClick);

            dgv.ColumnHeadersBorderStyleChanged +=
                new System.EventHandler(dgv_ColumnHeadersBorderStyleChanged);

            dgv.ColumnHeadersDefaultCellStyleChanged +=
                new System.EventHandler(dgv_ColumnHeadersDefaultCellStyleChanged);

            dgv.ColumnHeadersHeightChanged += new System.EventHandler(
                dgv_ColumnHeadersHeightChanged);

            dgv.ColumnHeadersHeightSizeModeChanged +=
                new System.Windows.Forms.DataGridViewAutoSizeModeEventHandler(
                dgv_ColumnHeadersHeightSizeModeChanged);

            dgv.ColumnMinimumWidthChanged +=
                new System.Windows.Forms.DataGridViewColumnEventHandler(dgv_ColumnMinimumWidthChanged);

            dgv.ColumnNameChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(
                dgv_ColumnNameChanged);

            dgv.ColumnRemoved += new System.Windows.Forms.DataGridViewColumnEventHandler(
                dgv_ColumnRemoved);

            dgv.ColumnSortModeChanged +=
                new System.Windows.Forms.DataGridViewColumnEventHandler(dgv_ColumnSortModeChanged);

            dgv.ColumnStateChanged += new System.Windows.Forms.DataGridViewColumnStateChangedEventHandler(
                dgv_ColumnStateChanged);

            dgv.ColumnToolTipTextChanged +=
                new System.Windows.Forms.DataGridViewColumnEventHandler(dgv_ColumnToolTipTextChanged);

            dgv.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(
                dgv_ColumnWidthChanged);

            dgv.ContextMenuStripChanged += new System.EventHandler(dgv_ContextMenuStripChanged);

            dgv.ControlAdded += new System.Windows.Forms.ControlEventHandler(dgv_ControlAdded);

            dgv.ControlRemoved += new System.Windows.Forms.ControlEventHandler(dgv_ControlRemoved);

            dgv.CurrentCellChanged += new System.EventHandler(dgv_CurrentCellChanged);

            dgv.CurrentCellDirtyStateChanged +=
                new System.EventHandler(dgv_CurrentCellDirtyStateChanged);

            dgv.CursorChanged += new System.EventHandler(dgv_CursorChanged);

            // DataBindingComplete follows binding work such as a DataSource or DataMember change.
            // Its args carry the ListChangedType that finished the binding.
            dgv.DataBindingComplete +=
                new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(
                dgv_DataBindingComplete);
            dgv.DataError +=
                new System.Windows.Forms.DataGridViewDataErrorEventHandler(dgv_DataError);

            dgv.DataMemberChanged += new System.EventHandler(dgv_DataMemberChanged);

            dgv.DataSourceChanged += new System.EventHandler(dgv_DataSourceChanged);

            dgv.DefaultCellStyleChanged += new System.EventHandler(dgv_DefaultCellStyleChanged);

            dgv.DefaultValuesNeeded +=
                new System.Windows.Forms.DataGridViewRowEventHandler(dgv_DefaultValuesNeeded);

            dgv.DockChanged += new System.EventHandler(dgv_DockChanged);

            dgv.DoubleClick += new System.EventHandler(dgv_DoubleClick);

            // DragEnter, DragOver, DragDrop and DragLeave fire on the grid only as a drop target,
            // that is when its AllowDrop is true.
            dgv.DragDrop += new System.Windows.Forms.DragEventHandler(dgv_DragDrop);

            dgv.DragEnter += new System.Windows.Forms.DragEventHandler(dgv_DragEnter);

            dgv.DragLeave += new System.EventHandler(dgv_DragLeave);

            dgv.DragOver += new System.Windows.Forms.DragEventHandler(dgv_DragOver);

            dgv.EditingControlShowing +=
                new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(
                dgv_EditingControlShowing);

            dgv.EditModeChanged += new System.EventHandler(dgv_EditModeChanged);

            dgv.EnabledChanged += new System.EventHandler(dgv_EnabledChanged);

            dgv.Enter += new System.EventHandler(dgv_Enter);

            // GiveFeedback, and QueryContinueDrag below, fire on the grid as the source of a drag
            // it started with DoDragDrop, not as a drop target.
            dgv.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(dgv_GiveFeedback);

            dgv.GridColorChanged += new System.EventHandler(dgv_GridColorChanged);

            dgv.HelpRequested += new System.Windows.Forms.HelpEventHandler(dgv_HelpRequested);

            dgv.ImeModeChanged += new System.EventHandler(dgv_ImeModeChanged);

            dgv.KeyDown += new System.Windows.Forms.KeyEventHandler(dgv_KeyDown);

            dgv.KeyPress += new System.Windows.Forms.KeyPressEventHandler(dgv_KeyPress);

            dgv.KeyUp += new System.Windows.Forms.KeyEventHandler(dgv_KeyUp);

            dgv.Layout += new System.Windows.Forms.LayoutEventHandler(dgv_Layout);
            dgv.Leave += new System.EventHandler(dgv_Leave);

            dgv.LocationChanged += new System.EventHandler(dgv_LocationChanged);

            dgv.MarginChanged += new System.EventHandler(dgv_MarginChanged);

            dgv.MouseCaptureChanged += new System.EventHandler(dgv_MouseCaptureChanged);

            dgv.MouseClick += new System.Windows.Forms.MouseEventHandler(dgv_MouseClick);

            dgv.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(dgv_MouseDoubleClick);

            dgv.MouseDown += new System.Windows.Forms.MouseEventHandler(dgv_MouseDown);

            dgv.MouseEnter += new System.EventHandler(dgv_MouseEnter);
            dgv.MouseHover += new System.EventHandler(dgv_MouseHover);

            dgv.MouseLeave += new System.EventHandler(dgv_MouseLeave);

            // MouseMove fires repeatedly while the pointer moves. Over a cell the grid also raises
            // CellMouseMove, so each movement there reaches trace twice.
            dgv.MouseMove += new System.Windows.Forms.MouseEventHandler(dgv_MouseMove);

            dgv.MouseUp += new System.Windows.Forms.MouseEventHandler(dgv_MouseUp);

            dgv.Move += new System.EventHandler(dgv_Move);

            dgv.MultiSelectChanged += new System.EventHandler(dgv_MultiSelectChanged);

            dgv.NewRowNeeded += new System.Windows.Forms.DataGridViewRowEventHandler(dgv_NewRowNeeded);

            dgv.Paint += new System.Windows.Forms.PaintEventHandler(dgv_Paint);

            dgv.ParentChanged += new System.EventHandler(dgv_ParentChanged);

            dgv.PreviewKeyDown +=
                new System.Windows.Forms.PreviewKeyDownEventHandler(dgv_PreviewKeyDown);

            dgv.QueryAccessibilityHelp +=
                new System.Windows.Forms.QueryAccessibilityHelpEventHandler(dgv_QueryAccessibilityHelp);

            dgv.QueryContinueDrag +=
                new System.Windows.Forms.QueryContinueDragEventHandler(dgv_QueryContinueDrag);

            dgv.ReadOnlyChanged += new System.EventHandler(dgv_ReadOnlyChanged);

            dgv.RegionChanged += new System.EventHandler(dgv_RegionChanged);
            dgv.Resize += new System.EventHandler(dgv_Resize);

            dgv.RightToLeftChanged += new System.EventHandler(dgv_RightToLeftChanged);

            dgv.RowContextMenuStripChanged +=
                new System.Windows.Forms.DataGridViewRowEventHandler(dgv_RowContextMenuStripChanged);

            dgv.RowContextMenuStripNeeded +=
                new System.Windows.Forms.DataGridViewRowContextMenuStripNeededEventHandler(
                dgv_RowContextMenuStripNeeded);

            dgv.RowDefaultCellStyleChanged +=
                new System.Windows.Forms.DataGridViewRowEventHandler(dgv_RowDefaultCellStyleChanged);

            dgv.RowDirtyStateNeeded += new System.Windows.Forms.QuestionEventHandler(
                dgv_RowDirtyStateNeeded);

            dgv.RowDividerDoubleClick +=
                new System.Windows.Forms.DataGridViewRowDividerDoubleClickEventHandler(
                dgv_RowDividerDoubleClick);

            dgv.RowDividerHeightChanged +=
                new System.Windows.Forms.DataGridViewRowEventHandler(dgv_RowDividerHeightChanged);

            dgv.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(dgv_RowEnter);

            dgv.RowErrorTextChanged +=
                new System.Windows.Forms.DataGridViewRowEventHandler(dgv_RowErrorTextChanged);

            dgv.RowErrorTextNeeded +=
                new System.Windows.Forms.DataGridViewRowErrorTextNeededEventHandler(
                dgv_RowErrorTextNeeded);

            dgv.RowHeaderCellChanged +=
                new System.Windows.Forms.DataGridViewRowEventHandler(dgv_RowHeaderCellChanged);

            dgv.RowHeaderMouseClick +=
                new System.Windows.Forms.DataGridViewCellMouseEventHandler(dgv_RowHeaderMouseClick);

            dgv.RowHeaderMouseDoubleClick +=
                new System.Windows.Forms.DataGridViewCellMouseEventHandler(dgv_RowHeaderMouseDoubleClick);

            dgv.RowHeadersBorderStyleChanged +=
                new System.EventHandler(dgv_RowHeadersBorderStyleChanged);

            dgv.RowHeadersDefaultCellStyleChanged +=
                new System.EventHandler(dgv_RowHeadersDefaultCellStyleChanged);

            dgv.RowHeadersWidthChanged += new System.EventHandler(
                dgv_RowHeadersWidthChanged);

            dgv.RowHeadersWidthSizeModeChanged +=
                new System.Windows.Forms.DataGridViewAutoSizeModeEventHandler(
                dgv_RowHeadersWidthSizeModeChanged);

            dgv.RowHeightChanged += new System.Windows.Forms.DataGridViewRowEventHandler(
                dgv_RowHeightChanged);

            dgv.RowHeightInfoNeeded +=
                new System.Windows.Forms.DataGridViewRowHeightInfoNeededEventHandler(
                dgv_RowHeightInfoNeeded);

            dgv.RowHeightInfoPushed +=
                new System.Windows.Forms.DataGridViewRowHeightInfoPushedEventHandler(
                dgv_RowHeightInfoPushed);

            dgv.RowLeave += new System.Windows.Forms.DataGridViewCellEventHandler(dgv_RowLeave);

            dgv.RowMinimumHeightChanged +=
                new System.Windows.Forms.DataGridViewRowEventHandler(dgv_RowMinimumHeightChanged);

            dgv.RowPostPaint +=
                new System.Windows.Forms.DataGridViewRowPostPaintEventHandler(dgv_RowPostPaint);

            dgv.RowPrePaint +=
                new System.Windows.Forms.DataGridViewRowPrePaintEventHandler(dgv_RowPrePaint);

            dgv.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(
                dgv_RowsAdded);

            dgv.RowsDefaultCellStyleChanged +=
                new System.EventHandler(dgv_RowsDefaultCellStyleChanged);

            dgv.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(
                dgv_RowsRemoved);

            dgv.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(
                dgv_RowStateChanged);

            // RowUnshared fires when a shared row becomes unshared, for example when code reads it
            // through the Rows indexer.
            dgv.RowUnshared += new System.Windows.Forms.DataGridViewRowEventHandler(dgv_RowUnshared);

            dgv.RowValidated += new System.Windows.Forms.DataGridViewCellEventHandler(dgv_RowValidated);

            dgv.RowValidating +=
                new System.Windows.Forms.DataGridViewCellCancelEventHandler(dgv_RowValidating);

            dgv.Scroll += new System.Windows.Forms.ScrollEventHandler(dgv_Scroll);

            dgv.SelectionChanged += new System.EventHandler(dgv_SelectionChanged);

            dgv.SizeChanged += new System.EventHandler(dgv_SizeChanged);

            // SortCompare is raised only when the grid sorts its own rows, meaning no DataSource
            // is set and VirtualMode is false. It is raised once per pair of cell values compared.
            dgv.SortCompare +=
                new System.Windows.Forms.DataGridViewSortCompareEventHandler(dgv_SortCompare);

            dgv.Sorted += new System.EventHandler(dgv_Sorted);

            dgv.SystemColorsChanged += new System.EventHandler(dgv_SystemColorsChanged);

            dgv.TabIndexChanged += new System.EventHandler(dgv_TabIndexChanged);

            dgv.TabStopChanged += new System.EventHandler(dgv_TabStopChanged);

            dgv.UserAddedRow += new System.Windows.Forms.DataGridViewRowEventHandler(dgv_UserAddedRow);

            dgv.UserDeletedRow += new System.Windows.Forms.DataGridViewRowEventHandler(dgv_UserDeletedRow);

            dgv.UserDeletingRow +=
                new System.Windows.Forms.DataGridViewRowCancelEventHandler(dgv_UserDeletingRow);

            dgv.Validated += new System.EventHandler(dgv_Validated);

            dgv.Validating += new System.ComponentModel.CancelEventHandler(dgv_Validating);
            dgv.VisibleChanged += new System.EventHandler(dgv_VisibleChanged);
        }
        #endregion

        #region ' -> Handlers
        /// <summary>
        /// Every handler funnels into this method. Its e parameter is typed as EventArgs, the base
        /// of every args class used here, so one signature accepts them all unconverted. msg is the
        /// literal event name, so renaming a handler leaves the label unchanged.
        /// </summary>
        private void trace(CategoryFilterEnum category, string msg, object sender, System.EventArgs e) {
            // Passes when the call's category and the filter share at least one bit. With the
            // values shown, Default (0xffffffff) & Default (0xffffffff) is 0xffffffff, which is
            // nonzero, so the test passes. If either side were None, 0xffffffff & 0 gives 0 and
            // the test fails.
            if ((category & categoryFilter) != 0) {
            }
        }
        #endregion

        #region ' -> Methods
        /// <summary>
        /// Every handler below calls trace this way: its own sender and args, the Default category,
        /// and its event name as a string literal. None of them read or change the args, so the
        /// grid proceeds as it would with the handler absent, apart from DataError.
        /// </summary>
        private void dgv_AllowUserToAddRowsChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "AllowUserToAddRowsChanged", sender, e);
        }

        private void dgv_AllowUserToDeleteRowsChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "AllowUserToDeleteRowsChanged", sender, e);
        }

        private void dgv_AllowUserToOrderColumnsChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "AllowUserToOrderColumnsChanged", sender, e);
        }

        private void dgv_AllowUserToResizeColumnsChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "AllowUserToResizeColumnsChanged", sender, e);
        }

        private void dgv_AllowUserToResizeRowsChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "AllowUserToResizeRowsChanged", sender, e);
        }

        private void dgv_AlternatingRowsDefaultCellStyleChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "AlternatingRowsDefaultCellStyleChanged", sender, e);
        }

        /// <summary>
        /// e.Column is the column whose AutoSizeMode changed, and e.PreviousMode is the mode it had
        /// before. Both reach trace as part of e.
        /// </summary>
        private void dgv_AutoSizeColumnModeChanged(
            object sender,
            System.Windows.Forms.DataGridViewAutoSizeColumnModeEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "AutoSizeColumnModeChanged", sender, e);
        }

        private void dgv_AutoSizeColumnsModeChanged(
            object sender,
            System.Windows.Forms.DataGridViewAutoSizeColumnsModeEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "AutoSizeColumnsModeChanged", sender, e);
        }

        private void dgv_AutoSizeRowsModeChanged(
            object sender,
            System.Windows.Forms.DataGridViewAutoSizeModeEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "AutoSizeRowsModeChanged", sender, e);
        }

        private void dgv_BackgroundColorChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "BackgroundColorChanged", sender, e);
        }

        private void dgv_BindingContextChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "BindingContextChanged", sender, e);
        }

        private void dgv_BorderStyleChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "BorderStyleChanged", sender, e);
        }

        /// <summary>
        /// The grid reads e.Response after its handlers return. Leaving it as supplied keeps the
        /// grid's own handling of the cancelled row edit.
        /// </summary>
        private void dgv_CancelRowEdit(
            object sender,
            System.Windows.Forms.QuestionEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CancelRowEdit", sender, e);
        }

        private void dgv_CausesValidationChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CausesValidationChanged", sender, e);
        }

        /// <summary>
        /// e.Cancel stays false, so the cell enters edit mode. Setting it here would stop this edit
        /// attempt before any editing control is shown.
        /// </summary>
        private void dgv_CellBeginEdit(
            object sender,
            System.Windows.Forms.DataGridViewCellCancelEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellBeginEdit", sender, e);
        }

        private void dgv_CellBorderStyleChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellBorderStyleChanged", sender, e);
        }

        private void dgv_CellClick(
            object sender,
            System.Windows.Forms.DataGridViewCellEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellClick", sender, e);
        }

        private void dgv_CellContentClick(
            object sender,
            System.Windows.Forms.DataGridViewCellEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellContentClick", sender, e);
        }

        private void dgv_CellContentDoubleClick(
            object sender,
            System.Windows.Forms.DataGridViewCellEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellContentDoubleClick", sender, e);
        }

        private void dgv_CellContextMenuStripChanged(
            object sender,
            System.Windows.Forms.DataGridViewCellEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellContextMenuStripChanged", sender, e);
        }

        /// <summary>
        /// e.ContextMenuStrip is left as the grid supplied it, so the cell shows the menu it would
        /// show without this handler.
        /// </summary>
        private void dgv_CellContextMenuStripNeeded(
            object sender,
            System.Windows.Forms.DataGridViewCellContextMenuStripNeededEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellContextMenuStripNeeded", sender, e);
        }

        private void dgv_CellDoubleClick(
            object sender,
            System.Windows.Forms.DataGridViewCellEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellDoubleClick", sender, e);
        }

        private void dgv_CellEndEdit(
            object sender,
            System.Windows.Forms.DataGridViewCellEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellEndEdit", sender, e);
        }

        private void dgv_CellEnter(
            object sender,
            System.Windows.Forms.DataGridViewCellEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellEnter", sender, e);
        }

        private void dgv_CellErrorTextChanged(
            object sender,
            System.Windows.Forms.DataGridViewCellEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellErrorTextChanged", sender, e);
        }

        /// <summary>
        /// e.ErrorText is left unchanged, so the cell keeps the error text it would have without
        /// this handler.
        /// </summary>
        private void dgv_CellErrorTextNeeded(
            object sender,
            System.Windows.Forms.DataGridViewCellErrorTextNeededEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellErrorTextNeeded", sender, e);
        }

        /// <summary>
        /// e.Value and e.FormattingApplied are left as supplied, so the grid still formats the
        /// value itself using the cell style.
        /// </summary>
        private void dgv_CellFormatting(
            object sender,
            System.Windows.Forms.DataGridViewCellFormattingEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellFormatting", sender, e);
        }

        private void dgv_CellLeave(
            object sender,
            System.Windows.Forms.DataGridViewCellEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellLeave", sender, e);
        }

        private void dgv_CellMouseClick(
            object sender,
            System.Windows.Forms.DataGridViewCellMouseEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellMouseClick", sender, e);
        }

        private void dgv_CellMouseDoubleClick(
            object sender,
            System.Windows.Forms.DataGridViewCellMouseEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellMouseDoubleClick", sender, e);
        }

        private void dgv_CellMouseDown(
            object sender,
            System.Windows.Forms.DataGridViewCellMouseEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellMouseDown", sender, e);
        }

        private void dgv_CellMouseEnter(
            object sender,
            System.Windows.Forms.DataGridViewCellEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellMouseEnter", sender, e);
        }

        private void dgv_CellMouseLeave(
            object sender,
            System.Windows.Forms.DataGridViewCellEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellMouseLeave", sender, e);
        }

        private void dgv_CellMouseMove(
            object sender,
            System.Windows.Forms.DataGridViewCellMouseEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellMouseMove", sender, e);
        }

        private void dgv_CellMouseUp(
            object sender,
            System.Windows.Forms.DataGridViewCellMouseEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellMouseUp", sender, e);
        }

        /// <summary>
        /// e.Handled stays false, so the grid paints the cell normally after this returns.
        /// e.Graphics belongs to the current paint pass, so anything trace does with it has to
        /// finish before returning.
        /// </summary>
        private void dgv_CellPainting(
            object sender,
            System.Windows.Forms.DataGridViewCellPaintingEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellPainting", sender, e);
        }

        /// <summary>
        /// e.ParsingApplied is left as supplied, so the grid converts the edited text to the cell's
        /// value type with its own parsing.
        /// </summary>
        private void dgv_CellParsing(
            object sender,
            System.Windows.Forms.DataGridViewCellParsingEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellParsing", sender, e);
        }

        private void dgv_CellStateChanged(
            object sender,
            System.Windows.Forms.DataGridViewCellStateChangedEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellStateChanged", sender, e);
        }

        private void dgv_CellStyleChanged(
            object sender,
            System.Windows.Forms.DataGridViewCellEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellStyleChanged", sender, e);
        }

        private void dgv_CellStyleContentChanged(
            object sender,
            System.Windows.Forms.DataGridViewCellStyleContentChangedEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellStyleContentChanged", sender, e);
        }

        private void dgv_CellToolTipTextChanged(
            object sender,
            System.Windows.Forms.DataGridViewCellEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellToolTipTextChanged", sender, e);
        }

        /// <summary>
        /// e.ToolTipText is left unchanged, so the cell's tooltip is whatever the grid would show
        /// without this handler.
        /// </summary>
        private void dgv_CellToolTipTextNeeded(
            object sender,
            System.Windows.Forms.DataGridViewCellToolTipTextNeededEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellToolTipTextNeeded", sender, e);
        }

        private void dgv_CellValidated(
            object sender,
            System.Windows.Forms.DataGridViewCellEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellValidated", sender, e);
        }

        /// <summary>
        /// e.Cancel stays false, so the edited value passes validation and the grid goes on to
        /// commit it. Setting Cancel here would keep the user in the cell.
        /// </summary>
        private void dgv_CellValidating(
            object sender,
            System.Windows.Forms.DataGridViewCellValidatingEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellValidating", sender, e);
        }

        private void dgv_CellValueChanged(
            object sender,
            System.Windows.Forms.DataGridViewCellEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellValueChanged", sender, e);
        }

        /// <summary>
        /// e.Value is not set here, so the cell shows whatever value the args hold once this and
        /// any other subscribers return.
        /// </summary>
        private void dgv_CellValueNeeded(
            object sender,
            System.Windows.Forms.DataGridViewCellValueEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellValueNeeded", sender, e);
        }

        /// <summary>
        /// This handler only passes e to trace and keeps no copy of e.Value. Any storage of the
        /// pushed value has to come from another subscriber.
        /// </summary>
        private void dgv_CellValuePushed(
            object sender,
            System.Windows.Forms.DataGridViewCellValueEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CellValuePushed", sender, e);
        }

        private void dgv_ChangeUICues(
            object sender,
            System.Windows.Forms.UICuesEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ChangeUICues", sender, e);
        }

        private void dgv_Click(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "Click", sender, e);
        }

        private void dgv_ClientSizeChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ClientSizeChanged", sender, e);
        }

        private void dgv_ColumnAdded(
            object sender,
            System.Windows.Forms.DataGridViewColumnEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ColumnAdded", sender, e);
        }

        private void dgv_ColumnContextMenuStripChanged(
            object sender,
            System.Windows.Forms.DataGridViewColumnEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ColumnContextMenuStripChanged", sender, e);
        }

        private void dgv_ColumnDataPropertyNameChanged(
            object sender,
            System.Windows.Forms.DataGridViewColumnEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ColumnDataPropertyNameChanged", sender, e);
        }

        private void dgv_ColumnDefaultCellStyleChanged(
            object sender,
            System.Windows.Forms.DataGridViewColumnEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ColumnDefaultCellStyleChanged", sender, e);
        }

        private void dgv_ColumnDisplayIndexChanged(
            object sender,
            System.Windows.Forms.DataGridViewColumnEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ColumnDisplayIndexChanged", sender, e);
        }

        /// <summary>
        /// e.Handled stays false, so the grid still auto-sizes the column after the user
        /// double-clicks its divider.
        /// </summary>
        private void dgv_ColumnDividerDoubleClick(
            object sender,
            System.Windows.Forms.DataGridViewColumnDividerDoubleClickEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ColumnDividerDoubleClick", sender, e);
        }

        private void dgv_ColumnDividerWidthChanged(
            object sender,
            System.Windows.Forms.DataGridViewColumnEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ColumnDividerWidthChanged", sender, e);
        }

        private void dgv_ColumnHeaderCellChanged(
            object sender,
            System.Windows.Forms.DataGridViewColumnEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ColumnHeaderCellChanged", sender, e);
        }

        private void dgv_ColumnHeaderMouseClick(
            object sender,
            System.Windows.Forms.DataGridViewCellMouseEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ColumnHeaderMouseClick", sender, e);
        }

        private void dgv_ColumnHeaderMouseDoubleClick(
            object sender,
            System.Windows.Forms.DataGridViewCellMouseEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ColumnHeaderMouseDoubleClick", sender, e);
        }

        private void dgv_ColumnHeadersBorderStyleChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ColumnHeadersBorderStyleChanged", sender, e);
        }

        private void dgv_ColumnHeadersDefaultCellStyleChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ColumnHeadersDefaultCellStyleChanged", sender, e);
        }

        private void dgv_ColumnHeadersHeightChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ColumnHeadersHeightChanged", sender, e);
        }

        private void dgv_ColumnHeadersHeightSizeModeChanged(
            object sender,
            System.Windows.Forms.DataGridViewAutoSizeModeEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ColumnHeadersHeightSizeModeChanged", sender, e);
        }

        private void dgv_ColumnMinimumWidthChanged(
            object sender,
            System.Windows.Forms.DataGridViewColumnEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ColumnMinimumWidthChanged", sender, e);
        }

        private void dgv_ColumnNameChanged(
            object sender,
            System.Windows.Forms.DataGridViewColumnEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ColumnNameChanged", sender, e);
        }

        private void dgv_ColumnRemoved(
            object sender,
            System.Windows.Forms.DataGridViewColumnEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ColumnRemoved", sender, e);
        }

        private void dgv_ColumnSortModeChanged(
            object sender,
            System.Windows.Forms.DataGridViewColumnEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ColumnSortModeChanged", sender, e);
        }

        private void dgv_ColumnStateChanged(
            object sender,
            System.Windows.Forms.DataGridViewColumnStateChangedEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ColumnStateChanged", sender, e);
        }

        private void dgv_ColumnToolTipTextChanged(
            object sender,
            System.Windows.Forms.DataGridViewColumnEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ColumnToolTipTextChanged", sender, e);
        }

        private void dgv_ColumnWidthChanged(
            object sender,
            System.Windows.Forms.DataGridViewColumnEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ColumnWidthChanged", sender, e);
        }

        private void dgv_ContextMenuStripChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ContextMenuStripChanged", sender, e);
        }

        private void dgv_ControlAdded(
            object sender,
            System.Windows.Forms.ControlEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ControlAdded", sender, e);
        }

        private void dgv_ControlRemoved(
            object sender,
            System.Windows.Forms.ControlEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ControlRemoved", sender, e);
        }

        private void dgv_CurrentCellChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CurrentCellChanged", sender, e);
        }

        private void dgv_CurrentCellDirtyStateChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CurrentCellDirtyStateChanged", sender, e);
        }

        private void dgv_CursorChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "CursorChanged", sender, e);
        }

        /// <summary>
        /// e.ListChangedType says which kind of list change completed the binding, for example a
        /// reset or an added item.
        /// </summary>
        private void dgv_DataBindingComplete(
            object sender,
            System.Windows.Forms.DataGridViewBindingCompleteEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "DataBindingComplete", sender, e);
        }

        /// <summary>
        /// Having any DataError handler attached changes grid behaviour. DataGridView shows its
        /// default error dialog only when no handler is subscribed. While this tracer is attached,
        /// data errors reach this method, which shows them in a message box of its own, and
        /// e.ThrowException stays at its default.
        /// </summary>
        private void dgv_DataError(
            object sender,
            System.Windows.Forms.DataGridViewDataErrorEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "DataError", sender, e);
            // Convert.ToString returns an empty string for a null object, so a DataError with no
            // exception shows an empty box instead of throwing. Exception.ToString includes the
            // type, the message and the stack trace. MessageBox.Show is modal, so the grid's raise
            // of DataError does not return until the box is closed, and each new raise opens
            // another box.
            MessageBox.Show(Convert.ToString(e.Exception), "DataError");
        }

        private void dgv_DataMemberChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "DataMemberChanged", sender, e);
        }

        private void dgv_DataSourceChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "DataSourceChanged", sender, e);
        }

        private void dgv_DefaultCellStyleChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "DefaultCellStyleChanged", sender, e);
        }

        private void dgv_DefaultValuesNeeded(
            object sender,
            System.Windows.Forms.DataGridViewRowEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "DefaultValuesNeeded", sender, e);
        }

        private void dgv_DockChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "DockChanged", sender, e);
        }

        private void dgv_DoubleClick(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "DoubleClick", sender, e);
        }

        private void dgv_DragDrop(
            object sender,
            System.Windows.Forms.DragEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "DragDrop", sender, e);
        }

        /// <summary>
        /// A drop target accepts a drag only if some DragEnter or DragOver handler sets e.Effect.
        /// This one leaves it as supplied.
        /// </summary>
        private void dgv_DragEnter(
            object sender,
            System.Windows.Forms.DragEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "DragEnter", sender, e);
        }

        private void dgv_DragLeave(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "DragLeave", sender, e);
        }

        private void dgv_DragOver(
            object sender,
            System.Windows.Forms.DragEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "DragOver", sender, e);
        }

        /// <summary>
        /// e.Control is the editing control about to be shown. This handler attaches nothing to it,
        /// so the control keeps its default behaviour.
        /// </summary>
        private void dgv_EditingControlShowing(
            object sender,
            System.Windows.Forms.DataGridViewEditingControlShowingEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "EditingControlShowing", sender, e);
        }

        private void dgv_EditModeChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "EditModeChanged", sender, e);
        }

        private void dgv_EnabledChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "EnabledChanged", sender, e);
        }

        private void dgv_Enter(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "Enter", sender, e);
        }

        /// <summary>
        /// e.UseDefaultCursors is left as supplied, so the drag keeps the system cursor for each
        /// drop effect.
        /// </summary>
        private void dgv_GiveFeedback(
            object sender,
            System.Windows.Forms.GiveFeedbackEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "GiveFeedback", sender, e);
        }

        private void dgv_GridColorChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "GridColorChanged", sender, e);
        }

        /// <summary>
        /// hlpevent.Handled stays false, so the help request continues up to the grid's parent
        /// controls after this returns.
        /// </summary>
        private void dgv_HelpRequested(
            object sender,
            System.Windows.Forms.HelpEventArgs hlpevent) {
            this.trace(CategoryFilterEnum.Default, "HelpRequested", sender, hlpevent);
        }

        private void dgv_ImeModeChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ImeModeChanged", sender, e);
        }

        /// <summary>
        /// e.Handled and e.SuppressKeyPress stay false, so the grid still processes the key and any
        /// matching KeyPress still follows.
        /// </summary>
        private void dgv_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "KeyDown", sender, e);
        }

        /// <summary>
        /// e.KeyChar and e.Handled are left as supplied, so the character is processed exactly as
        /// if this handler were absent.
        /// </summary>
        private void dgv_KeyPress(
            object sender,
            System.Windows.Forms.KeyPressEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "KeyPress", sender, e);
        }

        private void dgv_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "KeyUp", sender, e);
        }

        private void dgv_Layout(object sender, System.Windows.Forms.LayoutEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "Layout", sender, e);
        }

        private void dgv_Leave(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "Leave", sender, e);
        }

        private void dgv_LocationChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "LocationChanged", sender, e);
        }

        private void dgv_MarginChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "MarginChanged", sender, e);
        }

        private void dgv_MouseCaptureChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "MouseCaptureChanged", sender, e);
        }

        private void dgv_MouseClick(
            object sender,
            System.Windows.Forms.MouseEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "MouseClick", sender, e);
        }

        private void dgv_MouseDoubleClick(
            object sender,
            System.Windows.Forms.MouseEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "MouseDoubleClick", sender, e);
        }

        private void dgv_MouseDown(
            object sender,
            System.Windows.Forms.MouseEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "MouseDown", sender, e);
        }

        private void dgv_MouseEnter(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "MouseEnter", sender, e);
        }

        private void dgv_MouseHover(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "MouseHover", sender, e);
        }

        private void dgv_MouseLeave(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "MouseLeave", sender, e);
        }

        /// <summary>
        /// Raised for every pointer movement over the grid. Any cost added to trace is paid here at
        /// mouse-move frequency.
        /// </summary>
        private void dgv_MouseMove(
            object sender,
            System.Windows.Forms.MouseEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "MouseMove", sender, e);
        }

        private void dgv_MouseUp(
            object sender,
            System.Windows.Forms.MouseEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "MouseUp", sender, e);
        }

        private void dgv_Move(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "Move", sender, e);
        }

        private void dgv_MultiSelectChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "MultiSelectChanged", sender, e);
        }

        /// <summary>
        /// e.Row is the new row the user moved to in virtual mode. Nothing in it is initialized
        /// here.
        /// </summary>
        private void dgv_NewRowNeeded(
            object sender,
            System.Windows.Forms.DataGridViewRowEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "NewRowNeeded", sender, e);
        }

        /// <summary>
        /// e.Graphics is valid only during this call. Anything trace does with it has to finish
        /// before the handler returns.
        /// </summary>
        private void dgv_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "Paint", sender, e);
        }

        private void dgv_ParentChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ParentChanged", sender, e);
        }

        /// <summary>
        /// e.IsInputKey is left as supplied, so whether the grid treats the key as an input key is
        /// decided as it would be without this handler.
        /// </summary>
        private void dgv_PreviewKeyDown(
            object sender,
            System.Windows.Forms.PreviewKeyDownEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "PreviewKeyDown", sender, e);
        }

        private void dgv_QueryAccessibilityHelp(
            object sender,
            System.Windows.Forms.QueryAccessibilityHelpEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "QueryAccessibilityHelp", sender, e);
        }

        /// <summary>
        /// e.Action is left as supplied, so the drag continues, drops or cancels on the default
        /// rules, such as Escape cancelling or releasing the button dropping.
        /// </summary>
        private void dgv_QueryContinueDrag(
            object sender,
            System.Windows.Forms.QueryContinueDragEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "QueryContinueDrag", sender, e);
        }

        private void dgv_ReadOnlyChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "ReadOnlyChanged", sender, e);
        }

        private void dgv_RegionChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RegionChanged", sender, e);
        }

        private void dgv_Resize(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "Resize", sender, e);
        }

        private void dgv_RightToLeftChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RightToLeftChanged", sender, e);
        }

        private void dgv_RowContextMenuStripChanged(
            object sender,
            System.Windows.Forms.DataGridViewRowEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowContextMenuStripChanged", sender, e);
        }

        /// <summary>
        /// e.ContextMenuStrip is left as the grid supplied it, so the row shows the menu it would
        /// show without this handler.
        /// </summary>
        private void dgv_RowContextMenuStripNeeded(
            object sender,
            System.Windows.Forms.DataGridViewRowContextMenuStripNeededEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowContextMenuStripNeeded", sender, e);
        }

        private void dgv_RowDefaultCellStyleChanged(
            object sender,
            System.Windows.Forms.DataGridViewRowEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowDefaultCellStyleChanged", sender, e);
        }

        /// <summary>
        /// e.Response is left as supplied, so the grid's answer to whether the current row has
        /// uncommitted changes is not altered here.
        /// </summary>
        private void dgv_RowDirtyStateNeeded(
            object sender,
            System.Windows.Forms.QuestionEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowDirtyStateNeeded", sender, e);
        }

        private void dgv_RowDividerDoubleClick(
            object sender,
            System.Windows.Forms.DataGridViewRowDividerDoubleClickEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowDividerDoubleClick", sender, e);
        }

        private void dgv_RowDividerHeightChanged(
            object sender,
            System.Windows.Forms.DataGridViewRowEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowDividerHeightChanged", sender, e);
        }

        private void dgv_RowEnter(
            object sender,
            System.Windows.Forms.DataGridViewCellEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowEnter", sender, e);
        }

        private void dgv_RowErrorTextChanged(
            object sender,
            System.Windows.Forms.DataGridViewRowEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowErrorTextChanged", sender, e);
        }

        /// <summary>
        /// e.ErrorText is left unchanged, so the row keeps the error text it would have without
        /// this handler.
        /// </summary>
        private void dgv_RowErrorTextNeeded(
            object sender,
            System.Windows.Forms.DataGridViewRowErrorTextNeededEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowErrorTextNeeded", sender, e);
        }

        private void dgv_RowHeaderCellChanged(
            object sender,
            System.Windows.Forms.DataGridViewRowEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowHeaderCellChanged", sender, e);
        }

        private void dgv_RowHeaderMouseClick(
            object sender,
            System.Windows.Forms.DataGridViewCellMouseEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowHeaderMouseClick", sender, e);
        }

        private void dgv_RowHeaderMouseDoubleClick(
            object sender,
            System.Windows.Forms.DataGridViewCellMouseEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowHeaderMouseDoubleClick", sender, e);
        }

        private void dgv_RowHeadersBorderStyleChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowHeadersBorderStyleChanged", sender, e);
        }

        private void dgv_RowHeadersDefaultCellStyleChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowHeadersDefaultCellStyleChanged", sender, e);
        }

        private void dgv_RowHeadersWidthChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowHeadersWidthChanged", sender, e);
        }

        private void dgv_RowHeadersWidthSizeModeChanged(
            object sender,
            System.Windows.Forms.DataGridViewAutoSizeModeEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowHeadersWidthSizeModeChanged", sender, e);
        }

        private void dgv_RowHeightChanged(
            object sender,
            System.Windows.Forms.DataGridViewRowEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowHeightChanged", sender, e);
        }

        /// <summary>
        /// e.Height and e.MinimumHeight are left as supplied, so the row keeps the height values
        /// the grid proposed.
        /// </summary>
        private void dgv_RowHeightInfoNeeded(
            object sender,
            System.Windows.Forms.DataGridViewRowHeightInfoNeededEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowHeightInfoNeeded", sender, e);
        }

        private void dgv_RowHeightInfoPushed(
            object sender,
            System.Windows.Forms.DataGridViewRowHeightInfoPushedEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowHeightInfoPushed", sender, e);
        }

        private void dgv_RowLeave(
            object sender,
            System.Windows.Forms.DataGridViewCellEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowLeave", sender, e);
        }

        private void dgv_RowMinimumHeightChanged(
            object sender,
            System.Windows.Forms.DataGridViewRowEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowMinimumHeightChanged", sender, e);
        }

        /// <summary>
        /// Runs after the row has been painted. e.Graphics is valid only during this call.
        /// </summary>
        private void dgv_RowPostPaint(
            object sender,
            System.Windows.Forms.DataGridViewRowPostPaintEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowPostPaint", sender, e);
        }

        /// <summary>
        /// e.Handled stays false and e.PaintParts is unchanged, so the grid still paints all the
        /// parts of the row it had planned to paint.
        /// </summary>
        private void dgv_RowPrePaint(
            object sender,
            System.Windows.Forms.DataGridViewRowPrePaintEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowPrePaint", sender, e);
        }

        /// <summary>
        /// e.RowIndex is the first added row and e.RowCount is how many rows follow it. A raise
        /// with RowIndex 5 and RowCount 3 covers rows 5, 6 and 7.
        /// </summary>
        private void dgv_RowsAdded(
            object sender,
            System.Windows.Forms.DataGridViewRowsAddedEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowsAdded", sender, e);
        }

        private void dgv_RowsDefaultCellStyleChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowsDefaultCellStyleChanged", sender, e);
        }

        /// <summary>
        /// e.RowIndex and e.RowCount describe the removed block by its former positions. RowIndex 2
        /// with RowCount 4 means the rows that were at 2, 3, 4 and 5 are gone.
        /// </summary>
        private void dgv_RowsRemoved(
            object sender,
            System.Windows.Forms.DataGridViewRowsRemovedEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowsRemoved", sender, e);
        }

        private void dgv_RowStateChanged(
            object sender,
            System.Windows.Forms.DataGridViewRowStateChangedEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowStateChanged", sender, e);
        }

        private void dgv_RowUnshared(
            object sender,
            System.Windows.Forms.DataGridViewRowEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowUnshared", sender, e);
        }

        private void dgv_RowValidated(
            object sender,
            System.Windows.Forms.DataGridViewCellEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowValidated", sender, e);
        }

        /// <summary>
        /// e.Cancel stays false, so the row passes validation and focus is free to move to another
        /// row.
        /// </summary>
        private void dgv_RowValidating(
            object sender,
            System.Windows.Forms.DataGridViewCellCancelEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "RowValidating", sender, e);
        }

        private void dgv_Scroll(
            object sender,
            System.Windows.Forms.ScrollEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "Scroll", sender, e);
        }

        private void dgv_SelectionChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "SelectionChanged", sender, e);
        }

        private void dgv_SizeChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "SizeChanged", sender, e);
        }

        /// <summary>
        /// e.Handled stays false and e.SortResult is not set, so the grid falls back to its own
        /// comparison of e.CellValue1 and e.CellValue2 for this pair.
        /// </summary>
        private void dgv_SortCompare(
            object sender,
            System.Windows.Forms.DataGridViewSortCompareEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "SortCompare", sender, e);
        }

        private void dgv_Sorted(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "Sorted", sender, e);
        }

        private void dgv_SystemColorsChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "SystemColorsChanged", sender, e);
        }

        private void dgv_TabIndexChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "TabIndexChanged", sender, e);
        }

        private void dgv_TabStopChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "TabStopChanged", sender, e);
        }

        private void dgv_UserAddedRow(
            object sender,
            System.Windows.Forms.DataGridViewRowEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "UserAddedRow", sender, e);
        }

        private void dgv_UserDeletedRow(
            object sender,
            System.Windows.Forms.DataGridViewRowEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "UserDeletedRow", sender, e);
        }

        /// <summary>
        /// e.Cancel stays false, so the user's deletion goes ahead and UserDeletedRow follows for
        /// the same row.
        /// </summary>
        private void dgv_UserDeletingRow(
            object sender,
            System.Windows.Forms.DataGridViewRowCancelEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "UserDeletingRow", sender, e);
        }

        private void dgv_Validated(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "Validated", sender, e);
        }

        /// <summary>
        /// e.Cancel stays false, so focus is allowed to leave the grid and Validated follows.
        /// </summary>
        private void dgv_Validating(
            object sender,
            System.ComponentModel.CancelEventArgs e) {
            this.trace(CategoryFilterEnum.Default, "Validating", sender, e);
        }

        private void dgv_VisibleChanged(object sender, System.EventArgs e) {
            this.trace(CategoryFilterEnum.Default, "VisibleChanged", sender, e);
        }
        #endregion
    }
}
