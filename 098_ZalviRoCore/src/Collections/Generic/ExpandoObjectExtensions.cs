using System.Collections.Generic;
using System.Dynamic;

namespace ZalviRo.Core.Collections.Generic
{
    /// <summary>An expando object's members as the dictionary it is (the metrics handlers ask which it holds).</summary>
    public static class ExpandoObjectExtensions
    {
        public static bool ContainsKey(this ExpandoObject obj, string key)
        {
            return ((IDictionary<string, object>)obj).ContainsKey(key);
        }
    }
}
