using System;

namespace ZalviRo.Core.Forms.FormFont
{
  /// <summary>
  /// Values are bits and may be combined, e.g. Ignore | NeverSaveToRegistry = 0b0011.
  /// </summary>
  [Flags]
  public enum FormFontSizeBehavior
  {
    Zero = 0b0000,
    /// <summary>
    /// Do not apply any font modification
    /// </summary>
    Ignore = 0b0001,
    /// <summary>
    /// Do not save on registry the font size
    /// </summary>
    NeverSaveToRegistry = 0b0010,
  }
}
