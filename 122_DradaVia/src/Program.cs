/*
 * Application entry point: registers the SAP connector components, then runs Form1 on an STA
 * thread; any exception that reaches Main is shown in a message box with a fixed caption.
 */
using ERPConnect;
using System;
using System.Windows.Forms;
using ZalviRo.Sap.ERPconnect;
using ZalviRo.dordelix;
using ZalviRo.Core.Exceptions;
using ZalviRo.dordelix.Misc;
using ZalviRo.dordelix.Xml;

namespace DradaVia
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                ZalviRo.Sap.ERPconnect.Helpers.RegisterComponents();
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new Form1());
            }
            catch (Exception _ex)
            {
                MessageBox.Show(_ex.GetMessage(), "SapNotifyServer", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
    }
}
