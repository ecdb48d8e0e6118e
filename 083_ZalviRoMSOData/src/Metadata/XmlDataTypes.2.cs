/*
 * Translates column type names and DDI_DataTypes values into EDM type references and CLR types,
 * each in a nullable and a non-nullable variant. The static constructor fills four lookup tables
 * once. The name-keyed tables ignore case, and the methods trim names first, so " Integer " and
 * "integer" hit the same entry. The DDI-to-EDM table is derived from the name-to-EDM table by
 * turning every name into its DDI value. No lookup throws for an unknown key: EDM and CLR lookups
 * fall back to string, and DDI lookups fall back to TYP_VARCHAR.
 */
using System;
using System.Collections.Generic;

using Microsoft.Data.Edm;
using Microsoft.Data.Edm.Library;

using DDIXLib;

namespace ZalviRo.MS.OData.Metadata
{
	public static class XmlDataTypes
	{
		/// <summary>
		/// Both switches return false, so CheckDecimalAndSmallInt maps smallint to integer and pack
		/// or numeric to float.
		/// </summary>
		static public bool IsDecimalTypeEnabled()
		{
			return false;
		}

		static public bool IsSmallintTypeEnabled()
		{
			return false;
		}

		/// <summary>
		/// Example: TYP_SMALLINT comes back as TYP_INTEGER, and TYP_PACK and TYP_NUMERIC come back
		/// as TYP_FLOAT. Any other value, TYP_INTEGER included, is returned unchanged.
		/// </summary>
		static public DDI_DataTypes CheckDecimalAndSmallInt(DDI_DataTypes ddiType)
		{
			if (ddiType == DDI_DataTypes.TYP_SMALLINT)
			{
				if (!IsSmallintTypeEnabled())
				{
					return DDI_DataTypes.TYP_INTEGER;
				}
			}
			else if (ddiType == DDI_DataTypes.TYP_PACK || ddiType == DDI_DataTypes.TYP_NUMERIC)
			{
				if (!IsDecimalTypeEnabled())
				{
					return DDI_DataTypes.TYP_FLOAT;
				}
			}

			return ddiType;
		}

		/// <summary>
		/// Pairs the nullable and non-nullable reference for one type, so each lookup just picks a
		/// side by the nullable flag.
		/// </summary>
		private class EdmType
		{
			public IEdmTypeReference Nullable { get; set; }
			public IEdmTypeReference NotNullable { get; set; }
		}

		/// <summary>
		/// Fallback for names and DDI values that have no entry: String, in both variants.
		/// </summary>
		private static EdmType _defaultEdmType = new EdmType()
		{
			Nullable = EdmCoreModel.Instance.GetString(true),
			NotNullable = EdmCoreModel.Instance.GetString(false)
		};

		private class DotNetType
		{
			public Type Nullable { get; set; }
			public Type NotNullable { get; set; }
		}

		private static DotNetType _defaultDotNetType = new DotNetType()
		{
			Nullable = typeof(string),
			NotNullable = typeof(string),
		};

		private static Dictionary<string, EdmType> _mapXmlDataType2EdmType;
		private static Dictionary<DDI_DataTypes, EdmType> _mapDdiDataType2EdmType;
		private static Dictionary<string, DDI_DataTypes> _mapXmlDataDdiType;
		private static Dictionary<DDI_DataTypes, DotNetType> _mapDdiType2DotNetType;

