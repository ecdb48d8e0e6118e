/*
 * Plain id and name holder that implements the COM-visible IPBIDataset interface.
 */
using ZalviRo.MS.PowerBI.Api.Rest.Infrastructure;

namespace ZalviRo.MS.PowerBI.Api.Rest
{
    public class PBIDataset : IPBIDataset
    {
        public string id { get; set; }
        public string name { get; set; }

    }
}
