/*
 * Holds a list of OneValueRange objects as one RangesList argument, which Values.Helper produces
 * when singles and ranges are merged.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.D7Sql.Arguments.Values
{
    public class ValueRangeList : IValue
    {

        #region Fields

        private ArgumentTypeEnum argumentType;

        private object data;

        #endregion Fields

        public ValueRangeList()
        {
            argumentType = ArgumentTypeEnum.RangesList;
        }
        /// <summary>
        /// The type of the value
        /// </summary>
        public ArgumentTypeEnum ArgumentType
        {
            get { return argumentType; }
        }

        /// <summary>
        /// The value itself
        /// </summary>
        public object Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// Display the value of the object
        /// </summary>
        public override string ToString()
        {
            if (data == null)
                return null;

            if (data is IList<OneValueRange>)
            {
                IList<OneValueRange> values = (IList<OneValueRange>)data;
                string rslt = string.Empty;
                foreach (OneValueRange onedata in values)
                {
                    object val1 = onedata.Low;
                    object val2 = onedata.High;
                    // Each range is printed on its own line followed by a newline, so ranges 1 to
                    // 3 and 7 to 7 print [1...3] and [7...7] on two lines. An empty list gives an
                    // empty string, and every bound must be non-null.
                    rslt += "[" + val1.ToString() + "..." + val2.ToString() + "]" + Environment.NewLine;
                }
                return rslt;
            }
            return data.ToString();
        }

        public IList<OneValueRange> GetValueRangeList()
        {
            // Casts data to IList<OneValueRange>; data of another type throws
            // InvalidCastException.
            return (IList<OneValueRange>)data;
        }



    }
}