		static XmlDataTypes()
		{
			// Keys compare case-insensitively. "long" shares TYP_VARCHAR with "varchar", so once
			// converted, a DDI value cannot tell the two apart.
			_mapXmlDataDdiType = new Dictionary<string, DDI_DataTypes>(StringComparer.InvariantCultureIgnoreCase)
			{
				{ "unknown", DDI_DataTypes.TYP_UNKNOWN },

				{ "char", DDI_DataTypes.TYP_CHAR },
				{ "varchar", DDI_DataTypes.TYP_VARCHAR },

				{ "smallint", DDI_DataTypes.TYP_SMALLINT },
				{ "integer", DDI_DataTypes.TYP_INTEGER },
				{ "float", DDI_DataTypes.TYP_FLOAT },
				{ "pack", DDI_DataTypes.TYP_PACK },

				{ "date", DDI_DataTypes.TYP_DATE },
				{ "time", DDI_DataTypes.TYP_TIME },
				{ "timestamp", DDI_DataTypes.TYP_TIMESTAMP },

				{ "long", DDI_DataTypes.TYP_VARCHAR },
				{ "numeric", DDI_DataTypes.TYP_NUMERIC },
			};

			// Value types get Nullable<T> on the nullable side, while string stays string on both
			// sides. TYP_DATE, TYP_TIME and TYP_TIMESTAMP all give DateTime.
			_mapDdiType2DotNetType = new Dictionary<DDI_DataTypes, DotNetType>()
			{
				{ 
					DDI_DataTypes.TYP_UNKNOWN, new DotNetType()
					{
						Nullable = typeof(string),
						NotNullable = typeof(string), 
					}
				},

				{ 
					DDI_DataTypes.TYP_CHAR, new DotNetType()
					{
						Nullable = typeof(string),
						NotNullable = typeof(string), 
					}
				},

				{ 
					DDI_DataTypes.TYP_VARCHAR, new DotNetType()
					{
						Nullable = typeof(string),
						NotNullable = typeof(string), 
					}
				},

				{ 
					DDI_DataTypes.TYP_SMALLINT, new DotNetType()
					{
						Nullable = typeof(Nullable<int>),
						NotNullable = typeof(int), 
					}
				},

				{ 
					DDI_DataTypes.TYP_INTEGER, new DotNetType()
					{
						Nullable = typeof(Nullable<int>),
						NotNullable = typeof(int), 
					}
				},

				{ 
					DDI_DataTypes.TYP_FLOAT, new DotNetType()
					{
						Nullable = typeof(Nullable<double>),
						NotNullable = typeof(double), 
					}
				},

				{ 
					DDI_DataTypes.TYP_PACK, new DotNetType()
					{
						Nullable = typeof(Nullable<decimal>),
						NotNullable = typeof(decimal), 
					}
				},

				{ 
					DDI_DataTypes.TYP_DATE, new DotNetType()
					{
						Nullable = typeof(Nullable<DateTime>),
						NotNullable = typeof(DateTime), 
					}
				},

				{ 
					DDI_DataTypes.TYP_TIME, new DotNetType()
					{
						Nullable = typeof(Nullable<DateTime>),
						NotNullable = typeof(DateTime), 
					}
				},

				{ 
					DDI_DataTypes.TYP_TIMESTAMP, new DotNetType()
					{
						Nullable = typeof(Nullable<DateTime>),
						NotNullable = typeof(DateTime), 
					}
				},

				{ 
					DDI_DataTypes.TYP_NUMERIC, new DotNetType()
					{
						Nullable = typeof(Nullable<decimal>),
						NotNullable = typeof(decimal), 
					}
				},
			};

			// EDM view by type name, with both variants taken from EdmCoreModel.Instance;
			// "smallint" and "integer" both give Int32.
			_mapXmlDataType2EdmType = new Dictionary<string, EdmType>(StringComparer.InvariantCultureIgnoreCase)
			{
				{ 
					"unknown", new EdmType()
					{
						Nullable = EdmCoreModel.Instance.GetString(true),
						NotNullable = EdmCoreModel.Instance.GetString(false)
					}
				},

				{ 
					"char", new EdmType()
					{
						Nullable = EdmCoreModel.Instance.GetString(true),
						NotNullable = EdmCoreModel.Instance.GetString(false)
					}
				},

				{ 
					"varchar", new EdmType()
					{
						Nullable = EdmCoreModel.Instance.GetString(true),
						NotNullable = EdmCoreModel.Instance.GetString(false)
					}
				},

				{ 
					"smallint", new EdmType()
					{
						Nullable = EdmCoreModel.Instance.GetInt32(true),
						NotNullable = EdmCoreModel.Instance.GetInt32(false)
					}
				},

				{ 
					"integer", new EdmType()
					{
						Nullable = EdmCoreModel.Instance.GetInt32(true),
						NotNullable = EdmCoreModel.Instance.GetInt32(false)
					}
				},

				{ 
					"float", new EdmType()
					{
						Nullable = EdmCoreModel.Instance.GetDouble(true),
						NotNullable = EdmCoreModel.Instance.GetDouble(false)
					}
				},

				{ 
					"pack", new EdmType()
					{
						Nullable = EdmCoreModel.Instance.GetDouble(true),
						NotNullable = EdmCoreModel.Instance.GetDouble(false)
					}
				},

				{ 
					"date", new EdmType()
					{
						Nullable = EdmCoreModel.Instance.GetDateTime(true),
						NotNullable = EdmCoreModel.Instance.GetDateTime(false)
					}
				},

				{ 
					"time", new EdmType()
					{
						Nullable = EdmCoreModel.Instance.GetString(true),
						NotNullable = EdmCoreModel.Instance.GetString(false)
					}
				},

				{ 
					"timestamp", new EdmType()
					{
						Nullable = EdmCoreModel.Instance.GetDateTime(true),
						NotNullable = EdmCoreModel.Instance.GetDateTime(false)
					}
				},

				{ 
					"long", new EdmType()
					{
						Nullable = EdmCoreModel.Instance.GetString(true),
						NotNullable = EdmCoreModel.Instance.GetString(false)
					}
				},

				{ 
					"numeric", new EdmType()
					{
						Nullable = EdmCoreModel.Instance.GetDouble(true),
						NotNullable = EdmCoreModel.Instance.GetDouble(false)
					}
				},
			};

			// Each name is turned into its DDI value, and its EDM entry is stored under that
			// value. "varchar" and "long" both land on TYP_VARCHAR and both carry String
			// references, so the result is the same whichever is written last.
			_mapDdiDataType2EdmType = new Dictionary<DDI_DataTypes, EdmType>();

			DDI_DataTypes ddiType;

			foreach (KeyValuePair<string, EdmType> kv in _mapXmlDataType2EdmType)
			{
				ddiType = ToDdiType(kv.Key);
				_mapDdiDataType2EdmType[ddiType] = kv.Value;
			}
		}

