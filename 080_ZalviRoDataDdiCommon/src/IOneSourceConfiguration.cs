/*
 * Describes one data source alias, with its DDI id and secured flag.
 */
namespace ZalviRo.Data.Ddi.Common
{
    public interface IOneSourceConfiguration
    {
        string Alias { get; set; }
        DdiConnectionInfos.DdiIds DDIId { get; set; }
        bool Secured { get; set; }
    }
}
