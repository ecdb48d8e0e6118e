/*
 * Holds metadata for one MI field. Type is derived from the first character of the text code TYPE,
 * and setting MAND derives the read-only Mandatory flag.
 */
using System;

namespace ZalviRo.M3.MI.Client
{
    public class Field : IField
    {
        public static bool DateSupportDisabled { get; set; }

        static Field()
        {

        }

        public string FLNM { get; set; }
        public string TYPE { get; set; }

        public FieldType Type
        {
            get
            {
                // Appending "A" guarantees a character: "N" gives 'N', while an empty or null TYPE
                // gives 'A'.
                return (FieldType)(TYPE + "A")[0];
            }
            set
            {
                // Builds a two-character string and keeps only its first character, so TYPE always
                // ends up one character long.
                TYPE = ((char)value) + "A";
                TYPE = TYPE.Substring(0,1);
            }
        }

        public int LENG { get; set; }

        public string FLDS { get; set; }


        private string _mand;
        public string MAND
        {
            get
            {
                return _mand;
            }
            set
            {
                _mand = value;
                // Only the exact string "1" counts as mandatory; null, "0" or " 1" all give false.
                if ("1" != _mand)
                    Mandatory = false;
                else
                    Mandatory = true;
            }
        }

        public bool Mandatory { get; private set; }
    }
}
