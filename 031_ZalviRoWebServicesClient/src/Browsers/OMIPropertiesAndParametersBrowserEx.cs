/*
 * Walks one method's property tree and then each of its parameter trees depth-first, sending every
 * visited node to a property callback or a parameter callback so that subclasses can treat the two
 * kinds differently. BrowseNodes drives the walk through small nested walkers that forward their
 * onNode to the owning browser. The alloc methods let a subclass swap in walkers that override how
 * user data is passed to each child. Subclasses here fill path-keyed node maps or set each node's
 * parent and main parent. The single-callback browsers further down collect type templates and
 * type information, attach method info, or refresh node values.
 */
using System;

namespace ZalviRo.Web.Services.Client.Browsers
{
  /// <summary> 
  /// Browse property and parameter
  /// </summary>
  public abstract class OMIPropertiesAndParametersBrowserEx<TPropertyUserData, TParameterUserData>
  {
    /// <summary> 
    /// Stop == true stop browsing
    /// </summary>
    protected bool stop;

    /// <summary>
    /// Called for each node of the properties tree. Its return value becomes the user data handed
    /// to that node's children, because the base walker passes onNode's result down.
    /// </summary>
    protected abstract TPropertyUserData onPropertyNode(PropertyNodeXO node, TPropertyUserData userData);
    /// <summary>
    /// Called for each node of every parameter tree. Its result is passed down to that node's
    /// children in the same way.
    /// </summary>
    protected abstract TParameterUserData onParameterNode(PropertyNodeXO node, TParameterUserData userData);



    /// <summary>
    /// Adapter that turns the generic walker's onNode into a call to the owner's onPropertyNode.
    /// Being nested, it can reach that protected member.
    /// </summary>
    public class PropertiesNodeBrowser : PropertyNodeBrowser<TPropertyUserData>
    {
      private OMIPropertiesAndParametersBrowserEx<TPropertyUserData, TParameterUserData> oneMethodInfoPropertiesAndParametersBrowser;
      public PropertiesNodeBrowser(OMIPropertiesAndParametersBrowserEx<TPropertyUserData, TParameterUserData> oneMethodInfoPropertiesAndParametersBrowser)
      {
        this.oneMethodInfoPropertiesAndParametersBrowser = oneMethodInfoPropertiesAndParametersBrowser;
      }

      /// <summary>
      /// Forwards each visited node to the owning browser's property callback.
      /// </summary>
      protected override TPropertyUserData onNode(PropertyNodeXO node, TPropertyUserData userData)
      {
        return oneMethodInfoPropertiesAndParametersBrowser.onPropertyNode(node, userData);
      }
    }

    /// <summary>
    /// Same adapter for parameter trees, routing onNode to onParameterNode.
    /// </summary>
    public class ParametersNodeBrowser : PropertyNodeBrowser<TParameterUserData>
    {
      private OMIPropertiesAndParametersBrowserEx<TPropertyUserData, TParameterUserData> oneMethodInfoPropertiesAndParametersBrowser;
      public ParametersNodeBrowser(OMIPropertiesAndParametersBrowserEx<TPropertyUserData, TParameterUserData> oneMethodInfoPropertiesAndParametersBrowser)
      {
        this.oneMethodInfoPropertiesAndParametersBrowser = oneMethodInfoPropertiesAndParametersBrowser;
      }

      protected override TParameterUserData onNode(PropertyNodeXO node, TParameterUserData userData)
      {
        return oneMethodInfoPropertiesAndParametersBrowser.onParameterNode(node, userData);
      }
    }

    /// <summary>
    /// Override this to supply a walker with different per-child hooks. BrowseNodes calls it once
    /// for the properties tree.
    /// </summary>
    protected virtual PropertiesNodeBrowser allocPropertiesNodeBrowser()
    {
      return new PropertiesNodeBrowser(this);
    }

    /// <summary>
    /// BrowseNodes calls this once per parameter, so each parameter tree gets a new walker whose
    /// stop flag starts false.
    /// </summary>
    protected virtual ParametersNodeBrowser allocParametersNodeBrowser()
    {
      return new ParametersNodeBrowser(this);
    }

    /// <summary>
    /// The properties tree is walked first, then each parameter root in order. The same
    /// parameterUserData value starts every parameter walk, and the results of BrowseNode are
    /// discarded.
    /// </summary>
    public void BrowseNodes(OneMethodInfo omi, TPropertyUserData propertyUserData, TParameterUserData parameterUserData)
    {
      allocPropertiesNodeBrowser().BrowseNode(omi.PropertiesRootNode, propertyUserData);

      foreach (OneParameterContainer parameter in omi.Parameters)
      {
        allocParametersNodeBrowser().BrowseNode(parameter.ParameterRootNode, parameterUserData);
      }
    }
  }

  /// <summary>
  /// Records every visited node in the map under a key made of a running index and the user-data
  /// prefix joined to the node's FullPath with a dot.
  /// </summary>
  public class OMIPropertiesAndParametersBrowserFillMapIndexAndPath2Node : OMIPropertiesAndParametersBrowserEx<string, string>
  {
    private MapIndexAndPath2Node m;

