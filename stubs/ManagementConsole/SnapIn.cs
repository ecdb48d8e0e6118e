// Stand-in for the MMC 3.0 SDK (Microsoft.ManagementConsole.dll, Windows-only, not served): the snap-in
// base class, its attributes, its image list, its installer and the console it shows dialogs through;
// only the members the snap-in (091) calls. The console's side (mmc.exe) is MmcHost.ConsoleHost.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.ManagementConsole.Advanced;

namespace Microsoft.ManagementConsole
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SnapInSettingsAttribute : Attribute
    {
        public SnapInSettingsAttribute(string guid) { Guid = new Guid(guid); }
        public Guid Guid { get; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SnapInAboutAttribute : Attribute
    {
        public SnapInAboutAttribute(string resourceModule) { ResourceModule = resourceModule; }
        public string ResourceModule { get; }
    }

    /// <summary>Registers a snap-in for the console; InstallUtil runs it.</summary>
    public class SnapInInstaller : System.Configuration.Install.Installer
    {
    }

    /// <summary>Operation status handed to asynchronous notifications.</summary>
    public class AsyncStatus
    {
        public string Title { get; set; }
        public void ReportProgress(int workProcessed, int totalWork, string statusText) { Title = statusText; }
    }

    /// <summary>
    /// Images of the scope tree. AddStrip cuts a strip of square images (as high as the strip) and
    /// returns the index of the first one.
    /// </summary>
    public class SnapInImageList
    {
        public List<Image> Images { get; } = new List<Image>();

        public int AddStrip(Image strip)
        {
            int first = Images.Count;
            int side = Math.Max(1, strip.Height);
            for (int x = 0; x + side <= Math.Max(side, strip.Width); x += side)
            {
                Bitmap one = new Bitmap(side, side);
                using (Graphics g = Graphics.FromImage(one))
                {
                    g.DrawImage(strip, new Rectangle(0, 0, side, side), new Rectangle(x, 0, side, side), GraphicsUnit.Pixel);
                }
                Images.Add(one);
            }
            return first;
        }
    }

    /// <summary>
    /// Dialogs shown for the snap-in, modal to the console. Answers queued by the console's user
    /// (a script) fill the next dialog and close it; without one the dialog waits for the user.
    /// </summary>
    public class SnapInConsole
    {
        public sealed class Answer
        {
            public DialogResult Result = DialogResult.OK;
            public Dictionary<string, string> Fields = new Dictionary<string, string>();
        }

        public Queue<Answer> Answers { get; } = new Queue<Answer>();
        public IWin32Window Owner { get; set; }
        public event EventHandler<string> Message;

        public DialogResult ShowDialog(MessageBoxParameters parameters)
        {
            Message?.Invoke(this, parameters.Caption + ": " + parameters.Text);
            if (Answers.Count > 0)
            {
                return Answers.Dequeue().Result;
            }
            return MessageBox.Show(Owner, parameters.Text, parameters.Caption, parameters.Buttons, parameters.Icon);
        }

        public DialogResult ShowDialog(Form form)
        {
            Message?.Invoke(this, "dialog " + form.Text);
            if (Answers.Count > 0)
            {
                Answer answer = Answers.Dequeue();
                form.Shown += (s, e) =>
                {
                    foreach (KeyValuePair<string, string> field in answer.Fields)
                    {
                        foreach (Control c in form.Controls.Find(field.Key, true))
                        {
                            c.Text = field.Value;
                        }
                    }
                    if (answer.Result == DialogResult.OK && form.AcceptButton != null)
                    {
                        form.AcceptButton.PerformClick();
                    }
                    else
                    {
                        form.DialogResult = answer.Result;
                    }
                };
            }
            return Owner == null ? form.ShowDialog() : form.ShowDialog(Owner);
        }

        public DialogResult ShowDialog(CommonDialog dialog)
        {
            if (Answers.Count > 0)
            {
                Answer answer = Answers.Dequeue();
                string file;
                if (dialog is FileDialog && answer.Fields.TryGetValue("FileName", out file))
                {
                    ((FileDialog)dialog).FileName = file;
                }
                return answer.Result;
            }
            return dialog.ShowDialog(Owner);
        }
    }

    /// <summary>
    /// A snap-in: its scope tree (RootNode), its images and its console. The console host calls
    /// OnInitialize after loading it and OnShutdown before unloading it.
    /// </summary>
    public abstract class SnapIn
    {
        private ScopeNode rootNode;

        public SnapInConsole Console { get; internal set; } = new SnapInConsole();
        public SnapInImageList SmallImages { get; } = new SnapInImageList();
        internal MmcHost.ConsoleHost Host { get; set; }

        public ScopeNode RootNode
        {
            get { return rootNode; }
            set
            {
                rootNode = value;
                if (value != null)
                {
                    value.OwnerSnapIn = this;
                }
                Host?.OnTreeChanged();
            }
        }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnShutdown(AsyncStatus status)
        {
        }

        internal void Initialize() { OnInitialize(); }

        internal void Shutdown() { OnShutdown(new AsyncStatus()); }
    }
}
