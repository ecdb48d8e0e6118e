/*
 * Maps a named configuration section onto typed properties: pipe string, Ddi config name, project,
 * service account, certificate, password, scan and upload intervals, and files path. Each property
 * reads and writes the base class indexer by its attribute name, so the name in the attribute and
 * the name in the indexer must match. A static constructor records once per process whether the
 * assembly was built for a 64-bit processor, and only the Use32BitDdiConfig getter uses that flag.
 * Values are handed over raw; BQServiceProviderParameters.FromAppSettings does the clamping and
 * path expansion.
 */
using ZalviRo.dordelix.Environment;
using ZalviRo.Google.BigQuery.Client.Data.Ddi;
using System.Configuration;
using System.Reflection;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
    public class BQServiceConfiguration : ConfigurationSection
	{
		#region Constants
		public const string SectionName = @"BQServiceConfiguration";
		#endregion
		#region Data Members
		/// <summary>
		/// Set once by the static constructor before any instance is used; true only for Amd64 or
		/// IA64 builds.
		/// </summary>
		private static bool compiledFor64Bit;
		#endregion
		#region Properties
		[ConfigurationProperty("PipeString", DefaultValue = "")]
		public string PipeString
		{
			get { return (string)this["PipeString"]; }
			set { this["PipeString"] = value; }
		}

		[ConfigurationProperty("DdiConfig", DefaultValue = "")]
		public string DdiConfig
		{
			get { return (string)this["DdiConfig"]; }
			set { this["DdiConfig"] = value; }
		}

		/// <summary>
		/// Declared without a DefaultValue, so the getter checks where the value came from, not the
		/// stored value, to tell an absent attribute apart from an explicit false.
		/// </summary>
		[ConfigurationProperty("Use32BitDdiConfig")]
		public bool Use32BitDdiConfig
		{
			get {
				object o = this["Use32BitDdiConfig"];
				// A value that comes from the default means "not set": a 64-bit build then defaults
				// to false, any other build to true.
				return ElementInformation.Properties["Use32BitDdiConfig"].ValueOrigin == PropertyValueOrigin.Default ? !compiledFor64Bit : (bool)o;
			}
			set { this["Use32BitDdiConfig"] = value; }
		}

		[ConfigurationProperty("ProjectId", DefaultValue = "")]
		public string ProjectId
		{
			get { return (string)this["ProjectId"]; }
			set { this["ProjectId"] = value; }
		}

		[ConfigurationProperty("ServiceAccountEmail", DefaultValue = "")]
		public string ServiceAccountEmail
		{
			get { return (string)this["ServiceAccountEmail"]; }
			set { this["ServiceAccountEmail"] = value; }
		}

		[ConfigurationProperty("Certificate", DefaultValue = "")]
		public string Certificate
		{
			get { return (string)this["Certificate"]; }
			set { this["Certificate"] = value; }
		}

		[ConfigurationProperty("Password", DefaultValue = "notasecret")]
		public string Password
		{
			get { return (string)this["Password"]; }
			set { this["Password"] = value; }
		}

		/// <summary>
		/// Passed on raw; FromAppSettings turns zero or negative into 0 (scanning off) and 1 to 9
		/// into 10.
		/// </summary>
		[ConfigurationProperty("ScanIntervalInSeconds", DefaultValue = 180)]
		public int ScanIntervalInSeconds
		{
			get { return (int)this["ScanIntervalInSeconds"]; }
			set { this["ScanIntervalInSeconds"] = value; }
		}

		[ConfigurationProperty("UploadIntervalInMinutes", DefaultValue = 60)]
		public int UploadIntervalInMinutes
		{
			get { return (int)this["UploadIntervalInMinutes"]; }
			set { this["UploadIntervalInMinutes"] = value; }
		}

		[ConfigurationProperty("FilesPath", DefaultValue = "")]
		public string FilesPath
		{
			get { return (string)this["FilesPath"]; }
			set { this["FilesPath"] = value; }
		}
		#endregion
		#region Constructors
		static BQServiceConfiguration()
		{
			ProcessorArchitecture procArch = Helper.GetAssemblyProcessorArchitecture(null, ProcessorArchitecture.MSIL);
			// An MSIL (AnyCPU) or x86 result counts as not 64-bit, so such builds default
			// Use32BitDdiConfig to true.
			if (procArch == ProcessorArchitecture.Amd64 || procArch == ProcessorArchitecture.IA64)
				BQServiceConfiguration.compiledFor64Bit = true;
			else 
				BQServiceConfiguration.compiledFor64Bit = false;
		}
		#endregion
	}
}
