  /*
   * Reflection helpers that sort types into two groups. One group is scalar values accepted for
   * reading and writing: primitives, strings, enums, DateTime, Decimal, Type and the listed
   * System.Data.SqlTypes structs. The other is arrays, generic List<T> and other IEnumerable
   * collections, whose element type the helpers can find. GetElementType asks
   * UpdateIsArrayIsListIsCollection which kind a type is and then uses the matching lookup, while
   * ListToArray copies any List<T> into a typed array through its Count and Item properties.
   * Nullable<T> is stripped by GetUnderlyingType before the type checks and size lookups, so int?
   * behaves like int. A debugger-output wrapper, disposal helpers and a swap complete the class;
   * its one static dictionary is only read.
   */
  using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using System.Reflection;
using System.Collections;
using Microsoft.SqlServer.MessageBox;

namespace ZalviRo.dordelix.Misc
{
    public static class Helper
    {
        /// <summary>
        /// Used as a set: IsTypeWritable only looks up the keys, and the value 1 is not read
        /// anywhere in this class. Nullable wrappers are removed before the lookup, so SqlInt32?
        /// matches as well.
        /// </summary>
        private static Dictionary<Type, int> listSqlWritableTypes = new Dictionary<Type, int>
        {
            { typeof(System.Data.SqlTypes.SqlBinary), 1 },
            { typeof(System.Data.SqlTypes.SqlBoolean), 1 },
            { typeof(System.Data.SqlTypes.SqlByte), 1 },
            { typeof(System.Data.SqlTypes.SqlDateTime), 1 },
            { typeof(System.Data.SqlTypes.SqlDouble), 1 },
            { typeof(System.Data.SqlTypes.SqlDecimal), 1 },
            { typeof(System.Data.SqlTypes.SqlInt16), 1 },
            { typeof(System.Data.SqlTypes.SqlInt32), 1 },
            { typeof(System.Data.SqlTypes.SqlInt64), 1 },
            { typeof(System.Data.SqlTypes.SqlMoney), 1 },
            { typeof(System.Data.SqlTypes.SqlSingle), 1 },
            { typeof(System.Data.SqlTypes.SqlString), 1 }
        };

        /// <summary>
        /// P/Invoke declaration of the Unicode OutputDebugStringW export, which hands the text to
        /// an attached debugger or a system debug listener rather than to the console.
        /// </summary>
        private static class win32
        {
            [DllImport("kernel32", EntryPoint = "OutputDebugStringW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
            public extern static void OutputDebugString(string s);
        }

        public static void OutputDebugString(string s)
        {
            win32.OutputDebugString(s);
        }

        /// <summary>
        /// Linear, case-sensitive search that returns the index of the first property with that
        /// exact name. It returns -1 when there is no match or the array is empty; a null array
        /// makes Count() throw.
        /// </summary>
        public static int FindPropertyByName(PropertyInfo[] pi, string name)
        {
            for (int j = 0; j < pi.Count(); j++)
            {
                if (pi[j].Name == name)
                { return j; }
            }

            return -1;
        }

        /// <summary>
        /// Nullable&lt;T&gt; is unwrapped first, so int? counts because int is primitive.
        /// IsPrimitive covers bool, char, IntPtr and the built-in numeric types but not Decimal or
        /// DateTime, which are tested separately. Any other class, and any other struct such as
        /// Guid or TimeSpan, yields false.
        /// </summary>
        public static bool IsTypeWritable(System.Type type)
        {
            type = GetUnderlyingType(type);

            if (type == typeof(System.Type))
                return true;
            if (type == typeof(System.String))
                return true;
            if (type.IsPrimitive)
                return true;
            if (type.IsEnum)
                return true;
            if (type == typeof(System.DateTime))
                return true;
            if (type == typeof(System.Decimal))
                return true;
            if (listSqlWritableTypes.ContainsKey(type))
                return true;

            return false;
        }

        /// <summary>
        /// Reading and writing accept exactly the same set of types, so this just delegates.
        /// </summary>
        public static bool IsTypeReadable(Type type)
        {
            return IsTypeWritable(type);
        }

        /// <summary>
        /// Only a closed Nullable&lt;T&gt; is unwrapped, e.g. int? gives int; every other type,
        /// including List&lt;int?&gt;, is returned unchanged.
        /// </summary>
        public static System.Type GetUnderlyingType(System.Type type)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
                return Nullable.GetUnderlyingType(type);
            else
                return type;
        }

