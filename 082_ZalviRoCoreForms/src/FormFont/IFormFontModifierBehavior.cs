using System.Windows.Forms;

namespace ZalviRo.Core.Forms.FormFont
{
  /// <summary>
  /// Allows a Form to be controlled by our FormFontModifier class!
  /// </summary>
  public interface IFormFontModifierBehavior
  {
    /// <summary>
    /// Returns true to save to registry (if the value is read from the registry, it overrides
    /// everything else).
    /// </summary>
    bool ShouldSaveToRegistry();

    /// <summary>
    /// Returns the PARTIAL path in the registry to save/restore the font from. For example,
    /// you might only return "MyCustomForm" although the complete path will be suffixed with
    /// the RegistryPrefix property.
    /// 
    /// You may return null to let the FormFontModifier class decide the path instead.
    /// </summary>
    string GetRegistryKeyPartialPath();

    /// <summary>
    /// If you return false, then our FormFontModifier class will ignore and not manage
    /// this instance at all.
    /// </summary>
    bool ShouldManageFont();

    /// <summary>
    /// If you return false, then our FormFontModifier class will ignore this specific control
    /// of this instance.
    /// </summary>
    bool ShouldManageControlFont(Control control);
  }
}
