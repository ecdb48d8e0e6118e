/*
 * Extension methods that convert objects, JSON strings and data-reader rows to JSON text and back
 * through JsonConvert, plus a typed lookup on JObject that falls back to a default. The generic
 * ToJson drops members whose value is null, while the reader variant keeps database nulls as JSON
 * null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;

namespace ZalviRo.Newtonsoft.Json
{
    public static class Extensions
    {
        public static string ToPrettyJson(this string json)
        {
            // Parses into an untyped token tree and serializes it again, so any valid JSON comes
            // back re-emitted with indentation.
            return JsonConvert.SerializeObject(JsonConvert.DeserializeObject(json), Formatting.Indented);
        }

        public static string ToJson<T>(this T obj, bool indented = false)
        {
            Formatting formatting = Formatting.None;

            if (indented)
            {
                // Formatting has only None and Indented, so OR-ing onto None simply yields
                // Indented.
                formatting |= Formatting.Indented;
            }

            // A property set to null is left out of the output entirely rather than written as
            // null.
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
            };

            return JsonConvert.SerializeObject(obj, formatting, settings);
        }

        /// <summary>
        /// Reads the reader forward to its end, building one dictionary per row keyed by column
        /// name; with no rows the result is "[]", and a repeated column name overwrites the earlier
        /// value in that row.
        /// </summary>
        public static string ToJson(this IDataReader reader, bool indented = false)
        {
            var list = new List<Dictionary<string, object>>();

            while (reader.Read())
            {
                var row = new Dictionary<string, object>();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    string key = reader.GetName(i);
                    object value = reader.GetValue(i);
                    if (value == DBNull.Value)
                    {
                        // No settings are passed when serializing, so the key stays in the row and
                        // is written as JSON null.
                        row[key] = null;
                    }
                    else
                    {
                        row[key] = value;
                    }
                }
                list.Add(row);
            }

            return JsonConvert.SerializeObject(list, indented ? Formatting.Indented : Formatting.None);
        }

        public static T FromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// A missing key, a JSON null or an undefined token returns defaultValue; for example
        /// {"n":null} with GetValue&lt;int&gt;("n", 5) gives 5, while any other token goes through
        /// ToObject, which throws if it cannot convert to T.
        /// </summary>
        public static T GetValue<T>(this JObject obj, string key, T defaultValue = default)
        {
            if (!obj.TryGetValue(key, out JToken valueToken))
            {
                return defaultValue;
            }

            if (valueToken.Type == JTokenType.Null || valueToken.Type == JTokenType.Undefined)
            {
                return defaultValue;
            }

            return valueToken.ToObject<T>();
        }
    }
}
