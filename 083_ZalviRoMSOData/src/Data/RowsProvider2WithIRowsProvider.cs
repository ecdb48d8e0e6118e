/*
 * Adapts a string-based IRowsProvider into an IRowsProvider2 whose rows hold typed values. Each
 * field's DdiType selects a parser once per enumeration. Every non-null cell of each incoming row
 * then goes through the parser for its column, so text becomes a double, decimal, int, short or
 * DateTime, or stays a string. Null cells stay null, and disposing the adapter disposes the
 * wrapped provider.
 */
using ZalviRo.MS.OData.Metadata;
using DDIXLib;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ZalviRo.MS.OData.Data
{
    public class RowsProvider2WithIRowsProvider : IRowsProvider2
    {
        private IRowsProvider _rowsProvider;
        public RowsProvider2WithIRowsProvider(IRowsProvider rowsProvider)
        {
            _rowsProvider = rowsProvider;
        }

        /// <summary>
        /// The To* helpers return object so they fit Func&lt;string, object&gt;. Parsing uses the
        /// invariant culture, so "1.5" reads as 1.5 whatever the current culture is. Text that does
        /// not parse throws a FormatException, and out-of-range integers throw an
        /// OverflowException.
        /// </summary>
        private static object ToDouble(string s)
        {
            return s == null ? ((double?)null) : double.Parse(s, CultureInfo.InvariantCulture);
        }
        private static object ToDecimal(string s)
        {
            return s == null ? ((decimal?)null) : decimal.Parse(s, CultureInfo.InvariantCulture);
        }
        private static object ToInteger(string s)
        {
            return s == null ? ((int?)null) : int.Parse(s, CultureInfo.InvariantCulture);
        }
        private static object ToShort(string s)
        {
            return s == null ? ((short?)null) : short.Parse(s, CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Date, time and timestamp text goes through
        /// RowsProviderConverter.DdiStandardFormatToDateTime, so it must be in the format that
        /// converter accepts.
        /// </summary>
        private static object ToDateTime(string s)
        {
            return s == null ? ((DateTime?)null) : Serialization.RowsProviderConverter.DdiStandardFormatToDateTime(s);
        }
        private static object ToSame(string s)
        {
            return s;
        }

        public IFieldInfo[] Fields => _rowsProvider.Fields;

        public IEnumerable<object[]> AsEnumerable()
        {
            // Parsers are chosen once per call, before any row is read, so the XmlDataTypes
            // settings are read at the start of each enumeration. A field type not listed in this
            // switch keeps its text unchanged.
            var conversionFuncs = new Func<string, object>[this.Fields.Length];
            for (int i = 0; i < this.Fields.Length; i++)
            {
                switch (Fields[i].DdiType) 
                {
                    case DDI_DataTypes.TYP_FLOAT:
                        conversionFuncs[i] = ToDouble;
                        break;
                    case DDI_DataTypes.TYP_PACK:
                    case DDI_DataTypes.TYP_NUMERIC:
                        // Packed and numeric columns become decimal when decimal support is
                        // enabled, otherwise double.
                        if (Metadata.XmlDataTypes.IsDecimalTypeEnabled())
                        {
                            conversionFuncs[i] = ToDecimal;
                        }
                        else
                        {
                            conversionFuncs[i] = ToDouble;
                        }
                        break;
                    case DDI_DataTypes.TYP_INTEGER:
                        conversionFuncs[i] = ToInteger;
                        break;
                    case DDI_DataTypes.TYP_SMALLINT:
                        // Smallint columns become short only when that setting is on; otherwise
                        // they widen to int.
                        if (Metadata.XmlDataTypes.IsSmallintTypeEnabled())
                        {
                            conversionFuncs[i] = ToShort;
                        }
                        else
                        {
                            conversionFuncs[i] = ToInteger;
                        }
                        break;
                    case DDI_DataTypes.TYP_DATE:
                    case DDI_DataTypes.TYP_TIME:
                    case DDI_DataTypes.TYP_TIMESTAMP:
                        conversionFuncs[i] = ToDateTime;
                        break;
                    default:
                        conversionFuncs[i] = ToSame;
                        break;
                }
            }

            foreach (var row in _rowsProvider.AsEnumerable())
            {
                // A fresh array is made per row, so callers may keep earlier rows. Each incoming
                // row must have at least Fields.Length entries, or indexing throws.
                object[] converted = new object[this.Fields.Length];
                for (int i = 0; i < this.Fields.Length; i++)
                {
                    var r = row[i];
                    if (r != null)
                    {
                        var field = Fields[i];
                        converted[i] = conversionFuncs[i].Invoke(r);
                    }
                    else
                    {
                        converted[i] = null;
                    }
                }

                yield return converted;
            }
        }

        private bool _disposed = false;
        public virtual void Dispose()
        {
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
    }
}
