/*
 * Static helper that serializes any object to JSON, indented on request and leaving out
 * null-valued members; it builds the same settings as the ToJson extension but requires the
 * indented flag to be passed.
 */
using ZalviRo.Core.Exceptions;
using Newtonsoft.Json;

namespace ZalviRo.Newtonsoft.Json
{
    public class JsonUtilities
    {
        public static string ToJson<T>(T obj, bool indented)
        {
            Formatting formatting = Formatting.None;

            if (indented)
            {
                formatting |= Formatting.Indented;
            }

            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
            };

            return JsonConvert.SerializeObject(obj, formatting, settings);
        }
    }
}
