/*
 * Holds one column's catalog description: owning table, kind, SQL data type, length, decimals,
 * path, comment and an open-ended extra dictionary. Every property is a plain read/write wrapper
 * over its field, except Extra, which creates an empty dictionary on its first read. Instances are
 * built either through the full constructor or, by the generic creators, through the empty
 * constructor followed by property assignments.
 */
namespace ZalviRo.Data.Catalog.Generic
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class IOneColumnDefinitionImplBase : IOneColumnDefinition
    {

        private IOneTableDefinition table;

        private Enum type;

        private SqlDbType dataType;

        /// <summary>
        /// Length and decimal count are kept as given; nothing here validates them or relates them
        /// to dataType.
        /// </summary>
        private Int32 len;

        private Int32 dec;

        private String path;

        private String comment;

        /// <summary>
        /// Null until it is set or first read through Extra.
        /// </summary>
        private IDictionary<Object, Object> extra;

        public IOneColumnDefinitionImplBase()
        {
        }

        /// <summary>
        /// type is declared as ColumnTypeEnum here but stored as Enum, so the Type setter can later
        /// hold a value of any enum type.
        /// </summary>
        public IOneColumnDefinitionImplBase(IOneTableDefinition table, ColumnTypeEnum type, SqlDbType dataType, int len, int dec, string path, string comment, IDictionary<Object, Object> extra)
            
        {
            this.type = type;
            this.dataType = dataType;
            this.len = len;
            this.dec = dec;
            this.path = path;
            this.comment = comment;
            this.table = table;
            this.extra = extra;
        }
        #region IOneColumnDefinition Members

        public Enum Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        public SqlDbType DataType
        {
            get
            {
                return dataType;
            }

            set
            {
                dataType = value;
            }
        }

        public Int32 Len
        {
            get
            {
                return len;
            }
            set
            {
                len = value;
            }
        }

        public Int32 Dec
        {
            get
            {
                return dec;
            }
            set
            {
                dec = value;
            }
        }
        #endregion

        #region IOneObjectDefinition Members
        public IOneTableDefinition Table
        {
            get
            {
                return table;
            }
            set
            {
                table = value;
            }
        }

        public String Path
        {
            get
            {
                return path;
            }
            set
            {
                path = value;
            }
        }

        public String Comment
        {
            get
            {
                return comment;
            }
            set
            {
                comment = value;
            }
        }

        public IDictionary<Object, Object> Extra
        {
            get
            {
                // The dictionary is created lazily, so a read never returns null. Setting Extra to
                // null only makes the next read create a fresh empty dictionary, and later reads
                // return that same instance.
                if (extra == null)
                    extra = new Dictionary<Object, Object>();
                return extra;
            }
            set
            {
                extra = value;
            }
        }
        #endregion
    }
}
