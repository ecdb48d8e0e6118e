using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Resources;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ZalviRo.dordelix.Misc {
    /// <summary>
    /// Provides methods to convert a type into another type. Includes methods to convert between SqlTypes and system types.
    /// </summary>
    public class Converter {
        /// <summary>
        /// SqlFileStream is looked up by name: Mono's System.Data has no such type, and naming it
        /// directly fails the whole class there.
        /// </summary>
        private static readonly Type sqlFileStreamType = Type.GetType("System.Data.SqlTypes.SqlFileStream, " + typeof(SqlBinary).Assembly.FullName);

        static Converter() {
            if (sqlFileStreamType != null) {
                mapSqlType2SystemType1[sqlFileStreamType] = null;
                mapSqlType2SystemType2[sqlFileStreamType] = typeof(Stream);
            }
        }

        /// <summary>
        /// Creates a new object and initializes it with some variables.
        /// </summary>
        /// <param name="newType">The type of the created object.</param>
        /// <param name="val">The value the created object will be initialized with.</param>
        /// <param name="defaultValue">This value is gonna be returned when <paramref name="val"/> could not be converted.</param>
        /// <param name="defaultValueIfNull">This value is gonna be returned when ChangeObjectType has returned <c>null</c>.</param>
        /// <returns>Returns <paramref name="defaultValueIfNull"/> if <see cref="Converter.ChangeObjectType(Type, object, object)"/> has returned <c>null</c>, else returns its return value.</returns>
        public static object ChangeObjectType(Type newType, object val, object defaultValue, object defaultValueIfNull) {
            // The outer default applies only when the inner call returned null, which happens for
            // a null val or when defaultValue itself is null.
            return DefaultIfNull(ChangeObjectType(newType, val, defaultValue), defaultValueIfNull);
        }

        /// <summary>
        /// Returns the given default value when the given object is <c>null</c>.
        /// </summary>
        /// <param name="obj">The object that should be checked for <c>null</c>.</param>
        /// <param name="defaultValueIfNull">This value is gonna be returned if <paramref name="obj"/> is <c>null</c>.</param>
        /// <returns>Returns <paramref name="defaultValueIfNull"/> when <paramref name="obj"/> is <c>null</c>. Otherwise simply returns <paramref name="obj"/>.</returns>
        public static object DefaultIfNull(object obj, object defaultValueIfNull) {
            if (obj == null) return defaultValueIfNull;
            return obj;
        }

        /// <summary>
        /// Returns the given default value when the given object is <c>null</c> or an empty string. See also: <see cref="Converter.DefaultIfNullOrEmpty(object, object, bool)"/> and <see cref="string.Trim"/>
        /// </summary>
        /// <param name="obj">The object that should be checked for <c>null</c> or <see cref="string.Empty"/></param>
        /// <param name="defaultValueIfNull">This value is gonna be returned if <paramref name="obj"/> is <c>null</c> or <see cref="string.Empty"/></param>
        /// <returns>
        /// <para>
        ///     Returns <paramref name="defaultValueIfNull"/> when <paramref name="obj"/> is <c>null</c> or <see cref="string.Empty"/> after <see cref="string.Trim"/>ming it.
        /// </para>
        /// <para>
        ///     Otherwise simply returns <paramref name="obj"/>.
        /// </para>
        /// </returns>
        public static object DefaultIfNullOrEmpty(object obj, object defaultValueIfNull) {
            return DefaultIfNullOrEmpty(obj, defaultValueIfNull, false);
        }

        /// <summary>
        /// Returns the given default value when the given object is <c>null</c> or an empty string. If <paramref name="strict"/> is set to <c>false</c>, additionally <see cref="string.Trim"/> is called so spaces, tabs and line breaks don't make
        /// the check for <see cref="string.Empty"/> fail.
        /// </summary>
        /// <param name="obj">The object that should be checked for <c>null</c> or <see cref="string.Empty"/></param>
        /// <param name="defaultValueIfNull">This value is gonna be returned if <paramref name="obj"/> is <c>null</c> or <see cref="string.Empty"/></param>
        /// <param name="strict">If <c>true</c>, <paramref name="obj"/> is not only checked for being <see cref="string.Empty"/> but also if it consists of just whitespace. Whitespace includes spaces, breaks, tabs and so on.</param>
        /// <returns>
        /// <para>
        ///     Returns <paramref name="defaultValueIfNull"/> when <paramref name="obj"/> is <c>null</c> or <see cref="string.Empty"/> after <see cref="string.Trim"/>ming it.
        /// </para>
        /// <para>
        ///     The <see cref="string.Trim"/> method is only called when <paramref name="strict"/> is <c>false</c>. In this case also whitespace is trimmed and compared to <see cref="string.Empty"/>.
        /// </para>
        /// <para>
        ///     Otherwise simply returns <paramref name="obj"/>.
        /// </para>
        /// </returns>
        public static object DefaultIfNullOrEmpty(object obj, object defaultValueIfNull, bool strict) {
            // Only strings are checked for emptiness. Any other non-null object, such as 0 or
            // DBNull, is returned as it is.
            if (obj == null) return defaultValueIfNull;
            if (obj is string) {
                string s = (string)obj;
                // With strict set to true no trimming happens, so "  " is not treated as empty and
                // is returned.
                if (!strict) {
                    s = s.Trim();
                }
                if (s == String.Empty) {
                    return defaultValueIfNull;
                }
            }
            return obj;
        }

        /// <summary>
        /// Creates a new object and initializes it with a variable.
        /// </summary>
        /// <param name="newType">The type of the created object.</param>
        /// <param name="val">The value the created object will be initialized with. It can also be of a SqlType. In this case it will be converted to its equivalent system type first.</param>
        /// <param name="defaultValue">This value is gonna be returned when <paramref name="val"/> could not be converted. If it was a Sql-Type, it will also be converted into its equivalent system type first and then the converted object will be returned.</param>
        /// <returns>Returns <paramref name="defaultValue"/> (if it was of a SqlType it will be converted into its equivalent system type) if an exception was thrown, else returns the newly created converted object.</returns>
        public static object ChangeObjectType(Type newType, object val, object defaultValue) {
            try {
                // Every exception is caught, including format, cast, overflow and not-supported
                // errors, so any failure yields defaultValue.
                return ChangeObjectType(newType, val); // Konvertiere in den gewünschten Typ
            } catch {
                return defaultValue; // Falls Konvertieren nicht möglich ist, ist Rückgabewert der default-Wert
            }
        }

        /// <summary>
        /// Creates a new object and initializes it with a variable.
        /// </summary>
        /// <param name="newType">The type of the created object.</param>
        /// <param name="val">The value the created object will be initialized with. It can also be of a SqlType. In this case it will be converted to its equivalent system type first.</param>
        /// <returns>Returns a new instance of <paramref name="newType"/> initialized with <paramref name="val"/> or <c>null</c> if <paramref name="val"/> is <c>null</c> (independent of the type of <paramref name="val"/>.</returns>
        public static object ChangeObjectType(Type newType, object val) {
            // A null value stays null for every target type, including value types and enums.
            if (val == null) return null;
            if (newType.IsEnum) {
                // Only a string is parsed into the enum. Any other value, such as an int, comes
                // back unchanged and not as the enum type, so callers can get an int back when
                // they asked for an enum. Enum.Parse is case-sensitive and throws on a name the
                // enum doesn't define.
                if (val != null && val.GetType() != typeof(String)) return val; // es gibt noch keine Unterstützung für das Konvertieren von Enums in den Typ String
                return Enum.Parse(newType, (String)val);
            }
            // Non-enum conversions always use en-US here, whatever the thread culture is. So "1.5"
            // becomes 1.5 and "1,5" does not parse as one and a half. Stored text must use that
            // format.
            CultureInfo ci = CultureInfo.GetCultureInfo("en-US");
            return ChangeType(val, newType, ci);
        }

        /// <summary>
        /// Converts a System- or SqlType typed variable into another type. Casting to a type will always work. But be careful when converting custom types into other ones that the cast between the two types is defined.
        /// </summary>
        /// <param name="value">The value that should be converted. Types are sometimes tried to be converted into each other, so for example when trying to convert a SqlInt32 into a bool when you call ChangeType("true", typeof(bool)) you'll get your bool value.</param>
        /// <param name="conversionType">The type which the value will be converted into. SqlTypes are supported here either.</param>
        /// <param name="provider">Provider which used for conversion.</param>
        /// <returns>If value contains <c>null</c>, <c>null</c> will be returned. Else returns <paramref name="conversionType"/> equivalent of <paramref name="value"/>.</returns>
        /// <exception cref="ArgumentNullException">Conversion type shouldn't be null.</exception>
        public static object ChangeType(object value, Type conversionType, IFormatProvider provider) {
            // A null target type throws even when the value is null.
            if (conversionType == null) throw new ArgumentNullException("conversionType");
            if (value == null) return null;

            Type valueType = value.GetType();
            // When the types already match, the same instance is returned and nothing is copied.
            if (conversionType == valueType) return value;

            // Handling of Nullable-Types
            if ((conversionType.IsGenericType) &&
                (conversionType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))) {
                // A null value has already returned above. The Nullable wrapper is stripped
                // because Convert.ChangeType cannot target Nullable<T>, so int? is converted as
                // int.
                if (value == null) {
                    return null;
                } else {
                    NullableConverter nullableConverter = new NullableConverter(conversionType);
                    conversionType = nullableConverter.UnderlyingType;
                }
            }

            // check for sqltype-transactions
            var ret = ManageSqlType(value, conversionType);
            // ManageSqlType gives null when the target is not a SqlType or when it has no branch
            // for the target, such as SqlBytes. In those cases the standard conversion below runs
            // instead.
            if (ret != null) return ret;

            // standard-conversion between "normal" types
            bool isSqlType;
            var c = GetAsStringIfSqlType(value, valueType, out isSqlType);

            // If the source was a SqlType, c is the text from its ToString, which follows the
            // current culture. Passing a null provider parses it back with the current culture
            // too, instead of the caller's provider. A SqlDouble of 1.5 on a German machine gives
            // "1,5", which then parses back to 1.5.
            return Convert.ChangeType(c, conversionType, isSqlType ? null : provider);
        }

        /// <summary>
        /// Converts a System- or SqlType typed variable into another type. Casting to a type will always work. But be careful when converting custom types into other ones that the cast between the two types is defined.
        /// </summary>
        /// <param name="value">The value that should be converted. Types are sometimes tried to be converted into each other, so for example when trying to convert a SqlInt32 into a bool when you call ChangeType("true", typeof(bool)) you'll get your bool value.</param>
        /// <param name="conversionType">The type which the value will be converted into. SqlTypes are supported here either.</param>
        /// <returns>If value contains <c>null</c>, <c>null</c> will be returned. Else returns <paramref name="conversionType"/> equivalent of <paramref name="value"/>.</returns>
        /// <exception cref="ArgumentNullException">Conversion type shouldn't be null.</exception>
        public static object ChangeType(object value, Type conversionType) {
            // The current culture applies here, unlike ChangeObjectType, which passes en-US.
            return ChangeType(value, conversionType, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Serializes an object into a byte array.
        /// </summary>
        /// <param name="anything">Any object.</param>
        /// <returns>Serialized object as byte array.</returns>
        public static byte[] SerializeExact(object anything) {
            // Marshal.SizeOf needs a type with a defined layout, and it throws for others. A bool
            // is marshalled as four bytes, not one.
            int rawsize = Marshal.SizeOf(anything);
            IntPtr buffer = Marshal.AllocHGlobal(rawsize);
            Marshal.StructureToPtr(anything, buffer, false);
            byte[] rawdatas = new byte[rawsize];
            Marshal.Copy(buffer, rawdatas, 0, rawsize);
            // The unmanaged buffer is released once its bytes have been copied into the managed
            // array.
            Marshal.FreeHGlobal(buffer);
            return rawdatas;
        }

        /// <summary>
        /// Returns a stream from the given string.
        /// </summary>
        /// <param name="s">Any string.</param>
        /// <returns>A stream which contains the given string.</returns>
        public static Stream GetStreamFromString(string s) {
            // The string is written as UTF-8, which XML readers assume when there is no byte-order
            // mark.
            return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(s));
        }

        /// <summary>
        /// Maps from a specific SqlType to its equivalent system type. In order to guarantee the best output when en- and decoding. If the specific type was not found, <c>null</c> will be returned.
        /// </summary>
        private static Dictionary<Type, Type> mapSqlType2SystemType1 = new Dictionary<Type, Type>{
            {typeof(SqlBinary), typeof(byte[])},
            {typeof(SqlBoolean), typeof(bool)},
            {typeof(SqlByte), typeof(byte)},
            {typeof(SqlChars), typeof(string)},
            {typeof(SqlDateTime), typeof(DateTime)},
            {typeof(SqlDecimal), typeof(decimal)},
            {typeof(SqlDouble), typeof(double)},
            {typeof(SqlGuid), typeof(string)},
            {typeof(SqlInt16), typeof(short)},
            {typeof(SqlInt32), typeof(int)},
            {typeof(SqlInt64), typeof(long)},
            {typeof(SqlMoney), typeof(decimal)},
            {typeof(SqlSingle), typeof(float)},
            {typeof(SqlString), typeof(string)},
            {typeof(SqlXml), typeof(Stream)},
            {typeof(SqlBytes), typeof(byte[])}
        };

        /// <summary>
        /// Maps from a specific SqlType to its equivalent system type. Used for en- and decoding but not as secure as <see cref="Converter.mapSqlType2SystemType1"/>. If the specific type was not found, <c>null</c> will be returned.
        /// </summary>
        private static Dictionary<Type, Type> mapSqlType2SystemType2 = new Dictionary<Type, Type>{
            {typeof(SqlBinary), typeof(byte[])},
            {typeof(SqlBoolean), typeof(bool)},
            {typeof(SqlByte), typeof(byte)},
            {typeof(SqlBytes), typeof(byte[])},
            {typeof(SqlChars), typeof(char[])},
            {typeof(SqlDateTime), typeof(DateTime)},
            {typeof(SqlDecimal), typeof(decimal)},
            {typeof(SqlDouble), typeof(double)},
            {typeof(SqlGuid), typeof(Guid)},
            {typeof(SqlInt16), typeof(short)},
            {typeof(SqlInt32), typeof(int)},
            {typeof(SqlInt64), typeof(long)},
            {typeof(SqlMoney), typeof(double)},
            {typeof(SqlSingle), typeof(float)},
            {typeof(SqlString), typeof(string)},
            {typeof(SqlXml), typeof(string)}
        };

        /// <summary>
        /// Maps from a system type to its equivalent SqlType. Returns <c>null</c> if not found.
        /// </summary>
        private static Dictionary<Type, Type> mapSystemType2SqlType = new Dictionary<Type, Type>{
            {typeof(byte[]), typeof(SqlBinary)},
            {typeof(bool), typeof(SqlBoolean)},
            {typeof(byte), typeof(SqlByte)},
            {typeof(DateTime), typeof(SqlDateTime)},
            {typeof(decimal), typeof(SqlDecimal)},
            {typeof(double), typeof(SqlDouble)},
            {typeof(short), typeof(SqlInt16)},
            {typeof(int), typeof(SqlInt32)},
            {typeof(long), typeof(SqlInt64)},
            {typeof(float), typeof(SqlSingle)},
            {typeof(string), typeof(SqlString)},
            {typeof(char), typeof(SqlString)},
            {typeof(sbyte), typeof(SqlByte)},
            {typeof(TimeSpan), typeof(SqlDouble)},
            {typeof(ushort), typeof(SqlInt32)},
            {typeof(uint), typeof(SqlInt64)},
            {typeof(ulong), typeof(SqlDouble)}
        };

        /// <summary>
        /// Maps from a SqlType to its equivalent SqlDbType. SqlDbType is used in SQL-Queries.
        /// </summary>
        private static Dictionary<Type, SqlDbType> mapSqlType2SqlDbType = new Dictionary<Type, SqlDbType>{
                    {typeof(SqlString), SqlDbType.VarChar},
                    {typeof(SqlBinary), SqlDbType.VarBinary},
                    {typeof(SqlInt64), SqlDbType.BigInt},
                    {typeof(SqlDateTime), SqlDbType.DateTime},
                    {typeof(SqlDecimal), SqlDbType.Decimal},
                    {typeof(SqlDouble), SqlDbType.Float},
                    {typeof(SqlInt32), SqlDbType.Int},
                    {typeof(SqlMoney), SqlDbType.Money},
                    {typeof(SqlSingle), SqlDbType.Real},
                    {typeof(SqlInt16), SqlDbType.SmallInt},
                    {typeof(object), SqlDbType.Variant},
                    {typeof(SqlByte), SqlDbType.TinyInt},
                    {typeof(SqlGuid), SqlDbType.UniqueIdentifier},
                    {typeof(SqlBoolean), SqlDbType.Bit}
                };

        /// <summary>
        /// Is used in <see cref="Converter.SqlDbTypeToSqlType(SqlDbType, Type)"/> for mapping from a SqlDbType to a SqlType.
        /// </summary>
        private static Dictionary<SqlDbType, Type> mapSqlDbType2SqlType = new Dictionary<SqlDbType, Type>{
                    {SqlDbType.NChar, typeof(SqlString)},
                    {SqlDbType.NVarChar, typeof(SqlString)},
                    {SqlDbType.NText, typeof(SqlString)},
                    {SqlDbType.Char, typeof(SqlString)},
                    {SqlDbType.VarChar, typeof(SqlString)},
                    {SqlDbType.Text, typeof(SqlString)},
                    {SqlDbType.VarBinary, typeof(SqlBinary)},
                    {SqlDbType.BigInt, typeof(SqlInt64)},
                    {SqlDbType.DateTime, typeof(SqlDateTime)},
                    {SqlDbType.Decimal, typeof(SqlDecimal)},
                    {SqlDbType.Float, typeof(SqlDouble)},
                    {SqlDbType.Int, typeof(SqlInt32)},
                    {SqlDbType.Money, typeof(SqlMoney)},
                    {SqlDbType.Real, typeof(SqlSingle)},
                    {SqlDbType.SmallInt, typeof(SqlInt16)},
                    {SqlDbType.Variant, typeof(object)},
                    {SqlDbType.TinyInt, typeof(SqlByte)},
                    {SqlDbType.UniqueIdentifier, typeof(SqlGuid)},
                    {SqlDbType.Image, typeof(SqlBinary)},
                    {SqlDbType.Bit, typeof(SqlBoolean)}
                };

        /// <summary>
        /// Maps from a OleDbType to its equivalent SqlDbType. OleDbType is an enum which from .NET delivered DataAdapters return.
        /// </summary>
        private static Dictionary<OleDbType, SqlDbType> mapOleDbType2SqlDbType = new Dictionary<OleDbType, SqlDbType>{
                    {OleDbType.BigInt,     SqlDbType.BigInt},  // See: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.Binary,     SqlDbType.Binary},  // See: https://technet.microsoft.com/de-de/library/ms711240(v=sql.105).aspx
                    {OleDbType.Boolean,     SqlDbType.Bit},  // Found out experimental.
                    {OleDbType.BSTR,     SqlDbType.NVarChar},  // Found out experimental.
                    {OleDbType.Char,     SqlDbType.Char},  // See: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.Currency,     SqlDbType.Money}, // See; http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.Date,     SqlDbType.Date},  // See: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.DBDate,     SqlDbType.Date},  // See: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.DBTime,     SqlDbType.Time},  // See: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.DBTimeStamp,     SqlDbType.DateTime},  // See: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.Decimal,     SqlDbType.Decimal},  // See: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.Double,     SqlDbType.Float},  // See: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.Empty,     SqlDbType.Variant},  // Default type
                    {OleDbType.Error,     SqlDbType.Variant},  // Default type
                    {OleDbType.Filetime,     SqlDbType.Timestamp},  // Found out experimental.
                    {OleDbType.Guid,     SqlDbType.UniqueIdentifier},  // Found out experimental.
                    {OleDbType.IDispatch,     SqlDbType.Variant}, // Default type since is a COM interface pointer.
                    {OleDbType.Integer,     SqlDbType.Int},  // See: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.IUnknown,     SqlDbType.Variant}, // Default type since is a COM interface pointer.
                    {OleDbType.LongVarBinary,     SqlDbType.Image}, // see: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.LongVarChar,     SqlDbType.Text},  // see: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.LongVarWChar,     SqlDbType.Text}, // see: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.Numeric,     SqlDbType.Decimal}, // see: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.PropVariant,     SqlDbType.Variant}, // see: http://msdn.microsoft.com/en-us/library/aa380072(v=VS.85).aspx
                    {OleDbType.Single,     SqlDbType.Real}, // see: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.SmallInt,     SqlDbType.SmallInt},  // see: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.TinyInt,     SqlDbType.SmallInt},  // see: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.UnsignedBigInt,     SqlDbType.Real},  // see: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.UnsignedInt,     SqlDbType.Real},  // see: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.UnsignedSmallInt,     SqlDbType.Int},  // see: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.UnsignedTinyInt,     SqlDbType.TinyInt},  // see: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.VarBinary,     SqlDbType.Image},  // see: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.VarChar,     SqlDbType.VarChar},  // see: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.Variant,     SqlDbType.Variant},  // Default type
                    {OleDbType.VarNumeric,     SqlDbType.Decimal},  // Found out experimental.
                    {OleDbType.VarWChar,     SqlDbType.VarChar}, // see: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                    {OleDbType.WChar,     SqlDbType.VarChar} // see: http://msdn.microsoft.com/de-de/library/ms711251(v=vs.85).aspx
                };

        /// <summary>
        /// If the given type is part of <see cref="Converter.mapSqlType2SystemType1"/> it means that this type is a SqlType.
        /// </summary>
        /// <param name="type">Any type.</param>
        /// <returns>If the specific type was found in <see cref="Converter.mapSqlType2SystemType1"/>, <c>true</c> will be returned, otherwise <c>false</c>.</returns>
        public static bool IsSqlType(Type type) {
            // Only the keys of mapSqlType2SystemType1 decide whether a type is a SqlType.
            // SqlFileStream counts as one even though it maps to null.
            if (mapSqlType2SystemType1.ContainsKey(type)) return true;
            return false;
        }

        /// <summary>
        /// Converts a system type to its equivalent Sql type as defined in <see cref="Converter.mapSystemType2SqlType"/>.
        /// </summary>
        /// <param name="type">Any system type.</param>
        /// <param name="defaultType">This value is gonna be returned when <paramref name="type"/> was not found.</param>
        /// <returns>Returns the equivalent Sql type if the type was found, or <paramref name="defaultType"/> if not.</returns>
        public static Type SystemTypeToSqlType(Type type, Type defaultType) {
            // Unsigned types map to a wider Sql type: ushort to SqlInt32, uint to SqlInt64 and
            // ulong to SqlDouble. char maps to SqlString and TimeSpan to SqlDouble.
            if (mapSystemType2SqlType.ContainsKey(type)) return mapSystemType2SqlType[type];
            return defaultType;
        }

        /// <summary>
        /// Converts a system type to its equivalent Sql type as defined in <see cref="Converter.mapSystemType2SqlType"/>. If the given system type does not exist in this mapping, <see cref="SqlString"/> is returned.
        /// </summary>
        /// <param name="type">Any system type.</param>
        /// <returns>Returns the equivalent Sql type if the type was found, or <see cref="SqlString"/> if not.</returns>
        public static Type SystemTypeToSqlType(Type type) {
            return SystemTypeToSqlType(type, typeof(SqlString));
        }

        /// <summary>
        /// Converts a Sql type to its equivalent system type as defined in <see cref="Converter.mapSqlType2SystemType2"/>.
        /// </summary>
        /// <param name="sqlType">Some SqlType.</param>
        /// <param name="defaultType">This value is gonna be returned when <paramref name="sqlType"/> was not found.</param>
        /// <returns>Returns the equivalent system type if the type was found, or <paramref name="defaultType"/> if not.</returns>
        public static Type SqlTypeToSystemType(Type sqlType, Type defaultType) {
            // This uses the second map, so SqlMoney gives double, SqlGuid gives Guid and SqlXml
            // gives string.
            if (mapSqlType2SystemType2.ContainsKey(sqlType)) return mapSqlType2SystemType2[sqlType];
            return defaultType;
        }

        /// <summary>
        /// Converts a SqlType to its equivalent system type as defined in <see cref="Converter.mapSqlType2SystemType2"/>. If the given Sql type does not exist in this mapping, <see cref="string"/> is returned.
        /// </summary>
        /// <param name="sqlType">Some SqlType.</param>
        /// <returns>Returns the equivalent system type if the type was found, or <see cref="string"/> if not.</returns>
        public static Type SqlTypeToSystemType(Type sqlType) {
            return SqlTypeToSystemType(sqlType, typeof(string));
        }

        /// <summary>
        /// If the given object (<paramref name="val"/>) is a SqlType, it will be converted into an equivalent system type or their ToString method will be called to guarantee securely en- and decoding with <see cref="Converter.ManageSqlType(object, Type)"/>.
        /// </summary>
        /// <param name="val">Some SqlType variable. It can also be a system type.</param>
        /// <param name="type">Type of <paramref name="val"/>. It is used for comparing instead of calling GetType of <paramref name="val"/> in this function (<paramref name="val"/> may be <c>null</c> so GetType wouldn't work).</param>
        /// <returns>Returns <paramref name="val"/> as its equivalent system type (AS A STRING EVER) or returns its ToString method if the equivalent system type could not be found (EVER RETURNS A STRING). If referenced type is not a SqlType, <paramref name="val"/> ist returned.</returns>
        public static object GetAsStringIfSqlType(object val, Type type) {
            // The overload discards the SqlType flag.
            bool typeIsSqlType;
            return GetAsStringIfSqlType(val, type, out typeIsSqlType);
        }

        /// <summary>
        /// If the given object (<paramref name="val"/>) is a SqlType, it will be converted into an equivalent system type or their ToString method will be called to guarantee securely en- and decoding with <see cref="Converter.ManageSqlType(object, Type)"/>. You can check if the type you gave is a SqlType through the <c>out</c> parameter <paramref name="typeIsSqlType"/>.
        /// </summary>
        /// <param name="val">Some SqlType variable. It can also be a system type.</param>
        /// <param name="type">Type of <paramref name="val"/>. It is used for comparing instead of calling GetType of <paramref name="val"/> in this function (<paramref name="val"/> may be <c>null</c> so GetType wouldn't work).</param>
        /// <param name="typeIsSqlType">This value will return true in any cast if the given type is a SqlType.</param>
        /// <returns>Returns <paramref name="val"/> as its equivalent system type (AS A STRING EVER) or returns its ToString method if the equivalent system type could not be found (EVER RETURNS A STRING).</returns>
        public static object GetAsStringIfSqlType(object val, Type type, out bool typeIsSqlType) {
            // Type is passed in separately so the check works without calling GetType on val.
            typeIsSqlType = false;
            // The flag is set before the null check, so callers learn whether the type is a
            // SqlType even when val is null.
            if (IsSqlType(type)) typeIsSqlType = true;
            if (val == null) return null;
            if (typeIsSqlType) {
                // Every Sql type here implements INullable, so a database NULL such as
                // SqlInt32.Null becomes a plain null and not the text "Null".
                if (((INullable)val).IsNull) return null;
                // SqlXml yields its XML text directly.
                if (typeof(SqlXml) == type) return ((SqlXml)val).Value;
                if (typeof(SqlBinary) == type) { // cast Binary directly into a string.
                    SqlBinary v = (SqlBinary)val;
                    byte[] bytearr = v.Value;
                    // The bytes are decoded as UTF-16 little-endian, the same form that is used
                    // when a string is converted into a SqlBinary.
                    return Encoding.Unicode.GetString(bytearr);
                }
                // Other Sql types give their ToString text; a SqlInt32 of 42 gives "42".
                return val.ToString();
            }
            return val;
        }

        /// <summary>
        /// Converts objects of type SqlType into its equivalent system type or vice versa. When converting a Sql type into a system type the ToString method will be called to guarantee securely en- and decoding with <see cref="Converter.ConvertSqlTypeToSystemType(object, Type, out bool)"/>.
        /// </summary>
        /// <param name="val">Some variable which can be of a SqlType or a system type.</param>
        /// <param name="type">The type the object <paramref name="val"/> should be converted into. This can be a SqlType or not.</param>
        /// <returns>Returns the equivalent of <paramref name="val"/> if and only if the cast between those two equivalents exists. Otherwise <c>null</c>. If <paramref name="type"/> is not a SqlType, <c>null</c> will be returned.</returns>
        public static object ManageSqlType(object val, Type type) {
            bool srcValTypeIsSqlType;
            // The flag that tells whether the source is a SqlType is discarded here.
            return ConvertSqlTypeToSystemType(val, type, out srcValTypeIsSqlType);
        }

        /// <summary>
        /// Converts objects into the given SqlType. When the source is a Sql type, its ToString method will be called first to guarantee securely en- and decoding.
        /// </summary>
        /// <param name="srcVal">Some variable which can be of a SqlType or a system type.</param>
        /// <param name="targetType">The type the object <paramref name="srcVal"/> should be converted into. This can be a SqlType or not.</param>
        /// <param name="srcValTypeIsSqlType">Returns true if the type of <paramref name="srcVal"/> is a SqlType.</param>
        /// <returns>Returns the equivalent of <paramref name="srcVal"/> if and only if the cast between those two equivalents exists. Otherwise <c>null</c>. If <paramref name="targetType"/> is not a SqlType, <c>null</c> will be returned.</returns>
        public static object ConvertSqlTypeToSystemType(object srcVal, Type targetType, out bool srcValTypeIsSqlType) {
            object ret = null;   // Returns a SqlType-object
            srcValTypeIsSqlType = false;
            if (srcVal == null) return null;// null as input
            // The runtime type of srcVal decides the source kind, not any declared type.
            Type srcCur = srcVal.GetType();

            // is source a sql-Type?
            srcValTypeIsSqlType = IsSqlType(srcCur);
            // A null result tells ChangeType to fall back to Convert.ChangeType. Conversion into
            // non-Sql types is never done here.
            if (!IsSqlType(targetType)) {
                // von sql type auf system type
                return null; // null as output (not yet supported)
            }

            // o is the string form of a SqlType source, or the source itself otherwise. The
            // branches below convert o, except the SqlBinary branch, which works on srcVal.
            object o = GetAsStringIfSqlType(srcVal, srcCur, out srcValTypeIsSqlType);

            if (targetType == typeof(SqlBinary)) {
                // A byte array is wrapped as it is and not re-encoded.
                if (srcVal.GetType() == typeof(byte[])) ret = new SqlBinary((byte[])srcVal);
                else {
                    byte[] rawdatas = null;

                    // Primitives are copied as their raw memory through SerializeExact. An int 5
                    // gives the four bytes 05 00 00 00 on a little-endian machine.
                    if (srcCur.IsPrimitive) {
                        rawdatas = SerializeExact(srcVal);
                    } else {
                        string oStr = (string)Convert.ChangeType(o, typeof(string));
                        // Each char is written as two bytes, low byte first, which is UTF-16
                        // little-endian. "AB" becomes 41 00 42 00, so the array is always twice
                        // the string length.
                        rawdatas = new byte[oStr.Length * sizeof(char)];
                        for (int i = 0; i < oStr.Length; i++) {
                            char c = oStr[i];
                            rawdatas[i * 2] = (byte)(c & 0xFF);
                            rawdatas[i * 2 + 1] = (byte)(c >> 8);
                        }
                    }
                    ret = new SqlBinary(rawdatas);
                }
                return ret;
            } else if (targetType == typeof(SqlBoolean)) {
                // Convert.ChangeType without a provider parses with the current culture. This
                // differs from the en-US used by ChangeObjectType.
                ret = new SqlBoolean((bool)Convert.ChangeType(o, typeof(bool)));
                return ret;
            } else if (targetType == typeof(SqlByte)) {
                ret = new SqlByte((Byte)Convert.ChangeType(o, typeof(Byte)));
                return ret;
            } else if (targetType == typeof(SqlChars)) {
                ret = new SqlChars((SqlString)((String)Convert.ChangeType(o, typeof(String))));
                return ret;
            } else if (targetType == typeof(SqlDateTime)) {
                ret = new SqlDateTime((DateTime)Convert.ChangeType(o, typeof(DateTime)));
                return ret;
            } else if (targetType == typeof(SqlDecimal)) {
                // Zum Runden auf Grund der Werte-Unterschiede 
                // (decimal kleiner als double, also double auch glatt runden)
                double dval = (double)Convert.ChangeType(o, typeof(double));
                // Decimal.MaxValue is about 7.9e28. Converting a larger double to decimal would
                // overflow, so such values are built from the double instead. NaN fails both
                // comparisons and also goes to the double constructor.
                if (dval < (double)Decimal.MaxValue && dval > (double)Decimal.MinValue) {
                    ret = new SqlDecimal((decimal)Convert.ChangeType(o, typeof(decimal)));
                } else {
                    ret = new SqlDecimal(dval);
                }
                return ret;
            } else if (targetType == typeof(SqlDouble)) {
                ret = new SqlDouble((double)Convert.ChangeType(o, typeof(double)));
                return ret;
            } else if (targetType == sqlFileStreamType) {
                // This throws, unlike the unhandled targets, which return null. The three-argument
                // ChangeObjectType turns the exception into its default value.
                throw new NotSupportedException("SqlFileStream is not supported.");
            } else if (targetType == typeof(SqlGuid)) {
                // SqlGuid parses the string and throws if it is not in a Guid format.
                ret = new SqlGuid((string)Convert.ChangeType(o, typeof(string)));
                return ret;
            } else if (targetType == typeof(SqlInt16)) {
                ret = new SqlInt16((Int16)Convert.ChangeType(o, typeof(Int16)));
                return ret;
            } else if (targetType == typeof(SqlInt32)) {
                ret = new SqlInt32((Int32)Convert.ChangeType(o, typeof(Int32)));
                return ret;
            } else if (targetType == typeof(SqlInt64)) {
                ret = new SqlInt64((Int64)Convert.ChangeType(o, typeof(Int64)));
                return ret;
            } else if (targetType == typeof(SqlMoney)) {
                ret = new SqlMoney((decimal)Convert.ChangeType(o, typeof(decimal)));
                return ret;
            } else if (targetType == typeof(SqlSingle)) {
                ret = new SqlSingle((Single)Convert.ChangeType(o, typeof(Single)));
                return ret;
            } else if (targetType == typeof(SqlString)) {
                ret = new SqlString((String)Convert.ChangeType(o, typeof(String)));
                return ret;
            } else if (targetType == typeof(SqlXml)) {
                ret = new SqlXml(GetStreamFromString((String)Convert.ChangeType(o, typeof(String))));
                return ret;
            }
            // This is reached only for SqlType targets without a branch, such as SqlBytes, and
            // then gives null.
            return ret;
        }

        /// <summary>
        /// Converts a Sql type into its equivalent SqlDbType.
        /// </summary>
        /// <param name="sqlType">Some SqlType.</param>
        /// <param name="def">The default value is returned when no equivalent SqlDbType could be found.</param>
        /// <param name="varCharIsNVarCharAndSoOn">If set to true, SqlDbType.VarChar will be converted to SqlDbType.NVarChar.</param>
        /// <returns>SqlDbType equivalent to <paramref name="sqlType"/> or <paramref name="def"/>.</returns>
        public static SqlDbType SqlTypeToSqlDbType(Type sqlType, SqlDbType def, bool varCharIsNVarCharAndSoOn) {
            SqlDbType ret;
            // typeof(object) is also a key and maps to Variant.
            if (!mapSqlType2SqlDbType.ContainsKey(sqlType)) {
                ret = def;
            } else {
                ret = mapSqlType2SqlDbType[sqlType];
            }
            // Both operands are bools, so the non-short-circuit & gives the same result as &&.
            // Only VarChar is widened; Char and Text are left as they are.
            if ((ret == SqlDbType.VarChar) &
                varCharIsNVarCharAndSoOn)
                ret = SqlDbType.NVarChar;

            return ret;
        }

        /// <summary>
        /// Converts a Sql type into its equivalent SqlDbType.
        /// </summary>
        /// <param name="sqlType">Some SqlType.</param>
        /// <param name="def">The default value is returned when no equivalent SqlDbType could be found.</param>
        /// <returns>SqlDbType equivalent to <paramref name="sqlType"/> or <paramref name="def"/>.</returns>
        public static SqlDbType SqlTypeToSqlDbType(Type sqlType, SqlDbType def) {
            return SqlTypeToSqlDbType(sqlType, def, false);
        }

        /// <summary>
        /// Converts a Sql type into its equivalent SqlDbType.
        /// </summary>
        /// <param name="sqlType">Some SqlType.</param>
        /// <param name="varCharIsNVarCharAndSoOn">If set to true, SqlDbType.VarChar will be converted to SqlDbType.NVarChar.</param>
        /// <returns>SqlDbType equivalent to <paramref name="sqlType"/> or SqlDbType.VarChar.</returns>
        public static SqlDbType SqlTypeToSqlDbType(Type sqlType, bool varCharIsNVarCharAndSoOn) {
            return SqlTypeToSqlDbType(sqlType, SqlDbType.VarChar, varCharIsNVarCharAndSoOn);
        }

        /// <summary>
        /// Converts a Sql type into its equivalent SqlDbType.
        /// </summary>
        /// <param name="sqlType">Some SqlType.</param>
        /// <returns>SqlDbType equivalent to <paramref name="sqlType"/> or SqlDbType.VarChar.</returns>
        public static SqlDbType SqlTypeToSqlDbType(Type sqlType) {
            return SqlTypeToSqlDbType(sqlType, SqlDbType.VarChar);
        }

        /// <summary>
        /// Converts a SqlDbType into its equivalent Sql type.
        /// </summary>
        /// <param name="sqlDbType">Some SqlDbType.</param>
        /// <param name="def">The default value is returned when no equivalent Sql type could be found.</param>
        /// <returns>SqlType equivalent to <paramref name="sqlDbType"/> or <paramref name="def"/>.</returns>
        public static Type SqlDbTypeToSqlType(SqlDbType sqlDbType, Type def) {
            // Date, Time, Timestamp and NVarChar-style types not listed here fall back to def.
            if (!mapSqlDbType2SqlType.ContainsKey(sqlDbType)) {
                return def;
            }
            return mapSqlDbType2SqlType[sqlDbType];
        }

        /// <summary>
        /// Converts a SqlDbType into its equivalent Sql type.
        /// </summary>
        /// <param name="sqlDbType">Some SqlDbType.</param>
        /// <returns>SqlType equivalent to <paramref name="sqlDbType"/> or SqlString.</returns>
        public static Type SqlDbTypeToSqlType(SqlDbType sqlDbType) {
            return SqlDbTypeToSqlType(sqlDbType, typeof(SqlString));
        }

        /// <summary>
        /// Simply returns the ToString method of the given object. If the given object is <c>null</c>, instead of throwing a NullReferenceException the function returns <see cref="string.Empty"/>.
        /// </summary>
        /// <param name="obj">Any object.</param>
        /// <returns>The ToString method of the given object or when it is <c>null</c>, <see cref="string.Empty"/>.</returns>
        public static string EmptyStringIfNull(object obj) {
            // ToString of DBNull gives an empty string as well, so it matches null here.
            if (obj == null) return String.Empty;
            return obj.ToString();
        }

        /// <summary>
        /// Converts a OleDbType into its equivalent SqlDbType.
        /// </summary>
        /// <param name="oledbType">Some OleDbType.</param>
        /// <param name="def">Returns this value when <paramref name="oledbType"/> could not be converted or is not defined.</param>
        /// <returns>SqlDbType equivalent to <paramref name="oledbType"/> or <paramref name="def"/>.</returns>
        public static SqlDbType OleDbTypeToSqlDbType(OleDbType oledbType, SqlDbType def) {
            // Enum values that are not in the map, including undefined numbers cast to OleDbType,
            // return def.
            if (!mapOleDbType2SqlDbType.ContainsKey(oledbType)) return def;
            return mapOleDbType2SqlDbType[oledbType];
        }

        /// <summary>
        /// Converts a SqlDbType into its equivalent system type.
        /// </summary>
        /// <param name="sqlDbType">Some SqlDbType.</param>
        /// <returns>Returns the system type equivalent of <paramref name="sqlDbType"/> if it could be found. Otherwise returns <c>typeof(string)</c>.</returns>
        public static Type SqlDbTypeToSystemType(SqlDbType sqlDbType) {
            // An unknown SqlDbType falls back to SqlString and so to string. Money gives SqlMoney
            // and then double.
            return SqlTypeToSystemType(SqlDbTypeToSqlType(sqlDbType));
        }
    }
}
