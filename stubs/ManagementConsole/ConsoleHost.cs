// Stand-in for the console (mmc.exe) side of MMC: loads a snap-in, keeps its scope tree, expands
// nodes, shows the selected node's result view and runs the view's actions. The window of
// stubs/ManagementConsole/MmcHost shows it; tests drive it directly.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ManagementConsole;

namespace MmcHost
{
    public class ConsoleHost
    {
        private readonly HashSet<ScopeNode> expanded = new HashSet<ScopeNode>();

        public ConsoleHost(SnapIn snapIn)
        {
            SnapIn = snapIn;
            snapIn.Host = this;
        }

        public SnapIn SnapIn { get; }
        public SnapInConsole Console => SnapIn.Console;
        public View CurrentView { get; private set; }
        public ScopeNode Selected => CurrentView?.ScopeNode;

        /// <summary>The tree got or lost nodes.</summary>
        public event EventHandler TreeChanged;
        /// <summary>A node's name changed.</summary>
        public event EventHandler<ScopeNode> NodeChanged;
        /// <summary>Another node's view is shown.</summary>
        public event EventHandler<View> ViewShown;

        /// <summary>Creates the snap-in named (or the first [SnapInSettings] class of the assembly) and initializes it.</summary>
        public static ConsoleHost Load(System.Reflection.Assembly assembly, string typeName)
        {
            Type type = typeName != null ? assembly.GetType(typeName, true)
                : assembly.GetTypes().First(t => typeof(SnapIn).IsAssignableFrom(t) && t.IsDefined(typeof(SnapInSettingsAttribute), false));
            ConsoleHost host = new ConsoleHost((SnapIn)Activator.CreateInstance(type));
            host.SnapIn.Initialize();
            return host;
        }

        internal void OnTreeChanged() { TreeChanged?.Invoke(this, EventArgs.Empty); }

        internal void OnNodeChanged(ScopeNode node) { NodeChanged?.Invoke(this, node); }

        /// <summary>The node at a path of display names joined by "/", starting with the root's.</summary>
        public ScopeNode Find(string path)
        {
            ScopeNode node = SnapIn.RootNode;
            string[] names = path.Split('/');
            if (node == null || node.DisplayName != names[0])
            {
                return null;
            }
            for (int i = 1; i < names.Length && node != null; i++)
            {
                node = node.Children.FirstOrDefault(c => c.DisplayName.TrimEnd('*') == names[i]);
            }
            return node;
        }

        /// <summary>The console asks a node for its children the first time it is expanded.</summary>
        public void Expand(ScopeNode node)
        {
            if (expanded.Add(node))
            {
                node.Expand();
            }
        }

        /// <summary>Selects a node: creates the view its default description names and shows it.</summary>
        public View Select(ScopeNode node)
        {
            if (node.ViewDescriptions.Count == 0)
            {
                return CurrentView;
            }
            ViewDescription description = node.ViewDescriptions[node.ViewDescriptions.DefaultIndex];
            View view = (View)Activator.CreateInstance(description.ViewType, true);
            view.SnapIn = SnapIn;
            view.ScopeNode = node;
            view.ViewDescription = description;
            CurrentView = view;
            view.Initialize();
            view.Show();
            ViewShown?.Invoke(this, view);
            return view;
        }

        /// <summary>The actions of a view, groups flattened.</summary>
        public static IEnumerable<Microsoft.ManagementConsole.Action> Actions(View view)
        {
            return Flatten(view.ActionsPaneItems);
        }

        private static IEnumerable<Microsoft.ManagementConsole.Action> Flatten(IEnumerable<ActionsPaneItem> items)
        {
            foreach (ActionsPaneItem item in items)
            {
                if (item is Microsoft.ManagementConsole.Action)
                {
                    yield return (Microsoft.ManagementConsole.Action)item;
                }
                else if (item is ActionGroup)
                {
                    foreach (Microsoft.ManagementConsole.Action a in Flatten(((ActionGroup)item).Items))
                    {
                        yield return a;
                    }
                }
            }
        }

        /// <summary>Runs the current view's action of that name.</summary>
        public void Run(string actionName)
        {
            Microsoft.ManagementConsole.Action action = Actions(CurrentView).FirstOrDefault(a => a.DisplayName == actionName);
            if (action == null)
            {
                throw new InvalidOperationException("no action '" + actionName + "' on " + CurrentView.ScopeNode.DisplayName);
            }
            action.Trigger();
        }

        /// <summary>Unloads the snap-in.</summary>
        public void Shutdown()
        {
            SnapIn.Shutdown();
        }
    }
}
