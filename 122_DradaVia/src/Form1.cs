/*
 * Main window with one toggle button that starts and stops a Server built from the XML config next
 * to the executable. The form holds the only Server reference, and the button acts on whether that
 * reference is set. Closing the form stops the server. Holding Ctrl while clicking only writes a
 * default config file.
 */
using ZalviRo.dordelix;
using ZalviRo.Core.Exceptions;
using ZalviRo.Core.Forms;
using System;
using System.Windows.Forms;

namespace DradaVia
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Null while stopped; the click handler treats non-null as running.
        /// </summary>
        private Server server;

        public Form1()
        {
            InitializeComponent();

        }

        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                using (WaitCursor _wc = new WaitCursor(this))
                {

                    // if control key is pressed create default configuration file
                    // this is intentionnaly undocumented and left for the developer
                    if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                    {
                        // StreamWriter overwrites any existing config file with the single
                        // "default" host entry.
                        Config _defaultConfig = new Config();
                        string _destinationConfigFilePath = this.getConfigFilePath();
                        _defaultConfig.Save(_destinationConfigFilePath);
                        return;
                    }


                    if (this.server != null)
                    {
                        this.button1.Text = "Start";
                        this.stop();
                    }
                    else
                    {
                        Config _loadedConfig = Config.Load(Config.GetDefaultConfigFilePath());

                        // If Load or the Server constructor throws, server stays null and the
                        // button keeps "Start"; if Start throws after assignment, server is
                        // already set.
                        this.server = new Server(_loadedConfig);
                        this.server.Start();

                        this.button1.Text = "Stop";
                    }
                }
            }
            catch (Exception _ex)
            {
                MessageBox.Show(_ex.GetMessage(), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

        }

        /// <summary>
        /// Any exception from stopping is swallowed so form closing goes on; Server.Stop only
        /// queues per-host stops on pool threads.
        /// </summary>
        private void stop()
        {
            try
            {
                if (this.server != null)
                {
                    this.button1.Text = "Start";

                    this.server.Stop();
                    this.server = null;
                }

            }
            catch (Exception) { }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.stop();
        }

        private string getConfigFilePath()
        {
            return Config.GetDefaultConfigFilePath();
        }
    }
}
