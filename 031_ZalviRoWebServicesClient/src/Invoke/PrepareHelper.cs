using System;
using System.Collections.Generic;
using System.Linq;


using ZalviRo.Web.Services.Client.Browsers;
using ZalviRo.dordelix.Misc;
namespace ZalviRo.Web.Services.Client.Invoke
{
	public class PropertyUpdateErrorEventArgs : EventArgs
	{
		public PropertyNodeXO SrcNode;
		public PropertyNodeXO TargetNode;
	}
    public class PrepareHelper
    {
        private OneMethodInfo omiToUseForInvoke;
        private MapPath2Node mapPath2SrcNode;
        private JSON2ObjectConverters jSON2ObjectConverters;
        private List<OneEqualCriteria> crit;
        public delegate void RaisePropertyUpdateErrorHandler(object sender, PropertyUpdateErrorEventArgs e);
        public RaisePropertyUpdateErrorHandler OnRaisePropertyUpdateError;

        private void intenalContrusctor(OneMethodInfo omiToUseForInvoke,
            MapPath2Node mapPath2SrcNode,
            List<OneEqualCriteria> crit,
            JSON2ObjectConverters jSON2ObjectConverters)
        {
            this.omiToUseForInvoke = omiToUseForInvoke;
            this.mapPath2SrcNode = mapPath2SrcNode;
            this.crit = crit;
            if (jSON2ObjectConverters == null)
            {
                string refToAssemblyLocation = omiToUseForInvoke.Assembly.Location;
                jSON2ObjectConverters = new JSON2ObjectConverters(new String[] { refToAssemblyLocation });
            }
            this.jSON2ObjectConverters = jSON2ObjectConverters;
			Allow_zalviroJsonTag = true;
        }
        [Flags]
        public enum Options
        {
            Default = 0,
            UpdateProperties = 1,
            CreateEmptyArrayForRootParameters = 2,
            IgnoreErrorsWhenCreatingEmptyArrayForRootParameters = 4
        };

		public bool Allow_zalviroJsonTag { get; set; }
        public PrepareHelper(OneMethodInfo omiToUseForInvoke,
            MapPath2Node mapPath2SrcNode,
            List<OneEqualCriteria> crit)
        {
            this.intenalContrusctor(omiToUseForInvoke, mapPath2SrcNode, crit, null);
        }


        public PrepareHelper(OneMethodInfo omiToUseForInvoke,
            MapPath2Node mapPath2SrcNode,
            List<OneEqualCriteria> crit,
            JSON2ObjectConverters jSON2ObjectConverters)
        {
            this.intenalContrusctor(omiToUseForInvoke, mapPath2SrcNode, crit, jSON2ObjectConverters);
        }


        private static void updateNodeParentsAndOMIFromParentNode(PropertyNodeXO node, OneMethodInfo omi, PropertyNodeXO parentNode)
        {
            PropertyNodeBrowserUpdateNodeOMI propertyNodeBrowserUpdateNodeOMI = new PropertyNodeBrowserUpdateNodeOMI();
            propertyNodeBrowserUpdateNodeOMI.BrowseNode(node, omi);
            PropertyNodeBrowserUpdateNodeParents propertyNodeBrowserUpdateNodeParents = new PropertyNodeBrowserUpdateNodeParents();
            PropertyNodeBrowserUpdateNodeParents.ParentAndMainParentHolder arg = new PropertyNodeBrowserUpdateNodeParents.ParentAndMainParentHolder();
            arg.ParentNode = parentNode;
            arg.MainParentNode = PropertyNode.getMainParent(parentNode);
            propertyNodeBrowserUpdateNodeParents.BrowseNode(node, arg);
        }

        private void updateMapPath2NodeWithChildren(MapPath2Node m, PropertyNodeXO node, string prefix)
        {
            foreach (PropertyNodeXO child in node.Children)
            {
                var childPath = prefix + "." + child.FullPath;
                m[childPath] = child;
            }
        }

