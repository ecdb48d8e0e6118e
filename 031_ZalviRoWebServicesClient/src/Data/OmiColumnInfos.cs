using System.Xml.Serialization;

namespace ZalviRo.Web.Services.Client.Data
{
    [XmlRoot("OmiColumnInfo")]
    public class OmiColumnInfos
    {
        public OmiColumnInfos(ViewOMIParametersAndValueAsTables viewOMIParametersAndValueAsTables)
        {
            this.xml = viewOMIParametersAndValueAsTables.OmiAsXML;
        }

        public OmiColumnInfos()
        {
        }
        public string xml { get; set; }
    }
}
