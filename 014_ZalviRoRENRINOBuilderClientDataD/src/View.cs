using System;
using System.Linq;
using System.Windows.Forms;
using ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.UI.Config;

namespace ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.UI
{
    /// <summary>
    /// The driver's configuration dialog: the projects (alias and path), the indexing and synonyms
    /// options. Each edit goes through the controller; the lists are redrawn from the model's events.
    /// </summary>
    class View : Form
    {
        private readonly IModelRO _model;
        private readonly IController _controller;

        private readonly ListView _projects = new ListView { Name = "projects", Left = 10, Top = 10, Width = 460, Height = 150, View = System.Windows.Forms.View.Details, FullRowSelect = true, MultiSelect = false };
        private readonly TextBox _alias = new TextBox { Name = "alias", Left = 90, Top = 170, Width = 380 };
        private readonly TextBox _path = new TextBox { Name = "path", Left = 90, Top = 200, Width = 380 };
        private readonly CheckBox _indexing = new CheckBox { Name = "indexing", Text = "Enable indexing support", Left = 10, Top = 265, Width = 220 };
        private readonly CheckBox _synonyms = new CheckBox { Name = "synonyms", Text = "Enable synonyms support", Left = 240, Top = 265, Width = 220 };

        public View(Model model)
        {
            _model = model;
            _controller = new Controller(model);

            Text = "Configuration " + model.ConfigurationName;
            ClientSize = new System.Drawing.Size(480, 330);
            _projects.Columns.Add("Alias", 140);
            _projects.Columns.Add("Project", 300);

            var add = new Button { Name = "add", Text = "Add", Left = 10, Top = 230 };
            var remove = new Button { Name = "remove", Text = "Remove", Left = 95, Top = 230 };
            var rename = new Button { Name = "rename", Text = "Rename", Left = 180, Top = 230 };
            var setPath = new Button { Name = "setPath", Text = "Set path", Left = 265, Top = 230 };
            var ok = new Button { Name = "ok", Text = "OK", Left = 310, Top = 295 };
            var cancel = new Button { Name = "cancel", Text = "Cancel", Left = 395, Top = 295, DialogResult = DialogResult.Cancel };

            add.Click += (s, e) => Do(() => _controller.AddProject(_path.Text, _model.DisableAutomaticImpersonationAccordingToCurrentUser));
            remove.Click += (s, e) => Do(() => _controller.RemoveProject(SelectedAlias()));
            rename.Click += (s, e) => Do(() => _controller.ModifyAlias(SelectedAlias(), _alias.Text));
            setPath.Click += (s, e) => Do(() => { _controller.ModifyProjectPath(SelectedAlias(), _path.Text); ShowProjects(); });
            _indexing.CheckedChanged += (s, e) => _controller.SetEnableIndexingSupport(_indexing.Checked);
            _synonyms.CheckedChanged += (s, e) => _controller.SetEnableSynonymsSupport(_synonyms.Checked);
            ok.Click += (s, e) => Do(() => { _controller.SaveConfig(); DialogResult = DialogResult.OK; });
            _projects.SelectedIndexChanged += (s, e) =>
            {
                if (_projects.SelectedItems.Count == 1)
                {
                    _alias.Text = _projects.SelectedItems[0].Text;
                    _path.Text = _projects.SelectedItems[0].SubItems[1].Text;
                }
            };

            Controls.AddRange(new Control[] { _projects,
                new Label { Text = "Alias", Left = 10, Top = 173, Width = 75 }, _alias,
                new Label { Text = "Project file", Left = 10, Top = 203, Width = 75 }, _path,
                add, remove, rename, setPath, _indexing, _synonyms, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;

            _indexing.Checked = _model.EnableIndexingSupport;
            _synonyms.Checked = _model.EnableSynonymsSupport;
            ShowProjects();
            _model.ModelEventsHandler += (sender, args) =>
            {
                if (args.EventType == ModelEventArgs.EventTypeEnum.ProjectsChanged)
                    ShowProjects();
            };
        }

        private string SelectedAlias()
        {
            return _projects.SelectedItems.Count == 1 ? _projects.SelectedItems[0].Text : _alias.Text;
        }

        private void ShowProjects()
        {
            _projects.Items.Clear();
            foreach (var project in _model.Projects.OrderBy(p => p.Key))
                _projects.Items.Add(new ListViewItem(new[] { project.Key, project.Value }));
        }

        private void Do(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
