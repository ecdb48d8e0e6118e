/*
 * Groups the upload settings that target one table; GetPendingUploads returns a list of these.
 */
using System.Collections.Generic;

namespace ZalviRo.Google.BigQuery.Client.Upload {

  public interface ITableReferenceWithSettingsList {
    string ProjectId { get; }
    string DataSetId { get; }
    string Table { get; }
    IList<IUploadSettings> Settings { get; }
  }

}
