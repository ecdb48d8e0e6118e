/*
 * Declares the dual COM view of a column definition, adding name, type text, length, decimals,
 * format and format attributes to IXmlDataField. It also offers a Set overload that takes the DDI
 * type as an int.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.RENRINO.Output.Xml.XmlData
{
    [ComVisible(true), Guid("31B16F8A-9777-468D-BFEC-EFC88D056011"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IComXmlDataField : IXmlDataField
    {
        string Name { get; set; }

        string Type { get; set; }

        int DdiTypeInt { get; set; }

        int Len { get; set; }

        int Dec { get; set; }

        void Set(string name, int ddiType, int len, int dec);

        string Format { get; set; }

        IComStringAttributes FormatAttributes { get; set; }

        string ToString();
    }
}
