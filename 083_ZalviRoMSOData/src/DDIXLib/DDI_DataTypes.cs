/*
 * Column data types that field metadata stores in DdiType; members have implicit values counting
 * up from zero, TYP_UNKNOWN being 0.
 */
using System.Runtime.InteropServices;

namespace DDIXLib
{
    [TypeIdentifier("FA287801-569F-11D1-A9A8-10005A66EF5A", "DDIXLib.DDI_DataTypes")]
    public enum DDI_DataTypes
    {
        TYP_UNKNOWN,
        TYP_CHAR,
        TYP_VARCHAR,
        TYP_SMALLINT,
        TYP_INTEGER,
        TYP_FLOAT,
        TYP_PACK,
        TYP_DATE,
        TYP_TIME,
        TYP_TIMESTAMP,
        TYP_LONG,
        TYP_NUMERIC,
        TYP_BLOB
    }
}
