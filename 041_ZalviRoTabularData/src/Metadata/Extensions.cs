/*
 * Extension helpers that map field metadata onto DataTable columns and look fields up by name.
 * Every method strips double-quote delimiters from field names through the shared helper, so
 * callers pass bare names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace ZalviRo.TabularData.Metadata
{
    public static class Extensions
    {
        public static DataTable CreateDataTable(this IEnumerable<IFieldInfo> fields, string tableName = null)
        {
            DataTable dt = new DataTable();
            if (tableName != null)
                dt.TableName = tableName;
            foreach (IFieldInfo fieldInfo in fields)
            {
                Type t = fieldInfo.Type;
                DataColumn col;
                // Only string columns receive MaxLength from the field's Length; other types keep
                // the column default.
                if (t == typeof(string))
                {
                    col = new DataColumn(ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(fieldInfo.Name, '"'), fieldInfo.Type);
                    col.MaxLength = fieldInfo.Length;
                }
                else
                    col = new DataColumn(ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(fieldInfo.Name, '"'), fieldInfo.Type);
                // Null or whitespace-only comments leave the caption at its default, which is the
                // column name.
                if (!String.IsNullOrWhiteSpace(fieldInfo.Comment))
                    col.Caption = fieldInfo.Comment;
                // Two fields whose names match after stripping make Columns.Add throw
                // DuplicateNameException.
                dt.Columns.Add(col);
            }
            return dt;
        }


        public static IFieldInfo FindField(this IEnumerable<IFieldInfo> fields, string fieldWithoutDelimiter, bool throwIfNotFound = false)
        {
            // The comparison is exact and case-sensitive, and the first match wins.
            IFieldInfo fieldInfo = fields.Where(data => ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(data.Name, '"') == fieldWithoutDelimiter).FirstOrDefault();
            if (fieldInfo == null & throwIfNotFound)
            {
                string message = "The [" + fieldWithoutDelimiter + "] Field was not found.";
                throw new Exception(message);
            }
            return fieldInfo;
        }

        public static IDictionary<String, int> ToDictionaryNameToOrdinal(this IEnumerable<IFieldInfo> fields)
        {
            Dictionary<string, int> dict = new Dictionary<string, int>();
            int ordinal = 0;
            foreach (var field in fields)
                dict[ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(field.Name, '"')] = (ordinal++);
            return dict;
        }

        /// <summary>
        /// Same search, but it reads entity.Fields, which can trigger lazy loading, and names the
        /// entity in the error message.
        /// </summary>
        public static IFieldInfo FindField(this IEntity entity, string fieldWithoutDelimiter, bool throwIfNotFound = false)
        {
            IFieldInfo fieldInfo = entity.Fields.Where(data => ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(data.Name, '"') == fieldWithoutDelimiter).FirstOrDefault();
            if (fieldInfo == null & throwIfNotFound)
            {
                string message = "The [" + fieldWithoutDelimiter + "] Field was not found in the [" + entity.Name + "] entity.";
                throw new Exception(message);
            }
            return fieldInfo;
        }
    }
}
