/*
 * Describes one CSV column by name, type text, length and decimals, and maps the type text onto
 * the four SqlDbType values the uploader works with.
 */
using ZalviRo.Google.BigQuery.Schema;
using System;
using System.Data.SqlTypes;

namespace ZalviRo.Google.BigQuery.Client.Upload.Files
{
    public class CSVField
    {
        public string FieldName { get; set; }
        public string FieldType { get; set; }
        public int FieldLen { get; set; }
        public int FieldDec { get; set; }

        public System.Data.SqlDbType FieldTypeToSqlDbType()
        {
            return FieldTypeToSqlDbType(FieldType);
        }
        /// <summary>
        /// Trims and lower-cases the text, then picks by family: integer names give BigInt, float
        /// names give Float, date and time names give DateTime, and anything else gives NVarChar.
        /// For example " Int32 " becomes "int32" and maps to BigInt, while "boolean" falls through
        /// to NVarChar. A null argument throws at Trim.
        /// </summary>
        static public System.Data.SqlDbType FieldTypeToSqlDbType(string fieldType)
        {
            System.Data.SqlDbType retVal;

            fieldType = fieldType.Trim().ToLower();

            if (fieldType == "integer" || fieldType == "i" || fieldType == "bigint" || fieldType == "int" || fieldType == "byte" || fieldType == "int8" || fieldType == "int16" || fieldType == "int32" || fieldType == "int64" || fieldType == "smallint")
            {
                retVal = System.Data.SqlDbType.BigInt;
            }
            else if (fieldType == "float" || fieldType == "f" || fieldType == "double" || fieldType == "real")
            {
                retVal = System.Data.SqlDbType.Float;
            }
            else if (fieldType == "timestamp" || fieldType == "datetime" || fieldType == "date" || fieldType == "time")
            {
                retVal = System.Data.SqlDbType.DateTime;

            }
            else
            {
                retVal = System.Data.SqlDbType.NVarChar;
            }
            return retVal;
        }
    }
}
