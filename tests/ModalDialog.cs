using System;
using System.Linq;
using System.Windows.Forms;

namespace Backend.Tests
{
    /// <summary>
    /// Fills in a modal dialog that the code under test opens: once a form of type T is up, fill types
    /// into it, its fields are validated as leaving each does, and its IDOK button is pressed. A dialog
    /// still open after 10 s is closed, so the test never hangs.
    /// </summary>
    static class ModalDialog
    {
        public static void Fill<T>(Action<T> fill, Action open) where T : Form
        {
            int ticks = 0;
            bool typed = false;
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    var view = Application.OpenForms.OfType<T>().FirstOrDefault();
                    if (++ticks > 100)
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                            form.Close();
                    if (view == null || ticks > 100 || typed)
                        return;
                    typed = true;
                    fill(view);
                    view.ValidateChildren();
                    ((Button)view.Controls.Find("IDOK", true)[0]).PerformClick();
                };
                timer.Start();
                open();
            }
        }

        /// <summary>The text box of this name in the form.</summary>
        public static TextBox TextBox(Control form, string name)
        {
            return (TextBox)form.Controls.Find(name, true)[0];
        }
    }
}
