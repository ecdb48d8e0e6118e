using System.Windows.Forms;

namespace ZalviRo.Data.Ddi.IDdi.BuilderModel.UI
{
    /// <summary>
    /// The driver's settings dialog: the builder model file and the data source its queries run on.
    /// </summary>
    public class FormConfig : Form
    {
        private readonly string _configurationName;
        private readonly Config _config = new Config();
        internal readonly TextBox BuilderModelFile = new TextBox { Left = 120, Top = 10, Width = 300 };
        internal readonly TextBox Datasource = new TextBox { Left = 120, Top = 40, Width = 300 };

        public FormConfig(string configurationName)
        {
            _configurationName = configurationName;
            _config.ReadConfig(configurationName);
            BuilderModelFile.Text = _config.BuilderModelFile;
            Datasource.Text = _config.Datasource;

            Text = configurationName;
            ClientSize = new System.Drawing.Size(430, 110);
            var ok = new Button { Text = "OK", Left = 260, Top = 75, DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", Left = 345, Top = 75, DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) =>
            {
                _config.BuilderModelFile = BuilderModelFile.Text;
                _config.Datasource = Datasource.Text;
                _config.WriteConfig(_configurationName);
            };
            Controls.AddRange(new Control[] {
                new Label { Text = "Builder model file", Left = 10, Top = 13, Width = 110 }, BuilderModelFile,
                new Label { Text = "Data source", Left = 10, Top = 43, Width = 110 }, Datasource, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
