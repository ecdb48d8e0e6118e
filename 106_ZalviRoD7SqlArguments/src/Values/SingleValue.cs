using System;

namespace ZalviRo.D7Sql.Arguments.Values
{
    /// <summary>
    /// The simplest value kind; Data holds one scalar of any type.
    /// </summary>
    public class SingleValue : IValue
    {

        #region Fields

        private ArgumentTypeEnum argumentType;

        private object data;

        #endregion Fields

        /// <summary>
        /// The kind is fixed when the object is built and cannot be changed, because ArgumentType
        /// has no setter.
        /// </summary>
        public SingleValue()
        {
            argumentType = ArgumentTypeEnum.Single;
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
            // A null payload gives a null string, as in the other value types.
            if (data == null)
                return null;
            return data.ToString();
        }

    }
}
