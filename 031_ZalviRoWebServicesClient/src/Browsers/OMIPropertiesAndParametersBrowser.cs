/*
 * Adapts the two-value browser base to one user-data type: property and parameter nodes both go to
 * the single abstract onNode, and BrowseNodes calls the base BrowseNodes with userData given
 * twice.
 */
namespace ZalviRo.Web.Services.Client.Browsers {
public abstract class OMIPropertiesAndParametersBrowser<TUserData> : OMIPropertiesAndParametersBrowserEx<TUserData, TUserData>
{
  protected abstract TUserData onNode(PropertyNodeXO node, TUserData userData);

  protected override TUserData onPropertyNode(PropertyNodeXO node, TUserData userData)
  {
    return onNode(node, userData);
  }

  protected override TUserData onParameterNode(PropertyNodeXO node, TUserData userData)
  {
    return onNode(node, userData);
  }

  public void BrowseNodes(OneMethodInfo omi, TUserData userData)
  {
    BrowseNodes(omi, userData, userData);
  }
}
}
