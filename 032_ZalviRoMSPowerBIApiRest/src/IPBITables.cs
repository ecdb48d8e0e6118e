namespace ZalviRo.MS.PowerBI.Api.Rest
{
    /// <summary>
    /// The tables answer of the service: its "value" array.
    /// </summary>
    internal interface IPBITables
    {
        PBITable[] value { get; set; }
    }
}
