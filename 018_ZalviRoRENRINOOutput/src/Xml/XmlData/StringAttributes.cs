/*
 * Holds string key/value pairs for COM callers, such as the attributes written on a field's format
 * element.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ZalviRo.RENRINO.Output.Xml.XmlData
{
    [ComVisible(true)]
    [GuidAttribute("08E3FB8C-AFE1-4E87-9454-059B5787ACFF")]
    [ComDefaultInterface(typeof(IComStringAttributes))]
    public class StringAttributes : IComStringAttributes
    {
        private Dictionary<string, string> _attributes = new Dictionary<string, string>();

        public void SetAt(string key, string value)
        {
            // Adds the key or overwrites its earlier value; a null key throws, as Dictionary does.
            _attributes[key] = value;
        }

        public string GetAt(string key)
        {
            // A missing key gives null instead of throwing.
            if (!_attributes.TryGetValue(key, out var value))
            {
                value = null;
            }
            return value;
        }

        public void Remove(string key)
        {
            _attributes.Remove(key);
        }

        public void Clear()
        {
            _attributes.Clear();
        }

        public string this[string key]
        {
            get => GetAt(key);
            set => SetAt(key, value);
        }
        /// <summary>
        /// ToArray copies the keys, so callers can loop over them while setting or removing
        /// entries.
        /// </summary>
        public string[] Keys => _attributes.Keys.ToArray();
    }
}
