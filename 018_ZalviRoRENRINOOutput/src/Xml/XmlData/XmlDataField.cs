/*
 * Describes one column of a data file: its name, its type as both text and a DDI_DataTypes value,
 * an optional length and number of decimals, plus format text and format attributes. The two type
 * forms are kept in step: setting Type looks the enum up through a reverse table, and setting
 * DdiType looks the text up through the forward table. Unknown values fall back to TYP_UNKNOWN or
 * "unknown". The COM interface sees the type as an int and the length and decimals as plain ints,
 * with 0 standing for an unset value.
 */
using DDIXLib;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ZalviRo.RENRINO.Output.Xml.XmlData
{
    [ComVisible(true)]
    [GuidAttribute("3519207E-F4E6-4316-AD35-D785B14D10FE")]
    [ComDefaultInterface(typeof(IComXmlDataField))]
    public class XmlDataField : IComXmlDataField, IXmlDataField
    {
        private static readonly IDictionary<DDI_DataTypes, string> _mapDdiTypeToXmlDataType;
        private static readonly IDictionary<string, DDI_DataTypes> _mapXmlDataTypeToDdiType;
        private string _type;
        private DDI_DataTypes _ddiType;

        public string Name { get; set; }

        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                // Unrecognized text such as "text" is kept as Type while DdiType becomes
                // TYP_UNKNOWN; a null value throws, because the dictionary lookup rejects null
                // keys.
                _ddiType = XmlDataTypeToDdiDataType(_type);
            }
        }

        /// <summary>
        /// Null means no length was given, which ToString leaves out.
        /// </summary>
        public int? Len { get; set; }

        public int? Dec { get; set; }

        int IComXmlDataField.DdiTypeInt
        {
            get => (int)DdiType;
            // An int outside the mapped enum values is stored as given, and its Type becomes
            // "unknown".
            set => DdiType = (DDI_DataTypes)value;
        }

        public DDI_DataTypes DdiType
        {
            get => _ddiType;
            set
            {
                // Type is derived from the map, so after this setter it always holds one of the
                // mapped names.
                _type = DdiDataTypeToXmlDataType(value);
                _ddiType = value;
            }
        }

        /// <summary>
        /// COM callers read an unset length or decimal count as 0.
        /// </summary>
        int IComXmlDataField.Len { get => Len ?? 0; set => Len = value; }
        int IComXmlDataField.Dec { get => Dec ?? 0; set => Dec = value; }

        static XmlDataField()
        {
            _mapDdiTypeToXmlDataType = new Dictionary<DDI_DataTypes, string>
            {
                {DDI_DataTypes.TYP_UNKNOWN, "unknown"},
                {DDI_DataTypes.TYP_CHAR, "char" },
                {DDI_DataTypes.TYP_VARCHAR, "varchar"},
                {DDI_DataTypes.TYP_SMALLINT, "smallint"},
                {DDI_DataTypes.TYP_INTEGER, "integer"},
                {DDI_DataTypes.TYP_FLOAT, "float"},
                {DDI_DataTypes.TYP_PACK, "pack"},
                {DDI_DataTypes.TYP_DATE, "date"},
                {DDI_DataTypes.TYP_TIME, "time"},
                {DDI_DataTypes.TYP_TIMESTAMP, "timestamp"},
                {DDI_DataTypes.TYP_LONG, "long"},
                {DDI_DataTypes.TYP_NUMERIC, "numeric"},
                {DDI_DataTypes.TYP_BLOB, "blob"}
            };
            // Builds the reverse table from the forward one; every type name in the forward table
            // is different, so no entry is overwritten.
            _mapXmlDataTypeToDdiType = new Dictionary<string, DDI_DataTypes>();
            foreach (var kv in _mapDdiTypeToXmlDataType)
            {
                _mapXmlDataTypeToDdiType[kv.Value] = kv.Key;
            }
        }

        public void Set(string name, int ddiType, int len, int dec)
        {
            // Int overload for COM callers; the cast does no range check.
            Set(name, (DDI_DataTypes)ddiType, len, dec);
        }

        public void Set(string name, DDI_DataTypes ddiType, int len, int dec)
        {
            Name = name;
            ((IXmlDataField)this).DdiType = ddiType;
            // After Set, Len and Dec are never null, so ToString always shows both, even when they
            // are 0.
            Len = len;
            Dec = dec;
        }

        public string Format { get; set; }

        public IComStringAttributes FormatAttributes { get; set; }

        private static DDI_DataTypes XmlDataTypeToDdiDataType(string s)
        {
            if (!_mapXmlDataTypeToDdiType.TryGetValue(s, out DDI_DataTypes type))
            {
                type = DDI_DataTypes.TYP_UNKNOWN;
            }
            return type;
        }

        private static string DdiDataTypeToXmlDataType(DDI_DataTypes type)
        {
            if (!_mapDdiTypeToXmlDataType.TryGetValue(type, out var s))
            {
                // Falls back to the text of TYP_UNKNOWN, which is "unknown".
                s = _mapDdiTypeToXmlDataType[DDI_DataTypes.TYP_UNKNOWN];
            }
            return s;
        }

        /// <summary>
        /// Builds "name, type" with an optional bracketed length and decimals. Len 7 and Dec 2 give
        /// "qty, numeric(7, 2)", Len 5 alone gives "qty, integer(5)", and Dec 2 alone gives "qty,
        /// integer(, 2)".
        /// </summary>
        public override string ToString()
        {
            string s = Name + ", " + Type;
            if (Len != null)
            {
                s += "(" + Len.Value.ToString();
            }
            if (Dec != null)
            {
                if (Len == null) s += "(";
                s += ", " + Dec.Value.ToString();
            }
            if (Len != null || Dec != null) s += ")";
            return s;
        }
    }
}
