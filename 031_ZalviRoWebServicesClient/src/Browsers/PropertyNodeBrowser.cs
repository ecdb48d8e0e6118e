/*
 * A generic recursive walker that visits a PropertyNodeXO tree in pre-order: onNode runs on each
 * node, then its children are walked in order. User data is threaded down through onNode's result
 * and the per-child hooks, which by default pass values through unchanged. Setting stop ends the
 * walk after the current node or the current child. Subclasses set parent links, clear containers
 * or values, attach method info, or fill path-keyed maps.
 */
using System;
using ZalviRo.Data.Objects;

namespace ZalviRo.Web.Services.Client.Browsers
{
  #region PropertyNodeBrowser
  public abstract class PropertyNodeBrowser<TUserData>
  {
    /// <summary>
    /// Stop == true stop browsing
    /// </summary>
    protected bool stop;

    /// <summary>
    /// Its result, not the node's incoming user data, is what children receive by default.
    /// </summary>
    protected abstract TUserData onNode(PropertyNodeXO node, TUserData userData);

    protected virtual TUserData beforeOnNode(PropertyNodeXO node, TUserData userData)
    {
      return userData;
    }
    protected virtual TUserData afterOnNode(PropertyNodeXO node, TUserData userData)
    {
      return userData;
    }

    /// <summary>
    /// Receives the data meant for the child (onNode's result, or the previous child's after-hook
    /// result) and the parent's own userData. Whatever it returns is passed to the child.
    /// </summary>
    protected virtual TUserData beforeBrowseOneChildNode(PropertyNodeXO childNode, TUserData childUserData, PropertyNodeXO node, TUserData userData)
    {
      return childUserData;
    }

    /// <summary>
    /// Its result is carried on to the next sibling.
    /// </summary>
    protected virtual TUserData afterBrowseOneChildNode(PropertyNodeXO childNode, TUserData childUserData, PropertyNodeXO node, TUserData userData)
    {
      return childUserData;
    }

    protected virtual TUserData beforeExitBrowseNode(PropertyNodeXO node, TUserData userData)
    {
      return userData;
    }

    /// <summary>
    /// Returns the node's incoming userData after afterOnNode and beforeExitBrowseNode have run;
    /// onNode's result and the children's results are not returned. Recursion depth equals tree
    /// depth.
    /// </summary>
    public TUserData BrowseNode(PropertyNodeXO node, TUserData userData)
    {
      userData = beforeOnNode(node, userData);
      TUserData nodeUserData = onNode(node, userData);
      // afterOnNode receives the data from before onNode, not onNode's result.
      userData = afterOnNode(node, userData);

      // Checked right after the node's own callbacks, so when stop is set its children are never
      // visited.
      if (stop)
      {
        userData = beforeExitBrowseNode(node, userData);
        return userData;
      }

      foreach (PropertyNodeXO n in node.Children)
      {
        nodeUserData = beforeBrowseOneChildNode(n, nodeUserData, node, userData);
        BrowseNode(n, nodeUserData);
        nodeUserData = afterBrowseOneChildNode(n, nodeUserData, node, userData);

        // stop lives on this instance and is shared by the whole recursion, so when a descendant
        // sets it, the sibling loop ends at every level on the way back up.
        if (stop)
        {
          beforeExitBrowseNode(node, userData);
          return userData;
        }
      }


      userData = beforeExitBrowseNode(node, userData);

      return userData;
    }
  }
  #endregion
  #region PropertyNodeBrowserUpdateNodeParents
  /// <summary>
  /// Sets each node's parent and main parent, the main parent being the top node of the walk.
  /// </summary>
  public class PropertyNodeBrowserUpdateNodeParents : PropertyNodeBrowser<PropertyNodeBrowserUpdateNodeParents.ParentAndMainParentHolder>
  {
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
    /// Builds the child's holder from the parent's incoming userData. For root R starting from
    /// null/null, its child gets parent R and main R. A grandchild under child C gets parent C and
    /// main R.
    /// </summary>
    protected override ParentAndMainParentHolder beforeBrowseOneChildNode(PropertyNodeXO childNode, ParentAndMainParentHolder childUserData, PropertyNodeXO node, ParentAndMainParentHolder userData)
    {
      ParentAndMainParentHolder nextUserData = userData.Clone() as ParentAndMainParentHolder;
      if (nextUserData.MainParentNode == null)
      {
        nextUserData.MainParentNode = node;
      }
      nextUserData.ParentNode = node;

      return nextUserData;
    }
    /// <summary>
    /// Applies the parent and main parent from the incoming holder to the node.
    /// </summary>
    protected override ParentAndMainParentHolder onNode(PropertyNodeXO node, ParentAndMainParentHolder userData)
    {
      node.SetParentNode(userData.ParentNode);
      node.SetMainParentNode(userData.MainParentNode);

      ParentAndMainParentHolder newUserData = new ParentAndMainParentHolder();
      newUserData.ParentNode = node;
      if (userData.MainParentNode != null)
      {
        newUserData.MainParentNode = userData.MainParentNode;
      }
      else
      {
        newUserData.MainParentNode = node;
      }

      return newUserData;
    }
  }


