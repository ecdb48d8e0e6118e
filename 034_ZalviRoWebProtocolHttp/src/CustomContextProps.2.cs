/*
 * Stores context properties in an integer-keyed dictionary, with the browser defaulting to IE and
 * the HTTP method to GET, and can copy the predefined keys from any other IContextProps.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ZalviRo.Web.Protocol.Http
{
    [Guid("CEC06112-4F60-430f-A584-0ADADF17C5DB")]
    [ComVisible(true)]
    public class CustomContextProps : ICustomContextProps
    {
        public const string BrowserIE = "IE";
        public const string HttpMethodGet = "GET";
        public const string HttpMethodPost = "POST";

        /// <summary>
        /// Keys are ContextPropsKeysEnum values or custom integers; both Set overloads write here.
        /// </summary>
        private Dictionary<int, object> data = new Dictionary<int, object>();

        public CustomContextProps()
        {
            Set(ContextPropsKeysEnum.Browser, BrowserIE); //IE specific behavior set as default, use Set method to change this
            Set(ContextPropsKeysEnum.HttpMethod, HttpMethodGet);
        }


        public static IContextProps CreateIndependantCopy(IContextProps src)
        {
            var ret = new CustomContextProps();
            var type = typeof(ContextPropsKeysEnum);
            // Keys at or above FirstCustom count as custom and are not copied.
            var firstCustom = (int)Enum.ToObject(typeof(ContextPropsKeysEnum), ContextPropsKeysEnum.FirstCustom);
            // Reflection over the enum's public static fields visits each named enum member.
            foreach (FieldInfo fi in type.GetFields(BindingFlags.Static | BindingFlags.Public))
            {
                var cteKey = (int)fi.GetRawConstantValue();
                if (cteKey < firstCustom)
                {
                    try
                    {
                        // A key whose GetProp throws keeps the constructor default or stays unset.
                        ret.Set(cteKey, src.GetProp(cteKey));
                    }
                    catch (Exception dontcare) { }
                }
            }
            return ret;
        }

        public object GetProp(int key)
        {
            object ret;
            // A missing key returns null instead of throwing.
            if (!data.TryGetValue(key, out ret)) { return null; }
            return ret;
        }
        public void Set(int key, object obj)
        {
            // Overwrites any earlier value for the key.
            data[key] = obj;
        }

        public void Set(ContextPropsKeysEnum key, object obj)
        {
            data[(int)key] = obj;
        }

    }
}
