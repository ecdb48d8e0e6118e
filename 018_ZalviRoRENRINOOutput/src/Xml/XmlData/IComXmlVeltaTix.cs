using System.Runtime.InteropServices;

namespace ZalviRo.RENRINO.Output.Xml.XmlData
{
    [ComVisible(true), Guid("11FB0C04-8806-4F00-83E5-5F2D3F38BCD5"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IComXmlVeltaTix
    {
        /// <summary>
        /// Dates and times are expected in the braced DDI literal form, e.g. {d '2024-01-31'}.
        /// </summary>
        string Value { get; set; }  // DDI serialization, valid XML text

        string Formatted { get; set; } // Value formatted for user readability

        void Set(string value, string formatted);
    }
}
