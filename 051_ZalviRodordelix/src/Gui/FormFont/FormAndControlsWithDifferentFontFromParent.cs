using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using ZalviRo.dordelix.Gui.Misc;
using ZalviRo.dordelix.Strings;

namespace ZalviRo.dordelix.Gui.FormFont
{
    //Desc: This is use to just store a reference to a controls that have a different font from the Form's containing the controls.
    // Could someday, possibly swap them back to the Parent font if the Form's font's changes, just remember the object this corresponds to - but probably not worth the effort as hard to tell if the control was explicitly set to Parents font or if its just not relevant for some dynamic reason, or whatever.. :)
    // Still, this is really useful just to identify the cases where its significantly different from the parent control.
    class FormAndControlsWithDifferentFontFromParent
    {
        public Form Form { get; private set; }
        public Font DefaultOrOriginalFont { get; private set; }
        public Dictionary<Control, Font> MapControlsWithDifferentFontFromParentToDefaultFont { get; private set; }
        public FormAndControlsWithDifferentFontFromParent(Form f)
        {
            Form = f;
            DefaultOrOriginalFont = f.Font;
            MapControlsWithDifferentFontFromParentToDefaultFont = new Dictionary<Control, Font>();
            // A snapshot taken in the constructor; later font changes are not tracked.
            foreach (Control ctrl in GetControlsUsingADifferentFontFromParent()) {
                MapControlsWithDifferentFontFromParentToDefaultFont[ctrl] = ctrl.Font;
            }
        }
        public static FormAndControlsWithDifferentFontFromParent FromForm(Form f) {
            return new FormAndControlsWithDifferentFontFromParent(f);
        }

        IList<Control> GetControlsUsingADifferentFontFromParent()
        {
            var form = Form;
            // Fonts are compared with ==, which is value equality for Font. Controls with no
            // parent are always counted as different, and unnamed controls are skipped.
            var hit = EnumControls.GetControls(form).Select(data => new {
                Ctrl = data,
                Name = data.Name,
                Text = data.Text,
                Font = data.Font,
                CtrlType = data.GetType().ToString(),
                SameFontAsForm = form.Font == data.Font,
                SameFontAsParent = data.Parent != null ? data.Parent.Font == data.Font : false
            }).Where(
            data => !data.SameFontAsParent && !data.Name.IsNullOrWhiteSpace() && data.Font != null).Select(data => data.Ctrl).ToList();
            return hit;
        }
    }
}
