/*
 * Changes ColumnsCommentProviderBase's retry policy so that a failed column lookup is retried
 * once, and only for an HTTP 400 response while SapR3Mode is on.
 */
using System;

using ZalviRo.Data.Ddi.Common;
using ZalviRo.dordelix.Misc;
using ZalviRo.Data;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap
{
	public class ColumnsCommentProvider : ColumnsCommentProviderBase, IColumnsCommentProvider
	{
		private Config config;

		public ColumnsCommentProvider(Config config, ICommentsProvidersHelper iCommentsProvidersHelper, ITablesCommentProvider iTablesCommentProvider)
			: base(iCommentsProvidersHelper, iTablesCommentProvider)
		{
			this.config = config;
		}

		protected override int getDefaultnTries()
		{
			return 2;
		}

		/// <summary>
		/// Example: a first failure with nTries 2 and a 400 reply returns 1, so the base loop
		/// retries. A second failure returns 0, and the base rethrows. Any other error returns 0 at
		/// once.
		/// </summary>
		protected override int manageException(Exception ex, int nTries)
		{
			int tmpNTries = nTries;
			nTries = 0;

			if (!config.SapR3Mode || !typeof(System.Net.WebException).IsInstanceOfType(ex))
				return nTries;

			System.Net.WebException webEx = (System.Net.WebException)ex;
			if (typeof(System.Net.HttpWebResponse).IsInstanceOfType(webEx.Response))
			{
				System.Net.HttpWebResponse httpWebResponse = (System.Net.HttpWebResponse)webEx.Response;
				if (httpWebResponse.StatusCode == System.Net.HttpStatusCode.BadRequest)
				{
					nTries = tmpNTries - 1;
					return nTries;
				}
			}

			return nTries;
		}
	}
}
