/*
 * Caches one MakeSimpleTypeListSchemaBrowser result per namespace, so each namespace of the
 * service description is walked once.
 */
using System.Collections.Generic;
using System.Web.Services.Description;

namespace ZalviRo.Web.Services.Client.Schema
{
    /// <summary>
    /// 339
    /// </summary>
    public class MapNameSpace2SimpleTypeList
    {
        private ServiceDescription sd;
        private Dictionary<string, List<PathAndSimpleType>> map = new Dictionary<string, List<PathAndSimpleType>>();

        public MapNameSpace2SimpleTypeList(ServiceDescription sd)
        {
            this.sd = sd;
        }

        public List<PathAndSimpleType> GetList(string nameSpace)
        {
            // Null and "" share the key "" and are both browsed as null, which matches a schema
            // without a target namespace; each new namespace gets a fresh browser.
            if (nameSpace == null) nameSpace = string.Empty;
            if (map.ContainsKey(nameSpace))
            {
                return map[nameSpace];
            }
            MakeSimpleTypeListSchemaBrowser b = new MakeSimpleTypeListSchemaBrowser(sd);
            List<PathAndSimpleType> list = b.Go(nameSpace.Length == 0 ? null : nameSpace);
            map[nameSpace] = list;
            return list;
        }
    }
}
