/*
 * Attaches an IDataColumnExtraInfo to a DataColumn through its ExtendedProperties under one shared
 * key and reads it back, optionally creating a default instance. UpdateDataColumn is an empty hook
 * for subclasses.
 */
namespace ZalviRo.Data.DataColumnExtendedProperties
{
    using System;
    using System.Data;

    public class IUpdateDataColumnDefaultImpl : IUpdateDataColumn
    {
        public static string KeyDataColumnExtraInfo = "ZalviRo.Data.KDCEI";

        public static void SetExtraInfo(DataColumn dc, IDataColumnExtraInfo iDataColumnExtraInfo)
        {
            dc.ExtendedProperties[KeyDataColumnExtraInfo] = iDataColumnExtraInfo;
        }

        public static IDataColumnExtraInfo GetExtraInfo(DataColumn dc)
        {
            // Returns null when nothing is stored under the key, and throws InvalidCastException
            // if an object of another kind is stored there.
            return (IDataColumnExtraInfo) dc.ExtendedProperties[KeyDataColumnExtraInfo];
        }

        public static IDataColumnExtraInfo GetExtraInfo(DataColumn dc, bool defaultImplIfNull, bool storeInDataColumn)
        {
            IDataColumnExtraInfo extraInfo = GetExtraInfo(dc);
            // When storeInDataColumn is false the default instance is not attached, so each call
            // returns a new one and any changes to it are lost.
            if (extraInfo == null & defaultImplIfNull)
            {
                extraInfo = new IDataColumnExtraInfoDefaultImpl();
                if (storeInDataColumn)
                    dc.ExtendedProperties[KeyDataColumnExtraInfo] = extraInfo;
            }
            return extraInfo;
        }

        #region IUpdateDataColumn Members

        /// <summary>
        ///     This function allows to change the datatype of the column itself BEFORE any population occurs...
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dc"></param>
        /// <param name="colType"></param>
        /// <param name="extra"></param>
        public virtual void UpdateDataColumn(DataTable dt, DataColumn dc, Type colType, Object extra)
        {
        }

        #endregion
    }
}
