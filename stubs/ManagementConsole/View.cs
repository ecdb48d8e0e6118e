// Stand-in for the MMC 3.0 SDK (Microsoft.ManagementConsole.dll): result views and the actions pane.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.ManagementConsole
{
    /// <summary>
    /// The result view of a selected scope node. The console creates it from the node's view
    /// description, then calls OnInitialize and OnShow.
    /// </summary>
    public abstract class View
    {
        public SnapIn SnapIn { get; internal set; }
        public ScopeNode ScopeNode { get; internal set; }
        public ViewDescription ViewDescription { get; internal set; }
        public ActionsPaneItemCollection ActionsPaneItems { get; } = new ActionsPaneItemCollection();

        /// <summary>Asks the console to select the node (and show its view).</summary>
        public void SelectScopeNode(ScopeNode node)
        {
            SnapIn.Host.Select(node);
        }

        protected virtual void OnInitialize(AsyncStatus status)
        {
        }

        protected virtual void OnShow()
        {
        }

        internal void Initialize() { OnInitialize(new AsyncStatus()); }

        internal void Show() { OnShow(); }
    }

    public class MmcListView : View
    {
    }

    public class HtmlView : View
    {
        public Uri Url => (ViewDescription as HtmlViewDescription)?.Url;
    }

    public abstract class ActionsPaneItem
    {
        public string DisplayName { get; set; }
        public string Description { get; set; }
    }

    public class ActionsPaneItemCollection : Collection<ActionsPaneItem>
    {
    }

    public class ActionEventArgs : EventArgs
    {
        public ActionEventArgs(Action action) { Action = action; }
        public Action Action { get; }
    }

    public class Action : ActionsPaneItem
    {
        public Action(string displayName, string description)
        {
            DisplayName = displayName;
            Description = description;
        }

        public event EventHandler<ActionEventArgs> Triggered;

        internal void Trigger() { Triggered?.Invoke(this, new ActionEventArgs(this)); }
    }

    public class ActionGroup : ActionsPaneItem
    {
        public ActionGroup(string displayName, string description)
        {
            DisplayName = displayName;
            Description = description;
        }

        public ActionsPaneItemCollection Items { get; } = new ActionsPaneItemCollection();
    }
}
