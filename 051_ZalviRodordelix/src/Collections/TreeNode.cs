/*
 * Generic tree nodes that hold data, a parent link, a child list and a free Tag; subclasses supply
 * allocTreeNode so Add and Clone can create nodes of their own type. Tree is a node with no parent
 * that also holds root data.
 */
using ZalviRo.dordelix.Misc;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace ZalviRo.dordelix.Collections
{
    public class TreeNodes<T>:List<TreeNode<T>>        
    {
    }

    public abstract class TreeNode<T> :  ICloneable
	{
		public T Data { get; set; }
		public TreeNode<T> Parent { get; set; }		
		public TreeNodes<T> Children = new TreeNodes<T>();
        public object Tag;

        protected abstract TreeNode<T> allocTreeNode();

        protected TreeNode() { }
        protected TreeNode(TreeNode<T> parent) { Parent = parent; }
        protected TreeNode(TreeNode<T> parent, T data) { Parent = parent; Data = data; }

        public TreeNode<T> Add(T data)
        {
            TreeNode<T> tn = allocTreeNode();
            tn.Parent = this;
            tn.Data = data;
            Children.Add(tn);
            return tn;
        }

        /// <summary>
        /// Unlike Add(T), this does not set tn.Parent; the caller must link it.
        /// </summary>
        public void Add(TreeNode<T> tn)
        {
            Children.Add(tn);
        }

        /// <summary>
        /// Deep copy of the subtree: each child clone is re-parented to the new node, while the top
        /// clone keeps the original Parent without being added to its Children; Tag is not copied.
        /// </summary>
        public object Clone()
        {
            TreeNode<T> clone = allocTreeNode();
            clone.Parent = Parent;
            clone.Data = Data;
            foreach (var child in Children)
            {
                var cloneChild = (TreeNode<T>)child.Clone();
                cloneChild.Parent = clone;
                clone.Children.Add(cloneChild);
            }
            return clone;
        }
    }

    public abstract class Tree<TRootData, T> : TreeNode<T>
    {
        TRootData RootData; 
        public Tree():base(null) { }
        public Tree(TRootData rootData):base(null) {RootData = rootData; }
        public Tree(TRootData rootData, T data):base(null, data) { RootData = rootData; }
    }
}
