/*
 * Turns the string rows of an IRowsProvider into typed object rows. Each enumeration first picks
 * one string-to-value converter per column, based on the column's DDI type and two feature flags,
 * then applies those converters row by row. Null cells stay null, so a converted row holds null
 * wherever the source did. Fields and Dispose pass straight through to the wrapped provider.
 */
using ZalviRo.MS.OData.Data.Serialization;
using ZalviRo.MS.OData.Metadata;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Linq;

namespace ZalviRo.MS.OData.Data
{
    public class RowsProvider2WithIRowsProvider : IRowsProvider2
    {
        public RowsProvider2WithIRowsProvider(IRowsProvider rowsProvider)
        {
            _rowsProvider = rowsProvider;
        }

        // CAUTION:
        // dbms_ddi.getrow conversion
        // based on double when DDI_FLOAT - since it makes only double underneath ...
        // based on double when DDI_PACK, DDI_NUMERIC and ITDM_Numeric_Decimal_Enabled off
        // based on int when DDI_INT 
        // based on decimal when DDI_PACK, DDI_NUMERIC and ITDM_Nunmeric_Decimal_Enabled on
        // based on short when DDI_SMALLINT and ITDM_SMALLINT_ENABLED on
        // based on DateTime when DDI_DATE, DDI_TIME and DDI_TIMESTAMP
        // else string
        // specialized admins: this behaviour must be kept otherwise serialization will break
        private object ToDouble(string s)
        {
            // Invariant culture means "1.5" parses as 1.5 whatever the thread culture is. Text
            // that does not parse makes double.Parse throw, which ends the enumeration. Null gives
            // a boxed empty nullable, which is plain null.
            return s == null ? default(double?) : double.Parse(s, CultureInfo.InvariantCulture);
        }

        private object ToDecimal(string s)
        {
            return s == null ? default(decimal?) : decimal.Parse(s, CultureInfo.InvariantCulture);
        }

        private object ToInteger(string s)
        {
            // int.Parse throws OverflowException for values outside the int range, such as
            // "3000000000".
            return s == null ? default(int?) : int.Parse(s, CultureInfo.InvariantCulture);
        }

        private object ToShort(string s)
        {
            // Used only when the smallint flag is on. Values outside -32768 to 32767 make
            // short.Parse throw.
            return s == null ? default(short?) : short.Parse(s, CultureInfo.InvariantCulture);
        }
        
        private object ToDateTime(string s)
        {
            return s == null ? default(DateTime?) : RowsProviderConverter.DdiStandardFormatToDateTime(s);
        }

        private object ToSame(string s)
        {
            // Catch-all for every other DDI type: the text is handed on unchanged.
            return s;
        }

        #region IRowsProvider2 members
        public IFieldInfo[] Fields
        {
            get
            {
                return _rowsProvider.Fields;
            }
        }

        public IEnumerable<object[]> AsEnumerable()
        {
            // Converters are chosen once per call rather than per cell. The flags are read at that
            // moment, so flipping a flag only affects enumerations started afterwards.
            Func<string, object>[] ennumerators = new Func<string, object>[_rowsProvider.Fields.Length];

            for (int i = 0; i < _rowsProvider.Fields.Length; i++)
            {
                switch (_rowsProvider.Fields[i].DdiType)
                {
                    case global::DDIXLib.DDI_DataTypes.TYP_FLOAT:
                        ennumerators[i] = ToDouble;
                        break;
                    case global::DDIXLib.DDI_DataTypes.TYP_PACK:
                    case global::DDIXLib.DDI_DataTypes.TYP_NUMERIC:
                        // Packed and numeric columns share this branch, so both switch together
                        // between decimal and double on one flag.
                        if (XmlDataTypes.IsDecimalTypeEnabled())
                        {
                            ennumerators[i] = ToDecimal;
                        }
                        else
                        {
                            ennumerators[i] = ToDouble;
                        }
                        break;
                    case global::DDIXLib.DDI_DataTypes.TYP_INTEGER:
                        ennumerators[i] = ToInteger;
                        break;
                    case global::DDIXLib.DDI_DataTypes.TYP_SMALLINT:
                        // With the smallint flag off, small integers widen to int rather than
                        // short.
                        if (XmlDataTypes.IsSmallintTypeEnabled())
                        {
                            ennumerators[i] = ToShort;
                        }
                        else
                        {
                            ennumerators[i] = ToInteger;
                        }
                        break;
                    case global::DDIXLib.DDI_DataTypes.TYP_DATE:
                    case global::DDIXLib.DDI_DataTypes.TYP_TIME:
                    case global::DDIXLib.DDI_DataTypes.TYP_TIMESTAMP:                        
                        ennumerators[i] = ToDateTime;
                        break;
                    default:
                        ennumerators[i] = ToSame;
                        break;
                }
            }

            foreach (var values in _rowsProvider.AsEnumerable())
            {
                // A fresh array is built for each row, so rows already yielded are not changed
                // later. Its width follows Fields, and the source row is read at the same
                // positions, so each source row must have at least that many cells.
                var newColumnValuesWithType = new object[_rowsProvider.Fields.Length];

                for (int i = 0; i < _rowsProvider.Fields.Length; i++)
                {
                    var columnValue = values[i];
                    // Skipping null cells leaves the default null in the new array, so converters
                    // only ever see non-null text.
                    if (columnValue != null)
                    {
                        var field = _rowsProvider.Fields[i];
                        newColumnValuesWithType[i] = ennumerators[i](columnValue);
                    }
                }
                yield return newColumnValuesWithType;
            }
        }

        public virtual void Dispose()
        {
            // The guard makes a second Dispose do nothing; the wrapped provider is disposed and
            // released on the first call only.
            if (!_disposed)
            {
                if(_rowsProvider != null)
                {
                    _rowsProvider.Dispose();
                    _rowsProvider = null;
                }
                _disposed = true;
            }
        }

        private bool _disposed = false;
        private IRowsProvider _rowsProvider;
        #endregion 
    }
}
