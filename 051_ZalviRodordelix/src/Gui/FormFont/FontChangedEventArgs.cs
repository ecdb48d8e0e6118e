using System.Windows.Forms;
using System.Drawing;

namespace ZalviRo.dordelix.Gui.FormFont
{
    /// <summary>
    /// Describes a font change on a form or control, along with the font it had before.
    /// </summary>
    public class FontChangedEventArgs
    {
        public Form Form { get; set; }
        public Control Ctrl { get; set; }
        public Font Font { get; set; }
        //This also Indicates, Restored or revert is what happed to the font...
        public PerformedAction PerformedAction { get; set; }
        public Font PreviousFont { get; set; }
    }
}
