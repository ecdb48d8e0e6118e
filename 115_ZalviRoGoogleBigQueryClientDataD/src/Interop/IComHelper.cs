using System;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Windows.Forms;

namespace ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.UI.Interop
{
    /// <summary>
    /// COM-exposed interface that generates or deletes a refresh token for a named configuration.
    /// The fixed Guid is the interface ID that COM clients bind to, so changing it breaks existing
    /// callers.
    /// </summary>
    [ComVisible(true)]
    [Guid("12FC402D-542A-4183-A619-D59DDDAE095B")]
    public interface IComHelper
    {
        void GenerateRefreshToken(IntPtr hwnd, string configurationName, bool generateForExportServiceAndLocalSystemToo);


        void DeleteRefreshToken(IntPtr hwnd, string configurationName, bool deleteForExportServiceAndLocalSystemToo);
        
        /// <summary>
        /// The Automation variants take the window handle as object, which COM marshals as a
        /// VARIANT, so late-bound clients can call them.
        /// </summary>
        void GenerateRefreshTokenAutomation(object hwnd, string configurationName, bool generateForExportServiceAndLocalSystemToo);


        void DeleteRefreshTokenAutomation(object hwnd, string configurationName, bool deleteForExportServiceAndLocalSystemToo);
 
      }
}
