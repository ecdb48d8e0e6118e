using System;
using System.Reflection;

namespace ZalviRo.Core.Reflection
{
    /// <summary>
    /// Reads and writes fields and properties by name, including non-public ones, as the flags say.
    /// </summary>
    public static class Extensions
    {
        public static object GetFieldValue(Type type, object instance, string fieldName, BindingFlags flags)
        {
            return GetField(type, fieldName, flags).GetValue(instance);
        }

        public static void SetFieldValue(Type type, object instance, string fieldName, object value, BindingFlags flags)
        {
            GetField(type, fieldName, flags).SetValue(instance, value);
        }

        public static object GetPropertyValue(Type type, object instance, string propertyName, BindingFlags flags)
        {
            PropertyInfo pi = type.GetProperty(propertyName, flags);
            if (pi == null)
                throw new MissingMemberException(type.FullName, propertyName);
            return pi.GetValue(instance, null);
        }

        private static FieldInfo GetField(Type type, string fieldName, BindingFlags flags)
        {
            // Private fields of a base class are not returned for the derived type, so the
            // hierarchy is walked.
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo fi = t.GetField(fieldName, flags);
                if (fi != null)
                    return fi;
            }
            throw new MissingFieldException(type.FullName, fieldName);
        }

        /// <summary>
        /// True when the object's class (or, with inheritedToo, a base class below object) declares
        /// its own ToString(); strings, enums and primitive values count as overriding it.
        /// </summary>
        public static bool IsToStringOverriden(this object o, bool inheritedToo)
        {
            Type type = o.GetType();
            if (type.IsPrimitive || type.IsEnum || o is string || o is decimal)
                return true;
            Type declaring = type.GetMethod("ToString", Type.EmptyTypes).DeclaringType;
            if (declaring == typeof(object) || declaring == typeof(ValueType))
                return false;
            return inheritedToo || declaring == type;
        }
    }
}
