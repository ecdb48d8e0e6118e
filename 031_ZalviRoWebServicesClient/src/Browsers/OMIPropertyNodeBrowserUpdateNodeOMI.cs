namespace ZalviRo.Web.Services.Client.Browsers
{
  /// <summary>
  /// Update node OneMethodInfoXO from root node browser
  /// </summary>
  public class OMIPropertyNodeBrowserUpdateNodeOMI : PropertyNodeBrowser<OneMethodInfoXO>
  {
    /// <summary>
    /// Gives every node in the tree the same method object.
    /// </summary>
    protected override OneMethodInfoXO onNode(PropertyNodeXO node, OneMethodInfoXO userData)
    {
      node.SetOMI(userData);
      return userData;
    }
  }
}