        /// <summary>
        /// Returns the unmanaged marshalled size in bytes, or -1. String and DateTime are mapped to
        /// -1 up front. For other types Marshal.SizeOf may throw, and the empty catch then leaves
        /// size at -1. Example: int? unwraps to int, giving 4.
        /// </summary>
        public static int GetTypeSize(System.Type objType)
        {
            Type elementType = Helper.GetUnderlyingType(objType);
            int size = -1;
            try
            {
                if (!elementType.IsGenericType && (elementType == typeof(string) || elementType == typeof(DateTime)))
                {
                    size = -1;
                }
                else
                {
                    size = Marshal.SizeOf(elementType);
                }
            }
            catch (Exception _ex)
            { }
            return size;
        }

        /// <summary>
        /// True only for List&lt;T&gt; itself; subclasses of List&lt;T&gt;, other IList&lt;T&gt;
        /// implementations and arrays give false.
        /// </summary>
        public static bool IsListType(System.Type type)
        {
            bool isList = false;
            if (type.IsGenericType)
            {
                isList = type.GetGenericTypeDefinition() == typeof(List<>);
            }

            return isList;
        }

        /// <summary>
        /// Returns the first generic argument, e.g. string for List&lt;string&gt;. A non-generic
        /// type yields an empty array, so the indexing throws IndexOutOfRangeException.
        /// </summary>
        public static System.Type GetListElementType(System.Type typeList)
        {
            Type[] types = typeList.GetGenericArguments();
            return types[0];
        }

        /// <summary>
        /// Example: List&lt;int&gt; becomes int[].
        /// </summary>
        public static System.Type MakeArrayTypeFromListType(System.Type typeList)
        {
            System.Type typeElem = GetListElementType(typeList);
            return typeElem.MakeArrayType();
        }

        /// <summary>
        /// Allocates an array of the list's element type with count default-valued slots; a
        /// negative count throws.
        /// </summary>
        public static System.Array CreateArrayFromListType(System.Type typeList, int count)
        {
            System.Type typeElem = GetListElementType(typeList);
            System.Array array = System.Array.CreateInstance(typeElem, count);

            return array;
        }

        public static System.Array CreateArrayFromListType(System.Type type)
        {
            int count = 0;
            return CreateArrayFromListType(type, count);
        }


        /// <summary>
        /// Copies through reflection instead of a cast so it works for any List&lt;T&gt; without
        /// knowing T: Count gives the length, and the Item indexer is read once per index. A null
        /// list returns null, and an object lacking Count or Item throws from the reflection calls.
        /// Example: List&lt;int&gt;{7, 9} yields int[]{7, 9}.
        /// </summary>
        public static System.Array ListToArray(object list)
        {
            if (null == list)
            { return null; }

            Type typeList = list.GetType();
            int count = (int)typeList.GetProperty("Count").GetValue(list, null);
            System.Array array = Helper.CreateArrayFromListType(typeList, count);

            PropertyInfo piItem = typeList.GetProperty("Item");
            object[] objArgs = new object[1];
            for (int j = 0; j < count; j++)
            {
                objArgs[0] = j;
                object objItem = piItem.GetValue(list, objArgs);
                array.SetValue(objItem, j);
            }

            return array;
        }

        /// <summary>
        /// Guesses the element type from public indexers in three passes of falling preference. The
        /// first pass takes an indexer named Item with one parameter, the second any one-parameter
        /// indexer, and the third any indexer with more parameters. Ordinary properties have zero
        /// index parameters and never match. For Dictionary&lt;string, int&gt; the first pass gives
        /// int; a type without public indexers, such as HashSet&lt;T&gt;, yields null.
        /// </summary>
        public static System.Type TryGetIEnumerableElementType(System.Type objType)
        {
            Type objElementType = null;
            PropertyInfo[] properties = objType.GetProperties();
            foreach (PropertyInfo property in properties)
            {
                if ("Item" == property.Name && 1 == property.GetIndexParameters().Count())
                {
                    objElementType = property.PropertyType;
                    break;
                }
            }
            if (null == objElementType)
            {
                foreach (PropertyInfo property in properties)
                {
                    if (1 == property.GetIndexParameters().Count())
                    {
                        objElementType = property.PropertyType;
                        break;
                    }
                }
            }
            if (null == objElementType)
            {
                foreach (PropertyInfo property in properties)
                {
                    if (1 < property.GetIndexParameters().Count())
                    {
                        objElementType = property.PropertyType;
                        break;
                    }
                }
            }
            return objElementType;
        }

