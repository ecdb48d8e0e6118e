// Stand-in for the product's project manager (ZalviRo.Builder.WFVManager.exe), absent here, which
// TordeNex starts as `OPEN "<file>" [/s "<portal URL>" /p "<shared folder>"]` to have a project
// picked from the portal and written to <file>. This one copies a .wfv file there: the one named by
// the environment variable WFVMANAGER_PROJECT, else the one chosen in an open dialog (starting in the
// /p folder). Exit code 0 once written, 1 when nothing was chosen or the arguments are wrong.
using System;
using System.IO;
using System.Windows.Forms;

namespace ZalviRo.Builder.WFVManager
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 2 || !string.Equals(args[0], "OPEN", StringComparison.OrdinalIgnoreCase))
                return 1;
            string source = System.Environment.GetEnvironmentVariable("WFVMANAGER_PROJECT");
            if (string.IsNullOrEmpty(source))
            {
                using (var dlg = new OpenFileDialog { Filter = "Projects (*.wfv)|*.wfv|All files|*.*" })
                {
                    int p = Array.FindIndex(args, a => string.Equals(a, "/p", StringComparison.OrdinalIgnoreCase));
                    if (p > 0 && p + 1 < args.Length && Directory.Exists(args[p + 1]))
                        dlg.InitialDirectory = args[p + 1];
                    if (dlg.ShowDialog() != DialogResult.OK)
                        return 1;
                    source = dlg.FileName;
                }
            }
            File.Copy(source, args[1], true);
            return 0;
        }
    }
}