    public OMIPropertiesAndParametersBrowserFillMapIndexAndPath2Node(MapIndexAndPath2Node m)
    {
      this.m = m;
      // Numbering starts at 1. Index keeps rising across the property and parameter trees and
      // across repeated BrowseNodes calls on the same instance, unless the caller resets it.
      Index = 1;
    }

    protected override string onPropertyNode(PropertyNodeXO node, string userData)
    {
      // Post-increment, so the key takes the current Index before it rises. With prefix "P", the
      // first node with FullPath "A" gives (1, "P.A") and the next node gets index 2. Returning
      // userData unchanged gives every node the same prefix.
      m[new MapIndexAndPath2NodeKey(Index++, userData + "." + node.FullPath)] = node;
      return userData;
    }

    protected override string onParameterNode(PropertyNodeXO node, string userData)
    {
      m[new MapIndexAndPath2NodeKey(Index++, userData + "." + node.FullPath)] = node;
      return userData;
    }

    /// <summary>
    /// Public, so a caller can read how far numbering got or reset it between walks.
    /// </summary>
    public int Index { get; set; }
  }

  /// <summary>
  /// Same as the index variant but keyed by prefix plus FullPath alone, with no running index.
  /// </summary>
  public class OMIPropertiesAndParametersBrowserFillMapPath2Node : OMIPropertiesAndParametersBrowserEx<string, string>
  {
    private MapPath2Node m;

    public OMIPropertiesAndParametersBrowserFillMapPath2Node(MapPath2Node m)
    {
      this.m = m;
    }

    protected override string onPropertyNode(PropertyNodeXO node, string userData)
    {
      m[userData + "." + node.FullPath] = node;
      return userData;
    }

    protected override string onParameterNode(PropertyNodeXO node, string userData)
    {
      m[userData + "." + node.FullPath] = node;
      return userData;
    }
  }

  /// <summary>
  /// For each non-root node with a non-empty value type name, stores a detached template under that
  /// type name the first time the type is seen.
  /// </summary>
  class OMIPropertiesAndParametersBrowserFillMapTypeName2PropertyNodeTemplate : OMIPropertiesAndParametersBrowser<MapTypeName2PropertyNodeTemplate>
  {
    protected override MapTypeName2PropertyNodeTemplate onNode(PropertyNodeXO node, MapTypeName2PropertyNodeTemplate userData)
    {
      // ROOT nodes and nodes with an empty type name are skipped.
      if (node.NodeType != NodeType.ROOT && node.ValueTypeFullName != "")
      {
        // Only the first node of each type becomes its template; later nodes of the same type are
        // ignored.
        if (userData.ContainsKey(node.ValueTypeFullName) == false)
        {
          System.Diagnostics.Debug.Assert(node.FullPath.Contains("nt") == false);

          // The following walks clear the container and relink parents on this clone rather than
          // on the node in the live tree.
          PropertyNodeXO nodeTemplate = ((ICloneable)node).Clone() as PropertyNodeXO;
          // . Cleans node container
          new PropertyNodeBrowserClearNodeContainer().BrowseNode(nodeTemplate, null);
          //fill parents
          var pnb1 = new PropertyNodeBrowserUpdateNodeParents();
          // Starting from an empty holder makes the clone the root of its own tree: its parent and
          // main parent become null, and its children get the clone as both.
          pnb1.BrowseNode(nodeTemplate, new PropertyNodeBrowserUpdateNodeParents.ParentAndMainParentHolder());
          // . Store template for this
          userData[node.ValueTypeFullName] = nodeTemplate;
        }
      }

      return userData;
    }
  }

  /// <summary>
  /// Writes each node's TypeInformation under its value type name. Unlike the template walker, it
  /// has no root or empty-name filter.
  /// </summary>
  class OMIPropertiesAndParametersBrowserFillMapTypeName2TypeInfo : OMIPropertiesAndParametersBrowser<MapTypeName2TypeInformation>
  {
    protected override MapTypeName2TypeInformation onNode(PropertyNodeXO node, MapTypeName2TypeInformation userData)
    {
      userData[node.ValueTypeFullName] = node.TypeInformation;
      return userData;
    }
  }

  /// <summary>
  /// Update node OneMethodInfo
  /// </summary>
  public class OMIPropertiesAndParametersBrowserUpdateNodeOMI : OMIPropertiesAndParametersBrowser<OneMethodInfo>
  {
    /// <summary>
    /// Attaches the same method object to every node and passes it on unchanged.
    /// </summary>
    protected override OneMethodInfo onNode(PropertyNodeXO node, OneMethodInfo userData)
    {
      node.SetOMI(userData);
      return userData;
    }
  }

