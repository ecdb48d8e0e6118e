namespace ZalviRo.MS.PowerBI.Api.Rest
{
    /// <summary>
    /// A group (workspace) as the groups answer lists it.
    /// </summary>
    public class PBIGroup : IPBIGroup
    {
        public string id { get; set; }
        public string name { get; set; }
    }
}