		/// <summary>
		/// Trim is called first, so typeName must not be null. Example: " Float " with nullable
		/// false gives the non-nullable Double reference, while "blob" falls back to String.
		/// </summary>
		public static IEdmTypeReference ToIEdmTypeReference(string typeName, bool nullable = true)
		{
			typeName = typeName.Trim(); 

			EdmType entry;

			if (!_mapXmlDataType2EdmType.TryGetValue(typeName, out entry))
			{
				entry = _defaultEdmType;
			}

			return nullable ? entry.Nullable: entry.NotNullable;
		}

		/// <summary>
		/// Example: TYP_PACK gives Double through the "pack" entry, and a DDI value that no name
		/// leads to returns String.
		/// </summary>
		public static IEdmTypeReference ToIEdmTypeReference(DDI_DataTypes ddiType, bool nullable = true)
		{
			EdmType entry;

			if (!_mapDdiDataType2EdmType.TryGetValue(ddiType, out entry))
			{
				entry = _defaultEdmType;
			}

			return nullable ? entry.Nullable: entry.NotNullable;
		}

		/// <summary>
		/// An unknown name such as "blob" becomes TYP_VARCHAR, not TYP_UNKNOWN; only the literal
		/// "unknown" gives TYP_UNKNOWN.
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
		/// Example: TYP_INTEGER gives Nullable&lt;int&gt; when nullable is true and int when it is
		/// false; an unmapped value gives string either way.
		/// </summary>
		public static Type ToDotNetType(DDI_DataTypes ddiType, bool nullable = true)
		{
			DotNetType entry;

			if (!_mapDdiType2DotNetType.TryGetValue(ddiType, out entry))
			{
				entry = _defaultDotNetType;
			}

			return nullable ? entry.Nullable : entry.NotNullable;
		}
	}
}
