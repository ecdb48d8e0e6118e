/*
 * Holds a reference-count row for one cache catalog: the catalog's ID, a ReferenceCount, an
 * optional last update time in UTC and a navigation property back to the catalog.
 */
using System;

namespace ZalviRo.TabularData.OrmCache
{
    public class Reference
    {
        public int ID {
            get;
            set;
        }

        public int CacheCatalog_ID {
            get;
            set;
        }

        public int ReferenceCount {
            get;
            set;
        }

        public Nullable<System.DateTime> LastUpdateTimeUTC {
            get;
            set;
        }

        public virtual CacheCatalog CacheCatalog
        {
            get;
            set;
        }
    }
}
