/*
 * Renders a Button as an HTML button element: the tag overrides switch the element, OnPreRender
 * adds Text as a literal child, and RenderContents writes the children between the tags.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace ZalviRo.Web.UI.Controls
{
    [PersistChildren(true)]
    [ParseChildren(true)]
    public class ModernButton : Button
    {
        protected override string TagName
        {
            get { return "button"; }
        }
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Button; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            
            // Added in PreRender, after event handling, so the captured Text includes changes made
            // by handlers.
            LiteralControl content_txt = new LiteralControl(Text);
            Controls.Add(content_txt);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {            
            RenderChildren(writer);
        }
    }
}
