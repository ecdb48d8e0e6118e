/*
 * Mapped record pairing a source column with a target column inside an association; Column is read
 * as the source key and Column1 as the target.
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
