using System.Web.UI;
using System.Web.UI.WebControls;

namespace ZalviRo.Web.UI.Controls.ImpStyleSheet
{
    /// <summary>
    /// Holds the Style controls of a page or master; placed in the head, it renders the
    /// stylesheet links they stand for.
    /// </summary>
    [ParseChildren(false)]
    public class StylePlaceHolder : PlaceHolder
    {
    }
}
