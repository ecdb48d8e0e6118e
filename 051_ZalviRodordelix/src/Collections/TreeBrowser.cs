/*
 * Depth-first, pre-order tree walk with hooks. BrowseNode runs beforeOnNode, onNode and
 * afterOnNode on a node, then walks each child in order. onNode's result becomes the child data;
 * each child's before and after hooks can replace it, and it passes from one child to the next.
 * Setting stop ends the walk after the current step and unwinds every level.
 */
namespace ZalviRo.dordelix.Collections
{
	public abstract class TreeBrowser<T, TUserData>
	{
		protected bool stop;
		protected abstract TUserData onNode(TreeNode<T> node, TUserData userData);

		protected virtual TUserData beforeOnNode(TreeNode<T> node, TUserData userData) { return userData; }
		protected virtual TUserData afterOnNode(TreeNode<T> node, TUserData userData) { return userData; }

		protected virtual TUserData beforeBrowseOneChildNode(TreeNode<T> childNode, TUserData childUserData, TreeNode<T> node, TUserData userData) { return childUserData; }
		protected virtual TUserData afterBrowseOneChildNode(TreeNode<T> childNode, TUserData childUserData, TreeNode<T> node, TUserData userData) { return childUserData; }

		protected virtual TUserData beforeExitBrowseNode(TreeNode<T> node, TUserData userData) { return userData; }

		public TUserData BrowseNode(TreeNode<T> node, TUserData userData)
		{
			userData = beforeOnNode(node, userData);
			TUserData userData_child = onNode(node, userData);
			userData = afterOnNode(node, userData);
			if (stop)
			{
				userData = beforeExitBrowseNode(node, userData);
				return userData;
			}
			foreach (TreeNode<T> tn in node.Children)
			{
				userData_child = beforeBrowseOneChildNode(tn, userData_child, node, userData);
				// The recursive result is not used; a child affects its parent only through
				// afterBrowseOneChildNode and the shared stop field.
				BrowseNode(tn, userData_child);
				userData_child = afterBrowseOneChildNode(tn, userData_child, node, userData);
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
}
