/*
 * Wraps a two-way map from alias to BigQuery project id and looks it up in either direction. Each
 * lookup can fall back to its own input when the map has no match. Config fills the map through
 * the indexer.
 */
using System.Collections.Generic;
using ggo = ZalviRo.dordelix;

namespace ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi
{
    public class MapAliasesToRealProjectID
    {
        private ggo.Collections.Map<string, string> mapAlias2ProjectId = new ggo.Collections.Map<string, string>();

        public string this[string key]
        {
            get
            {
                return mapAlias2ProjectId[key];
            }
            set
            {
                mapAlias2ProjectId[key] = value;
            }
        }

        /// <summary>
        /// Example: with Prod mapped to my-proj, GetProjectId("Prod") returns "my-proj".
        /// GetProjectId("dev") returns "dev", or null when returnAliasByDefault is false.
        /// </summary>
        public string GetProjectId(string alias, bool returnAliasByDefault = true)
        {
            if (!mapAlias2ProjectId.TryGetValue(alias, out string result))
            {
                if (returnAliasByDefault)
                {
                    result = alias;
                }
                else
                {
                    result = null;
                }
            }

            return result;
        }

        /// <summary>
        /// The reverse lookup uses TryGetKey, and a missing id falls back the same way as
        /// GetProjectId. Config stores project ids lowercased, so lookups expect lowercase ids.
        /// </summary>
        public string GetProjectAlias(string projectId, bool returnProjectIdAsDefault = true)
        {
            if (!mapAlias2ProjectId.TryGetKey(projectId, out string result))
            {
                if (returnProjectIdAsDefault)
                {
                    result = projectId;
                }
                else
                {
                    result = null;
                }
            }

            return result;
        }

        public ICollection<string> Aliases
        {
            get
            {
                return mapAlias2ProjectId.Keys;
            }
        }

        public void RemoveAlias(string alias)
        {
            mapAlias2ProjectId.RemoveKey(alias);
        }
    }
}
