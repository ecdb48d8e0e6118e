/*
 * Adds the current theme's loading.gif image to the container as an unstyled progress indicator.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DVWEB
{
    public class DWProgressTemplate : ITemplate
    {

        public void InstantiateIn(Control container)
        {
            Image img = new Image();
            img.ImageUrl = string.Format("~/App_Themes/{0}/Images/loading.gif", DWCookie.Theme);

            container.Controls.Add(img);
        }

    }

}
