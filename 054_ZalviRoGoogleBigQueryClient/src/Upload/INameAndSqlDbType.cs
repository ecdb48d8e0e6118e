/*
 * A cloneable named field typed with SqlDbType that answers whether another SqlDbType is
 * compatible under the given flags.
 */
using System;
using Google.Apis.Bigquery.v2.Data;

namespace ZalviRo.Google.BigQuery.Client.Upload {

  public interface INameAndSqlDbType : ICloneable {

    string Name { get; set; }
    System.Data.SqlDbType Type { get; set; }
    bool IsCompatibleWith(System.Data.SqlDbType type, FieldCompatibilityCheckMode fieldCompatibilityCheckMode);

  }

}
