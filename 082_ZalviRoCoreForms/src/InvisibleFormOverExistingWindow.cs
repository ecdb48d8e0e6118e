/*
 * Lays a borderless, taskbar-hidden, topmost and fully transparent form over the screen rectangle
 * of a native window. The constructor links the form to its client through SetInvisibleForm, reads
 * the target's rectangle once, and starts a 50 ms timer that keeps reapplying that stored
 * rectangle. When the form is first shown, it applies the rectangle once more, or centers on
 * screen if there is none. It then runs the optional callback with its parameter.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;


namespace ZalviRo.Core.Forms
{
    public class InvisibleFormOverExistingWindow : Form
    {
        private readonly IntPtr _targetHwnd;
        private System.Windows.Forms.Timer _positionTimer;
        private Rectangle? _rect;
        private Func<object, object> _whatToDoWhenShown;
        private object _paramForWhatToDoWhenShown;
        IInvisibleFormClient _clientDlg;
        //Call directly when showing from a non-WPF based form....
        public InvisibleFormOverExistingWindow(IInvisibleFormClient clientDlg, IntPtr targetWindowHandle, Func<object, object> whatToDoWhenShown, object paramForWhatToDoWhenShown = null)
        {
            _clientDlg = clientDlg; 
            _targetHwnd = targetWindowHandle;
            _whatToDoWhenShown = whatToDoWhenShown;
            _paramForWhatToDoWhenShown = paramForWhatToDoWhenShown;
            _clientDlg.SetInvisibleForm(this);

            if (_targetHwnd != null)
            {
                // A zero handle leaves _rect null, so UpdatePosition does nothing and the Shown
                // handler centers the form on screen instead.
                if (targetWindowHandle.ToInt64() != 0)
                {
                    // GetWindowRectangle throws when GetWindowRect fails, so a non-zero handle
                    // that no longer names a window makes the constructor throw.
                    _rect = Utilities.GetWindowRectangle(_targetHwnd);
                }
                else {
                    _rect = null;
                }
                this.FormBorderStyle = FormBorderStyle.None;
                this.ShowInTaskbar = false;
                this.TopMost = true;
                // Opacity 0 hides the whole form, and the magenta TransparencyKey also makes its
                // background pixels see-through.
                this.Opacity = 0;
                this.BackColor = Color.Magenta;
                this.TransparencyKey = this.BackColor;

                UpdatePosition();

                // A WinForms timer raises Tick on the UI thread, so UpdatePosition can set
                // Location and Size without marshalling.
                _positionTimer = new Timer();
                _positionTimer.Interval = 50;
                _positionTimer.Tick += (s, e) => UpdatePosition();

                _positionTimer.Start();

            }

            Shown += InvisibleForm_Shown;

        }

        public Form GetParent() {
            return this;  
        }

        /// <summary>
        /// Returns true only when a target rectangle was captured. The Shown handler uses the
        /// result to choose between that rectangle and screen centering.
        /// </summary>
        private bool UpdatePosition()
        {
            if (_rect.HasValue)
            {
                Location = new Point(_rect.Value.Left, _rect.Value.Top);
                Size = new Size(_rect.Value.Width, _rect.Value.Height);
                return true;
            }
            return false;
        }

        //Called on Shown, after the initial messages have been processed.
        private void InvisibleForm_Shown(object sender, EventArgs e)
        {
            //Do 1 update here - just to make sure
            if (!UpdatePosition()) {
                CenterToScreen();
            }
            if (_whatToDoWhenShown != null) {
                // The callback's return value is discarded.
                _whatToDoWhenShown.Invoke(_paramForWhatToDoWhenShown);
            }

        }

        /// <summary>
        /// Stops the timer before disposing it, so no further Tick reaches a form that is being
        /// torn down.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_positionTimer != null)
            {
                _positionTimer.Stop();
                _positionTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // InvisibleForm
            // 
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Name = "InvisibleFormOverExistingWindow";
            this.Text = "InvisibleForm";
            this.ResumeLayout(false);

        }
    }
}
