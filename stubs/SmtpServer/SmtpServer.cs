// Stand-in for the mail server (SMTP) that the mail senders (055 MailKitHelper) talk to, which can't
// be had here: a TcpListener on 127.0.0.1 speaking plain SMTP (EHLO/HELO, AUTH PLAIN/LOGIN/XOAUTH2,
// MAIL, RCPT, DATA, RSET, NOOP, QUIT). Plain: it accepts any sign-in, and writes each message it
// receives, as sent, to <Folder>/<n>.eml. Folder is the folder given, or a new temporary one.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.SmtpServer
{
    public class SmtpServer : IDisposable
    {
        private readonly TcpListener _listener;
        private int _count;

        public int Port { get; }
        public string Folder { get; }

        /// <summary>Starts listening on the port given, or on a free one for 0.</summary>
        public SmtpServer(string folder = null, int port = 0)
        {
            Folder = folder ?? Path.Combine(Path.GetTempPath(), "smtp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(Listen) { IsBackground = true }.Start();
        }

        /// <summary>The files written so far, oldest first.</summary>
        public string[] Messages()
        {
            var files = Directory.GetFiles(Folder, "*.eml");
            Array.Sort(files, (a, b) => int.Parse(Path.GetFileNameWithoutExtension(a)).CompareTo(int.Parse(Path.GetFileNameWithoutExtension(b))));
            return files;
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private void Listen()
        {
            while (true)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                writer.WriteLine("220 127.0.0.1 SMTP stand-in");
                string from = null, line;
                var rcpt = new StringBuilder();
                while ((line = reader.ReadLine()) != null)
                {
                    var verb = line.Split(' ')[0].ToUpperInvariant();
                    switch (verb)
                    {
                        case "EHLO":
                            writer.WriteLine("250-127.0.0.1");
                            writer.WriteLine("250-AUTH PLAIN LOGIN XOAUTH2");
                            writer.WriteLine("250 HELP");
                            break;
                        case "HELO":
                            writer.WriteLine("250 127.0.0.1");
                            break;
                        case "AUTH":
                            var parts = line.Split(' ');
                            var mechanism = parts.Length > 1 ? parts[1].ToUpperInvariant() : string.Empty;
                            if (mechanism == "LOGIN")
                            {
                                // user name, then password, each asked for and given in base64
                                if (parts.Length < 3)
                                {
                                    writer.WriteLine("334 VXNlcm5hbWU6");
                                    reader.ReadLine();
                                }
                                writer.WriteLine("334 UGFzc3dvcmQ6");
                                reader.ReadLine();
                            }
                            else if (parts.Length < 3)
                            {
                                writer.WriteLine("334 ");
                                reader.ReadLine();
                            }
                            writer.WriteLine("235 2.7.0 Authentication successful");
                            break;
                        case "MAIL":
                            from = line.Substring(line.IndexOf(':') + 1).Trim();
                            rcpt.Clear();
                            writer.WriteLine("250 OK");
                            break;
                        case "RCPT":
                            rcpt.Append(line.Substring(line.IndexOf(':') + 1).Trim()).Append(' ');
                            writer.WriteLine("250 OK");
                            break;
                        case "DATA":
                            writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                            var data = new StringBuilder();
                            while ((line = reader.ReadLine()) != null && line != ".")
                                data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                            var n = Interlocked.Increment(ref _count);
                            File.WriteAllText(Path.Combine(Folder, n + ".eml"), data.ToString(), Encoding.ASCII);
                            writer.WriteLine("250 OK queued as " + n);
                            break;
                        case "RSET":
                            from = null;
                            rcpt.Clear();
                            writer.WriteLine("250 OK");
                            break;
                        case "NOOP":
                            writer.WriteLine("250 OK");
                            break;
                        case "QUIT":
                            writer.WriteLine("221 Bye");
                            return;
                        default:
                            writer.WriteLine("502 Command not implemented");
                            break;
                    }
                }
            }
        }
    }
}
