#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Dynamic;
using System.Reflection;
using System.Runtime.CompilerServices;

using ZalviRo.dordelix.Misc;

#endregion

namespace ZalviRo.Data.Microsoft.EntityDataReader
{
    /// <summary>
    ///     Adds extensions to let you create a DataTable or an IDataReader using any IENumerable
    /// </summary>
    public static class EntityDataReaderExtensions
    {

        /// <summary>
        /// Returns a data reader from an existing object that is IEnumerable
        /// </summary>
        /// <param name="collection">Enumerable from which to create an IDataReader</param>
        /// <param name="isScalarTypeDelegate"> </param>
        /// <typeparam name="T">Type of the IEnumerable</typeparam>
        /// <returns>IDataReader built from the IEnumerable</returns>
        public static IDataReader AsDataReader<T>(this IEnumerable<T> collection, IsScalarTypeDelegate isScalarTypeDelegate)
        {
            // Default returns a fresh instance, so changing opt here leaves the defaults used
            // elsewhere unchanged.
            EntityDataReaderOptions opt = EntityDataReaderOptions.Default;

            // Anonymous types carry CompilerGeneratedAttribute. For them, related objects are
            // flattened into columns without a prefix, so each column keeps its member name.
            if (typeof (T).IsDefined(typeof (CompilerGeneratedAttribute), false))
            {
                opt.FlattenRelatedObjects = true;
                opt.PrefixRelatedObjectColumns = false;
                opt.IsScalarTypeDelegate = isScalarTypeDelegate;
                return new EntityDataReader<T>(collection, opt);
            }
            // Named types keep the default column layout and only take the scalar-type delegate.
            opt.IsScalarTypeDelegate = isScalarTypeDelegate;
            return new EntityDataReader<T>(collection, opt);
        }

        /// <summary>
        /// Returns a data reader from an existing object that is IEnumerable
        /// </summary>
        /// <param name="collection">Enumerable from which to create an IDataReader</param>
        /// <typeparam name="T">Type of the IEnumerable</typeparam>
        /// <returns>IDataReader built from the IEnumerable</returns>
        public static IDataReader AsDataReader<T>(this IEnumerable<T> collection)
        {
            // A null delegate leaves the scalar-versus-complex decision to the reader's own rules.
            return AsDataReader(collection, isScalarTypeDelegate: null);
        }

        /// <summary>
        /// Returns a data reader from an existing object that is IEnumerable
        /// </summary>
        /// <param name="collection">Enumerable from which to create an IDataReader</param>
        /// <param name="usedordelixWritableTypes"> </param>
        /// <typeparam name="T">Type of the IEnumerable</typeparam>
        /// <returns>IDataReader built from the IEnumerable</returns>
        public static IDataReader AsDataReader<T>(this IEnumerable<T> collection, bool usedordelixWritableTypes)
        {
            // When true, a type is treated as a scalar column when Helper.IsTypeWritable says it
            // is writable.
            if (usedordelixWritableTypes)
                return AsDataReader(collection, isScalarTypeDelegate: ZalviRo.dordelix.Misc.Helper.IsTypeWritable);
            else
                return AsDataReader(collection, isScalarTypeDelegate: null);
        }


        /// <summary>
        ///     Returns a data reader from a collection
        /// </summary>
        /// <typeparam name="T">Type of IEnumerable</typeparam>
        /// <param name="collection">Collection to be transforming into a data reader</param>
        /// <param name="exposeNullableColumns">
        ///     True to return value columns as coalesced and false to return default values for
        ///     nulls
        /// </param>
        /// <param name="flattenRelatedObjects">
        ///     True to get Order.Customer.A, Order.Customer.B instead
        ///     of Order.Customer
        /// </param>
        /// <returns>A data reader of an enumerable set of value types</returns>
        public static IDataReader AsDataReader<T>(this IEnumerable<T> collection, bool exposeNullableColumns,
            bool flattenRelatedObjects)
        {
            // Related-object columns are always prefixed here, and foreign keys are never
            // recreated, because no ObjectContext is available.
            EntityDataReaderOptions options = new EntityDataReaderOptions(exposeNullableColumns, flattenRelatedObjects, true, false);
            return new EntityDataReader<T>(collection, options, null);
        }

