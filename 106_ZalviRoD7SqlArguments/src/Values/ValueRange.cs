/*
 * Holds one OneValueRange as a Range argument, shown as [low...high]. Values.Helper creates it
 * from a single value as a range with equal bounds, or from a range list with exactly one element.
 */
using System;

namespace ZalviRo.D7Sql.Arguments.Values
{
    public class ValueRange : IValue
    {
        #region Fields

        private ArgumentTypeEnum argumentType;

        private object data;

        #endregion Fields

        public ValueRange()
        {
            argumentType = ArgumentTypeEnum.Range;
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
            if (data is OneValueRange)
            {
                OneValueRange onedata = (OneValueRange)data;
                // Both bounds must be non-null here; a range with Low 1 and High 5 prints [1...5].
                return "[" + onedata.Low.ToString() + "..." + onedata.High.ToString() + "]";
            }
            return data.ToString();
        }

        public OneValueRange GetOneValueRange()
        {
            // Casts data back to OneValueRange: data of another type throws InvalidCastException,
            // and null returns null.
            return (OneValueRange)data;
        }

    }
}
