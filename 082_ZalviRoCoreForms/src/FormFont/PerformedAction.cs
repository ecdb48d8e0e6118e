namespace ZalviRo.Core.Forms.FormFont
{
  /// <summary>
  /// Reported in FontChangedEventArgs so handlers can tell which shortcut or load caused the
  /// change.
  /// </summary>
  public enum PerformedAction
  {
    FontIncreased,
    FontDecreased,
    /// <summary>
    /// root form/control specific default font
    /// </summary>
    FontRestoredToDefault,
    /// <summary>
    /// Always the font that existed when the instance of FormFontModifier was created
    /// </summary>
    FontRestoredToOriginal
  }
}
