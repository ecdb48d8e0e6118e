using System.Drawing;
using System.Resources;

namespace TordeNex.Properties
{
    /// <summary>The form's resources (Resources.resx); the logo's image is not in the repository, so it reads as none.</summary>
    internal static class Resources
    {
        private static readonly ResourceManager resourceMan = new ResourceManager("TordeNex.Properties.Resources", typeof(Resources).Assembly);

        internal static Bitmap OData_logo_normal => (Bitmap)resourceMan.GetObject("OData_logo_normal");
    }
}
