/*
 * Supplies the retry rules for table comment lookups on top of TablesCommentProviderBase. It
 * allows two tries by default, and grants a further try only for an HTTP 400 response while
 * config.SapR3Mode is set.
 */
using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi {
	public class TablesCommentProvider : TablesCommentProviderBase, ITablesCommentProvider {
		Config config;
		public TablesCommentProvider(Config config, ICommentsProvidersHelper iCommentsProvidersHelper) : base(iCommentsProvidersHelper) {
			this.config = config;
			}



		#region implementation

		protected override int getDefaultnTries() { return 2; }

		/// <summary>
		/// Every early return yields 0 because nTries is cleared first. Only the passing case
		/// returns the saved count minus one; for example, 2 becomes 1 after a 400.
		/// </summary>
		protected override int manageException(System.Exception ex, int nTries) {
			int ntries = nTries;
			nTries = 0;
			if (!config.SapR3Mode) return nTries;
			if (!(ex is System.Net.WebException)) return nTries;
			var wex = (System.Net.WebException)ex;
			if (!(wex.Response is System.Net.HttpWebResponse)) return nTries;
			var response = (System.Net.HttpWebResponse)wex.Response;
			if (response.StatusCode != System.Net.HttpStatusCode.BadRequest) return nTries;
			nTries = ntries - 1;
			return nTries;
			}
		#endregion
		}
	}
