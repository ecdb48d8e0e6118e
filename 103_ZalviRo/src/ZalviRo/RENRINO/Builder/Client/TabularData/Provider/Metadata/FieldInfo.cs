/*
 * Builds field descriptions from a query's result columns and from its parameters, mapping each
 * column or parameter type to a .NET type. Column fields come out as QueryFieldInfo and keep the
 * original column type, while parameter fields are plain FieldInfo. Column names are made unique
 * through a set that callers share across all columns of one query.
 */
using System;
using System.Collections.Generic;
using ZalviRo.TabularData.Metadata;
using ZalviRo.Data;
using d7vnrtEXLib;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Metadata
{
    internal class FieldInfo : ZalviRo.TabularData.Metadata.FieldInfo
    {
        public FieldInfo() : base()
        {
        }

        public FieldInfo(IEntity entity) : base(entity)
        {
        }

        #region Factory Methods

        public static FieldInfo FromIZalviRoColumn(IEntity entity,
                                                           IZalviRoColumn column,
                                                           ref ISet<string> existingFieldNames)
        {
            // Because the set is passed by ref, creating it here writes it back to the caller. A
            // caller that starts with null therefore keeps the same set for later columns.
            if
            (
                null == existingFieldNames
            )
            {
                existingFieldNames = new HashSet<string>();
            }

            // Workaround to put an underscore sign when the query has the same header name for columns
            //
            var headerOriginal = column.Heading;
            var description = column.Description;

            var iCounterSuffix = 0;
            var existingFieldName = headerOriginal;
            // Trace: headings Amount, Amount, Amount become Amount, Amount_1, Amount_2. If a real
            // heading Amount_1 came first, a second Amount skips ahead to Amount_2. The set uses
            // the default comparer, so names that differ only in case are left unchanged.
            while (existingFieldNames.Contains(existingFieldName))
            {
                iCounterSuffix++;
                existingFieldName = headerOriginal + "_" + iCounterSuffix.ToString();
            }

            existingFieldNames.Add(existingFieldName);


            var fieldInfo = new QueryFieldInfo(entity)
            {
                Name = Helper.AddDelimiter(existingFieldName),
                Length = column.Length,
                Scale = column.Decimal,
                Comment = description,
                ZalviRoDataType = column.Type
            };

            switch (column.Type)
            {
                case tagZalviRoDataType.d7tLong:
                    // A long column whose Length is 2 becomes a short; every other length becomes
                    // an int.
                    if (2 == fieldInfo.Length)
                    {
                        fieldInfo.Type = typeof(short);
                    }
                    else
                    {
                        fieldInfo.Type = typeof(int);
                    }

                    break;
                case tagZalviRoDataType.d7tDouble:
                    fieldInfo.Type = typeof(double);
                    break;
                case tagZalviRoDataType.d7tDate:
                case tagZalviRoDataType.d7tTime:
                    fieldInfo.Type = typeof(DateTime);
                    break;
                // Time stamps map to DateTime like dates and times do, but QueryFieldInfo reports
                // them as neither a date nor a time.
                case tagZalviRoDataType.d7tTimeStamp:
                    fieldInfo.Type = typeof(DateTime);
                    break;
                // Any type not listed above falls back to string.
                default:
                    fieldInfo.Type = typeof(string);
                    break;
            }

            return fieldInfo;
        }

        public static FieldInfo FromIZalviRoParameter(IEntity entity,
                                                              IZalviRoParameter parameter)
        {
            // Parameter fields are plain FieldInfo that keep no source type. Only the numeric
            // types set a Length; strings keep the default.
            var fieldInfo = new FieldInfo(entity)
            {
                Name = Helper.AddDelimiter(parameter.Name),
                Comment = String.Empty
            };

            switch (parameter.Type)
            {
                case tagZalviRoDataTypeEnum.vsLong:
                    fieldInfo.Type = typeof(int);
                    fieldInfo.Length = 4;
                    break;
                case tagZalviRoDataTypeEnum.vsDouble:
                    fieldInfo.Type = typeof(double);
                    fieldInfo.Length = 8;
                    break;
                default:
                    fieldInfo.Type = typeof(string);
                    break;
            }

            return fieldInfo;
        }

        #endregion
    }
}
