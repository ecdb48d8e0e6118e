using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZalviRo.Core.Collections;

namespace ZalviRo.Core.Forms
{
    //Desc: This class can be used to store a reference to the current control that has focus in a Form, and the previous control that previously had focus
    

    //Usage:
    //Form1_Load
    //focusManager.Initialize(this, new HashSet<Control>() {txtCompletePath, btnCancel}, new HashSet<Control>() {txtName, txtValue})

    //btnCancel_Click()
    //focusManager.RestorePreviousFocus()
    public class FocusManager
    {
        // This is the cached control that has gotten focus at some point from within the parent form (or a control contained by one of its controls....) and will remain so until something else has the focus.  Note its not guaranteed to still have the focus.
        public System.Windows.Forms.Control CurrentFocusedControl;
        public System.Windows.Forms.Control PreviousFocusedControl;

        /// <summary>
        /// This is the method that's typically used to setup the tracking. The method should be called as part of Forim initialization. For most Forms, this means just call it once.
        /// However if Forms are re-created one way or another, it should be called each time the Form is created to insure that the event handlers will be properly restarted.
        /// </summary>
        public void Initialize(System.Windows.Forms.Form form, IEnumerable<Control> controlsToIgnore = null, IEnumerable<Control> controlsToFollow = null)
        {
            // Calling this again on the same controls adds a second handler each time. The
            // duplicates run the same update, so the end state is the same.
            AttachFocusHandlers(form, controlsToIgnore == null? new HashSet<Control>() : new HashSet<Control>(controlsToIgnore), controlsToFollow == null? null : new HashSet<Control>(controlsToFollow));
        }

        // This recursively attaches focus handlers to all controls contained by the form.
        private void AttachFocusHandlers(Control parent, HashSet<Control> controlsToIgnore, IEnumerable<Control> controlsToFollow = null)
        {
            if (controlsToFollow != null)
            {
                // Every followed control is in controlsToFollow, so the recursive branch below
                // never runs; only the listed controls themselves are hooked.
                foreach(var control in controlsToFollow)
                {
                    if (controlsToIgnore.Contains(control))
                        continue;
                    control.GotFocus +=
                        new System.EventHandler(Control_GotFocus);
                    if (!controlsToIgnore.Contains(control) && !controlsToFollow.Contains(control)) {
                        AttachFocusHandlers(control, controlsToIgnore, controlsToFollow);
                    }
                }
                return;
            }
            foreach (Control childControl in parent.Controls)
            {                    
                if (controlsToIgnore.Contains(childControl))
                    continue;
                childControl.GotFocus += new System.EventHandler(Control_GotFocus);


                //Note although in WPF controls have to derive from Panel in order to have child controls, in Winforms all controls have the 'Controls' property and thus all controls (at least in theory) can have child controls.
                if (childControl.HasChildren) {
                    //attach to child controls of that control....
                    AttachFocusHandlers(childControl, controlsToIgnore, controlsToFollow);
                }
            }
        }

        /// <summary>
        /// Each focus change shifts Current into Previous, so Previous is the control focused just
        /// before the latest one.
        /// </summary>
        private void Control_GotFocus(object sender, System.EventArgs e)
        {
            PreviousFocusedControl = CurrentFocusedControl;
            var ctrl = ((System.Windows.Forms.Control)sender);

            CurrentFocusedControl = ctrl;
        }

        // This puts focus back into the control that was previously focused. If no control had focus, this won't have any impact.
        public void RestorePreviousFocus()
        {
            System.Windows.Forms.Control control = PreviousFocusedControl;
            if ((control == null) || (!control.CanFocus) || (control.IsDisposed))
            {
                return;
            }
            control.Focus();
        }


    }
}
