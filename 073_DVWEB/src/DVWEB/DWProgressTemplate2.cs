/*
 * Adds the current theme's loading.gif image to the container with a 50% left margin. This puts
 * the image's left edge at the middle of the container's width.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DVWEB
{
    public class DWProgressTemplate2 : ITemplate
    {
        public void InstantiateIn ( Control container )
        {
            Image img = new Image ();
            img.ImageUrl = string.Format ( "~/App_Themes/{0}/Images/loading.gif", DWCookie.Theme );

            img.Attributes.Add ( "style", "margin-left: 50%" );

            container.Controls.Add ( img );
        }
    }
}
