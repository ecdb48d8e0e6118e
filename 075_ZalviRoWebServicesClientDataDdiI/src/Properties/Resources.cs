namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Properties
{
	/// <summary>
	/// The dialog's pictures, read from the UI's resources; a picture the resources do not hold
	/// is null (the picture box stays empty).
	/// </summary>
	internal static class Resources
	{
		private static System.Resources.ResourceManager resourceMan;

		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
					resourceMan = new System.Resources.ResourceManager("ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		internal static System.Drawing.Bitmap Image1
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Image1"); }
		}

		internal static System.Drawing.Bitmap M3
		{
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("M3"); }
		}
	}
}
