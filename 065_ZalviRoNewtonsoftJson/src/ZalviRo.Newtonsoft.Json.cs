/*
 * Wraps Json.NET calls as extension methods and a static helper: re-indenting a JSON string,
 * serializing objects with null-valued members left out, deserializing into a given type, and
 * reading a typed value from a JObject with a fallback. The two ToJson methods each build their
 * own identical settings, so changing one does not change the other.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalviRo.Newtonsoft.Json
{
    public static class Extensions
    {
        /// <summary>
        /// Parses the string without a target type and serializes the result again with
        /// indentation, so the input's original spacing is replaced.
        /// </summary>
        public static string ToPrettyJson(this string json)
        {
            return JsonConvert.SerializeObject(
                                                JsonConvert.DeserializeObject(json),
                                                Formatting.Indented);
        }

        public static string ToJson<T>(this T obj, bool indented = false)
        {
            Formatting formatting = Formatting.None;
            if (indented)
            {
                formatting |= Formatting.Indented;
            }
            var settings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
            };
            return JsonConvert.SerializeObject(obj, formatting, settings);
        }

        public static T FromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Returns defaultValue when the key is absent, when its token is JSON null, or when
        /// conversion yields null; for example, {"a":null} with key "a" gives defaultValue.
        /// </summary>
        public static T GetValue<T>(this JObject obj, string key, T defaultValue = default(T))
        {
            JToken token;
            if (obj.TryGetValue(key, out token))
            {
                if (token.Type != JTokenType.Null)
                {
                    T value = token.ToObject<T>();
                    if (value != null)
                    {
                        return value;
                    }
                }
            }
            return defaultValue;
        }
    }


    public class JsonUtilities
    {
        public static string ToJson<T>(T obj, bool indented)
        {
            Formatting formatting = Formatting.None;
            if (indented)
            {
                formatting |= Formatting.Indented;
            }
            // Null-valued members are omitted here, as in the ToJson extension method.
            var settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

            return JsonConvert.SerializeObject(obj, formatting, settings);
        }
    }
}
