using ZalviRo.Secure.ProdData.Menus.Menu;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace BelmeZa
{
    public partial class Default : System.Web.UI.Page
    {
    }
}
