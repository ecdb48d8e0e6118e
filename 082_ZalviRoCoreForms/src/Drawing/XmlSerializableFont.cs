/*
 * Holds a font's family name, unit, size and style in public properties, so XmlSerializer can
 * write them as XML, and ToFont rebuilds a matching Font from them.
 */
using System.Drawing;

namespace ZalviRo.Core.Forms.Drawing
{
  public class XmlSerializableFont
  {
    public string FontFamily { get; set; }
    public GraphicsUnit GraphicsUnit { get; set; }
    public float Size { get; set; }
    public FontStyle Style { get; set; }

    private XmlSerializableFont() {
    }

    public XmlSerializableFont(Font f)
    {
      FontFamily = f.FontFamily.Name;
      GraphicsUnit = f.Unit;
      Size = f.Size;
      Style = f.Style;
    }

    public static XmlSerializableFont FromFont(Font f)
    {
      return new XmlSerializableFont(f);
    }

    public Font ToFont()
    {
      return new Font(FontFamily, Size, Style, GraphicsUnit);
    }

  }
}
