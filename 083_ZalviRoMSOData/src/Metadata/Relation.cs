/*
 * Holds a source and target key pair, shown by ToString as SourceKey=>TargetKey.
 */
using DDIXLib;


namespace ZalviRo.MS.OData.Metadata
{
    public class Relation
    {
        public string SourceKey { get; set; }
        public string TargetKey { get; set; }

        public override string ToString()
        {
            return SourceKey + "=>" + TargetKey;
        }
    }
}
