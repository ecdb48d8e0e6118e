/*
 * Wraps a Google Visualization data-source request. tqx goes into DataSourceParameters, and tq is
 * trimmed and kept with the bin folder path. Callers run ValidateParameters and then ParseQuery.
 */
using System;
using ZalviRo.DVWeb.Google.Visualization.DataSource.Query;
using System.Web;

namespace ZalviRo.Web.Google.Visualization.DataSource
{
	public class DataSourceRequest
	{
		private String _tq, _binPath;

		public IHelper Query { get; private set; }
		public DataSourceParameters Parameters { get; private set; }

		public DataSourceRequest(HttpRequest request)
		{
			Query = null;
			Parameters = new DataSourceParameters(request.QueryString["tqx"]);
			_tq = request.QueryString["tq"];
			_binPath = request.MapPath("~/bin");
			// Trimming makes a whitespace-only tq empty, so ParseQuery skips it and Query stays
			// null.
			if (_tq != null)
				_tq = _tq.Trim();
		}

		public void ParseQuery()
		{
			if (!String.IsNullOrEmpty(_tq))
			{
				Query = new Helper(_binPath);
				Query.Parse(_tq);
			}
		}

		public void ValidateParameters()
		{
			Parameters.Validate();
		}
	}
}
