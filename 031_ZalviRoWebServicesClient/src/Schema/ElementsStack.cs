using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Schema;

namespace ZalviRo.Web.Services.Client.Schema
{
    /// <summary>
    /// A stack of <see cref="XmlSchemaElement"/>s.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public class ElementsStack : Stack<XmlSchemaElement>
    {
        /// <summary>
        /// Creates a string representation of the elements stack (bottom to top).
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Stack enumeration runs from top to bottom, so it is reversed to build the path from
            // the outermost element inward.
            XmlSchemaElement[] arrElements = this.Reverse().ToArray();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < arrElements.Count(); i++)
            {
                XmlSchemaElement item = arrElements[i];
                if (i != 0) sb.Append(".");
                // Dots inside element names are replaced by '·' so that '.' stays unambiguous as
                // the path separator, e.g. "a.b" under "Root" gives "Root.a·b".
                string s = item.Name.Replace('.', '·');
                sb.Append(s);
                // Repeating elements (MaxOccurs > 1) are marked with "[]", e.g. "Order.Item[]".
                if (arrElements[i].MaxOccurs > 1)
                {
                    sb.Append("[]");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Creates a string representation of the elements stack (bottom to top).
        /// </summary>
        /// <remarks>
        /// This variante is exported is COM. 399 
        /// </remarks>
        /// <returns></returns>
        public string DEBUG_AsString => ToString();
    }
}
