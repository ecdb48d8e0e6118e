/*
 * Unit kinds for measures; Zero is 0 and the rest count upward.
 */
namespace ZalviRo.Server.Metrics
{
    public enum UnitType
    {
         Zero = 0,
         Percentage,
         Seconds,
         Milliseconds,
         Bytes,
         KileBytes,
         MegaBytes,
         GigaBytes,
         Counter
    }
}
