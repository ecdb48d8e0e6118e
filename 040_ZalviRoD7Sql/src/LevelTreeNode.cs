/*
 * Integer-keyed tree node whose FullPath joins the ids from the root down to this node with
 * commas.
 */
using ZalviRo.dordelix.Collections;

namespace ZalviRo.D7Sql
{
    public class LevelTreeNode : TreeNode<int>
    {
        public LevelTreeNode() : base()
        {
        }

        public string FullPath
        {
            get
            {
                string p = Data.ToString();
                if(null==Parent)
                {
                    return p;
                }
                else
                {
                    // The recursion reaches the root first and builds the prefix, so id 5 under 2
                    // under root 1 gives "1,2,5".
                    return ((LevelTreeNode)Parent).FullPath + "," + p;
                }
            }
        }

        protected override TreeNode<int> allocTreeNode()
        {
            return new LevelTreeNode();
        }
    }
}
