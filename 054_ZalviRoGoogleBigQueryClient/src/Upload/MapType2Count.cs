/*
 * Counts, for one field, how many sampled values matched each of five candidate SQL types, and
 * reports the type seen most often. The constructor sanitizes the field name and seeds every
 * counter at zero. Callers then use the IncSet methods, either with no argument to add one or with
 * a value to overwrite a count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace ZalviRo.Google.BigQuery.Client.Upload
{
    class MapType2Count : Dictionary<SqlDbType, Int32>
    {
        string _fieldName;
        public string FieldName
        {
            get
            {
                return _fieldName;
            }
            set
            {
                // Each character that is not allowed is replaced by an underscore, so "1st name"
                // becomes "_st_name": the leading '1' fails the first-character test and the space
                // fails the column test.
                var sb = new StringBuilder();
                var isFirst = true;
                foreach(var c in value)
                {
                    var c1 = c;
                    if(isFirst)
                    {
                        isFirst = false;
                        if (!Ids.IsCharAllowedForIdentifier1stChar(c1)) c1 = '_';
                    }
                    if (!Ids.IsCharAllowedForColumnIdentifier(c1)) c1 = '_';

                    sb.Append(c1);
                }
                _fieldName = sb.ToString();
            }
        }

        public MapType2Count(string fieldName)
        {
            this.FieldName = fieldName;

            IncSetInteger(0);
            IncSetFloat(0);
            IncSetDateTime(0);
            IncSetBoolean(0);
            IncSetString(0);
        }

        /// <summary>
        /// A null value means increment by one. Any other value overwrites the count as given.
        /// </summary>
        void IncSet(SqlDbType s, Int32? value = null)
        {
            if (value != null)
            {
                this[s] = value.Value;
            }
            else
            {
                Int32 curInt;
                if (!this.TryGetValue(s, out curInt))
                    curInt = 0;

                // A negative count is never incremented, so IncSetFloat(-1) followed by
                // IncSetFloat() leaves the count at -1.
                if (curInt >= 0)
                    this[s] = (curInt + 1);
            }
        }

        public void IncSetInteger(Int32? value = null)
        {
            IncSet(SqlDbType.BigInt, value);
        }
        public void IncSetFloat(Int32? value = null)
        {
            IncSet(SqlDbType.Float, value);
        }
        public void IncSetDateTime(Int32? value = null)
        {
            IncSet(SqlDbType.DateTime, value);
        }
        public void IncSetBoolean(Int32? value = null)
        {
            IncSet(SqlDbType.Bit, value);
        }
        public void IncSetString(Int32? value = null)
        {
            IncSet(SqlDbType.NVarChar, value);
        }

        /// <summary>
        /// Uses a strict greater-than, so ties keep whichever type was enumerated first. When all
        /// counts are zero or below, the result is NVarChar.
        /// </summary>
        public SqlDbType GetMostDetectedType()
        {
            var type = SqlDbType.NVarChar;
            var counter = 0;
            foreach (var t2c in this)
            {
                if (t2c.Value > counter)
                {
                    counter = t2c.Value;
                    type = t2c.Key;
                }
            }
            return type;
        }
    }
}
