using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ZalviRo.Web.Google.Visualization.DataSource
{
	/// <summary>
	/// Represents an instance of the Google Visualization QUERY_OUTPUT Protocol.
	/// When constructed, the values passed in the QUERY_OUTPUT tqx parameter are parsed 
	/// and the data members are populated accordingly.
	/// Use the Validate method to validate the parameters against the QUERY_OUTPUT protocol.
	/// </summary>
	public class DataSourceParameters
	{

		private String _reqId;
		/// <summary>
		/// The only version Validate accepts, compared as an exact string.
		/// </summary>
		private String _supportedVersion = "0.6";

		/// <summary>
		/// Initializes a new instance of the DataSourceParameters class using 
		/// the specified tqx string to initialize values.
		/// </summary>
		/// <param name="tqx">
		/// A string containing key value pairs following the QUERY_OUTPUT protocol.
		/// </param>
		public DataSourceParameters(String tqx)
		{
			// Defaults are set first so that keys absent from tqx keep them.
			SetDefaults();
			Tqx = tqx;
			ParseTqx();
		}

		/// <summary>
		/// The raw tqx value that was parsed to initialize the data members.
		/// </summary>
		public String Tqx { get; private set; }

		/// <summary>
		/// The callback method name for JSONP style responses.
		/// </summary>
		public String ResponseHandler { get; private set; }

		/// <summary>
		/// The numeric value representing the parsed request id.
		/// Request ids are monotonically increasing identifiers 
		/// set by the client for proper response handling.
		/// </summary>
		public Int32? RequestId { get; private set; }

		public String Version { get; private set; }

		/// <summary>
		/// The format of the response. Currently only "json" is supported.
		/// </summary>
		public String OutputFormat { get; private set; }


		private void SetDefaults()
		{
			ResponseHandler = "google.visualization.Query.setResponse";
			RequestId = null;
			Version = "0.6";
			OutputFormat = "json";
		}

		private void ParseTqx()
		{
			if (!String.IsNullOrEmpty(Tqx))
			{
				//Parse the tqx parameter map
				String[] reqParams = Tqx.Split(';', ':');

				Dictionary<String, String> tqxParamMap = new Dictionary<string, string>();

				// The bound drops an unpaired trailing token. For duplicate keys, the last one
				// wins.
				for (int i = 0; i <= reqParams.Length - 2; i += 2)
				{
					tqxParamMap[reqParams[i]] = reqParams[i + 1];
				}

				// A handler is accepted only if it is a dotted identifier path such as
				// ns.setResponse. Otherwise the default is kept.
				if (tqxParamMap.ContainsKey("responseHandler") && !String.IsNullOrEmpty(tqxParamMap["responseHandler"])
					&& Regex.IsMatch(tqxParamMap["responseHandler"], @"^[A-Za-z_$][\w$]*(\.[A-Za-z_$][\w$]*)*$"))
				{
					ResponseHandler = tqxParamMap["responseHandler"];
				}

				if (tqxParamMap.ContainsKey("reqId") && !String.IsNullOrEmpty(tqxParamMap["reqId"]))
				{
					_reqId = tqxParamMap["reqId"];
					int tempReqId = 0;
					// A non-numeric reqId leaves RequestId null while _reqId is set, which
					// Validate rejects.
					if (Int32.TryParse(_reqId, out tempReqId))
					{
						RequestId = tempReqId;
					}
				}

				if (tqxParamMap.ContainsKey("version") && !String.IsNullOrEmpty(tqxParamMap["version"]))
				{
					Version = tqxParamMap["version"];
				}

				if (tqxParamMap.ContainsKey("out") && !String.IsNullOrEmpty(tqxParamMap["out"]))
				{
					OutputFormat = tqxParamMap["out"];
				}
			}
		}

		/// <summary>
		/// Validates the parameters defined in the current tqx string against the QUERY_OUTPUT protocol.
		/// </summary>
		public void Validate()
		{
			if (!RequestId.HasValue && _reqId != null)
			{
				throw new InvalidCastException("Unable to parse reqId.");
			}

			if (Version != _supportedVersion)
			{
				// Version is reset before throwing, so a response built afterwards reports 0.6.
				Version = _supportedVersion;
				throw new NotSupportedException("Protocol version not supported. Supported version is " + _supportedVersion);
			}

			// The format check is exact and case-sensitive.
			if (OutputFormat != "json")
			{
				throw new NotSupportedException("Output format not supported.");
			}
		}
	}
}
