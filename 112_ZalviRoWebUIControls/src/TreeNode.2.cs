/*
 * A tree node that wraps its output in a div carrying its own cssClass, and keeps that class
 * across postbacks by saving it in an array next to the base node's view state.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ZalviRo.Web.UI.Controls
{
    [DefaultProperty("Text"), ToolboxData("<{0}:TreeNode runat=server></{0}:TreeNode>")]	
	public class TreeNode: System.Web.UI.WebControls.TreeNode
	{          
            private NameValueCollection _Attributes = new NameValueCollection();
            
            public TreeNode()
            {

            }

            /// <summary>
            /// Index of the class name in the saved state array; slot 0 holds the base node's own
            /// state.
            /// </summary>
            private const int NODE_CSS = 1;
            private string _cssClass;

            public string cssClass
            {
                get { return _cssClass; }
                set { _cssClass = value; }
            }

            public NameValueCollection Attributes
            {
                get
                {
                    return _Attributes;
                }
                set
                {
                    _Attributes = value;
                }
            }


            protected override void RenderPreText(HtmlTextWriter writer)
            {
                // The div opens before the base pre-text and is closed in RenderPostText before
                // the base post-text, so these two overrides must stay paired.
                writer.AddAttribute(HtmlTextWriterAttribute.Class, cssClass);
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                base.RenderPreText(writer);
            }

            protected override void RenderPostText(HtmlTextWriter writer)
            {
                writer.RenderEndTag();
                base.RenderPostText(writer);
            }

            protected override void LoadViewState(object savedState)
            {
                if (savedState != null)
                {                    
                    // The layout must match SaveViewState: slot 0 is the base state and slot
                    // NODE_CSS the class; a null slot leaves the current value unchanged.
                    object[] state = (object[])savedState;
                    if (state[0] != null)
                        base.LoadViewState(state[0]);
                    if (state[NODE_CSS] != null)
                        _cssClass = (string)state[NODE_CSS];
                }
            }

            protected override Object SaveViewState()
            {
                Object baseState = base.SaveViewState();
                Object[] state = new Object[3];
                state[0] = baseState;
                state[NODE_CSS] = _cssClass;
                return state;
            }
	}
}
