namespace ZalviRo.MS.PowerBI.Api.Rest
{
    /// <summary>
    /// One entry of the "value" array of a tables answer; PBITables.FromJson fills it by name.
    /// </summary>
    public class PBITable : IPBITable
    {
        public string name { get; set; }
    }
}
