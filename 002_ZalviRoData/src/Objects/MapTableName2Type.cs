using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.Data;
using ZalviRo.Data.Objects;
using System.Collections;
using System.Collections.Concurrent;
using System.Xml.Serialization;

namespace ZalviRo.Data.Objects
{
    // Map maps Table names to a type. Is used to collect all types from
    // a full-path-query (see ObjectToDataSet)
    public class MapTableName2Type : Dictionary<string, Type>
    {
        /// <summary>
        /// Walks the path one prefix at a time and records a type for each prefix. The path is
        /// split on '.', and '"' marks quoted elements. A prefix that is already mapped keeps its
        /// entry, and its type becomes the parent for the next element.
        /// </summary>
        public void ParsePathAndUpdateMap(string path, TypesInfosHolder typesInfosHolder)
        {
            string accPath = "";
            var pathElements = Helper.SplitPath(path, '.', '"');
            Type type = null;
            foreach (var pathElement in pathElements)
            {
                var curPath = accPath = ObjectToDataSet.BuildName(accPath, Helper.RemoveDelimiterIfNeeded(pathElement, '"'));
                if (this.ContainsKey(curPath))
                {
                    type = this[curPath];

                    {
                        // don't override previous mapping
                        if (!this.ContainsKey(curPath))
                        {
                            this[curPath] = type;
                        }
                    }
                    continue;
                }

                TypeAndSubTypes tyi = typesInfosHolder.Lookup(type);

                // subtype should be T if type is IEnumerable<T>
                Type subtype = tyi.GetElementType();
                // For a collection type, the property is looked up on the element type rather than
                // on the collection itself.
                if (subtype != null)
                {
                    tyi = typesInfosHolder.Lookup(subtype);

                    type = tyi.SubTypes.MapPropName2Type[pathElement];
                    this[curPath] = type;
                    continue;
                }

                // else type is T and we want to find T1 in T, T2 in T1 etc...

                type = tyi.SubTypes.MapPropName2Type[pathElement];
                this[curPath] = type;

            }
        }
    }
}
