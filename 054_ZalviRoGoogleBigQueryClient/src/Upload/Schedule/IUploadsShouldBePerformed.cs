/*
 * Upload trigger contract: a due-now query plus a setter for the last upload time.
 */
using System;

namespace ZalviRo.Google.BigQuery.Client.Upload.Schedule {

  public interface IUploadsShouldBePerformed {
    bool ShouldUploadNow();
    void SetLastUploadDate(DateTime dt);
  }

}
