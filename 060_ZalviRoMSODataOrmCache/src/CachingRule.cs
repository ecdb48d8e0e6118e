/*
 * EF entity for a caching rule: a description plus Assembly, TypeName and Parameters strings;
 * DataCache turns an Entity's rule into expiration times through ToCachingBehavior.
 */
using System.Collections.Generic;

namespace ZalviRo.MS.OData.OrmCache
{
    using System.Collections.Generic;
    
public partial class CachingRule
{

    public CachingRule()
    {

        this.Entities = new HashSet<Entity>();

    }


    public int ID { get; set; }

    public string Description { get; set; }

    public string Assembly { get; set; }

    public string TypeName { get; set; }

    public string Parameters { get; set; }


    public virtual ICollection<Entity> Entities { get; set; }

}

}
