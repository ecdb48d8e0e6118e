/*
 * Describes one column of an entity: its name in plain and encoded form, its DDI data type,
 * length, scale and nullability, and the EDM type reference derived from them. Name and
 * EncodedName are kept in step through this class's encode and decode wrappers around
 * PowerQueryODataIdentifier. Comparison with another field can loosen type matching to families of
 * text, numeric and date types, and can skip the length, scale, nullability and key checks.
 */
using DDIXLib;

using ZalviRo.Linq.Dynamic;
using ZalviRo.MS.OData.Metadata.InfraStructure;

using Microsoft.Data.Edm;
using Microsoft.Data.Edm.Library;

using System;

using System.Xml.Serialization;



namespace ZalviRo.MS.OData.Metadata
{
    public class FieldInfo : IFieldInfo, IEquatable<IFieldInfo>, ICloneable
    {
        #region Fields
        DDI_DataTypes _type;
        IEdmTypeReference _edmType;
        string _name;
        string _encodedName;
        #endregion

        #region Public Properties
        [XmlIgnore]
        public string EncodedName
        {
            get { return _encodedName; }
            // Only code in this class can assign an encoded name, and doing so rewrites the plain
            // name by decoding it.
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
                // Setting the name re-encodes it, e.g. "Unit Price" becomes "Unit_x0020_Price".
                _name = value;
                _encodedName = EncodeName(value);
            }
        }

        /// <summary>
        /// Type declared by DDI 
        /// </summary>
        public DDI_DataTypes DdiType
        {
            get { return _type; }
            // Every assigned type passes through CheckDecimalAndSmallInt, so the stored value may
            // differ from the one given.
            set { _type = XmlDataTypes.CheckDecimalAndSmallInt(value); }
        }
        public int Length { get; set; }
        public int Scale { get; set; }        
        public bool Nullable { get; set; }

        public virtual bool IsKey()
        {
            return false;
        }
        
        public IEdmTypeReference Type
        {
            get 
            {
                // The EDM type is built on first read and cached; later changes to DdiType or
                // Nullable do not rebuild it.
                if (_edmType == null)
                    _edmType = XmlDataTypes.ToIEdmTypeReference(DdiType, Nullable);
                return _edmType; 
            }
        }
        #endregion

        #region Constructors
        public FieldInfo()
        {
        }
        #endregion

        #region Public Methods
        
        public override string ToString()
        {
            return this.Name + ", " + this.Type;
        }

        static bool CompareType(DDI_DataTypes x, DDI_DataTypes y)
        {
            return XmlDataTypes.CheckDecimalAndSmallInt(x) == XmlDataTypes.CheckDecimalAndSmallInt(y);
        }
        public bool Equals(IFieldInfo other, bool ignoreNullable, bool ignoreKey, bool ignoreLengthAndScale = true, bool lazyTypeMatch = true)
        {
            // Names compare by exact, case-sensitive string equality; each later check is ANDed
            // into ret.
            bool ret = this.Name == other.Name;

            // With lazy matching, the family is chosen by this field's type: this TYP_VARCHAR
            // against other TYP_LONG matches, but this TYP_INTEGER against other TYP_DATE does
            // not.
            if (lazyTypeMatch)
            {
                switch (this.DdiType) // depends on this -- which should be the one stored in a constraint file
                {
                    case DDI_DataTypes.TYP_CHAR:
                    case DDI_DataTypes.TYP_VARCHAR:
                    case DDI_DataTypes.TYP_LONG:
                        ret &= (other.DdiType == DDI_DataTypes.TYP_CHAR ||
                              other.DdiType == DDI_DataTypes.TYP_VARCHAR ||
                               other.DdiType == DDI_DataTypes.TYP_LONG);
                        break;
                    case DDI_DataTypes.TYP_SMALLINT:
                    case DDI_DataTypes.TYP_INTEGER:
                    case DDI_DataTypes.TYP_FLOAT:
                    case DDI_DataTypes.TYP_PACK:
                    case DDI_DataTypes.TYP_NUMERIC:
                        ret &= (other.DdiType == DDI_DataTypes.TYP_INTEGER ||
                            other.DdiType == DDI_DataTypes.TYP_SMALLINT ||
                            other.DdiType == DDI_DataTypes.TYP_PACK ||
                            other.DdiType == DDI_DataTypes.TYP_NUMERIC ||
                            other.DdiType == DDI_DataTypes.TYP_FLOAT);
                        break;
                    case DDI_DataTypes.TYP_DATE:
                    case DDI_DataTypes.TYP_TIMESTAMP:
                        ret &= (other.DdiType == DDI_DataTypes.TYP_DATE ||
                            other.DdiType == DDI_DataTypes.TYP_TIMESTAMP);
                        break;
                    default:
                        ret &= this.DdiType == other.DdiType;
                        break;
                }
            }
            else
                ret &= this.DdiType == other.DdiType;

            if (!ignoreLengthAndScale)
                ret &= (this.Length == other.Length && this.Scale == other.Scale);
            if (!ignoreNullable)
                ret &= this.Nullable == other.Nullable;
            if (!ignoreKey)
                ret &= this.IsKey() == other.IsKey();
            return ret;
        }

        public bool Equals(IFieldInfo other)
        {
            // The IEquatable form is strict: exact type, length, scale, nullability and key role
            // must all match.
            return Equals(other, false, false, false, false);
        }
        #endregion

        public virtual object Clone()
        {
            // Copies values through the public setters, so the clone re-encodes its name and
            // builds its own EDM type lazily instead of sharing the cached one.
            return new FieldInfo() { Name = this.Name, DdiType = this.DdiType, Length = this.Length, Scale = this.Scale, Nullable = this.Nullable };
        }

        // Encoding related

        /// <summary>
        /// ENcode a name.
        /// </summary>
        /// <param name="s">A name.</param>
        /// <returns>An ecoded name using PowerQuery OData styles.</returns>
        public static string EncodeName(string s)
        {
            // Passes false because s is a plain name to be encoded.
            return new PowerQueryODataIdentifier(s, false).ToEncodedIdentifier();
        }

        /// <summary>
        /// Decode a name.
        /// </summary>
        /// <param name="s">A name.</param>
        /// <returns>A decoded name.</returns>
        public static string DecodeName(string s)
        {
            // Uses the constructor's default, treating s as already encoded.
            return new PowerQueryODataIdentifier(s).ToOriginalIdentifier();
        }
    }
}
