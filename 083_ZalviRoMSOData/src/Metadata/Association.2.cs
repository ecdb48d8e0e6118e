/*
 * Describes a link between two entities by name, with its multiplicity and the list of relations
 * that make it up.
 */
using System.Collections.Generic;

namespace ZalviRo.MS.OData.Metadata
{
    public class Association
    {
        public string SourceEntity { get; set; }
        public string TargetEntity { get; set; }
        public Multiplicity Multiplicity { get; set; }
        public IList<Relation> Relations { get; set; }
        public Association()
        {
            Relations = new List<Relation>();
        }

        /// <summary>
        /// Gives the source, the multiplicity in single quotes, then the target, separated by
        /// commas.
        /// </summary>
        public override string ToString()
        {
            return SourceEntity + ", '" + Multiplicity.ToString() + "', " + TargetEntity;
        }
    }
}
