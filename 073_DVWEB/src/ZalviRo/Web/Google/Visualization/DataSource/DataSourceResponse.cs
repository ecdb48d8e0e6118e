/*
 * Writes a Google Visualization JSONP reply. The constructor records version and, when parsed,
 * reqId. One Send adds status plus either the table or an error list, and then writes
 * handler(json);. For example:
 * google.visualization.Query.setResponse({"version":"0.6","reqId":3,"status":"ok","table":…});
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;

namespace ZalviRo.Web.Google.Visualization.DataSource
{
	public class DataSourceResponse
	{
		private JObject _jsonResponse;
		private DataSourceParameters _parameters;

		public DataSourceResponse(DataSourceParameters parameters)
		{
			_parameters = parameters;
			_jsonResponse = new JObject();
			_jsonResponse.Add("version", new JValue(_parameters.Version));
			if (_parameters.RequestId != null)
				_jsonResponse.Add("reqId", new JValue((long)_parameters.RequestId));
		}

		/// <summary>
		/// Call only one Send per instance, once; a second Add of "status" to the JObject throws.
		/// </summary>
		public void Send(HttpResponse response, String dataTable)
		{
			_jsonResponse.Add("status", new JValue("ok"));
			// JRaw inserts dataTable verbatim, so it must already be valid JSON.
			_jsonResponse.Add("table", new JRaw(dataTable));

			this.WriteTo(response);
		}

		public void Send(HttpResponse response, Exception ex)
		{
			JObject jreason = new JObject();
			jreason.Add("reason", new JValue("other"));
			// Only the exception message is sent, under reason "other".
			jreason.Add("message", new JValue(ex.Message));
			JArray jerrors = new JArray();
			jerrors.Add(jreason);

			_jsonResponse.Add("status", new JValue("error"));
			_jsonResponse.Add("errors", jerrors);

			this.WriteTo(response);
		}

		private void WriteTo(HttpResponse response)
		{
			response.ContentType = "text/javascript";
			response.Write(_parameters.ResponseHandler);
			response.Write("(");
			using (JsonWriter writer = new JsonTextWriter(response.Output))
			{
				_jsonResponse.WriteTo(writer);
			}
			response.Write(");");
		}

	}
}
