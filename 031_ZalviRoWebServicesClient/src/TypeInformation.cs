using System;
using System.Runtime.InteropServices;

// ReSharper disable once CheckNamespace
namespace ZalviRo.Web.Services.Client
{
    /// <summary>
    /// An instance type.
    /// </summary>
    [ComVisible(true)]
    [Guid("B9064261-B979-475c-AEE7-A9FCC96B1985")]
    // ReSharper disable once InconsistentNaming
    public class TypeInformation : ICloneable
    {
        /// <summary>
        /// Creates a new instance of the <see cref="TypeInformation"/> with no type.
        /// </summary>
        public TypeInformation()
        {
            // The parameterless instance describes no type: empty names, all flags false, no known
            // values and no element information.
            Name = "";
            FullName = "";
            IsArray = false;
            IsEnum = false;
            IsWritable = false;
            KnownValues = null;
            ElementInformation = null;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="TypeInformation"/> with the specified <see cref="Type"/>.
        /// </summary>
        /// <param name="valueType"></param>
        public TypeInformation(Type valueType)
        {
            // A null type yields the same empty description as the parameterless constructor.
            if (null == valueType)
            {
                Name = "";
                FullName = "";
                IsArray = false;
                IsEnum = false;
                KnownValues = null;
                ElementInformation = null;

            }
            else
            {
                Name = valueType.Name;
                FullName = valueType.FullName;
                IsArray = valueType.IsArray;
                IsEnum = valueType.IsEnum;
                // The null check here can never be true, because the null case is handled in the
                // other branch.
                IsWritable = null == valueType ? false : dordelix.Misc.Helper.IsTypeWritable(valueType);

                // Only enums and bool get known values; for bool they are the two Boolean.ToString
                // results, for every other type KnownValues keeps its default of null.
                if (valueType.IsEnum)
                {
                    KnownValues = Enum.GetNames(valueType);
                }
                else if (valueType == typeof(bool))
                {
                    string[] rg = new string[2] { false.ToString(), true.ToString() };
                    KnownValues = rg;
                }

                // Element information is built recursively, so a jagged array such as int[][]
                // gives two nested levels.
                if (valueType.IsArray)
                {
                    Type arrayType = valueType.GetElementType();
                    ElementInformation = new TypeInformationXO(arrayType);
                }
                else
                    ElementInformation = null;
            }

        }

        /// <summary>
        /// Copies the members of this instance deeply to the target.
        /// </summary>
        /// <param name="target"></param>
        protected void copyMembersTo(TypeInformation target)
        {
            // Deep copy: KnownValues is cloned as a new array and ElementInformation through its
            // own Clone, so the copy and the source share no mutable member.
            target.Name = Name;
            target.FullName = FullName;

            target.IsArray = IsArray;
            target.IsEnum = IsEnum;
            target.IsWritable = IsWritable;

            if (null != KnownValues)
            {
                target.KnownValues = ((string[])KnownValues.Clone());
            }
            else
            {
                target.KnownValues = null;
            }
            if (null != ElementInformation)
            {
                ICloneable ti = ElementInformation;
                target.ElementInformation = (TypeInformationXO)ti.Clone();
            }
            else
            {
                target.ElementInformation = null;
            }
        }

        object ICloneable.Clone()
        {
            // Cloning through a base instance always yields a plain TypeInformation, even when
            // this is called on a derived object that does not override ICloneable.Clone.
            TypeInformation clone = new TypeInformation();
            copyMembersTo(clone);
            return clone;
        }

        /// <summary>
        /// Creates a deep copy of this instance.
        /// </summary>
        /// <returns></returns>
        public object Clone() => ((ICloneable)this).Clone();

        /// <summary>
        /// Name of the type.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Fullname of the type.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Indicates if the type is an array.
        /// </summary>
        public bool IsArray { get; set; }
        /// <summary>
        /// Indicates if the type is an enum.
        /// </summary>
        public bool IsEnum { get; set; }
        /// <summary>
        /// Indicated if the type can be written.
        /// </summary>
        /// <remarks>
        /// Means: a target type for a pass-by-reference is available
        /// (because the target type is not a private, protected or internal type).
        /// </remarks>
        public bool IsWritable { get; set; }
        /// <summary>
        /// If the type is an enum: Every possible value for it.
        /// </summary>
        public string[] KnownValues { get; set; }
        /// <summary>
        /// If the type is an array: The element's type.
        /// </summary>
        public TypeInformationXO ElementInformation { get; set; }
    }

    /// <summary>
    /// An instance type. An instance of this class can be passed to VBA
    /// without the need of a proxy class.
    /// </summary>
    [ComVisible(true)]
    [Guid("66048D52-B453-4d85-83AF-DE708C0EC1B2")]
    // ReSharper disable once InconsistentNaming
    public class TypeInformationXO : TypeInformation, ITypeInformation, ICloneable
    {
        /// <summary>
        /// Creates a new instance of the <see cref="TypeInformationXO"/> with no type.
        /// </summary>
        public TypeInformationXO() : base()
        { }

        /// <summary>
        /// Creates a new instance of the <see cref="TypeInformationXO"/> with the specified <see cref="Type"/>.
        /// </summary>
        /// <param name="valueType"></param>
        public TypeInformationXO(Type valueType) : base(valueType)
        { }

        // The interface members are implemented explicitly, so they do not
        // conflict with the base class' members of the same name.

        string ITypeInformation.Name => Name;

        string ITypeInformation.FullName => FullName;

        bool ITypeInformation.IsArray => IsArray;

        bool ITypeInformation.IsEnum => IsEnum;

        bool ITypeInformation.IsWritable => IsWritable;

        string[] ITypeInformation.KnownValues => KnownValues;

        TypeInformationXO ITypeInformation.ElementInformation => ElementInformation;

        object ICloneable.Clone()
        {
            // Overridden so that a clone of a TypeInformationXO is again a TypeInformationXO and
            // can be stored in ElementInformation.
            TypeInformationXO clone = new TypeInformationXO();
            copyMembersTo(clone);
            return clone;
        }
    }
}
