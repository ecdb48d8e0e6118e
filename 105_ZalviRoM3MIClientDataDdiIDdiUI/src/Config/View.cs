using System;
using System.Windows.Forms;

namespace ZalviRo.M3.MI.Client.Data.Ddi.IDdi.UI.Config
{
    /// <summary>
    /// The M3 MI connection dialog: host, port, key, transaction filter and the cache options. Each
    /// edit goes through the controller once the control is left; the model's events put the stored
    /// value back in the control. OK and Apply save the configuration.
    /// </summary>
    internal partial class View : Form
    {
        private IModelRO model;
        private IController controller;

        public View(IModel model)
        {
            InitializeComponent();

            this.model = model;
            controller = new Controller(model);

            DialogResult = DialogResult.None;
            this.Text += " [" + model.ConfigurationName + "]";

            textBoxHost.Text = model.Host;
            numericUpDownPort.Value = Math.Max(numericUpDownPort.Minimum, Math.Min(numericUpDownPort.Maximum, model.Port));
            textBoxKey.Text = model.Key;
            textBoxTransactionFilter.Text = model.TransactionFilter;
            checkBoxDisableConnectionCache.Checked = model.DisableConnectionCache;
            checkBoxEnableIndexingSupport.Checked = model.EnableIndexingSupport;
            checkBoxEnableSynonymsSupport.Checked = model.EnableSynonymsSupport;

            // Apply starts disabled and is enabled only by model events.
            IDAPPLY.Enabled = false;
            model.ModelEventsHandler += modelEventHandler;
        }

        private void modelEventHandler(object sender, ModelEventArgs args)
        {
            IDAPPLY.Enabled = args.EventType != ModelEventArgs.EventTypeEnum.ConfigSaved;
            switch (args.EventType)
            {
                case ModelEventArgs.EventTypeEnum.HostChanged:
                    textBoxHost.Text = model.Host;
                    break;
                case ModelEventArgs.EventTypeEnum.PortChanged:
                    numericUpDownPort.Value = model.Port;
                    break;
                case ModelEventArgs.EventTypeEnum.KeyChanged:
                    textBoxKey.Text = model.Key;
                    break;
                case ModelEventArgs.EventTypeEnum.TransactionFilterChanged:
                    textBoxTransactionFilter.Text = model.TransactionFilter;
                    break;
            }
        }

        private void textBoxHost_Validated(object sender, EventArgs e)
        {
            controller.SetHost(textBoxHost.Text);
        }

        private void numericUpDownPort_Validated(object sender, EventArgs e)
        {
            controller.SetPort((int)numericUpDownPort.Value);
        }

        private void textBoxKey_Validated(object sender, EventArgs e)
        {
            controller.SetKey(textBoxKey.Text);
        }

        private void textBoxTransactionFilter_Validated(object sender, EventArgs e)
        {
            controller.SetTransactionFilter(textBoxTransactionFilter.Text);
        }

        private void checkBoxDisableConnectionCache_CheckedChanged(object sender, EventArgs e)
        {
            controller.SetDisableConnectionCache(checkBoxDisableConnectionCache.Checked);
        }

        private void checkBoxEnableIndexingSupport_CheckedChanged(object sender, EventArgs e)
        {
            controller.SetEnableIndexingSupport(checkBoxEnableIndexingSupport.Checked);
        }

        private void checkBoxEnableSynonymsSupport_CheckedChanged(object sender, EventArgs e)
        {
            controller.SetEnableSynonymsSupport(checkBoxEnableSynonymsSupport.Checked);
        }

        /// <summary>
        /// Saves and stays open; an error is shown and the dialog stays usable.
        /// </summary>
        private bool save()
        {
            try
            {
                // The control being edited has not been left yet, so it is validated first.
                ValidateChildren();
                controller.SaveConfig();
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        private void IDAPPLY_Click(object sender, EventArgs e)
        {
            save();
        }

        private void IDOK_Click(object sender, EventArgs e)
        {
            if (save())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void IDCANCEL_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
