/*
 * Wraps a list of other IValue objects as one Complex value. Values.Helper produces this form when
 * argument kinds cannot be merged into a plain list.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.D7Sql.Arguments.Values
{
    public class ComplexValue : IValue
    {

        #region Fields

        private ArgumentTypeEnum argumentType;

        /// <summary>
        /// Expected to be an IList&lt;IValue&gt;. GetIValueList casts to that type and throws
        /// InvalidCastException for anything else, while null comes back as null.
        /// </summary>
        private object data;

        #endregion Fields

        public ComplexValue()
        {
            argumentType = ArgumentTypeEnum.Complex;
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
            // Lists each member as its type name, then its text, then a line of asterisks, each on
            // its own line. Data that is not an IValue list falls back to its own ToString.
            if (data == null)
                return null;
            if (data is IList<IValue>)
            {
                IList<IValue> values = (IList<IValue>)data;
                string rslt = string.Empty;
                foreach (IValue oneValue in values)
                {
                    rslt += oneValue.ArgumentType.ToString() + Environment.NewLine + oneValue.ToString() + Environment.NewLine + "****************************************" + Environment.NewLine;
                }
                return rslt;
            }
            return data.ToString();
        }

        public IList<IValue> GetIValueList()
        {
            return (IList<IValue>)data;
        }


    }
}
