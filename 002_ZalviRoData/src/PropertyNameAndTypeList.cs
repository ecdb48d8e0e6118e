/*
 * Collects property names with their types, keeping first-added order in a list and a name-to-type
 * map for lookups.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Data.Objects;

namespace ZalviRo.Data
{
    public class PropertyNameAndTypeList
    {
        private Dictionary<string, Type> mapPropName2Type = new Dictionary<string, Type>();
        public Dictionary<string, Type> MapPropName2Type => mapPropName2Type;
        private List<PropertyNameAndType> listPropNameAndType = new List<PropertyNameAndType>();
        public List<PropertyNameAndType> ListPropNameAndType => listPropNameAndType;
        /// <summary>
        /// Types for which Helper.IsTypeReadable returns true are not added. A name already present
        /// keeps its first type, and later adds under that name are ignored.
        /// </summary>
        public void Add(string name, Type type)
        {
            if (dordelix.Misc.Helper.IsTypeReadable(type))
            {
                return;
            }
            if (!mapPropName2Type.ContainsKey(name))
            {
                PropertyNameAndType propertyNameAndType = new PropertyNameAndType(name, type);
                listPropNameAndType.Add(propertyNameAndType);
                mapPropName2Type[name] = type;
            }
        }
        public List<PropertyNameAndType> ToList()
        {
            return listPropNameAndType;
        }
    }
}