  /// <summary>
  /// Update node OneMethodInfoXO
  /// </summary>
  public class OMIXOPropertiesAndParametersBrowserUpdateNodeOMI : OMIPropertiesAndParametersBrowser<OneMethodInfoXO>
  {
    /// <summary>
    /// Same as above for the XO method object.
    /// </summary>
    protected override OneMethodInfoXO onNode(PropertyNodeXO node, OneMethodInfoXO userData)
    {
      node.SetOMI(userData);
      return userData;
    }
  }

  /// <summary>
  /// Update nodes' parents
  /// </summary>
  public class OMIPropertiesAndParametersBrowserUpdateNodesParents : OMIPropertiesAndParametersBrowserEx<OMIPropertiesAndParametersBrowserUpdateNodesParents.ParentAndMainParentHolder, OMIPropertiesAndParametersBrowserUpdateNodesParents.ParentAndMainParentHolder>
  {
    /// <summary>
    /// Carries the parent and main parent down the walk. Clone copies both references into a new
    /// holder.
    /// </summary>
    public class ParentAndMainParentHolder : ICloneable
    {
      public PropertyNodeXO ParentNode { get; set; }
      public PropertyNodeXO MainParentNode { get; set; }

      public ParentAndMainParentHolder()
      {
        ParentNode = null;
        MainParentNode = null;
      }

      public object Clone()
      {
        return new ParentAndMainParentHolder() { ParentNode = this.ParentNode, MainParentNode = this.MainParentNode };
      }
    }

    /// <summary>
    /// Gives each child its own copy of the holder that onPropertyNode has just changed in place.
    /// Without the copy, siblings would share one holder and see ParentNode pointing at whatever
    /// node was visited last.
    /// </summary>
    private class MYPropertiesNodeBrowser : PropertiesNodeBrowser
    {
      public MYPropertiesNodeBrowser(OMIPropertiesAndParametersBrowserUpdateNodesParents browser)
        : base(browser)
      {
      }

      protected override ParentAndMainParentHolder beforeBrowseOneChildNode(PropertyNodeXO childNode, ParentAndMainParentHolder childUserData, PropertyNodeXO node, ParentAndMainParentHolder userData)
      {
        return userData.Clone() as ParentAndMainParentHolder;
      }
    }
    /// <summary>
    /// Clones the holder returned by onParameterNode for each child.
    /// </summary>
    private class MYParametersNodeBrowser : ParametersNodeBrowser
    {
      public MYParametersNodeBrowser(OMIPropertiesAndParametersBrowserUpdateNodesParents browser)
        : base(browser)
      {
      }

      protected override ParentAndMainParentHolder beforeBrowseOneChildNode(PropertyNodeXO childNode, ParentAndMainParentHolder childUserData, PropertyNodeXO node, ParentAndMainParentHolder userData)
      {
        return childUserData.Clone() as ParentAndMainParentHolder;
      }
    }

    protected override PropertiesNodeBrowser allocPropertiesNodeBrowser()
    {
      return new MYPropertiesNodeBrowser(this);
    }

    protected override ParametersNodeBrowser allocParametersNodeBrowser()
    {
      return new MYParametersNodeBrowser(this);
    }

    /// <summary>
    /// Sets the node's links from the holder, then changes that same holder so the node becomes the
    /// parent. Main parent is the first node met with a null main parent. For R→C→G: R gets
    /// null/null, C gets R/R, G gets C/R.
    /// </summary>
    protected override ParentAndMainParentHolder onPropertyNode(PropertyNodeXO node, ParentAndMainParentHolder userData)
    {
      node.SetParentNode(userData.ParentNode);
      node.SetMainParentNode(userData.MainParentNode);

      userData.ParentNode = node;
      
      if (userData.MainParentNode == null)
      {
        userData.MainParentNode = node;
      }

      return userData;
    }

    /// <summary>
    /// Same linking as properties, but it works on a clone so the caller's holder is left
    /// unchanged.
    /// </summary>
    protected override ParentAndMainParentHolder onParameterNode(PropertyNodeXO node, ParentAndMainParentHolder userData)
    {
      node.SetParentNode(userData.ParentNode);
      node.SetMainParentNode(userData.MainParentNode);

      ParentAndMainParentHolder nextUserData = userData.Clone() as ParentAndMainParentHolder;
      nextUserData.ParentNode = node;

      if (nextUserData.MainParentNode == null)
      {
        nextUserData.MainParentNode = node;
      }

      return nextUserData;
    }
  }

  /// <summary>
  /// Update node value
  /// </summary>
  public class OMIPropertiesAndParametersBrowserUpdateNodeValue : OMIPropertiesAndParametersBrowser<object>
  {
    /// <summary>
    /// Re-assigns the node's current value to itself, with the second argument true, only when the
    /// flag call returns true.
    /// </summary>
    protected override object onNode(PropertyNodeXO node, object userData)
    {
      /*
       * Do not assign value because if 
       * set value reserialize (!!) node xml
       */
      if (node.GetAndResetNeedValueUpdateAfterSerialization())
      {
        node.SetValue(node.Getvalue(), true);
      }
      return userData;
    }
  }
}
