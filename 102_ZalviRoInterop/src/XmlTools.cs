using System;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace ZalviRo.Interop
{
    /// <summary>
    /// The fixed Guid keeps the COM class identifier stable across rebuilds.
    /// </summary>
    [ComVisible(true)]
    [Guid("9E4D781C-2EF3-4C87-B798-0AB7CE6F9458")]
    [ComDefaultInterface(typeof(IXmlTools))]
    public class XmlTools : IXmlTools
    {
        /// <summary>
        /// Given Xml string, returns pretty print formatted string
        /// </summary>
        /// <param name="xml">Xml string to be formatted</param>
        /// <returns>Formatted Xml string</returns>
        [ComVisible(true)]
        public String PrettyPrint(String xml) { return XDocument.Parse(xml).ToString(); }
    }
}