        private void createEmptyArraysIfNeeded(Options options, OneParameterContainer[] newParameters)
        {
            if ((options & Options.CreateEmptyArrayForRootParameters) != Options.CreateEmptyArrayForRootParameters)
                return;
            foreach (OneParameterContainer newParameter in newParameters)
            {
                PropertyNodeXO node = newParameter.ParameterRootNode;
                if (node.IsArray)
                    if (node.Value == null)
                    {
                        try
                        {
                            node.Value = Helper.GetValueFromJson("{}", node.ValueType);
                        }
                        catch (Exception)
                        {
                            if ((options & Options.IgnoreErrorsWhenCreatingEmptyArrayForRootParameters)
                                != Options.IgnoreErrorsWhenCreatingEmptyArrayForRootParameters)
                                throw;
                        }
                    }
            }
        }

        private object GetValueFromJson(string s, Type t)
        {
            object ret = null;
            if (s.Contains("Field\":"))
            {
                try
                {
                    ret = Helper.GetValueFromJson(s, t);
                }
                catch (Exception)
                {
                }
            }
            if (ret == null)
            {
                try
                {
                    ret = jSON2ObjectConverters.GetValueFromJson(s, t);
                }
                catch (Exception e)
                {
                    if (e.InnerException!=null)
                    {
                           throw e.InnerException;
                    }
                    throw;
                }
            }
            return ret;
        }

        private OneParameterContainer[] prepareParameters(Options options, OneMethodInfo omiToUse, List<OneEqualCriteria> criteriaList)
        {
            OneParameterContainer[] ret = omiToUse.CreateNewParameters();

            if (criteriaList == null)
            {
                createEmptyArraysIfNeeded(options, ret);
                return ret;
            }

            MapPath2Node mapNewPath2Node = new MapPath2Node();
            PropertyNodeBrowserFillMapPath2Node propertyNodeBrowserFillMapPath2Node = new PropertyNodeBrowserFillMapPath2Node(mapNewPath2Node);
            foreach (OneParameterContainer param in ret)
            {
                propertyNodeBrowserFillMapPath2Node.BrowseNode(param.ParameterRootNode, "parameters");
            }

            foreach (OneEqualCriteria crit in criteriaList)
            {
                string mapPath = "parameters" + "."
                + ZalviRo.Data.Helper.RemoveDelimitersFromPath(crit.Path, '.', '"');
                List<string> sepPath = Helper.GetPathComponents(ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(crit.Path, '"'));
                PropertyNodeXO previousNode = null;
                string newPath = "parameters";
                foreach (string subComp in sepPath)
                {
                    if (newPath != "")
                        newPath += ".";
                    newPath += subComp;
                    PropertyNodeXO newNode = null;
                    string compNoIndex = "";
                    int arrayIndex = -1;
                    bool isArrayComponent = Helper.IsArrayComponent(subComp, ref compNoIndex, ref arrayIndex);
                    if (!mapNewPath2Node.ContainsKey(newPath))
                    {
                        // New node to be added (array)
                        if (!isArrayComponent)
                            throw new Exception("path not found: [" + newPath + "]");

                        if (arrayIndex + 1 > previousNode.GetArraySize())
                        {
                            previousNode.ResizeArray(arrayIndex + 1, false, new Dictionary<int, object> { { arrayIndex, null } });
                        }
                        updateMapPath2NodeWithChildren(mapNewPath2Node, previousNode, "parameters");
                        newNode = previousNode.Children[arrayIndex];
                        mapNewPath2Node[newPath] = newNode;
                        updateMapPath2NodeWithChildren(mapNewPath2Node, newNode, "parameters");
                        foreach (PropertyNodeXO childNode in newNode.Children)
                        {
                            childNode.SetContainer(newNode);
                        }
                    }
                    else
                    {
                        // Existing node on path
                        newNode = mapNewPath2Node[newPath];
                        if (previousNode != null)
                        {
                            newNode.SetContainer(previousNode.Value);
                        }
                    }
                    if (previousNode != null)
                    {
                        newNode.SetContainer(previousNode.Value);
                    }
                    if (newNode.Value == null)
                    {
                        newNode.CreateNewValue();
                        newNode.UpdateContainer();
                    }
                    updateMapPath2NodeWithChildren(mapNewPath2Node, newNode, "parameters");
                    newNode.GetParentNode();
                    previousNode = newNode;
                }

                PropertyNodeXO node = mapNewPath2Node[mapPath];
                if (node.IsTypeWritable)
                {
                    if (node.CanWrite)
                    {
                        bool treatedAsJSON = false;
                        if (ZalviRo.dordelix.Misc.Helper.GetUnderlyingType(node.ValueType) == typeof(DateTime) && crit.Value != null
                            && crit.Value.GetType() == typeof(string))
                        {
                            string _s = crit.Value;
                            if (_s.Length > 0 && _s[0] == '{')
                            {
                                DateTime _dt = ZalviRo.Data.Ddi.Common.Helper.DdiStandardFormatToDateTime(_s);
                                treatedAsJSON = true;
                                node.Value = _dt;
                            }
                        }
                        if (!treatedAsJSON)
                        {
                            if (crit.Value != null)
                                if (node.TreatStringAs == ZalviRo.Data.DataColumnExtendedProperties.TreatStringAsEnum.Date
                                    || node.TreatStringAs == ZalviRo.Data.DataColumnExtendedProperties.TreatStringAsEnum.Time)
                                {
                                    if (crit.Value.GetType() == typeof(string))
                                    {
                                        string _s = crit.Value;
                                        if (_s.Length > 0 && _s[0] == '{')
                                        {
                                            DateTime _dt = ZalviRo.Data.Ddi.Common.Helper.DdiStandardFormatToDateTime(_s);
                                            node.Value = node.IDataColumnExtraInfo.ConvertStringFromTreatedAsToNative(_dt);
                                            treatedAsJSON = true;
                                        }
                                    }
                                }
                        }
                        if (!treatedAsJSON)
                        {
                            node.Value = crit.Value;
                        }
                    }
                }
                else
                {
                    string s = crit.Value == null ? "null" : crit.Value.ToString();
					if (Allow_zalviroJsonTag)
						ZalviRoJsonTag.ManageTag(ref s);
                    try
                    {
                        node.Value = this.GetValueFromJson(s, node.ValueType);
                    }
                    catch (System.Runtime.Serialization.SerializationException e)
                    {
                        const string UNABLE_TO_GET_AN_OBJECT = "Unable to get an object of type ";

                        throw new FormatException(UNABLE_TO_GET_AN_OBJECT + node.ValueType.Name
                            + " for the " + node.Name + " parameter from the provided JSON string"
                            +
                            Environment.NewLine + crit.Value, e);
                    }

                }
            }
            createEmptyArraysIfNeeded(options, ret);
            return ret;
        }

