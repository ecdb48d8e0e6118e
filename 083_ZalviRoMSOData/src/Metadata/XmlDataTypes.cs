/*
 * Translates column types between type names as text, DDI_DataTypes values, EDM type references
 * and .NET types, each in a nullable and a non-nullable variant. The static constructor fills the
 * lookup tables once. The DDI-to-EDM table is not written out but derived from the name-to-EDM
 * table by converting each name through ToDdiType. Unknown names or values fall back to string
 * types, or to TYP_VARCHAR in ToDdiType.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Data.Edm.Library;
using Microsoft.Data.Edm;
using DDIXLib;

namespace ZalviRo.MS.OData.Metadata
{
    public static class XmlDataTypes
    {
        /// <summary>
        /// Fallbacks used when a name or DDI value has no entry: string for both EDM and .NET,
        /// nullable or not.
        /// </summary>
        static EdmType _defaultEdmType;
        static DotNetType _defaultDotNetType;

        /// <summary>
        /// Pairs the two variants of one type; callers pick one with their nullable flag.
        /// </summary>
        class EdmType
        {
            public IEdmTypeReference Nullable { get; set; }
            public IEdmTypeReference NotNullable { get; set; }
        }

        class DotNetType
        {
            public Type Nullable { get; set; }
            public Type NotNullable { get; set; }
        }

        static Dictionary<string, EdmType> _mapXmlDataType2EdmType;
        static Dictionary<DDI_DataTypes, EdmType> _mapDdiDataType2EdmType;
        static Dictionary<string, DDI_DataTypes> _mapXmlDataDdiType;
        static Dictionary<DDI_DataTypes, DotNetType> _mapDdiType2DotNetType;


        /// <summary>
        /// Both flags are fixed to false, so CheckDecimalAndSmallInt always narrows the types it
        /// checks.
        /// </summary>
        public static bool IsDecimalTypeEnabled()
        {
            return false;
        }

        public static bool IsSmallintTypeEnabled()
        {
            return false;
        }


        /// <summary>
        /// Maps types the flags leave disabled onto supported ones: TYP_SMALLINT becomes
        /// TYP_INTEGER, and TYP_PACK or TYP_NUMERIC become TYP_FLOAT. Any other value is returned
        /// unchanged.
        /// </summary>
        public static DDI_DataTypes CheckDecimalAndSmallInt(DDI_DataTypes ddiType)
        {
            if (ddiType == DDI_DataTypes.TYP_SMALLINT && !IsSmallintTypeEnabled())
            {
                return DDI_DataTypes.TYP_INTEGER;
            }

            if (ddiType == DDI_DataTypes.TYP_PACK || ddiType == DDI_DataTypes.TYP_NUMERIC)
            {
                if (!IsDecimalTypeEnabled())
                {
                    return DDI_DataTypes.TYP_FLOAT;
                }
            }
            return ddiType;
        }

        /// <summary>
        /// Runs once before any member is first used; nothing writes to the tables afterwards, so
        /// lookups only read them.
        /// </summary>
        static XmlDataTypes()
        {
            #region _defaultEdmType
            _defaultEdmType = new EdmType
            {
                Nullable = EdmCoreModel.Instance.GetString(true),
                NotNullable = EdmCoreModel.Instance.GetString(false),
            };
            #endregion _defaultEdmType

            #region _defaultDotNetType
            _defaultDotNetType = new DotNetType
            {
                Nullable = typeof(string),
                NotNullable = typeof(string),
            };
            #endregion _defaultDotNetType

            #region _mapXmlDataDdiType
            // Keys are case-insensitive, so 'VarChar' and 'VARCHAR' both find TYP_VARCHAR.
            _mapXmlDataDdiType = new Dictionary<string, DDI_DataTypes>(StringComparer.InvariantCultureIgnoreCase)
            {
                {"unknown", DDI_DataTypes.TYP_UNKNOWN},
                {"char", DDI_DataTypes.TYP_CHAR},
                {"varchar", DDI_DataTypes.TYP_VARCHAR},

                {"smallint", DDI_DataTypes.TYP_SMALLINT},
                {"integer", DDI_DataTypes.TYP_INTEGER},

                {"float", DDI_DataTypes.TYP_FLOAT},
                {"pack", DDI_DataTypes.TYP_PACK},

                {"date", DDI_DataTypes.TYP_DATE},
                {"time", DDI_DataTypes.TYP_TIME},
                {"timestamp", DDI_DataTypes.TYP_TIMESTAMP},
                {"long", DDI_DataTypes.TYP_VARCHAR}, // TYP_LONG
                {"numeric", DDI_DataTypes.TYP_NUMERIC},
            };
            #endregion _mapXmlDataDdiType

            #region _mapDdiType2DotNetType
            // Value types get Nullable<T> for the nullable variant and T otherwise, e.g.
            // TYP_INTEGER gives int? or int; string serves both variants.
            _mapDdiType2DotNetType = new Dictionary<DDI_DataTypes, DotNetType>
            {
                {DDI_DataTypes.TYP_UNKNOWN, new DotNetType{Nullable=typeof(string), NotNullable=typeof(string) }},
                {DDI_DataTypes.TYP_CHAR, new DotNetType{Nullable=typeof(string), NotNullable=typeof(string) }},
                {DDI_DataTypes.TYP_VARCHAR, new DotNetType{Nullable=typeof(string), NotNullable=typeof(string) }},
               
                {DDI_DataTypes.TYP_SMALLINT, new DotNetType{Nullable=typeof(int?), NotNullable=typeof(int)}},
                {DDI_DataTypes.TYP_INTEGER, new DotNetType{Nullable=typeof(int?), NotNullable=typeof(int)}},
                
                {DDI_DataTypes.TYP_FLOAT, new DotNetType{Nullable=typeof(double?), NotNullable=typeof(double)}},
                {DDI_DataTypes.TYP_PACK, new DotNetType {Nullable=typeof(decimal?), NotNullable=typeof(decimal)}},
                
                {DDI_DataTypes.TYP_DATE, new DotNetType {Nullable=typeof(DateTime?), NotNullable=typeof(DateTime)}},
                {DDI_DataTypes.TYP_TIME, new DotNetType{Nullable=typeof(DateTime?), NotNullable=typeof(DateTime)}},
                {DDI_DataTypes.TYP_TIMESTAMP, new DotNetType{Nullable=typeof(DateTime?), NotNullable=typeof(DateTime)}},

                // TYP_LONG not supported, choose TYP_VARCHAR
                {DDI_DataTypes.TYP_NUMERIC, new DotNetType {Nullable=typeof(decimal?), NotNullable=typeof(decimal)}},
            };
            #endregion _mapDdiType2DotNetType


            // Also case-insensitive; 'smallint' shares Int32 with 'integer', and 'pack' and
            // 'numeric' share Double with 'float'.
            _mapXmlDataType2EdmType = new Dictionary<string, EdmType>(StringComparer.InvariantCultureIgnoreCase)
            {
                {"unknown", new EdmType {Nullable=EdmCoreModel.Instance.GetString(true), NotNullable=EdmCoreModel.Instance.GetString(false)}},
                {"char", new EdmType {Nullable=EdmCoreModel.Instance.GetString(true), NotNullable=EdmCoreModel.Instance.GetString(false)}},
                {"varchar", new EdmType {Nullable=EdmCoreModel.Instance.GetString(true), NotNullable=EdmCoreModel.Instance.GetString(false)}},
                
                {"smallint", new EdmType {Nullable=EdmCoreModel.Instance.GetInt32(true), NotNullable=EdmCoreModel.Instance.GetInt32(false)}},
                {"integer", new EdmType {Nullable=EdmCoreModel.Instance.GetInt32(true), NotNullable=EdmCoreModel.Instance.GetInt32(false)}},

                {"float", new EdmType {Nullable=EdmCoreModel.Instance.GetDouble(true), NotNullable=EdmCoreModel.Instance.GetDouble(false)}},
                {"pack", new EdmType {Nullable=EdmCoreModel.Instance.GetDouble(true), NotNullable=EdmCoreModel.Instance.GetDouble(false)}},
                
                {"date", new EdmType {Nullable=EdmCoreModel.Instance.GetDateTime(true), NotNullable=EdmCoreModel.Instance.GetDateTime(false)}},
                {"time", new EdmType {Nullable=EdmCoreModel.Instance.GetString(true), NotNullable=EdmCoreModel.Instance.GetString(false)}}, //NO TimeOfDay Yet.
                {"timestamp", new EdmType {Nullable=EdmCoreModel.Instance.GetDateTime(true), NotNullable=EdmCoreModel.Instance.GetDateTime(false)}},

                {"long", new EdmType {Nullable=EdmCoreModel.Instance.GetString(true), NotNullable=EdmCoreModel.Instance.GetString(false)}},
                // "long" not supported, choose string
                {"numeric", new EdmType {Nullable=EdmCoreModel.Instance.GetDouble(true), NotNullable=EdmCoreModel.Instance.GetDouble(false)}},
            };
            // Derived rather than listed: each name is converted with ToDdiType, so
            // _mapXmlDataDdiType must already be built above. 'varchar' and 'long' both land on
            // TYP_VARCHAR and both carry string types, so that entry is a string type either way.
            _mapDdiDataType2EdmType = new Dictionary<DDI_DataTypes, EdmType>();

            foreach (var kvp in _mapXmlDataType2EdmType)
            {
                DDI_DataTypes ddiType = ToDdiType(kvp.Key);
                _mapDdiDataType2EdmType[ddiType] = kvp.Value;
            }
        }


        /// <summary>
        /// Trims the name and looks it up ignoring case, e.g. ' Integer ' with nullable false gives
        /// non-nullable Int32. An unlisted name gives string, and a null name throws on Trim.
        /// </summary>
        public static IEdmTypeReference ToIEdmTypeReference(string typeName, bool nullable = true)
        {
            typeName = typeName.Trim();

            EdmType edmType;
            if (!_mapXmlDataType2EdmType.TryGetValue(typeName, out edmType))
            {
                edmType = _defaultEdmType;
            }

            if (nullable)
            {
                return edmType.Nullable;
            }
            return edmType.NotNullable;
        }

        /// <summary>
        /// Uses the derived table, so a DDI value is found only if some name maps to it; e.g.
        /// TYP_SMALLINT gives Int32 and TYP_PACK gives Double.
        /// </summary>
        public static IEdmTypeReference ToIEdmTypeReference(DDI_DataTypes ddiType, bool nullable = true)
        {
            EdmType edmType;
            if (!_mapDdiDataType2EdmType.TryGetValue(ddiType, out edmType))
            {
                edmType = _defaultEdmType;
            }

            if (nullable)
            {
                return edmType.Nullable;
            }
            return edmType.NotNullable;
        }

        /// <summary>
        /// Trims the name and looks it up ignoring case; unlisted names give TYP_VARCHAR, e.g.
        /// 'bigint' returns TYP_VARCHAR.
        /// </summary>
        public static DDI_DataTypes ToDdiType(string typeName, bool nullable = true)
        {
            typeName = typeName.Trim();
            DDI_DataTypes ddiType;
            if (!_mapXmlDataDdiType.TryGetValue(typeName, out ddiType))
            {
                ddiType = DDI_DataTypes.TYP_VARCHAR;
            }
            return ddiType;
        }


        /// <summary>
        /// Looks the DDI value up directly, with string as the fallback; e.g. TYP_DATE with
        /// nullable true gives DateTime?.
        /// </summary>
        public static Type ToDotNetType(DDI_DataTypes ddiType, bool nullable = true)
        {
            DotNetType edmType;
            if (!_mapDdiType2DotNetType.TryGetValue(ddiType, out edmType))
            {
                edmType = _defaultDotNetType;
            }

            if (nullable)
            {
                return edmType.Nullable;
            }
            return edmType.NotNullable;
        }
    }
}
