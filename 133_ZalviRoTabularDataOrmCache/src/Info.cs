/*
 * Holds one message row attached to a cache catalog through CacheCatalog_ID, with a Msg text, a
 * Debug text and a navigation property back to the catalog.
 */
namespace ZalviRo.TabularData.OrmCache
{
    public class Info
    {
        public int  ID {
            get;
            set;
        }

        public int CacheCatalog_ID {
            get;
            set;
        }

        public string Msg {
            get;
            set;
        }

        public string Debug {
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
