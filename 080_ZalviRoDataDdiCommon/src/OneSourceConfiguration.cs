/*
 * Holds one source's alias settings and loads them from the profile section named by the alias.
 */
namespace ZalviRo.Data.Ddi.Common
{
    public class OneSourceConfiguration : IOneSourceConfiguration
    {
        public string Alias { get; set; }
        public DdiConnectionInfos.DdiIds DDIId { get; set; }
        public bool Secured { get; set; }

        public static OneSourceConfiguration LoadConfig(IReadWriteConfig ini, string alias)
        {
            // Missing entries give DDI id 0 and Secured false; any nonzero Secured value, such as
            // 2, counts as true.
            return new OneSourceConfiguration()
            {
                Alias = alias,
                DDIId = (DdiConnectionInfos.DdiIds)ini.GetProfileInt(alias, "DDI_Id", 0),
                Secured = ini.GetProfileInt(alias, "Secured", 0) == 0 ? false : true
            };
        }
    }
}
