// Stand-in for the MMC 3.0 SDK (Microsoft.ManagementConsole.dll): scope nodes, their children and the
// view descriptions that tell the console which result view a node shows.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.ManagementConsole
{
    [Flags]
    public enum StandardVerbs
    {
        None = 0,
        Copy = 1,
        Delete = 2,
        Paste = 4,
        Print = 8,
        Properties = 16,
        Refresh = 32,
        Rename = 64
    }

    [Flags]
    public enum MmcListViewOptions
    {
        None = 0,
        ExcludeScopeNodes = 1,
        SingleSelect = 2
    }

    public class ScopeNode
    {
        private string displayName = "";

        public ScopeNode()
        {
            Children = new ScopeNodeCollection(this);
        }

        internal SnapIn OwnerSnapIn;

        public SnapIn SnapIn => OwnerSnapIn ?? Parent?.SnapIn;
        public ScopeNode Parent { get; internal set; }
        public ScopeNodeCollection Children { get; }
        public ViewDescriptionCollection ViewDescriptions { get; } = new ViewDescriptionCollection();
        public StandardVerbs EnabledStandardVerbs { get; set; }
        public int ImageIndex { get; set; }
        public int SelectedImageIndex { get; set; }

        public string DisplayName
        {
            get { return displayName; }
            set
            {
                displayName = value ?? "";
                SnapIn?.Host?.OnNodeChanged(this);
            }
        }

        /// <summary>Called by the console the first time the node is expanded.</summary>
        protected virtual void OnExpand(AsyncStatus status)
        {
        }

        internal void Expand() { OnExpand(new AsyncStatus()); }
    }

    public class ScopeNodeCollection : Collection<ScopeNode>
    {
        private readonly ScopeNode owner;

        internal ScopeNodeCollection(ScopeNode owner) { this.owner = owner; }

        protected override void InsertItem(int index, ScopeNode item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
            owner.SnapIn?.Host?.OnTreeChanged();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
            owner.SnapIn?.Host?.OnTreeChanged();
        }
    }

    public class ViewDescription
    {
        public string DisplayName { get; set; }
        public Type ViewType { get; set; }
    }

    public class MmcListViewDescription : ViewDescription
    {
        public MmcListViewOptions Options { get; set; }
    }

    public class HtmlViewDescription : ViewDescription
    {
        public Uri Url { get; set; }
    }

    public class ViewDescriptionCollection : Collection<ViewDescription>
    {
        public int DefaultIndex { get; set; }
    }
}
