#region

using System.Linq;

#endregion

namespace ZalviRo.Data.Microsoft.EntityDataReader
{
    /// <summary>
    ///     Options on generating IDataReader
    /// </summary>
    public class EntityDataReaderOptions
    {
        /// <summary>
        ///     used to indicate wether or not a type is scalar or a complex type
        /// </summary>
        public IsScalarTypeDelegate IsScalarTypeDelegate { get; set; }


        /// <summary>
        /// Each read builds a new options object, so callers can change the returned instance
        /// without touching any other caller. The defaults are: expose nullable types, do not
        /// flatten, prefix related-object columns, and do not recreate foreign keys.
        /// </summary>
        public static EntityDataReaderOptions Default
        {
            get
            {
                // The argument order follows the constructor: exposeNullableTypes,
                // flattenRelatedObjects, prefixRelatedObjectColumns,
                // recreateForeignKeysForEntityFrameworkEntities.
                return new EntityDataReaderOptions(true, false, true, false);
            }
        }

        /// <summary>
        ///     C'tor
        /// </summary>
        /// <param name="exposeNullableTypes">
        ///     If set to True, for data types that are not nullable, the corresponding nullable types are exposed.
        /// </param>
        /// <param name="flattenRelatedObjects">Should the related objects be flattened?</param>
        /// <param name="prefixRelatedObjectColumns">
        ///     Should prefix be used - true - or not - false.
        ///     <remarks>Prefix calculated such as Invoice.Customer.FirstName.</remarks>
        /// </param>
        /// <param name="recreateForeignKeysForEntityFrameworkEntities">
        ///     Will use EF methods to retrieve fields from navigations properties
        /// </param>
        public EntityDataReaderOptions(bool exposeNullableTypes, bool flattenRelatedObjects,
            bool prefixRelatedObjectColumns, bool recreateForeignKeysForEntityFrameworkEntities)
        {
            // All four flags are plain settable properties, so anything set here can be changed
            // after construction.
            ExposeNullableTypes = exposeNullableTypes;
            FlattenRelatedObjects = flattenRelatedObjects;
            PrefixRelatedObjectColumns = prefixRelatedObjectColumns;
            RecreateForeignKeysForEntityFrameworkEntities = recreateForeignKeysForEntityFrameworkEntities;
        }

        #region Properties
        ///<summary>
        ///If set to True, for data types that are not nullable, the corresponding nullable types are exposed.
        ///</summary>
        public bool ExposeNullableTypes { get; set; }

        ///<summary>
        ///Should the related objects be flattened?
        ///</summary>
        public bool FlattenRelatedObjects { get; set; }

        ///<summary>
        ///Should prefix be used - true - or not - false.
        ///<remarks>Prefix calculated such as Invoice.Customer.FirstName</remarks>
        ///</summary>
        public bool PrefixRelatedObjectColumns { get; set; }

        ///<summary>
        /// Will use EF methods to retrieve fields from navigations properties
        /// </summary>
        public bool RecreateForeignKeysForEntityFrameworkEntities { get; set; }
        #endregion

    }
}
