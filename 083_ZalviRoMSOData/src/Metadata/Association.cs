/*
 * Describes a link between two entity types by name, with its multiplicity and a list of
 * relations, and formats it for display.
 */
using System.Collections.Generic;

namespace ZalviRo.MS.OData.Metadata
{
    /// <summary>
    /// Type of association. 
    /// </summary>
    public enum Multiplicity { ZeroOrOne, One, Many }

    public class Association
    {
        public string SourceEntity { get; set; }
        public string TargetEntity { get; set; }
        public Multiplicity Multiplicity { get; set; }
        public IList<Relation> Relations { get; set; }

        public Association()
        {
            // Starts with an empty list so callers can add relations without a null check.
            Relations = new List<Relation>();
        }
        public override string ToString()
        {
            // Example: source Orders, multiplicity Many, target Customers gives "Orders, 'Many',
            // Customers".
            return SourceEntity + ", '" + this.Multiplicity.ToString() + "', " + TargetEntity;
        }
    }
}
