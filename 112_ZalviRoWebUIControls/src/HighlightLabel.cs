using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ZalviRo.Web.UI.Controls
{
    /// <summary>
    /// A custom server control used for rendering a highlighted note to the user.
    /// </summary>
    [DefaultProperty("Text"),
    ToolboxData("<{0}:HighlightLabel runat=server />")]
    public class HighlightLabel : WebControl
    {
        /// <summary>
        /// The main message to render to the user.
        /// </summary>
        [Bindable(true),
        Category("Appearance"),
        DefaultValue(""),
        Localizable(true)]
        public string Text
        {
            // An unset Text reads as "". Render relies on this when it compares against "".
            get
            {
                var text = (string)ViewState["Text"];
                if (text != null)
                    return text;
                return "";
            }
            set { ViewState["Text"] = value; }
        }

        /// <summary>
        /// The optional Header is rendered before the Text and used to highlight the message.
        /// </summary>
        [Bindable(true),
        Category("Appearance"),
        DefaultValue(""),
        Localizable(true)]
        public string Header
        {
            get
            {
                var header = (string)ViewState["Header"];
                if (header != null)
                    return header;
                return "";
            }
            set { ViewState["Header"] = value; }
        }

        /// <summary>
        /// Optionally display an icon to the left of the message.
        /// </summary>
        [Bindable(true),
        Category("Behaviour"),
        DefaultValue(true),
        Localizable(false)]
        public bool ShowIcon
        {
            // An unset ShowIcon reads as true, matching DefaultValue(true).
            get
            {
                var showIcon = (bool?)ViewState["ShowIcon"];
                return (!showIcon.HasValue || showIcon.Value);
            }
            set { ViewState["ShowIcon"] = value; }
        }

        /// <summary>
        /// Render the control regardless of whether the Text or Header are empty.
        /// </summary>
        [Bindable(true),
        Category("Behaviour"),
        DefaultValue(false),
        Localizable(false)]
        public bool RenderWhenEmpty
        {
            get
            {
                // An unset RenderWhenEmpty reads as false.
                var r = (bool?)ViewState["RenderWhenEmpty"];
                return (r.HasValue && r.Value);
            }
            set { ViewState["RenderWhenEmpty"] = value; }
        }


        /// <summary>
        /// Alter the CssClass to be applied to the controls outer container.
        /// </summary>
        [Bindable(false),
        Category("Appearance"),
        Localizable(false),
        PersistenceMode(PersistenceMode.InnerProperty),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CssClassProp Container { get; set; }

        /// <summary>
        /// Alter the CssClass of the icon that is rendered.
        /// </summary>
        [Bindable(false),
        Category("Appearance"),
        Localizable(false),
        PersistenceMode(PersistenceMode.InnerProperty),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CssClassProp Icon { get; set; }

        /// <summary>
        /// Both inner properties are created here so Render can read their CssClass without a null
        /// check.
        /// </summary>
        public HighlightLabel()
        {
            this.Container = new CssClassProp();
            this.Icon = new CssClassProp();
        }

        /// <summary>
        /// When Text and Header are both "" and RenderWhenEmpty is false, nothing is written, not
        /// even the element carrying ClientID.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            // don't render if there is no content to dispay
            if (this.Text != "" || this.Header != "" || this.RenderWhenEmpty)
            {
                // render the outer div wrapper
                writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ClientID);
                // AddAttribute only applies to the next RenderBeginTag, so each class attribute is
                // added directly before the tag it belongs to.
                if (this.CssClass != "")
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, this.CssClass);
                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                // render the inner div wrapper
                if (this.Container.CssClass != "")
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, this.Container.CssClass);
                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                // display the appropriate icon
                if (this.ShowIcon)
                {
                    // The icon span has no content; only its class shows the icon.
                    if (this.Icon.CssClass != "")
                        writer.AddAttribute(HtmlTextWriterAttribute.Class, this.Icon.CssClass);
                    writer.RenderBeginTag(HtmlTextWriterTag.Span);
                    writer.RenderEndTag();
                }

                // display the highlighted text
                if (this.Header != "")
                {
                    // The header is wrapped as strong then span, and the two end tags close them
                    // in reverse order.
                    writer.RenderBeginTag(HtmlTextWriterTag.Strong);
                    writer.RenderBeginTag(HtmlTextWriterTag.Span);
                    writer.Write(this.Header);
                    writer.RenderEndTag();
                    writer.RenderEndTag();
                }

                // render the main message
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                // The main message is written by RenderContents, so a subclass that overrides
                // RenderContents changes only this span.
                this.RenderContents(writer);
                writer.RenderEndTag();

                // Close all of the tags we've opened
                writer.RenderEndTag();
                // Closes the inner div, then the outer div, matching the two Div begin tags.
                writer.RenderEndTag();

                // nothing more to output - we are done
            }
        }
        protected override void RenderContents(HtmlTextWriter output)
        {
            output.Write(Text);
        }
    }

    // A simple property setter for our control.
    // It also acts as a cut down Container, so allows us to set the contents before render in
    // a page using declarative syntax
    public class CssClassProp
    {
        /// <summary>
        /// The attributes give designer metadata only; the value itself is a plain auto-property.
        /// </summary>
        [Bindable(false),
        Category("Appearance"),
        DefaultValue(""),
        Localizable(false)]
        public string CssClass { get; set; }
    }
}
