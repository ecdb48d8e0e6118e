/*
 * Holds a flat list of untyped values as one SinglesList argument. Values.Helper builds it when
 * single values are merged or converted.
 */
using System.Collections.Generic;

namespace ZalviRo.D7Sql.Arguments.Values
{
    public class SingleValueList : IValue
    {

        #region Fields

        private ArgumentTypeEnum argumentType;

        private object data;

        #endregion Fields

        public SingleValueList()
        {
            argumentType = ArgumentTypeEnum.SinglesList;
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

            // An IList<object> is shown as its items joined by a comma and a space, so items 1, 2
            // and 3 print as 1, 2, 3. An empty list gives an empty string, and other data falls
            // back to its own ToString.
            if (data is IList<object>)
            {
                IList<object> values = (IList<object>)data;
                string rslt = string.Empty;
                bool first = true;
                foreach (object obj in values)
                {
                    if (first)
                        first = false;
                    else
                        rslt += ", ";
                    rslt += obj.ToString();
                }
                return rslt;
            }
            return data.ToString();
        }

        public IList<object> GetValuesList()
        {
            // Throws InvalidCastException if data was set to something other than an
            // IList<object>.
            return (IList<object>)data;
        }

    }
}
