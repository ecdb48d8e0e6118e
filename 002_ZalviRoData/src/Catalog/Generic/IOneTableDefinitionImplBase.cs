/*
 * Describes one catalog table or level: its path, comment, kind, a Hidden flag and an extra
 * dictionary. The properties are plain field wrappers, and Extra is created empty on its first
 * read.
 */
namespace ZalviRo.Data.Catalog.Generic
{
    using System;
    using System.Collections.Generic;

    public class IOneTableDefinitionImplBase : IOneTableDefinition
    {
        private String path;

        private String comment;

        private Enum type;

        private IDictionary<Object, Object> extra;

        public IOneTableDefinitionImplBase() : base()
        {
        }

        /// <summary>
        /// Hidden is not a constructor argument, so it stays false until it is set.
        /// </summary>
        public IOneTableDefinitionImplBase(Enum type, String path, String comment, IDictionary<Object, Object> extra)
        {
            this.type = type;
            this.path = path;
            this.comment = comment;
            this.extra = extra;
        }

        #region IOneTableDefinition Members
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

        public Boolean Hidden { get; set; }

        public IDictionary<object, object> Extra
        {
            get
            {
                // Creating the dictionary on demand means reads never return null. A null passed
                // to the constructor or setter is replaced on the next read, and the same instance
                // is returned after that.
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
