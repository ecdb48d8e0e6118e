/*
 * Association end multiplicities, plus a parse enum of synonym names sharing the same numbers: 0
 * unknown, 1 zero-or-one, 2 one, 3 many.
 */
using System;

namespace ZalviRo.MS.OData.Metadata
{
    public enum Multiplicity { Unknown, ZeroOrOne, One, Many };

    public enum MultiplicityForParse
    {
        Zero = Unknown, Undefined = Unknown, Unknown = 0, Null=Unknown,
        ZeroOrOne = 1, ZeroOne = 1, OneOrZero = 1, OneZero = 1, FKOr0 = 1, FK0 = 1, FKZero = 1, FKOrZero = 1,
        One = 2, Single = 2, Unique = 2, FK = 2, FK1 = 2, ForeignKey = 2, ForeignKey1 = 2,
        Many = 3, Multiple = 3, Some = 3, PK = 3, PrimaryKey = 3
    };
}
