/*
 * Timestamp conversion mode: Auto (same as Zero), seconds or milliseconds.
 */
namespace ZalviRo.Google.BigQuery.InfraStructure
{
    public enum GoogleDT2DotNetDTMode
    {
        Zero = 0,
        Auto = Zero,
        Seconds,
        Milliseconds
    }
}
