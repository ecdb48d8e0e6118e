using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using ZalviRo.dordelix;
using ZalviRo.dordelix.Collections;
using ZalviRo.Core.Collections.Generic;
using System.Runtime.InteropServices;

namespace ZalviRo.Web.Services.Client
{
    /// <summary>
    /// Represents the information of one single Property in a Type.
    /// <para>The Type can be of primitive type (string, int, double, etc) or 
    /// can the type a complex type (like a class or a struct)</para>
    /// <para>If the type is a complex Type, it is recursively infined by properties.</para>
    /// </summary>
    public class MapTypeName2PropertyNodeTemplate : SerializableDictionary<String,PropertyNodeXO>

    {
    }

    public class MapTypeName2TypeInformation : SerializableDictionary<String, TypeInformationXO>

    {
    }

    /// <summary>
    /// The key pairs a node index with its path; it does not override equality, so two keys with
    /// equal values are still separate dictionary entries.
    /// </summary>
    public class MapIndexAndPath2NodeKey
    {
        public ParameterDirectionEnum NodeType { get; set; }
        public int Index { get; set; }
        public string Path { get; set; }
        public MapIndexAndPath2NodeKey(int index, string path)
        {
            this.Index = index;
            this.Path = path;
            // Nodes default to input direction unless another direction is given.
            this.NodeType = ParameterDirectionEnum.In;
        }
        public MapIndexAndPath2NodeKey(int index, string path, ParameterDirectionEnum nodeType)
        {
            this.Index = index;
            this.Path = path;
            this.NodeType = nodeType;
        }

        public override string ToString()
        {
            return Index.ToString() + "=>" + Path;
        }
    }

    /// <summary>
    /// Maps each key to its node; because keys compare by reference, lookups need the same key
    /// instance.
    /// </summary>
    public class MapIndexAndPath2Node: Dictionary<MapIndexAndPath2NodeKey , PropertyNodeXO>
    {
        public MapPath2Node ToMapPath2Node()
        {
            return MapPath2Node.CreateFromMapIndexAndPath2Node(this);
        }
    }
    public class MapPath2Node : Dictionary<String, PropertyNodeXO >
    {
        public void BuildFromMapIndexAndPath2Node(MapIndexAndPath2Node m)
        {
            foreach(KeyValuePair<MapIndexAndPath2NodeKey, PropertyNodeXO> kvp in m)
            {
                // When paths repeat, the later entry overwrites the earlier one, so the path map
                // can have fewer entries than the source.
                this[kvp.Key.Path] = kvp.Value;
            }
        }
        public static MapPath2Node CreateFromMapIndexAndPath2Node(MapIndexAndPath2Node m)
        {
            MapPath2Node map = new MapPath2Node();
            map.BuildFromMapIndexAndPath2Node(m);
            return map;
        }
    }
    /// <summary>
    /// Exposed to COM with a fixed GUID, so the GUID has to stay the same for existing COM clients.
    /// </summary>
    [ComVisible(true), Guid("0A111B21-0AE2-4c5b-A083-2BC043577459")]
    public class MethodsInfo: SerializableDictionary< String, OneMethodInfoXO>
    {
        IOneServiceDescription sd;
        public MethodsInfo(IOneServiceDescription sd)
        {
            this.sd = sd;
        }
    }
}
