// Stand-in console host (mmc.exe, Windows-only): loads a snap-in and shows its scope tree, the result
// view of the selected node and the view's actions in a Windows Forms window. A script (--script
// file) can drive it: answer (the next dialog), expand, select, action, page (the HTML page's calls
// through the snap-in's HTML link control), tree, quit; each step is echoed on stdout.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Interop.MMCSnapInHTMLLink;
using View = Microsoft.ManagementConsole.View;

namespace MmcHost
{
    public class ConsoleWindow : Form
    {
        private readonly ConsoleHost host;
        private readonly TreeView tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly TextBox result = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };
        private readonly FlowLayoutPanel actions = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 200, FlowDirection = FlowDirection.TopDown };
        private readonly Queue<string> script;
        private bool refreshing;

        public ConsoleWindow(ConsoleHost host, IEnumerable<string> script)
        {
            this.host = host;
            this.script = new Queue<string>(script);
            Text = "Console Root";
            Size = new Size(900, 600);
            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, SplitterDistance = 300 };
            split.Panel1.Controls.Add(tree);
            split.Panel2.Controls.Add(result);
            Controls.Add(split);
            Controls.Add(actions);
            host.Console.Owner = this;
            host.Console.Message += (s, m) => Out(m);
            host.TreeChanged += (s, e) => RefreshTree();
            host.NodeChanged += (s, n) => RefreshTree();
            host.ViewShown += (s, v) => ShowView(v);
            tree.BeforeExpand += (s, e) => { if (!refreshing) host.Expand((ScopeNode)e.Node.Tag); };
            tree.AfterSelect += (s, e) => { if (!refreshing && host.Selected != e.Node.Tag) host.Select((ScopeNode)e.Node.Tag); };
            Shown += (s, e) => { RefreshTree(); BeginInvoke(new MethodInvoker(RunScript)); };
        }

        private static void Out(string line)
        {
            System.Console.WriteLine(line);
        }

        private void RefreshTree()
        {
            refreshing = true;
            HashSet<ScopeNode> open = new HashSet<ScopeNode>(All(tree.Nodes).Where(n => n.IsExpanded).Select(n => (ScopeNode)n.Tag));
            tree.BeginUpdate();
            tree.Nodes.Clear();
            if (host.SnapIn.RootNode != null)
            {
                tree.Nodes.Add(Build(host.SnapIn.RootNode, open));
            }
            tree.EndUpdate();
            refreshing = false;
        }

        private static IEnumerable<TreeNode> All(TreeNodeCollection nodes)
        {
            foreach (TreeNode n in nodes)
            {
                yield return n;
                foreach (TreeNode c in All(n.Nodes)) yield return c;
            }
        }

        private TreeNode Build(ScopeNode node, HashSet<ScopeNode> open)
        {
            TreeNode t = new TreeNode(node.DisplayName) { Tag = node };
            foreach (ScopeNode child in node.Children)
            {
                t.Nodes.Add(Build(child, open));
            }
            if (t.Nodes.Count == 0)
            {
                t.Nodes.Add(new TreeNode("..."));  // expandable until the snap-in was asked
            }
            if (open.Contains(node)) t.Expand();
            if (host.Selected == node) tree.SelectedNode = t;
            return t;
        }

        private void ShowView(View view)
        {
            List<string> lines = new List<string> { view.ScopeNode.DisplayName };
            if (view is HtmlView)
            {
                lines.Add("page: " + ((HtmlView)view).Url);
                Interop.MmcTalkWithUrlView.IShare share = new Interop.MmcTalkWithUrlView.ShareClass();
                lines.Add("server: " + share.XMLCSId + "  subscriber: " + share.XMLCEId);
                lines.Add(share.XMLData);
            }
            else
            {
                lines.AddRange(view.ScopeNode.Children.Select(c => "  " + c.DisplayName));
            }
            result.Text = string.Join(System.Environment.NewLine, lines);
            actions.Controls.Clear();
            foreach (Microsoft.ManagementConsole.Action a in ConsoleHost.Actions(view))
            {
                Button b = new Button { Text = a.DisplayName, Width = 190 };
                string name = a.DisplayName;
                b.Click += (s, e) => host.Run(name);
                actions.Controls.Add(b);
            }
        }

        private void PrintTree(ScopeNode node, string indent)
        {
            Out(indent + node.DisplayName);
            foreach (ScopeNode c in node.Children) PrintTree(c, indent + "  ");
        }

        /// <summary>One step at a time, each after the window has handled what the last one did.</summary>
        private void RunScript()
        {
            if (script.Count == 0) return;
            string line = script.Dequeue().Trim();
            if (line.Length > 0 && !line.StartsWith("#"))
            {
                Out("> " + line);
                try
                {
                    if (!Step(line)) return;
                }
                catch (Exception e)
                {
                    Out("error: " + e.Message);
                    System.Environment.ExitCode = 1;
                }
            }
            BeginInvoke(new MethodInvoker(RunScript));
        }

        private ScopeNode Node(string path)
        {
            ScopeNode node = host.Find(path);
            if (node == null) throw new ArgumentException("no node " + path);
            return node;
        }

        private bool Step(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "answer":
                    string[] parts = rest.Split(' ');
                    SnapInConsole.Answer answer = new SnapInConsole.Answer { Result = (DialogResult)Enum.Parse(typeof(DialogResult), parts[0]) };
                    foreach (string field in parts.Skip(1))
                    {
                        int eq = field.IndexOf('=');
                        answer.Fields[field.Substring(0, eq)] = field.Substring(eq + 1);
                    }
                    host.Console.Answers.Enqueue(answer);
                    break;
                case "expand":
                    host.Expand(Node(rest));
                    break;
                case "select":
                    host.Select(Node(rest));
                    break;
                case "action":
                    host.Run(rest);
                    break;
                case "tree":
                    PrintTree(host.SnapIn.RootNode, "  ");
                    break;
                case "page":
                    Page(rest);
                    break;
                case "quit":
                    Close();
                    return false;
                default:
                    throw new ArgumentException("unknown step " + words[0]);
            }
            return true;
        }

        /// <summary>The page of the view calls the snap-in through the control it finds in the running-object table.</summary>
        private void Page(string call)
        {
            MMCSnapInHTMLLinkXOClass link = MMCSnapInHTMLLinkXOClass.RunningObjects.Last();
            string reply = "";
            if (call == "status")
            {
                link.Raise(s => s.GetStatusTextOfXMLCE("", "", ref reply));
            }
            else if (call.StartsWith("execute "))
            {
                string command = call.Substring(8);
                link.Raise(s => s.ExecuteOnXMLCE("", "", command, ref reply));
            }
            else
            {
                throw new ArgumentException("unknown page call " + call);
            }
            Out(reply + (link.LastErrorCode != 0 || link.LastErrorDescription != "" ? "  (error " + link.LastErrorCode + ": " + link.LastErrorDescription + ")" : ""));
            result.AppendText(System.Environment.NewLine + call + ": " + reply);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            host.Shutdown();
            base.OnFormClosed(e);
        }
    }

    internal static class Program
    {
        /// <summary>MmcHost.exe [snap-in class] [--script file]; the snap-in is looked for in ZalviRo.dll.</summary>
        [STAThread]
        private static int Main(string[] args)
        {
            string typeName = null;
            List<string> script = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--script") script.AddRange(File.ReadAllLines(args[++i]));
                else typeName = args[i];
            }
            Application.EnableVisualStyles();
            ConsoleHost host = ConsoleHost.Load(typeof(SnapIn).Assembly, typeName);
            System.Console.WriteLine("loaded " + host.SnapIn.GetType().FullName + ", root " + host.SnapIn.RootNode.DisplayName);
            Application.Run(new ConsoleWindow(host, script));
            return System.Environment.ExitCode;
        }
    }
}