        /// <summary>
        /// Returns null for non-collections and for string. Arrays use Type.GetElementType and
        /// List&lt;T&gt; uses its generic argument. Other IEnumerable types fall back to the
        /// indexer search, which may also return null.
        /// </summary>
        public static System.Type GetElementType(System.Type objType)
        {
            System.Type objElementType = null;
            bool isArray = false;
            bool isList = false;
            bool isCollection = false;
            if (UpdateIsArrayIsListIsCollection(objType, ref isArray, ref isList, ref isCollection))
            {
                if (isArray)
                {
                    objElementType = objType.GetElementType();
                }
                else if (isList)
                {
                    objElementType = Helper.GetListElementType(objType);
                }
                else
                {
                    objElementType = TryGetIEnumerableElementType(objType);
                }
            }
            return objElementType;
        }

        /// <summary>
        /// Sets all three flags and returns whether any is set. They are not exclusive: arrays and
        /// List&lt;T&gt; also implement IEnumerable, so isCollection is true alongside them. String
        /// implements IEnumerable too; unless includeString is true it is reported as no collection
        /// at all.
        /// </summary>
        public static bool UpdateIsArrayIsListIsCollection(Type objType, ref bool isArray,
                                                                           ref bool isList,
                                                                           ref bool isCollection,
                                                                           bool includeString)
        {
            isArray = objType.IsArray;
            isList = Helper.IsListType(objType);
            // GetInterfaces includes inherited interfaces but an interface type does not list
            // itself, so typeof(IEnumerable) alone reports false here.
            isCollection = ((null != objType.GetInterfaces()) && objType.GetInterfaces().Contains(typeof(System.Collections.IEnumerable)));
            if (isCollection && !includeString && Helper.GetUnderlyingType(objType) == typeof(string))
            {
                isCollection = false;
                return false;
            }
            return (isArray || isList || isCollection);
        }

        /// <summary>
        /// Default overload: strings are not treated as collections.
        /// </summary>
        public static bool UpdateIsArrayIsListIsCollection(Type objType, ref bool isArray,
                                                                           ref bool isList,
                                                                           ref bool isCollection)
        {
            return UpdateIsArrayIsListIsCollection(objType, ref isArray, ref isList, ref isCollection, false);
        }

        /// <summary>
        /// Discards the flags and returns only whether the type is an array, a List&lt;T&gt; or a
        /// non-string IEnumerable.
        /// </summary>
        public static bool IsArrayOrListOrCollection(System.Type objType)
        {
            bool isArray = false;
            bool isList = false;
            bool isCollection = false;
            return UpdateIsArrayIsListIsCollection(objType, ref isArray, ref isList, ref isCollection);
        }

        /// <summary>
        /// If obj is non-null it is disposed when it implements IDisposable, and the caller's
        /// variable is reset to default either way. A second call on the same variable therefore
        /// does nothing.
        /// </summary>
        public static void TryDispose<TObject>(ref TObject obj)
        {
            if (null != (object)obj)
            {
                if (null != (object)obj as IDisposable)
                {
                    ((object)obj as IDisposable).Dispose();
                }
                obj = default(TObject);
            }
            return;
        }
        /// <summary>
        /// Non-generic overload for object variables, with the same clearing of the caller's
        /// reference.
        /// </summary>
        public static void TryDispose(ref object obj)
        {
            TryDispose<object>(ref obj);
        }
#pragma warning disable 0420
        /// <summary>
        /// The object is taken by value, so only the local copy is cleared; the caller's variable
        /// still refers to the disposed instance.
        /// </summary>
        public static void TryDispose(object obj)
        {
            object localCopy = obj;
            Helper.TryDispose<object>(ref localCopy);
        }

        /// <summary>
        /// Exchanges the two variables through a temporary; for reference types only the references
        /// move.
        /// </summary>
        public static void Swap<T>(ref T a, ref T b)
        {
            T temp = a;
            a = b;
            b = temp;
        }
        
    }
}
