/*
 * Adds the current theme's loading.gif image to the container, offset 25 pixels from the left and
 * 25 pixels from the top by an inline style.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DVWEB
{
    public class DWProgressTemplate3 : ITemplate
    {
        public void InstantiateIn ( Control container )
        {
            Image img = new Image ();
            img.ImageUrl = string.Format ( "~/App_Themes/{0}/Images/loading.gif", DWCookie.Theme );

            img.Attributes.Add ( "style", "margin-left:25px;margin-top:25px;" );

            container.Controls.Add ( img );
        }
    }
}
