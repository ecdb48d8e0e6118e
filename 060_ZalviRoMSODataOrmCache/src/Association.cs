/*
 * EF entity for an association between two Entity rows, stored by SourceEntity_ID and
 * TargetEntity_ID with a Multiplicity code; Relations starts empty so callers can add without null
 * checks.
 */
using System.Collections.Generic;

namespace ZalviRo.MS.OData.OrmCache
{
    using System.Collections.Generic;
    
public partial class Association
{

    public Association()
    {

        this.Relations = new HashSet<Relation>();

    }


    public int ID { get; set; }

    public string Name { get; set; }

    public int SourceEntity_ID { get; set; }

    public int TargetEntity_ID { get; set; }

    public short Multiplicity { get; set; }


    public virtual ICollection<Relation> Relations { get; set; }

    public virtual Entity Entity { get; set; }

    public virtual Entity Entity1 { get; set; }

}

}
