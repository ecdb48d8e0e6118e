/*
 * EF entity for one column of a cached Entity: name, type code, length, scale, nullability,
 * ordinal ColNo and KeyIndex, with two Relation collections and its owning Entity.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.MS.OData.OrmCache
{
    using System;
    using System.Collections.Generic;
    
public class Column
{

    public Column()
    {

        // Both Relation collections start empty so navigation code can add to them without null
        // checks.
        this.Relations = new HashSet<Relation>();

        this.Relations1 = new HashSet<Relation>();

    }


    public long ID { get; set; }

    public int Entity_ID { get; set; }

    public string Name { get; set; }

    public int Type { get; set; }

    public int Length { get; set; }

    public int Scale { get; set; }

    public bool Nullable { get; set; }

    public int ColNo { get; set; }

    public int KeyIndex { get; set; }

    public string Description { get; set; }


    public virtual ICollection<Relation> Relations { get; set; }

    public virtual ICollection<Relation> Relations1 { get; set; }

    public virtual Entity Entity { get; set; }

}

}
