/*
 * Holds an ordered list of field names and types. It can build the list from parallel name and
 * type lists, convert it to BigQuery table field schemas, compare it position by position with
 * another field list, and deep-copy it.
 */
using Google.Apis.Bigquery.v2.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ZalviRo.Google.BigQuery.Client.Upload
{
    public class NameAndSqlDbTypeList : List<INameAndSqlDbType>, INameAndSqlDbTypeList
    {

        public static NameAndSqlDbTypeList FromFieldNamesAndDescription(IList<string> fieldNames, IList<SqlDbType> fieldTypes)
        {
            // The two lists are paired by index, so they must have equal length. Otherwise nothing
            // is built.
            if (fieldNames.Count != fieldTypes.Count) throw new ArgumentException("fieldNames.Count != fieldTypes.Count");
            var res = new NameAndSqlDbTypeList();

            for(int i = 0; i < fieldNames.Count; i++)
            {
                res.Add(new NameAndSqlDbType { Name = fieldNames[i], Type = fieldTypes[i] });
            }

            return res;
        }

        public IList<TableFieldSchema> ToTableFieldSchemaList()
        {
            var l = new List<TableFieldSchema>();
            foreach(var it in this)
            {
                // Each SQL type is turned into the BigQuery type string by the schema helper,
                // keeping the list order.
                l.Add(new TableFieldSchema { Name = it.Name, Type = ZalviRo.Google.BigQuery.Schema.Misc.GetGoogleTypeFromSqlDbType(it.Type) });
            }

            return l;
        }

        public FieldsCompatibility CheckTypesCompatibility(IList<INameAndSqlDbType> otherFields, FieldCompatibilityCheckMode fieldCompatibilityCheckMode)
        {
            FieldsCompatibility incompatibility = FieldsCompatibility.Compatible;
            var c = Count;
            // Fields are matched by position, not by name. A count difference is reported before
            // any type is checked.
            if (c != otherFields.Count)
            {
                incompatibility = FieldsCompatibility.FieldsCountMismatch;
            }
            else
            {
                for (Int32 i = 0; i < c; i++)
                {
                    // This list's field decides what it accepts. With a BigInt table field and a
                    // Float incoming field, the result is FieldTypeMismatch unless the ignore flag
                    // is set. The first failing position ends the loop.
                    if (!this[i].IsCompatibleWith(otherFields[i].Type, fieldCompatibilityCheckMode))
                    {
                        incompatibility = FieldsCompatibility.FieldTypeMismatch;
                        break;
                    }
                }
            }
            return incompatibility;
        }

        public object Clone()
        {
            var clone = new NameAndSqlDbTypeList();
            foreach (var f in this)
            {
                // The cast requires every element to be a NameAndSqlDbType. Any other
                // implementation would throw InvalidCastException.
                clone.Add((NameAndSqlDbType)f.Clone());
            }
            return clone;
        }
    }
}
