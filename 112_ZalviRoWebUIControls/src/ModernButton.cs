/*
 * Renders a Button as an HTML button element whose inner content is a literal child holding Text,
 * added before render and written by RenderContents.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ZalviRo.Web.UI.Controls
{
    [ParseChildren(true), PersistChildren(true)]
    public class ModernButton : Button
    {
        protected override string TagName { get { return "button"; } }
        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Button; } }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Built here so it holds the final Text value.
            LiteralControl htmlEditor = new LiteralControl(this.Text);
            this.Controls.Add(htmlEditor);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            this.RenderChildren(writer);
        }
    }
}
