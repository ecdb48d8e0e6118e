/*
 * Pairs a field name with a SQL type and decides whether a value of another type can go into a
 * field of this type. Clone copies both the name and the type into a new instance.
 */
using System;
using System.Data;

namespace ZalviRo.Google.BigQuery.Client.Upload
{
    public class NameAndSqlDbType : INameAndSqlDbType, ICloneable
    {
        public string Name { get; set; }
        public SqlDbType Type { get; set; }

        public bool IsCompatibleWith(SqlDbType type, FieldCompatibilityCheckMode fieldCompatibilityCheckMode)
        {
            var res = false;
            switch (this.Type)
            {
                case SqlDbType.BigInt:
                    // For a BigInt field, a Float is accepted only when the mode includes the
                    // IgnoreFloatAndBigIntIncompatibility flag. A Float field always accepts a
                    // BigInt.
                    res = type == SqlDbType.BigInt || // Int's comparaison
                    (((fieldCompatibilityCheckMode & FieldCompatibilityCheckMode.IgnoreFloatAndBigIntIncompatibility) != 0 && type == SqlDbType.Float));// int vs floats comparaison                
                    break;

                case SqlDbType.Float:
                    res = type == SqlDbType.Float ||
                        type == SqlDbType.BigInt;
                    break;

                case SqlDbType.DateTime:
                    res = type == SqlDbType.DateTime;
                    break;

                // NVarChar, Bit and any other type accept every incoming type.
                default:
                    res = true;
                    break;
            }

            return res;
        }

        public object Clone()
        {
            return new NameAndSqlDbType { Name = Name, Type = Type };
        }
    }
}