        private OneParameterContainer[] prepareParameters(Options options)
        {
            return this.prepareParameters(options, omiToUseForInvoke, crit);
        }

        private void updateProperties(OneMethodInfo omi)
        {
            PropertyNodeXO propertiesRootNode = omi.PropertiesRootNode;
            MapPath2Node mapNewPath2Node = new MapPath2Node();
            PropertyNodeBrowserFillMapPath2Node propertyNodeBrowserFillMapPath2Node = new PropertyNodeBrowserFillMapPath2Node(mapNewPath2Node);
            propertyNodeBrowserFillMapPath2Node.BrowseNode(propertiesRootNode, "properties");
            foreach (KeyValuePair<string, PropertyNodeXO> tpl in mapNewPath2Node)
            {
                if (tpl.Value.NodeType != NodeType.ROOT && this.mapPath2SrcNode.ContainsKey(tpl.Key))
                {
                    PropertyNodeXO srcNode = this.mapPath2SrcNode[tpl.Key];
                    PropertyNodeXO targetNode = mapNewPath2Node[tpl.Key];
                    try
                    {
                        targetNode.Value = srcNode.Value;
                    }
                    catch (Exception)
                    {
                        if (OnRaisePropertyUpdateError != null)
                        {
                            PropertyUpdateErrorEventArgs errorEventArgs = new PropertyUpdateErrorEventArgs();
                            errorEventArgs.SrcNode = srcNode;
                            errorEventArgs.TargetNode = targetNode;
                            OnRaisePropertyUpdateError(this, errorEventArgs);
                        }
                    }
                }
            }
        }

        public OneParameterContainer[] Go(Options options)
        {
            OneParameterContainer[] ret = this.prepareParameters(options);
            if ((options & Options.UpdateProperties) == Options.UpdateProperties)
            {
                this.updateProperties(omiToUseForInvoke);
            }
            return ret;
        }


    }
}
