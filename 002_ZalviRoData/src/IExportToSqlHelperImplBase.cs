/*
 * Holds conversions shared by the export helpers: it maps a few SqlDbType values to SQL type
 * names, and it converts a stored cell value into what is written for a column whose extra info
 * treats its strings as another type. Converted dates come out as invariant text rather than as
 * DateTime values.
 */
using System;
using System.Data;
using ZalviRo.dordelix.Misc;
using ZalviRo.Data;
using ZalviRo.Data.DataColumnExtendedProperties;
using ZalviRo.Data.Reader;

namespace ZalviRo.Data
{
    public class IExportToSqlHelperImplBase
    {
        /// <summary>
        /// Only Date and Time are mapped, and both map to datetime; any other type throws
        /// ArgumentException.
        /// </summary>
        protected virtual string getSqlDbTypeString(SqlDbType sqldbType, int len, int dec)
        {
            switch (sqldbType)
            {
                case SqlDbType.Date:
                    return "datetime";
                case SqlDbType.Time:
                    return "datetime";
                default:
                    throw new ArgumentException("not implemented for " + sqldbType.ToString());
            }
        }
        protected virtual object convertDataTableValueToObjectForParameter(IDataColumnExtraInfo iDataColumnExtraInfo, object obj, int index)
        {
            if (iDataColumnExtraInfo == null)
            {
                return obj;
            }

            if ((TreatStringAsEnum)iDataColumnExtraInfo.TreatStringAs == TreatStringAsEnum.Default)
            {
                return obj;
            }
            if (obj is DBNull)
            {
                return obj;
            }
            // Past the three early returns the value must be a string, and any other type makes
            // this cast throw InvalidCastException.
            string strNative = (string)obj; 
            object objTreated = iDataColumnExtraInfo.ConvertStringFromNativeToTreatedAs(strNative);
            if (objTreated is DateTime)
            {
                DateTime dt = (DateTime)objTreated;
                // Years before 1900 are moved to 1 January 1900 and keep their time of day, so
                // 1850-03-04 14:05:07.250 becomes "1900-01-01 14:05:07.250".
                if (dt.Year < 1900)
                {
                    dt = new DateTime(1900, 1, 1, dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
                }
                strNative = dt.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
                return strNative;
            }
            return objTreated;
        }

    }
}
