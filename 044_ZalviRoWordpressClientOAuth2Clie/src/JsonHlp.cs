/*
 * Wraps one parsed JSON object for COM callers. Setting Json parses the text, with null read as an
 * empty object, and reading Json serializes it again. GetElement walks nested names, and
 * FromString builds new instances, letting the flags decide what happens on null or invalid input.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Wordpress.Client.OAuth2Client.SSD
{
    [ComVisible(true)]
    [Guid(Guids.JsonHlp)]
    [ComDefaultInterface(typeof(IJsonHlp))]
    public class JsonHlp
        : IJsonHlp
    {
        private JObject _jobject;

        public JsonHlp()
        {
        }

        public JsonHlp(string json)
        {
            Json = json;
        }

        public string Json
        {
            get
            {
                return _jobject != null ? ((JObject)_jobject).ToString() : (string)null;
            }
            set
            {
                _jobject = JObject.Parse(value ?? "{}");
            }
        }

        /// <summary>
        /// Each tab-separated name indexes one level deeper, and a missing name stops the walk with
        /// null. For example, "Result\tData" on {"Result":{"Data":5}} gives "5". A blank list
        /// returns the whole object.
        /// </summary>
        public string GetElement(string tabSeparatedNames)
        {
            dynamic obj = _jobject;
            foreach (var name in tabSeparatedNames.Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (obj == null)
                    break;
                obj = obj[name];
            }
            return obj == null ? null : obj.ToString();
        }

        public IJsonHlp FromString(string json)
        {
            return FromString(json, FromStringFlags.Default);
        }

        /// <summary>
        /// With null allowed, the result is an empty-object instance. Default sets both flags, so
        /// the one-argument overload throws on invalid JSON.
        /// </summary>
        public IJsonHlp FromString(string json, FromStringFlags flags)
        {
            if (json == null && !flags.HasFlag(FromStringFlags.AllowNullJsonString))
                throw new ArgumentNullException("Can't create a new IJsonHlp because the json parameter is null and null string was not allowed.");
            try
            {
                return new JsonHlp(json);
            }
            catch (global::Newtonsoft.Json.JsonReaderException)
            {
                if (flags.HasFlag(FromStringFlags.ThrowOnInvalidJson))
                    throw;
                return null;
            }
        }
    }

    static partial class Guids
    {
        public const string JsonHlp = "C8B29D67-06C0-4475-BFEA-AF229B35268D";
    }
}
