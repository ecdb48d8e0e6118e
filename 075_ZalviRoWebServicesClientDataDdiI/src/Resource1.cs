namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI
{
	/// <summary>
	/// Names the UI's string resources (Resource1.resx): the View reads them through a
	/// ResourceManager over this type.
	/// </summary>
	internal class Resource1
	{
	}
}
