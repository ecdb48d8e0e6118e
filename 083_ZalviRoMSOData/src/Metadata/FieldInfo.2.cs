/*
 * Holds one column's description: name, DDI data type, length, scale, nullability and a cached EDM
 * type reference. Setting Name also stores its encoded identifier, and the EDM type is derived
 * from DdiType and Nullable on first read. Equality can loosen type matching across text, numeric
 * and date families and can ignore length, scale, nullability and key status.
 */
using DDIXLib;
using Microsoft.Data.Edm;
using System;
using System.Xml.Serialization;

namespace ZalviRo.MS.OData.Metadata
{
	public class FieldInfo : IFieldInfo, IEquatable<IFieldInfo>, ICloneable
	{
		/// <summary>
		/// Kept in step with _name: each setter computes the other form, so both are updated
		/// together.
		/// </summary>
		private string _encodedName;

		[XmlIgnore]
		public string EncodedName
		{
			get { return _encodedName; }
			private set
			{
				_encodedName = value;
				_name = DecodeName(value);
			}
		}
		public string Name
		{
			get { return _name; }
			set
			{
				_name = value;
				_encodedName = EncodeName(value);
			}
		}

		DDI_DataTypes _type;
		public DDI_DataTypes DdiType
		{
			get { return _type; }
			set
			{
				// The stored value is whatever XmlDataTypes.CheckDecimalAndSmallInt returns for
				// the assigned one, and CompareType applies the same normalization to both sides.
				_type = XmlDataTypes.CheckDecimalAndSmallInt(value);
			}
		}
		public int Length { get; set; }
		public int Scale { get; set; }
		public bool Nullable { get; set; }

		public virtual bool IsKey() { return false; }

		private IEdmTypeReference _edmType;
		public IEdmTypeReference Type
		{
			get
			{
				// Computed once on first read and cached; setting DdiType or Nullable afterwards
				// does not change the returned reference.
				if (_edmType == null) _edmType = XmlDataTypes.ToIEdmTypeReference(this.DdiType, this.Nullable);
				return _edmType;
			}
		}

		public FieldInfo()
		{
		}

		public override string ToString()
		{
			return Name + ", " + Type;
		}

		private static bool CompareType(DDI_DataTypes x, DDI_DataTypes y)
		{
			return XmlDataTypes.CheckDecimalAndSmallInt(x) == XmlDataTypes.CheckDecimalAndSmallInt(y);
		}

		private string _name;

		// We allow null checks to mismatch to allow for legacy files where the column was indicated to be nullable.
		public bool Equals(IFieldInfo other, bool ignoreNullable, bool ignoreKey, bool ignoreLengthAndScale = true, bool lazyTypeMatch = true)
		{
			var equals = Name == other.Name;
			// Example: TYP_CHAR against TYP_LONG matches, as does TYP_FLOAT against TYP_PACK,
			// while TYP_DATE against TYP_CHAR fails; types outside the three families must match
			// exactly.
			if (lazyTypeMatch)
			{
				// Note: None of the following cases are formally allowed by OData.
				// We are being lazy here, since we know the cross communication layer doesn't handle them well, 
				// so for now we simply assume a match.
				switch (this.DdiType)
				{
					case DDI_DataTypes.TYP_CHAR:
					case DDI_DataTypes.TYP_VARCHAR:
					case DDI_DataTypes.TYP_LONG:
						equals &= other.DdiType == DDI_DataTypes.TYP_CHAR || other.DdiType == DDI_DataTypes.TYP_VARCHAR || other.DdiType == DDI_DataTypes.TYP_LONG;
						break;
					case DDI_DataTypes.TYP_SMALLINT:
					case DDI_DataTypes.TYP_INTEGER:
					case DDI_DataTypes.TYP_FLOAT:
					case DDI_DataTypes.TYP_PACK:
					case DDI_DataTypes.TYP_NUMERIC:
						equals &= other.DdiType == DDI_DataTypes.TYP_INTEGER || other.DdiType == DDI_DataTypes.TYP_SMALLINT || other.DdiType == DDI_DataTypes.TYP_PACK || other.DdiType == DDI_DataTypes.TYP_NUMERIC || other.DdiType == DDI_DataTypes.TYP_FLOAT;
						break;
					case DDI_DataTypes.TYP_DATE:
					case DDI_DataTypes.TYP_TIMESTAMP:
						equals &= other.DdiType == DDI_DataTypes.TYP_DATE || other.DdiType == DDI_DataTypes.TYP_TIMESTAMP;
						break;
					default:
						equals &= DdiType == other.DdiType;
						break;
				}
			}
			else equals &= DdiType == other.DdiType;
			if (!ignoreLengthAndScale) equals &= Length == other.Length && Scale == other.Scale;
			if (!ignoreNullable) equals &= Nullable == other.Nullable;
			// Compares IsKey on both sides, so a KeyFieldInfo never equals a plain FieldInfo
			// unless ignoreKey is set.
			if (!ignoreKey) equals &= IsKey() == other.IsKey();
			return equals;
		}

		public bool Equals(IFieldInfo other)
		{
			// Strict form: exact types, and length, scale, nullability and key status must all
			// match.
			return Equals(other, false, false, false, false);
		}

		public virtual object Clone()
		{
			// Copies through the Name setter so the encoded name is recomputed; the cached EDM
			// type is not copied and is rebuilt on first read.
			return new FieldInfo() { Name = Name, DdiType = DdiType, Length = Length, Scale = Scale, Nullable = Nullable };
		}

		public static string EncodeName(string s)
		{
			var encodedName = new PowerQueryODataIdentifier(s, false).ToEncodedIdentifier();
			return encodedName;
		}

		public static string DecodeName(string s)
		{
			var decodedName = new PowerQueryODataIdentifier(s, true).ToOriginalIdentifier();
			return decodedName;
		}
	}
}
