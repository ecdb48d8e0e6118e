/*
 * Holds one table cell for the writers: the raw text Value, where null marks a null cell, and
 * optional Formatted text. Set assigns both.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.RENRINO.Output.Xml.XmlData
{
    [ComVisible(true)]
    [GuidAttribute("5553F734-9118-4C56-B6F1-F97DAA6D60BB")]
    [ComDefaultInterface(typeof(IComXmlVeltaTix))]
    public class XmlVeltaTix : IComXmlVeltaTix
    {
        public string Value { get; set; }

        public string Formatted { get; set; }

        public void Set(string value, string formatted)
        {
            Value = value;
            Formatted = formatted;
        }
    }
}
