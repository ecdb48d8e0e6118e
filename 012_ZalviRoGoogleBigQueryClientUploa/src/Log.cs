/*
 * Internal EventLogger subclass that passes one fixed name to its base.
 */
using ZalviRo.dordelix.Diagnostics;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	internal class Log : EventLogger
	{
		public Log() : base(@"ZalviRo Bigquery Upload Service") { }
	}
}
