/*
 * Declares the handler signature used by FormFontModifier's OnFontChanged event.
 */
namespace ZalviRo.Core.Forms.FormFont
{
  public delegate void OnFontChangedEventHandler(object sender, FontChangedEventArgs args);
}
