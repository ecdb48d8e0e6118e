/*
 * Numeric codes for column data types. Extensions and Schemas cast the stored integer Column.Type
 * to and from these values.
 */
namespace DDIXLib
{
    public enum DDI_DataTypes
    {
        TYP_UNKNOWN = 0,
        TYP_CHAR = 1,
        TYP_VARCHAR = 2,
        TYP_SMALLINT = 3,
        TYP_INTEGER = 4,
        TYP_FLOAT = 5,
        TYP_PACK = 6,
        TYP_DATE = 7,
        TYP_TIME = 8,
        TYP_TIMESTAMP = 9,
        TYP_LONG = 10,
        TYP_NUMERIC = 11,
        TYP_BLOB = 12
    }
}
