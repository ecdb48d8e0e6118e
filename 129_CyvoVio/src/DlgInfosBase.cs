/*
 * A base form for dialogs that fill combo boxes from a project and a project item reached through
 * late binding, so m_oProject and m_oPrjItem must be set before any combo is filled.
 * OnIterationTypeChanged uses the selected index of the iterate-on combo to choose the source. It
 * fills the from-combo with parameter names or query names, or clears and disables both combos.
 * chkSendFileByMail opens the options dialog when the main form's mail addresses are missing.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace CyvoVio
{
    public class DlgInfosBase : Form
    {
        public object m_oProject;
        public object m_oPrjItem;

        public DlgInfosBase()
        {
        }

        // Combos update
        public void DlgUpdateComboFromParameters(ComboBox cbx)
        {
            object oParameters = null;
            var InputCellItemsOnly = false;
            // When the item's Type is 4, Parameters is called with a flag and the window handle;
            // otherwise only the handle is passed.
            if (Conversions.ToBoolean(Operators.ConditionalCompareObjectEqual(NewLateBinding.LateGet(m_oPrjItem, null, "Type", new object[] { }, null, null, null), 4, false)))
            {
                object[] args = { InputCellItemsOnly, Handle };
                // This is the copy-back array for the late-bound call. Afterwards, a true
                // argsOut[0] means the first argument was passed by reference, and its returned
                // value is read back from args[0].
                var argsOut = new bool[] { true, false };
                oParameters = NewLateBinding.LateGet(m_oPrjItem, null, "Parameters", args, null, null, argsOut);
                if (argsOut[0])
                    InputCellItemsOnly = (bool)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(args[0]), typeof(bool));
            }
            else
            {
                oParameters = RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(m_oPrjItem, null, "Parameters", new object[] { Handle }, null, null, null));
            }
            // The combo is cleared first, so a null Parameters result leaves it empty; a non-null
            // result that is not enumerable throws InvalidCastException at the cast.
            cbx.Items.Clear();
            if (oParameters != null)
            {
                foreach (var oParameter in (System.Collections.IEnumerable)oParameters)
                    cbx.Items.Add(NewLateBinding.LateGet(RuntimeHelpers.GetObjectValue(oParameter), null, "Name", new object[] { }, null, null, null));
            }
        }

        public void DlgUpdateComboFromQueries(ComboBox cbx)
        {
            // The wait cursor covers the late-bound enumeration of every query, and the Name of
            // each query is added as an entry.
            Cursor = Cursors.WaitCursor;
            cbx.Items.Clear();
            foreach (var oQuery in (System.Collections.IEnumerable)NewLateBinding.LateGet(m_oProject, null, "Queries", new object[] { }, null, null, null))
                cbx.Items.Add(NewLateBinding.LateGet(RuntimeHelpers.GetObjectValue(oQuery), null, "Name", new object[] { }, null, null, null));
            Cursor = Cursors.Default;
        }

        // Iterate On changed
        public void OnIterationTypeChanged(ComboBox cbxIterateOn, ComboBox cbxIterateFrom, ComboBox cbxIterateTo)
        {
            // Index 1 fills the from-combo with parameters and index 2 with queries; the to-combo
            // is only enabled, and its items stay as they are. Any other index, including 0 or -1
            // for no selection, clears the from-combo, deselects the to-combo and disables both.
            switch (cbxIterateOn.SelectedIndex)
            {
                case 1:
                    {
                        DlgUpdateComboFromParameters(cbxIterateFrom);
                        cbxIterateFrom.Enabled = true;
                        cbxIterateTo.Enabled = true;
                        break;
                    }

                case 2:
                    {
                        DlgUpdateComboFromQueries(cbxIterateFrom);
                        cbxIterateFrom.Enabled = true;
                        cbxIterateTo.Enabled = true;
                        break;
                    }

                default:
                    {
                        cbxIterateFrom.Items.Clear();
                        cbxIterateFrom.Enabled = false;
                        cbxIterateFrom.Items.Clear();
                        cbxIterateTo.SelectedIndex = -1;
                        cbxIterateTo.Enabled = false;
                        break;
                    }
            }
        }

        public void chkSendFileByMail()
        {
            // Either address being null or empty opens the options dialog modally at page 1, and
            // the non-short-circuit | evaluates both tests. The addresses are not checked again
            // after the dialog closes.
            if ((My.MyProject.Forms.Main.m_ScriptInfos.m_strMailTo ?? "") == "" | (My.MyProject.Forms.Main.m_ScriptInfos.m_strMailFrom ?? "") == "")
            {
                My.MyProject.Forms.Main.m_dlgOptions.m_CurrentPage = 1;
                My.MyProject.Forms.Main.m_dlgOptions.ShowDialog();
            }
        }
    }
}