        /// <summary>
        /// The table is named after T and uses the current culture. Nullable types are switched off
        /// so the DataTable gets plain value-type columns, with DBNull standing in for missing
        /// values.
        /// </summary>
        public static DataTable ToDataTable<T>(this IEnumerable<T> collection)
        {
            DataTable dataTable = new DataTable
                                      {
                                          Locale = System.Globalization.CultureInfo.CurrentCulture,
                                          TableName = typeof (T).Name
                                      };

            EntityDataReaderOptions options = EntityDataReaderOptions.Default;
            options.ExposeNullableTypes = false;
            EntityDataReader<T> reader = new EntityDataReader<T>(collection, options);
            // Load drains the reader here, so the collection is enumerated exactly once, inside
            // this call.
            dataTable.Load(reader);

            return dataTable;
        }

        /// <summary>
        ///     Returns a data reader from an existing object
        /// </summary>
        /// <param name="collection">Enumerable to be transformed into a data reader</param>
        /// <param name="context">Context (from the Entity Framework)</param>
        /// <typeparam name="T">Type of the IEnumerable</typeparam>
        /// <returns>A data reader from an existing object</returns>
        public static IDataReader AsDataReader<T>(this IEnumerable<T> collection, ObjectContext context)
            where T : EntityObject
        {
            // Recreating foreign keys needs the context passed along with the reader, so the
            // reader can resolve navigation properties.
            EntityDataReaderOptions options = EntityDataReaderOptions.Default;
            options.RecreateForeignKeysForEntityFrameworkEntities = true;
            return new EntityDataReader<T>(collection, options, context);
        }

        public static IDataReader AsDataReader<T>(this IEnumerable<T> collection, ObjectContext context, bool detachObjects, bool prefixRelatedObjectColumns) where T : EntityObject
        {
            EntityDataReaderOptions options = EntityDataReaderOptions.Default;
            options.RecreateForeignKeysForEntityFrameworkEntities = true;
            options.PrefixRelatedObjectColumns = prefixRelatedObjectColumns;
            // Detaching happens lazily, item by item, while the reader enumerates. Nothing is
            // detached until the reader is read.
            if (detachObjects)
                return new EntityDataReader<T>(DetachAllFrom(collection, context), options, context);
            else
                return new EntityDataReader<T>(collection, options, context);
        }

        /// <summary>
        /// This is a deferred iterator: each entity is detached from cx just before it is yielded,
        /// and only for items that are actually enumerated. Stopping the enumeration early leaves
        /// the remaining entities attached.
        /// </summary>
        private static IEnumerable<T> DetachAllFrom<T>(this IEnumerable<T> col, ObjectContext cx)
        {
            foreach (T t in col)
            {
                cx.Detach(t);
                yield return t;
            }
        }

        /// <summary>
        /// This is the Entity Framework form of ToDataTable. It keeps the default nullable exposure
        /// and recreates foreign keys through the context.
        /// </summary>
        public static DataTable ToDataTable<T>(this IEnumerable<T> collection, ObjectContext context)
            where T : EntityObject
        {
            DataTable dataTable = new DataTable
                                      {
                                          Locale = System.Globalization.CultureInfo.CurrentCulture,
                                          TableName = typeof (T).Name
                                      };

            EntityDataReaderOptions options = EntityDataReaderOptions.Default;
            options.RecreateForeignKeysForEntityFrameworkEntities = true;
            EntityDataReader<T> reader = new EntityDataReader<T>(collection, options, context);
            dataTable.Load(reader);

            return dataTable;
        }
    }
}
