using System.Linq;
using Xunit;
using ZalviRo.Data.Ddi.Common;

namespace Backend.Tests
{
    public class DdiTests
    {
        [Fact]
        public void OptionCatalogDescribesTheConnectedGetInfo()
        {
            var info = new Infos().GetInfosInfos.Single(i => i.InfoName == GetInfoEnum.MI_GETINFO_CONNECTED.ToString() && i.DdiId == DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT);
            Assert.Equal(typeof(bool), info.Type);
            Assert.Contains("connected", info.Comment);
        }
    }
}
