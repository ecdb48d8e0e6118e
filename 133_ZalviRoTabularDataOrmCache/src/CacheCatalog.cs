/*
 * Holds one cache catalog entity: a numeric ID, a binary Key, the UTC creation time, a time to
 * live in minutes, a State, a Data text and an optional DataType, plus the Info and Reference rows
 * attached to it. The constructor fills both child collections with empty HashSets, so a new
 * entity can take children at once.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.TabularData.OrmCache
{
    public class CacheCatalog
    {
        public CacheCatalog()
        {
            this.Infoes = new HashSet<Info>();
            this.References = new HashSet<Reference>();
        }


        public int ID {
            get;
            set;
        }

        public byte[]  Key {
            get;
            set;
        }

        public DateTime CreationTimeUTC {
            get;
            set;
        }

        public int TTLInMinutes {
            get;
            set;
        }

        public short State {
            get;
            set;
        }

        public string Data {
            get;
            set;
        }

        public int? DataType {
            get;
            set;
        }


        public virtual ICollection<Info> Infoes
        {
            get;
            set;
        }


        public virtual ICollection<Reference> References
        {
            get;
            set;
        }
    }
}
