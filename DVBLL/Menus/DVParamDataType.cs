namespace DVBLL
{
    /// <summary>
    /// The data type of a report parameter. The engine's names (tDate, tText...) and the portal's names (Date,
    /// AlphaNumeric...) stand for the same types; the spellings the callers use (Datetime, TimeStamp) likewise.
    /// </summary>
    public enum DVParamDataType
    {
        AlphaNumeric,
        tText = AlphaNumeric,
        Integer,
        tInteger = Integer,
        Long,
        Double,
        tDouble = Double,
        Decimal,
        Bool,
        tBoolean = Bool,
        Date,
        tDate = Date,
        ShortDate,
        Time,
        tTime = Time,
        Timestamp,
        TimeStamp = Timestamp,
        tTimestamp = Timestamp,
        DateTime,
        Datetime = DateTime,
        DateTimeExac,
        Date_hhmm
    }
}
