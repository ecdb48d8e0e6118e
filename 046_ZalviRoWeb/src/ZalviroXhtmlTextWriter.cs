using System.IO;
using System.Xml;

namespace ZalviRo.Web
{
    /// <summary>
    /// Writes a page made by an XSL transform as XHTML a browser reads as HTML too: an empty element
    /// other than the void ones (br, img, input...) keeps its end tag ("&lt;div&gt;&lt;/div&gt;", not "&lt;div/&gt;").
    /// </summary>
    public class ZalviroXhtmlTextWriter : XmlTextWriter
    {
        private static readonly string[] VoidElements = { "area", "base", "br", "col", "hr", "img", "input", "link", "meta", "param" };
        private readonly System.Collections.Generic.Stack<string> _open = new System.Collections.Generic.Stack<string>();

        public ZalviroXhtmlTextWriter(TextWriter w) : base(w)
        {
        }

        public override void WriteStartElement(string prefix, string localName, string ns)
        {
            _open.Push(localName);
            base.WriteStartElement(prefix, localName, ns);
        }

        public override void WriteEndElement()
        {
            string name = _open.Count > 0 ? _open.Pop() : null;
            if (name != null && System.Array.IndexOf(VoidElements, name.ToLowerInvariant()) < 0)
                base.WriteFullEndElement();
            else
                base.WriteEndElement();
        }

        public override void WriteFullEndElement()
        {
            if (_open.Count > 0)
                _open.Pop();
            base.WriteFullEndElement();
        }
    }
}
