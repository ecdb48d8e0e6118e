/*
 * Tree node holding an int whose FullPath joins the values from the root down with commas, e.g.
 * "0,2"; allocTreeNode returns a LevelTreeNode, which FullPath's cast of Parent requires.
 */
using ZalviRo.dordelix.Collections;

namespace ZalviRo.Web.Services.Client.Data.D7Sql.Common.__TO_REMOVE
{
    internal class LevelTreeNode : TreeNode<int>
    {
        public LevelTreeNode()
        {
        }

        public string FullPath
        {
            get
            {
                string retVal = Data.ToString(); 
                if (Parent == null) return retVal;
                return ((LevelTreeNode)Parent).FullPath + "," + retVal;
            }
        }

        protected override TreeNode<int> allocTreeNode()
        {
            return new LevelTreeNode();
        }
    }
}
