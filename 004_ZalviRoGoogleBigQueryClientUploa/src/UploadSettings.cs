/*
 * Wraps the WCF settings object for COM callers. The identifiers and file path are read straight
 * through, while field types and compatibility mode are read and written through to the wrapped
 * object.
 */
using System.Linq;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF.Interop
{
	internal class UploadSettings : IUploadSettings
	{
		internal ZalviRo.Google.BigQuery.Client.Upload.WCF.IUploadSettings Settings { get; set; }

		public UploadSettings(ZalviRo.Google.BigQuery.Client.Upload.WCF.IUploadSettings settings)
		{
			Settings = settings;
		}

		public string FilePath { get { return Settings.FilePath; } }
		public string DatasetId { get { return Settings.DatasetId; } }
		public string TableId { get { return Settings.TableId; } }
		public string ProjectId { get { return Settings.ProjectId; } }
		public System.Data.SqlDbType[] FieldTypes
		{
			get
			{
				if (Settings.FieldTypes != null)
				{
					// Returns a fresh array on each read, so changing its elements leaves the
					// stored list unchanged; assign the property to change it.
					return Settings.FieldTypes.ToArray();
				}
				else
				{
					return null;
				}
			}
			set
			{
				Settings.FieldTypes = value == null ? null : value.ToList();
			}
		}
		public FieldCompatibilityCheckMode FieldCompatibilityCheckMode
		{
			get { return Settings.FieldCompatibilityCheckMode; }
			set { Settings.FieldCompatibilityCheckMode = value; }
		}

		public object Extra { get; set; }
	}
}
