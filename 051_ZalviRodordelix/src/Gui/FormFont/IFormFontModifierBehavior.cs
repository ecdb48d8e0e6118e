/*
 * Flag options and a policy interface that decide whether form fonts are managed, per control, and
 * whether they are saved under a registry key path.
 */
using System.Windows.Forms;

namespace ZalviRo.dordelix.Gui.FormFont
{
    [System.Flags]
    public enum FormFontSizeBehavior 
    {
        Zero = 0,
        Ignore = 1,        
        NeverSaveToRegistry = 2,
    }
    
    public interface IFormFontModifierBehavior 
    {
        bool ShouldSaveToRegistry();
        string GetRegistryKeyPartialPath();

        bool ShouldManageFont();
        bool ShouldManageControlFont(Control control);        
    }
}