  #endregion
  #region PropertyNodeBrowserClearNodeContainer
  /// <summary>
  /// Clear node container
  /// </summary>
  public class PropertyNodeBrowserClearNodeContainer : PropertyNodeBrowser<object>
  {
    /// <summary>
    /// Clears the container of every node in the tree.
    /// </summary>
    protected override object onNode(PropertyNodeXO node, object userData)
    {
      node.SetContainer(null);
      return userData;
    }
  }
  #endregion
  #region PropertyNodeBrowserClearNodeValue
  /// <summary>
  /// Sets every node's Value to null.
  /// </summary>
  public class PropertyNodeBrowserClearNodeValue : PropertyNodeBrowser<object>
  {
    protected override object onNode(PropertyNodeXO node, object userData)
    {
      try
      {
        node.Value = null;
      }
      catch (System.Reflection.TargetInvocationException e)
      {
        // A TargetInvocationException whose inner exception is an ArgumentException is swallowed
        // and the walk continues. Any other one is rethrown with its stack intact.
        bool b = true;
        if ((e.InnerException != null) && (e.InnerException is System.ArgumentException))
        {
          b = false;
        }
        if (b)
        {
          throw;
        }
      }
      return userData;
    }
  }
  #endregion
  #region PropertyNodeBrowserUpdateNodeOMI
  /// <summary>
  /// Update node OneMethodInfo from root node browser
  /// </summary>
  public class PropertyNodeBrowserUpdateNodeOMI : PropertyNodeBrowser<OneMethodInfo>
  {
    protected override OneMethodInfo onNode(PropertyNodeXO node, OneMethodInfo userData)
    {
      node.SetOMI(userData);
      return userData;
    }
  }
  #endregion

  #region PropertyNodeBrowserFillMapIndexAndPath2Node
  /// <summary>
  /// Fill MapIndexAndPath2Node with PropertyNodeXO
  /// </summary>
  public class PropertyNodeBrowserFillMapIndexAndPath2Node : PropertyNodeBrowser<string>
  {
    /// <summary>
    /// Stays UNDEFINED (0) when the single-argument constructor is used, and is added to every key.
    /// </summary>
    private MapIndexAndPath2Node m;
    private ParameterDirectionEnum nodeFlags;

    public PropertyNodeBrowserFillMapIndexAndPath2Node(MapIndexAndPath2Node m)
    {
      this.m = m;
      Index = 1;
    }

    public PropertyNodeBrowserFillMapIndexAndPath2Node(MapIndexAndPath2Node m, ParameterDirectionEnum nodeFlags)
    {
      this.m = m;
      Index = 1;
      this.nodeFlags = nodeFlags;
    }

    protected override string onNode(PropertyNodeXO node, string userData)
    {
      // Post-increment: the key takes the current Index, starting at 1, plus prefix "." FullPath
      // and the flags.
      m[new MapIndexAndPath2NodeKey(Index++, userData + "." + node.FullPath, nodeFlags)] = node;
      return userData;
    }

    public int Index { get; set; }
  }
  #endregion
  #region PropertyNodeBrowserFillMapPath2Node
  /// <summary>
  /// Fill MapPath2Node with with PropertyNodeXO
  /// </summary>
  public class PropertyNodeBrowserFillMapPath2Node : PropertyNodeBrowser<string>
  {
    private MapPath2Node m;

    public PropertyNodeBrowserFillMapPath2Node(MapPath2Node m)
    {
      this.m = m;
    }

    /// <summary>
    /// The key is the prefix joined to FullPath with a dot, with no index.
    /// </summary>
    protected override string onNode(PropertyNodeXO node, string userData)
    {
      m[userData + "." + node.FullPath] = node;
      return userData;
    }
  }
  #endregion
}
