/*
 * Describes one field: its name, CLR type, length, scale, nullability and key flag, plus derived
 * checks for numeric and date types. New instances start out nullable, and Length is capped at
 * 4000. Clone copies the stored members into a new instance of the requested subtype. The derived
 * checks then follow from the copied Type, while the virtual IsDate, IsTime and NativeTypeName
 * come from the subtype.
 */
using System;
using System.Linq;

namespace ZalviRo.TabularData.Metadata
{
    public class FieldInfo : IFieldInfo
    {
        public IEntity Entity { get; set; }

        public FieldInfo()
        {
            this.Nullable = true;
        }

        public FieldInfo(IEntity entity)
            : this()
        {
            this.Entity = entity;
        }


        public string Name { get; set; }
        public string Comment { get; set; }
        public Type Type { get; set; }

        private const int MaxLength = 4000;
        private int _length;
        public int Length
        {
            get
            {
                return _length;
            }
            set
            {
                // Only an upper bound is applied: 10000 becomes 4000, while -1 stays -1.
                _length = Math.Min(MaxLength, value);
            }
        }
        public int Scale { get; set; }
        public bool Nullable { get; set; }
        public bool IsKey { get; set; }
        public bool IsNumeric
        {
            get
            {
                // A field with no Type counts as non-numeric.
                if (null == Type)
                    return false;
                else
                    return IsNumericType(Type);
            }
        }
        public bool IsDateTime
        {
            get
            {
                // True only for exactly DateTime; nullable DateTime and DateTimeOffset give false.
                if (typeof(DateTime) == Type)
                    return true;
                else
                    return false;
            }
        }
        public virtual bool IsDate { get { return false; } }
        public virtual bool IsTime { get { return false; } }
        public string TypeName
        {
            get
            {
                if (null == Type)
                    return null;
                else
                    return Type.FullName;
            }
        }
        public virtual string NativeTypeName
        {
            get
            {
                return TypeName;
            }
        }


        public override string ToString()
        {
            // Requires Type to be set. For example, it renders "Qty/System.Int32(0,0)".
            return this.Name + "/" + this.Type.ToString() + "(" + this.Length.ToString() + "," + this.Scale.ToString() + ")";
        }


        public static T[] Clone<T>(T[] fields)
            where T : FieldInfo, IFieldInfo, new()
        {
            T[] cloned = new T[fields.Length];
            for (int i = 0; i < fields.Length; i++)
            {
                // Each element is cast through object to FieldInfo and cloned as T, so the copy
                // keeps the array's element type.
                T target = ((FieldInfo)((object)fields[i])).Clone<T>();
                cloned[i] = target;
            }
            return cloned;

        }

        public T Clone<T>()
            where T : FieldInfo, new()
        {
            T target = new T();
            CopyMembersTo(target);
            return target;
        }

        /// <summary>
        /// The Entity reference is shared rather than copied, and Length passes through the cap
        /// again without change.
        /// </summary>
        private void CopyMembersTo(FieldInfo target)
        {
            target.Entity = this.Entity;
            target.Name = this.Name;
            target.Comment = this.Comment;
            target.Type = this.Type;
            target.Length = this.Length;
            target.Scale = this.Scale;
            target.Nullable = this.Nullable;
            target.IsKey = this.IsKey;

        }


        public static bool IsNumericType(Type type)
        {
            // Type.GetTypeCode gives Empty for null and Object for nullable numerics, so both
            // return false, as do Char and Boolean.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.SByte:
                case TypeCode.Single:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return true;
                default:
                    return false;
            }
        }


    }


}
