/*
 * In-memory IContextProps keyed by integer, with ContextPropsKeysEnum values cast to int. A new
 * instance starts with Browser "IE" and HttpMethod "GET". Set adds or overwrites a value, and
 * GetProp returns null for a missing key. CreateIndependantCopy builds a new instance from the
 * values another source returns for every enum key below FirstCustom.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Collections.Generic;

namespace ZalviRo.Web.Protocol.Http
{
    [ComVisible(true)]
    [Guid("CEC06112-4F60-430f-A584-0ADADF17C5DB")]
    public class CustomContextProps : IContextProps, ICustomContextProps
    {

        public const string BrowserIE = "IE";
        public const string HttpMethodGet = "GET";
        public const string HttpMethodPost = "POST";

        Dictionary<int, object> data = new Dictionary<int, object>();

        public CustomContextProps()
        {
            Set(ContextPropsKeysEnum.Browser, BrowserIE);
            Set(ContextPropsKeysEnum.HttpMethod, HttpMethodGet);
        }

        public static IContextProps CreateIndependantCopy(IContextProps src)
        {
            var ret = new CustomContextProps();

            Type classContextProps = typeof(ContextPropsKeysEnum);
            // Keys at or above FirstCustom count as custom and are not copied.
            int firstCustomAsInt = (int)Enum.ToObject(classContextProps, ContextPropsKeysEnum.FirstCustom);
            FieldInfo[] fieldInfo = classContextProps.GetFields(BindingFlags.Public | BindingFlags.Static);

            foreach (var field  in fieldInfo)
            {
                int key = (int)field.GetRawConstantValue();
                if (key < firstCustomAsInt)
                {
                    try
                    {
                        // A source that throws for a key leaves that key at the new instance's
                        // value, IE or GET for the two defaults and absent otherwise. A source
                        // that returns null stores null.
                        ret.Set(key, src.GetProp(key));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return ret;
        }

        public object GetProp(int key)
        {
            object obj;
            if (!(data.TryGetValue(key, out obj)))
            {
                return null;
            }
            return obj;
        }

        public void Set(int key, object obj)
        {
            data[key] = obj;
        }

        public void Set(ContextPropsKeysEnum key, object obj)
        {
            data[(int)key] = obj;
        }

    }
}
