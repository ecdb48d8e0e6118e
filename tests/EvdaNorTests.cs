using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Interop.MMCSnapInHTMLLink;
using Microsoft.ManagementConsole;
using MmcHost;
using MMCCNDNSI;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The snap-in 091 in the stand-in console (stubs/ManagementConsole) against the stand-in
    /// configuration servers of stubs/XMLConfClientX/concentrators.xml. The log-on and new-server
    /// dialogs are forms, so those tests run on a display (Xvfb started here when none is set).
    /// </summary>
    [Collection("Windows Forms")] // libgdiplus under Mono is not thread-safe: one window at a time
    public class EvdaNorTests
    {
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "concentrators.xml");

        static EvdaNorTests()
        {
            if (string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("DISPLAY")) && File.Exists("/usr/bin/Xvfb"))
            {
                string display = ":" + (90 + Process.GetCurrentProcess().Id % 100);
                // it ends with this process
                string watch = "/usr/bin/Xvfb " + display + " -nolisten tcp & x=$!; while kill -0 " + Process.GetCurrentProcess().Id + "; do sleep 1; done; kill $x";
                Process.Start(new ProcessStartInfo("/bin/sh", "-c \"" + watch + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
                for (int i = 0; i < 100 && !File.Exists("/tmp/.X11-unix/X" + display.Substring(1)); i++)
                {
                    System.Threading.Thread.Sleep(100);
                }
                System.Environment.SetEnvironmentVariable("DISPLAY", display);
            }
            XMLConfClientX.XMLConfClientX.DataFile = Data;
        }

        private static SnapInConsole.Answer Answer(params string[] fields)
        {
            SnapInConsole.Answer answer = new SnapInConsole.Answer();
            foreach (string f in fields)
            {
                answer.Fields[f.Substring(0, f.IndexOf('='))] = f.Substring(f.IndexOf('=') + 1);
            }
            return answer;
        }

        /// <summary>A fresh console: no account, no server; logs on and adds the stand-in's server Lyon.</summary>
        private static ConsoleHost LogOnAndAddLyon()
        {
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\GalbeZo", false);
            XMLConfClientX.XMLConfClientX.DataFile = Data;
            ConsoleHost host = ConsoleHost.Load(typeof(CNDNSIMMC).Assembly, typeof(CNDNSIMMC).FullName);
            host.Console.Answers.Enqueue(Answer("txtLogin=admin", "txtPassword=pw"));
            host.Expand(host.SnapIn.RootNode);
            host.Select(host.SnapIn.RootNode);
            host.Console.Answers.Enqueue(Answer("txtName=Lyon", "txtIP=127.0.0.1", "txtPort=12343", "txtSS=lyon-secret"));
            host.Run("New...");
            host.Expand(host.Find("AlreTia/Lyon"));
            return host;
        }

        [Fact]
        public void LogsOnAndListsTheServersSubscribers()
        {
            ConsoleHost host = LogOnAndAddLyon();
            Assert.Equal(new[] { "ULA", "Agents", "Backups" }, host.Find("AlreTia/Lyon").Children.Select(c => c.DisplayName));
            Assert.Equal(new[] { "Firewall", "Proxy" }, host.Find("AlreTia/Lyon/Agents/Syslog").Children.Select(c => c.DisplayName));
            host.Shutdown();
        }

        [Fact]
        public void ThePageReadsTheStateAndRunsTheCommandsOfTheSelectedAgent()
        {
            ConsoleHost host = LogOnAndAddLyon();
            host.Select(host.Find("AlreTia/Lyon/Agents/Syslog"));
            MMCSnapInHTMLLinkXOClass link = (MMCSnapInHTMLLinkXOClass)((CNDNSIMMC)host.SnapIn)._MMCSnapInHTMLLinkXO;
            string reply = "";
            link.Raise(s => s.ExecuteOnXMLCE("", "", "<getstatistics/>", ref reply));
            Assert.Equal("<statistics received=\"1200\" parsed=\"1180\" rejected=\"20\" />", reply);
            int done = -2;
            link.Raise(s => s.ControlOnXMLCE("", "", 0, ref done));
            string state = "";
            link.Raise(s => s.GetStatusTextOfXMLCE("", "", ref state));
            Assert.Equal(0, done);
            Assert.Equal("Stopped", state);
            link.Raise(s => s.ControlOnXMLCE("", "", 1, ref done));
            host.Shutdown();
        }

        [Fact]
        public void AServerRefusingTheSharedSecretIsNotConnected()
        {
            EvdaNor.ConcentratorInfo server = new EvdaNor.ConcentratorInfo { Name = "Lyon", IP = "127.0.0.1", Port = 12343, SS = "wrong" };
            Assert.NotEqual(0, server.ConnectUsingInternalValues());
            Assert.Contains("refused the shared secret", server.GetBlablaForConnectionStatus());
            Assert.Throws<InvalidOperationException>(() => server.XMLConfClient.GetXMLHierarchy());
        }
    }
}
