/*
 * Database row mapping one source column to one target column within an association.
 */
namespace ZalviRo.MS.OData.OrmCache
{
    public class Relation
    {
        public long ID { get; set; }
        public int Association_ID { get; set; }
        public long SourceColumn_ID { get; set; }
        public long TargetColumn_ID { get; set; }
    
        public virtual Association Association { get; set; }
        public virtual Column Column { get; set; }
        public virtual Column Column1 { get; set; }
    
    }
}
