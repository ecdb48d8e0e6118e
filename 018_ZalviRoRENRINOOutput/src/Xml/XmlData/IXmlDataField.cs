using DDIXLib;

namespace ZalviRo.RENRINO.Output.Xml.XmlData
{
    public interface IXmlDataField
    {
        /// <summary>
        /// Chooses both the declared column type and the parser used for each value in the JSON
        /// writer.
        /// </summary>
        DDI_DataTypes DdiType { get; set; }

        // Sets the Field Name, length and number of decimals for the XmlDataField
        // The Field Name
        // The DDI data type, e.g. TYP_CHAR or TYP_NUMERIC
        // The length of the item
        // The number of digits to the right of the decimal place
        void Set(string name, DDI_DataTypes ddiType, int len, int dec);
    }
}
