namespace ZalviRo.MS.PowerBI.Api.Rest
{
    /// <summary>
    /// A report as the reports answer lists it; JSON fields match the members without regard to case.
    /// </summary>
    public class PBIReport : IPBIReport
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string WebUrl { get; set; }
        public string EmbedUrl { get; set; }
        public string IsOwnedByMe { get; set; }
        public string DatasetId { get; set; }
    }
}
