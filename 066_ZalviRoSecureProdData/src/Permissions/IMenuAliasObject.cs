using System;

namespace ZalviRo.Secure.ProdData.Permissions {
    /// <summary>
    /// This extends ISecuredObject but allows objects to special case their MenuAlias, that is, how much of it
    /// is grouped to create a permission class based whether on how they are created (in legacy) or on how the
    /// permissions module needs to consider them.
    /// </summary>
    /// <remarks>
    /// This class deals for instance with the requirement by which executed tasks must not exist in the system for
    /// a lifespan larger than, say, a week. All executed tasks grouped by user are grouped under the same
    /// menu alias, so any permission set against one of those tasks happens to be shared byt all the
    /// executed tasks in the same folder.
    /// This class forwards to the actual ISecuredObject, allowing to 'rename' how the menu alias is built, but without the need
    /// to create a new object of the actual type of the source ISecuredObject.
    /// </remarks>
    public interface IMenuAliasObject : ISecuredObject {

        /// <summary>
        /// Setting this changes the alias used to group permissions without replacing the wrapped
        /// object.
        /// </summary>
        String MenuAlias { get; set; }
    }

}
