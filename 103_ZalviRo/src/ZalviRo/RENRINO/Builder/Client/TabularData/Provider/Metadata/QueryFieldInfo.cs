/*
 * Keeps each column's original type alongside the field, so date and time columns can be told
 * apart even though both map to DateTime; time stamps count as neither.
 */
using ZalviRo.TabularData.Metadata;
using d7vnrtEXLib;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Metadata
{
    internal class QueryFieldInfo : FieldInfo, IQueryFieldInfo
    {
        public QueryFieldInfo() : base()
        {
        }

        public QueryFieldInfo(IEntity entity) : base(entity)
        {
        }

        public override bool IsDate => ZalviRoDataType == tagZalviRoDataType.d7tDate;

        public override bool IsTime => ZalviRoDataType == tagZalviRoDataType.d7tTime;


        public tagZalviRoDataType ZalviRoDataType { get; set; }
    }
}
