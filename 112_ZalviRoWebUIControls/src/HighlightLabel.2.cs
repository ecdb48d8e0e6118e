/*
 * Renders a highlight box: an outer div carrying the control's id and CssClass, an inner container
 * div, an optional empty icon span, an optional bold header and the text. Text, Header, ShowIcon
 * and RenderWhenEmpty are kept in ViewState, so values set in code survive postback. The Container
 * and Icon class holders are plain objects filled from nested markup. Render writes nothing when
 * both strings are empty unless RenderWhenEmpty is set, and hands the text itself to
 * RenderContents.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ZalviRo.Web.UI.Controls
{
    /// <summary>
    /// Holder for one class name, set from a nested markup element such as Container or Icon;
    /// Render writes a class attribute from it unless it is the empty string.
    /// </summary>
    public class CssClassProp
    {
        [Bindable(false), Category("Appearance"), DefaultValue(""), Localizable(false)]
        public string CssClass { get; set; }
    }

    [DefaultProperty("Text"),
    ToolboxData("<{0}:HighlightLabel runat=server />")]
    public class HighlightLabel : WebControl
    {

        [Bindable(true), Category("Appearance"), Localizable(true), DefaultValue("")]
        public string Text
        {
            get
            {
                // A missing ViewState entry reads as null, which is mapped to the empty string so
                // Render can compare against "" directly.
                string s = (string)ViewState["Text"];
                return (s == null) ? "" : s;
            }
            set
            {
                ViewState["Text"] = value;
            }
        }
        [Bindable(true), Category("Appearance"), Localizable(true), DefaultValue("")]
        public string Header
        {
            get
            {
                string s = (string)ViewState["Header"];
                return (s == null) ? "" : s;
            }
            set
            {
                ViewState["Header"] = value;
            }
        }

        [Category("Behaviour"), Bindable(true), Localizable(false)]
        [DefaultValue(true)]
        public bool ShowIcon
        {
            get
            {
                bool? showIcon = (bool?)ViewState["ShowIcon"];
                // Unset means true: a null entry or an explicit true both show the icon, and only
                // an explicit false hides it.
                return showIcon == null || showIcon == true;
            }
            set
            {
                ViewState["ShowIcon"] = value;
            }
        }


        [Category("Behaviour"), Bindable(true), Localizable(false)]
        [DefaultValue(false)]
        public bool RenderWhenEmpty
        {
            get
            {
                bool? renderWhenEmpty = (bool?)ViewState["RenderWhenEmpty"];
                // An unset entry is null, which is not equal to true, so the default is false.
                return (renderWhenEmpty == true);
            }
            set
            {
                ViewState["RenderWhenEmpty"] = value;
            }
        }

        [Category("Appearance"), Bindable(false), Localizable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), PersistenceMode(PersistenceMode.InnerProperty)]
        public CssClassProp Container { get; set; }
        [Category("Appearance"), Bindable(false), Localizable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), PersistenceMode(PersistenceMode.InnerProperty)]
        public CssClassProp Icon { get; set; }

        public HighlightLabel()
        {
            // Both holders are created here so Render can read their CssClass even when the markup
            // has no nested Container or Icon element.
            Container = new CssClassProp();
            Icon = new CssClassProp();
        }



        protected override void Render(HtmlTextWriter writer)
        {
            // Example: Text "" and Header "" with RenderWhenEmpty false emits nothing, not even
            // the outer div; a nonempty Header alone still renders the full structure with an
            // empty text span.
            if (Text != "" || Header != "" || RenderWhenEmpty)
            {

                // Attributes queued with AddAttribute attach to the next RenderBeginTag, so each
                // must be added just before the tag it belongs to.
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
                if (CssClass != "")
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                // Container
                if (Container.CssClass != "")
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, Container.CssClass);
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                // The icon span has no content; its look comes only from the class in
                // Icon.CssClass.
                if (ShowIcon)
                {

                    // Icon
                    if (Icon.CssClass != "")
                    {
                        writer.AddAttribute(HtmlTextWriterAttribute.Class, Icon.CssClass);
                    }
                    writer.RenderBeginTag(HtmlTextWriterTag.Span);
                    writer.RenderEndTag();
                }

                // Header
                if (Header != "")
                {
                    // The header is nested as strong then span, and the two end tags close them in
                    // reverse order.
                    writer.RenderBeginTag(HtmlTextWriterTag.Strong);
                    writer.RenderBeginTag(HtmlTextWriterTag.Span);
                    writer.Write(Header);
                    writer.RenderEndTag();
                    writer.RenderEndTag();
                }

                // Text
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                // The text goes through RenderContents, so a subclass overriding that method
                // changes only what is inside this span.
                RenderContents(writer);
                writer.RenderEndTag();

                // Container
                writer.RenderEndTag();

                // Main
                writer.RenderEndTag();
            }
        }

        protected override void RenderContents(HtmlTextWriter output)
        {
            output.Write(Text);
        }

    }
}
