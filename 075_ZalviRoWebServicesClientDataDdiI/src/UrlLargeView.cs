using ZalviRo.dordelix.Gui.Misc;
using ZalviRo.Core.Forms;
using System.Diagnostics;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Config
{
	/// <summary>
	/// Display URL in large text box so user can view and modify the entire URL.
	/// </summary>
	internal class UrlLargeView:FormTextShow
	{


		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="txt"></param>
		public UrlLargeView(string txt)
:base(txt)
		{
			this.Text="URL large View";
		}


		protected override void OnLinkClicked(object sender, System.Windows.Forms.LinkClickedEventArgs e)
		{
			// The wait cursor stays until Process.Start returns, covering the time taken to launch
			// the program that opens the link.
			using(new WaitCursor())
			{
				Process.Start(e.LinkText);
			}
		}
	}
}
