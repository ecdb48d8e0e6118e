/*
 * Extends the standard tree node so each node's text is wrapped in a div carrying cssClass, and
 * keeps that class across postbacks by saving it beside the base state in an object array.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ZalviRo.Web.UI.Controls
{
    [DefaultProperty("Text"), 
    ToolboxData("<{0}:TreeNode runat=server></{0}:TreeNode>")]
    public class TreeNode : System.Web.UI.WebControls.TreeNode
    {
        private const int NODE_CSS = 1;

        private string _cssClass;
        private NameValueCollection _Attributes = new NameValueCollection();

        public TreeNode() : base() { }

        public string cssClass
        {
          get
          {
            return _cssClass;
          }
          set
          {
            _cssClass = value;
          }
        }

        public NameValueCollection Attributes
        {
            get { return _Attributes; }
            set { _Attributes = value; }
        }

        protected override void RenderPreText(HtmlTextWriter writer)
        {
          // AddAttribute applies to the next RenderBeginTag, so the class lands on this div, whose
          // closing tag is written in RenderPostText.
          writer.AddAttribute(HtmlTextWriterAttribute.Class, cssClass);

          writer.RenderBeginTag(HtmlTextWriterTag.Div);

          base.RenderPreText(writer);
        }

        protected override void RenderPostText(HtmlTextWriter writer)
        {
          // Closes the div opened in RenderPreText; the two overrides must stay paired or the
          // markup nests wrongly.
          writer.RenderEndTag();

          base.RenderPostText(writer);
        }

        protected override void LoadViewState(object savedState)
        {
            if (savedState != null)
            {
                // Layout matches SaveViewState: index 0 is the base state, index 1 the class
                // string.
                object[] savedValues = ((object[])savedState);
                if (savedValues[0] != null)
                    base.LoadViewState(savedValues[0]);
                if (savedValues[1] != null)
                    _cssClass = (string)savedValues[1];
            }
        }

        protected override object SaveViewState()
        {
            object baseState = base.SaveViewState();
            // Slot 2 is always null and is not read on load.
            object[] allStates = new object[3];
            allStates[0] = baseState;
            allStates[1] = _cssClass;
            allStates[2] = null;

            return allStates;
        }

    }
}
