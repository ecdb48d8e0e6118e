using System.Web;
using System.Web.UI;

namespace ZalviRo.Web.UI.Controls.ImpStyleSheet
{
    /// <summary>
    /// One imported stylesheet: renders a link element to Href (an app-relative "~/" path is
    /// resolved), with Media when given.
    /// </summary>
    public class Style : Control
    {
        public string Href { get; set; }

        public string Media { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(Href))
                return;
            writer.AddAttribute(HtmlTextWriterAttribute.Rel, "stylesheet");
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text/css");
            writer.AddAttribute(HtmlTextWriterAttribute.Href, ResolveUrl(Href));
            if (!string.IsNullOrEmpty(Media))
                writer.AddAttribute("media", Media);
            writer.RenderBeginTag(HtmlTextWriterTag.Link);
            writer.RenderEndTag();
        }
    }
}
