using System;
using System.Collections.Generic;
using DDIXLib;

namespace ZalviRo.Data.Ddi.Common
{
    #region class DdiFieldDescription

    /// <summary>
    /// Describe a field in DDI data
    /// </summary>
    public class DdiFieldDescription
    {
        /// <summary>
        /// Field Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Raw Type from DDI
        /// </summary>
        public int IntType { get; set; }
        /// <summary>
        /// Enum from Raw type
        /// </summary>
        public string Type { get { return ((DDI_DataTypes)IntType).ToString(); } }
        /// <summary>
        /// Length of the data field
        /// </summary>
        public int Len { get; set; }
        /// <summary>
        /// Decimal part in Number (null otherwise)
        /// </summary>
        public short Dec { get; set; }
        /// <summary>
        /// Can have blanck value or not.
        /// null is unknown or unsignificant
        /// </summary>
        public bool? Null { get; set; }
        /// <summary>
        /// Free comment about this field
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Constructor from IddiExecutedQuery : walk through fields
        /// </summary>
        /// <param name="ddi"></param>
        /// <returns></returns>
        public static IList<DdiFieldDescription> FromIDdiExecutedQuery(DDIXLib.IDdi ddi)
        {
            IList<DdiFieldDescription> result = new List<DdiFieldDescription>();
            int fieldCount = ddi.GetFieldCount();
            for (short fieldNo = 1; fieldNo <= fieldCount; fieldNo++)
            {
                int tempIntType, tempLen;
                short tempDec;
                int allowBlank;
                string name = ddi.Describe(fieldNo, out tempIntType, out tempLen, out tempDec, out allowBlank);

                result.Add(new DdiFieldDescription()
                {
                    Name = name,
                    IntType = tempIntType,
                    Len = tempLen,
                    Dec = tempDec,
                    Null = allowBlank != 0
                });
            }
            return result;
        }

        /// <summary>
        /// Constructor from successfull DDI search on IDdiMetaDataSource
        /// </summary>
        /// <param name="ddi"></param>
        /// <returns></returns>
        public static IList<DdiFieldDescription> FromIDdiSuccessfulFirstColumn(DDIXLib.IDdi ddi)
        {
            IList<DdiFieldDescription> result = new List<DdiFieldDescription>();
            bool data = true;
            while (data)
            {
                string fieldName = ddi.GetData(4);
                string comment = ddi.GetData(5);
                int intType = int.Parse(ddi.GetData(7));
                int len = int.Parse(ddi.GetData(2));
                short dec = short.Parse(ddi.GetData(3));
                bool nullable = true;

                result.Add(new DdiFieldDescription()
                {
                    Name = fieldName,
                    IntType = intType,
                    Len = len,
                    Dec = dec,
                    Null = nullable,
                    Description = comment
                });
                
                data = ddi.NextData();
            }
            return result;
        }
    }
    #endregion

    #region class DdiSmallParserRules

    /// <summary>
    /// Simple rules to parse file name directories
    /// C:\obberex\$(Path)\$(File)
    /// </summary>
    public class DdiSmallParserRules
    {
        #region enum SParserConst

        /// <summary>
        /// Enum to describe token constants
        /// </summary>
        public enum SParserConst
        {
            SPARSER_TYPE_DONT_CARE = -1,
            // first value is 0 to code DDI_V1_CMD
            SPARSER_TYPE_ID = 0,
            SPARSER_TYPE_LEFT_PARENTHESIS,
            SPARSER_TYPE_RIGHT_PARENTHESIS,
            SPARSER_TYPE_LEFT_ACCOLADE,
            SPARSER_TYPE_RIGHT_ACCOLADE,
            SPARSER_TYPE_TEST,
            SPARSER_TYPE_STRING,
            SPARSER_TYPE_COMMA,
            SPARSER_TYPE_EQUAL,
            SPARSER_TYPE_PLUS,
            SPARSER_TYPE_MINUS,
            SPARSER_TYPE_MULT,
            SPARSER_TYPE_DIV,
            SPARSER_TYPE_LEFT_BRAQUETTE,
            SPARSER_TYPE_RIGHT_BRAQUETTE,
            SPARSER_TYPE_SEMI_COMMA,
            SPARSER_TYPE_POINT,
            SPARSER_TYPE_EXCLAMATION,
            SPARSER_TYPE_TWO_POINT,
            SPARSER_TYPE_PIPE,
            SPARSER_TYPE_AND,
            SPARSER_TYPE_PERCENT,
            SPARSER_TYPE_QUESTION,
            SPARSER_TYPE_BACKSLASH,
            SPARSER_TYPE_LOWER,
            SPARSER_TYPE_GREATER,
            // names of the table-path forms the drivers build (048): a name, a level separator, the end
            eId = SPARSER_TYPE_ID,
            eSep = SPARSER_TYPE_POINT,
            eEnd = SPARSER_TYPE_DONT_CARE,
            // the same three as the ADOMD driver names them (099): a delimited name, a level separator, the end
            DELVAR = SPARSER_TYPE_ID,
            DOT = SPARSER_TYPE_POINT,
            I = SPARSER_TYPE_DONT_CARE,
            // the same three as the BigQuery driver names them (109): a name, a level separator, the end
            Identifier = SPARSER_TYPE_ID,
            SkipDot = SPARSER_TYPE_POINT,
            SkipSpace = SPARSER_TYPE_DONT_CARE
        };
        #endregion

        #region Class OneForm

        public class OneForm : List<SParserConst>
        {
            public OneForm()
            {
            }
            public OneForm(OneForm x)
                : base(x)
            {
            }
        }
        #endregion



        #region Data members

        public char[] Delimiters { get; set; }
        public List<OneForm> Forms { get; set; }

        public List<int> FormsLevel { get; set; }
        #endregion

        #region Methods

        public DdiSmallParserRules()
        {
            // Delimiters to be considerated in directory name
            // if p is a file name and $(elem1$(elem2)elem3) a directory name, with "\\" $(file) temporarily removed
            // the special " is use to skip part of a directory
            // ex c:\obberex\tata\"$(Path)\$(File)"\titi.txt
            Delimiters = new char[] { '"' };

            // table of valid forms to be detected (if a form not recognized -> error)
            // just three forms for the time being  "DONT_CARE\DONT_CARE\DONT_CARE" "DONT_CARE\DONT_CARE" "DONT_CARE" 
            Forms = new List<OneForm>();
            Forms.Add(new OneForm() { SParserConst.SPARSER_TYPE_ID, SParserConst.SPARSER_TYPE_DONT_CARE });
            Forms.Add(new OneForm() { SParserConst.SPARSER_TYPE_ID, SParserConst.SPARSER_TYPE_POINT, SParserConst.SPARSER_TYPE_ID, SParserConst.SPARSER_TYPE_DONT_CARE });
            Forms.Add(new OneForm() { SParserConst.SPARSER_TYPE_ID, SParserConst.SPARSER_TYPE_POINT, SParserConst.SPARSER_TYPE_ID, SParserConst.SPARSER_TYPE_POINT, SParserConst.SPARSER_TYPE_ID, SParserConst.SPARSER_TYPE_DONT_CARE });

            // "." count are in order 0,1,2
            FormsLevel = new List<int>();
            FormsLevel.Add(1);
            FormsLevel.Add(2);
            FormsLevel.Add(3);
        }
        #endregion
    };
    #endregion
}
