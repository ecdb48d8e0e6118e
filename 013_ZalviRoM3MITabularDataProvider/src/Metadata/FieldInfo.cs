/*
 * Describes M3 transaction fields for the tabular-data layer. Metadata rows become FieldInfo
 * objects whose .NET type is derived from the M3 field type, and a few virtual fields are kept as
 * static templates that are cloned and tied to an entity on request. FieldInfoProvider assembles
 * the field list for each entity: a transaction gets its output fields, or a lone Result field
 * when it has none, and its parameters entity gets the input fields preceded by <maxrec> or
 * <throw>. All metadata comes from the owning Provider's MetadataCache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using data = ZalviRo.M3.MI.Client.Data;
using client = ZalviRo.M3.MI.Client;
using data_metadata = ZalviRo.M3.MI.Client.Data.Metadata;
using mimquery_metadata = ZalviRo.TabularData.Metadata;
using ZalviRo.Data;
using ZalviRo.TabularData.Metadata;

namespace ZalviRo.M3.MI.TabularData.Provider.Metadata
{
    internal class FieldInfo : mimquery_metadata.FieldInfo
    {
        /// <summary>
        /// These are the raw names of the virtual fields; the templates store them with
        /// AddDelimiter applied.
        /// </summary>
        public const string
            MaxRecFieldName = "<maxrec>",
            ResultFieldName = "Result",
            ThrowOnErrorFieldName = "<throw>"
        ;

        /// <summary>
        /// Shared templates without an entity; the Get methods below call Clone before assigning
        /// Entity.
        /// </summary>
        private static FieldInfo
            _maxRecField = new FieldInfo
            {
                Name = FieldInfo.MaxRecFieldName.AddDelimiter(),
                Type = typeof(int),
                Length = 4,
                Nullable = true,
                Comment = "Maximum number of records to retrieve.",
            },
            _resultField = new VirtualOutputFieldInfo
            {
                Name = FieldInfo.ResultFieldName.AddDelimiter(),
                Type = typeof(string),
                Length = 250,
                Nullable = true,
                Comment = "OK or NOK + error message",
            },
            _throwOnErrorField = new FieldInfo
            {
                Name = FieldInfo.ThrowOnErrorFieldName.AddDelimiter(),
                Type = typeof(short),
                Length = 2,
                Nullable = true,
                Comment = "0 (default): return a line with the error message on error, 1: throw an exception.",
            },
            _someDateField = new FieldInfo
            {
                Name = "SomeDate".AddDelimiter(),
                Type = typeof(DateTime),
                Length = 0,
                Nullable = true,
                Comment = "Some Date input (FOR TEST TO REMOVE).",
            }
        ;

        /// <summary>
        /// Returns a &lt;maxrec&gt; field built from the template and bound to the given entity.
        /// </summary>
        public static FieldInfo GetMaxRecField(mimquery_metadata.IEntity entity)
        {
            FieldInfo maxRecField = FieldInfo._maxRecField.Clone<FieldInfo>();
            maxRecField.Entity = entity;
            return maxRecField;
        }

        /// <summary>
        /// Cloned as VirtualOutputFieldInfo, so the result keeps the subtype of the Result
        /// template.
        /// </summary>
        public static FieldInfo GetResultField(mimquery_metadata.IEntity entity)
        {
            VirtualOutputFieldInfo resultField = FieldInfo._resultField.Clone<VirtualOutputFieldInfo>();
            resultField.Entity = entity;
            return resultField;
        }

        public static FieldInfo GetThrowOnErrorField(mimquery_metadata.IEntity entity)
        {
            FieldInfo throwField = FieldInfo._throwOnErrorField.Clone<FieldInfo>();
            throwField.Entity = entity;
            return throwField;
        }

        public static FieldInfo GetSomeDateField(mimquery_metadata.IEntity entity)
        {
            FieldInfo someDateField = FieldInfo._someDateField.Clone<FieldInfo>();
            someDateField.Entity = entity;
            return someDateField;
        }

        public FieldInfo()
        {
            // This default empty constructor is needed for the cloning process.
        }

        public FieldInfo(mimquery_metadata.IEntity entity) : base(entity)
        {
        }

        /// <summary>
        /// True only for DateTime; when date support is disabled, FromFieldsDataTableRow types date
        /// fields as string, so they report false here.
        /// </summary>
        public override bool IsDate
        {
            get
            {
                if (typeof(DateTime) == this.Type)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public static FieldInfo FromFieldsDataTableRow(mimquery_metadata.IEntity entity, System.Data.DataRow row)
        {
            // Appending 'A' guarantees a first character even when TYPE is empty; that character
            // is cast to FieldType, so an empty TYPE yields the value for 'A', and unmatched codes
            // reach the default branch.
            client.FieldType M3_fieldType = (client.FieldType)(row["TYPE"].ToString() + 'A')[0];

            // Length parses "0" + LENG, so an empty LENG gives 0 and "15" gives 15; MAND "1"
            // prefixes the description, e.g. "Mandatory - Item number".
            FieldInfo field = new FieldInfo(entity)
            {
                Name = row["FLNM"].ToString().AddDelimiter(),
                Length = int.Parse("0" + row["LENG"].ToString()),
                Comment = ((row["MAND"] ?? string.Empty).ToString() == "1" ? "Mandatory - " : string.Empty) +
                          row["FLDS"].ToString(),
            };

            // Char and unmatched codes become string, Numeric becomes double, and Date becomes
            // DateTime, or string when Client.Field.DateSupportDisabled is set;
            // Extensions.ToM3IField maps these types back.
            switch (M3_fieldType)
            {
                case client.FieldType.Char:
                    field.Type = typeof(string);
                    break;
                case client.FieldType.Numeric:
                    field.Type = typeof(double);
                    break;
                case client.FieldType.Date:
                    if (client.Field.DateSupportDisabled)
                    {
                        field.Type = typeof(string);
                    }
                    else
                    {
                        field.Type = typeof(DateTime);
                    }
                    break;
                default:
                    field.Type = typeof(string);
                    break;
            }

            return field;
        }

        /// <summary>
        /// Subtype given to the Result template and its clones, which sets that field apart by type
        /// from fields read from metadata.
        /// </summary>
        internal class VirtualOutputFieldInfo : FieldInfo
        {
            public VirtualOutputFieldInfo()
            {
                // This default empty constructor is needed for the cloning process.
            }

            public VirtualOutputFieldInfo(mimquery_metadata.IEntity entity) : base(entity)
            {
            }
        }
    }

    /// <summary>
    /// Builds field lists per entity type, using the owning Provider's MetadataCache.
    /// </summary>
    internal class FieldInfoProvider : mimquery_metadata.IFieldInfoProvider
    {
        internal Provider Provider { get; set; }

        public FieldInfoProvider()
        {
        }

        public FieldInfoProvider(Provider provider)
        {
            this.Provider = provider;
        }

        /// <summary>
        /// Parses the path into an entity and returns that entity's Fields.
        /// </summary>
        public IEnumerable<IFieldInfo> GetFields(string path)
        {
            return Entity.FromPath(this.Provider, path).Fields;
        }

        /// <summary>
        /// Dispatches on entity type; program entities and any other type get an empty array.
        /// </summary>
        public IFieldInfo[] InternalGetFields(mimquery_metadata.IEntity entity)
        {
            Entity _entity = entity as Entity;

            IFieldInfo[] result;

            if (_entity is TransactionEntity)
            {
                // Component 0 is the program and component 1 the transaction, both unquoted; false
                // requests the output fields.
                string[] pathComponents = entity.Path.SplitPath('.', '"').RemoveDelimiter();
                data_metadata.FieldsDataTable fields = this.Provider.MetadataCache.GetFields(pathComponents[0], pathComponents[1], false);

                if (fields.Rows.Count == 0)
                {
                    // A transaction with no output fields exposes a single virtual Result field
                    // instead.
                    result = new IFieldInfo[] { FieldInfo.GetResultField(entity) };
                }
                else
                {
                    FieldInfo[] fields_ = fields.AsEnumerable().Select(data => FieldInfo.FromFieldsDataTableRow(entity, data)).ToArray();

                    result = fields_;
                }
            }
            else if (_entity is ParametersEntity)
            {
                string[] pathComponents = entity.Path.SplitPath('.', '"').RemoveDelimiter();
                // true requests the input fields; the output list is read again only to choose the
                // leading virtual field.
                data_metadata.FieldsDataTable fields = this.Provider.MetadataCache.GetFields(pathComponents[0], pathComponents[1], true);
                List<FieldInfo> fields_parameters = fields.AsEnumerable().Select(data => FieldInfo.FromFieldsDataTableRow(entity, data)).ToList();
                data_metadata.FieldsDataTable fields_firstoutput = this.Provider.MetadataCache.GetFields(pathComponents[0], pathComponents[1], false);
                if (fields_firstoutput.Rows.Count == 0) // Without output fields the <throw> field is offered as input instead of <maxrec>.
                {
                    // Inserting at index 0 keeps the virtual control field ahead of all input
                    // fields.
                    fields_parameters.Insert(0, FieldInfo.GetThrowOnErrorField(entity));
                }
                else
                {
                    fields_parameters.Insert(0, FieldInfo.GetMaxRecField(entity));
                }
                result = fields_parameters.ToArray();
            }
            else
            {
                result = new FieldInfo[] { };
            }

            return result;
        }

        private bool _disposed = false;
        /// <summary>
        /// Only records disposal; nothing else is released.
        /// </summary>
        public virtual void Dispose()
        {
            if (false == this._disposed)
            {
                this._disposed = true;
            }
        }
    }
}
