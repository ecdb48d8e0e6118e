/*
 * A cloneable list of such fields that converts itself to TableFieldSchema entries and compares
 * itself with another field list, reporting a FieldsCompatibility value.
 */
using System;
using System.Collections.Generic;
using Google.Apis.Bigquery.v2.Data;

namespace ZalviRo.Google.BigQuery.Client.Upload {

  public interface INameAndSqlDbTypeList : IList<INameAndSqlDbType>, ICloneable {

    IList<TableFieldSchema> ToTableFieldSchemaList();

    FieldsCompatibility CheckTypesCompatibility(
      IList<INameAndSqlDbType> otherFields,
      FieldCompatibilityCheckMode fieldCompatibilityCheckMode
    );

  }

}
