using System.Xml.Serialization;

namespace ZalviRo.Web.Services.Client.Data
{
    [XmlRoot("ParameterColumnInfos")]
    public class ParameterColumnInfos
    {
        public ParameterColumnInfos(ViewOMIParametersAndValueAsTables viewOMIParametersAndValueAsTables, 
			PropertyNodeXO parameterNode)
        {
            this.IsArray = parameterNode.IsArray;
        }

        public ParameterColumnInfos()
        {
        }
        public bool IsArray { get; set; }
    }
}
