/*
 * A general tree in which each node holds its value, an ordered list of children and a link to its
 * parent. The add and insert methods set Parent on a new node before attaching it; Traverse and
 * the two Flatten methods walk the tree depth first, a parent before its children.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ZalviRo.Core.Collections.Generic
{
    public class TreeNode<T>
    {
        private readonly T _value;
        private readonly List<TreeNode<T>> _children = new List<TreeNode<T>>();

        public TreeNode(T value)
        {
            _value = value;
        }

        public TreeNode<T> this[int i]
        {
            get { return _children[i]; }
        }

        public TreeNode<T> Parent { get; private set; }

        public T Value { get { return _value; } }

        public ReadOnlyCollection<TreeNode<T>> Children
        {
            // Wraps the live list, so the view shows later adds and removals but cannot make them.
            get { return _children.AsReadOnly(); }
        }

        public TreeNode<T> AddChild(T value)
        {
            var node = new TreeNode<T>(value) { Parent = this };
            _children.Add(node);
            return node;
        }
        
        /// <summary>
        /// Puts the new child first, whereas AddChild appends it last.
        /// </summary>
        public TreeNode<T> InsertChild(T value)
        {
            var node = new TreeNode<T>(value) { Parent = this };
            _children.Insert(0, node);
            return node;
        }
        
        /// <summary>
        /// Attaches the new node to the given parent, not to this node; this instance only serves
        /// as the call site.
        /// </summary>
        public TreeNode<T> InsertChild(TreeNode<T> parent, T value)
        {
            var node = new TreeNode<T>(value) { Parent = parent };
            parent._children.Add(node);
            return node;
        }

        public TreeNode<T>[] AddChildren(params T[] values)
        {
            return values.Select(AddChild).ToArray();
        }

        public bool RemoveChild(TreeNode<T> node)
        {
            return _children.Remove(node);
        }

        public void Traverse(Action<T> action)
        {
            action(Value);
            foreach (var child in _children)
                child.Traverse(action);
        }

        public IEnumerable<T> Flatten()
        {
            // Union drops repeated values, so equal values held by different nodes appear once;
            // order is a node first, then each child's subtree in turn.
            return new[] { Value }.Union(_children.SelectMany(x => x.Flatten()));
        }

        public IEnumerable<TreeNode<T>> FlattenNodes()
        {
            return new[] { this }.Union(_children.SelectMany(x => x.FlattenNodes()));
        }
    }
}
