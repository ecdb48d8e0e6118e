using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Services.Protocols;
using System.Xml.Linq;
using Xunit;
using ZalviRo.Argon2;
using ZalviRo.DataFormat.Converters;
using ZalviRo.Linq.Dynamic;
using ZalviRo.TabularData.Common;
using ZalviRo.Web.Services.Protocols;
using ZalviRo.Web.Services.Protocols.Amazon;
using Zalviro.IO.Compression;

namespace Backend.Tests
{
    public class BaseLibrariesTests
    {
        [Fact]
        public void Argon2HashVerifiesItsPasswordAndRefusesAnother()
        {
            var salt = Encoding.ASCII.GetBytes("0123456789abcdef");
            string encoded = Wrapper.HashPassword("s3cret", salt, 2, 1024, 1);

            Assert.StartsWith("$argon2id$v=19$m=1024,t=2,p=1$", encoded);
            Assert.True(Wrapper.Verify(encoded, "s3cret"));
            Assert.False(Wrapper.Verify(encoded, "wrong", false));
            var ex = Assert.Throws<Argon2Exception>(() => Wrapper.Verify(encoded, "wrong"));
            Assert.Equal(Argon2ExceptionType.VerifyMismatch, ex.Type);
            var p = Argon2Parameters.Parse(encoded);
            Assert.Equal(32, p.Hash.Length);
            Assert.Equal(salt, p.Salt);
        }

        // Writes text through GZipStreamX into the file, compressed, and reads it back.
        private static void GZipIsReadBackUnchanged(string file)
        {
            byte[] data = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("gzip me ", 500)));
            var gz = new GZipStreamX();
            gz.OpenFile(file, true);
            gz.WriteInFile(data);
            gz.CloseFile();
            Assert.True(new FileInfo(file).Length < data.Length);

            gz.OpenFile(file, false);
            var read = new MemoryStream();
            var buffer = new byte[1000];
            int n;
            while ((n = gz.ReadInFile(ref buffer, buffer.Length)) > 0)
                read.Write(buffer, 0, n);
            gz.CloseFile();
            File.Delete(file);
            Assert.Equal(data, read.ToArray());
        }

        // A folder "src" under root holding a.txt ("first") and sub/b.txt ("second").
        private static string FolderToZip(string root)
        {
            string src = Path.Combine(root, "src");
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            File.WriteAllText(Path.Combine(src, "a.txt"), "first");
            File.WriteAllText(Path.Combine(src, "sub", "b.txt"), "second");
            return src;
        }

        [Fact]
        public void GZipFileIsReadBackUnchanged()
        {
            string file = Path.GetTempFileName();
            GZipIsReadBackUnchanged(file);
        }

        [Fact]
        public void ZippedFolderExtractsToTheSameFiles()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string zip = Path.Combine(root, "out.zip");
            var archive = new ZipArchiveX();
            archive.CreateFromDirectory(zip, FolderToZip(root));
            Assert.True(archive.IsZipArchive(zip));
            string[] files = archive.UnzipArchive(zip, Path.Combine(root, "dest"));

            Assert.Equal(2, files.Length);
            Assert.Equal("first", File.ReadAllText(Path.Combine(root, "dest", "a.txt")));
            Assert.Equal("second", File.ReadAllText(Path.Combine(root, "dest", "sub", "b.txt")));
            Directory.Delete(root, true);
        }

        [Fact]
        public void GZipWrittenOverALongerFileIsReadBackUnchanged()
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, Enumerable.Range(0, 20000).Select(i => (byte)(i * 7)).ToArray());
            GZipIsReadBackUnchanged(file);
        }

        [Fact]
        public void ZippedFolderWithASubFolderExtractsThroughUnzipArchiveEx()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string zip = Path.Combine(root, "out.zip");
            var archive = new ZipArchiveX();
            archive.CreateFromDirectory(zip, FolderToZip(root));
            string files = archive.UnzipArchiveEx(zip, Path.Combine(root, "dest"), true);

            Assert.Equal(2, files.Split('|').Length);
            Assert.Equal("first", File.ReadAllText(Path.Combine(root, "dest", "a.txt")));
            Assert.Equal("second", File.ReadAllText(Path.Combine(root, "dest", "sub", "b.txt")));
            Directory.Delete(root, true);
        }

        [Fact]
        public void JsonToXmlAndBackGivesTheSameJson()
        {
            string json = "{\"name\":\"x\",\"count\":2,\"ok\":true,\"1st\":null,\"items\":[1.5,\"b\"],\"inner\":{\"k\":\"v\"}}";
            string xml = new XmlConverter().Convert(json, DataFormatType.Json);
            Assert.Equal("Object", XDocument.Parse(xml).Root.Attribute("type").Value, ignoreCase: true);

            Assert.Equal(json, new JsonConverter().Convert(xml, DataFormatType.Xml));
        }

        [Fact]
        public void GeneratedRowTypeSetsAndGetsItsTwoFields()
        {
            var fields = new List<IFieldDefinition>
            {
                new FieldDefinition { FieldName = "first name", FieldType = typeof(string) },
                new FieldDefinition { FieldName = "age", FieldType = typeof(int) },
            };
            ITypeInformation info = TypeGenerator.GenerateType("Rows", "Person", fields);

            var row = (IGetSetData)Activator.CreateInstance(info.Type);
            row.SetData(new object[] { "Ann", 41 });
            Assert.Equal(new object[] { "Ann", 41 }, row.GetData());
            Assert.Equal(41, info.Type.GetProperty("age").GetValue(row));

            var rows = info.AsEnumerable(new[] { new object[] { "Bob", null } }).Cast<IGetSetData>().ToList();
            Assert.Equal(new object[] { "Bob", 0 }, rows.Single().GetData());
        }

        [Fact]
        public void GeneratedRowTypeWithFieldsNamedLikeItsLocalsKeepsTheirValues()
        {
            var fields = new List<IFieldDefinition>
            {
                new FieldDefinition { FieldName = "ret", FieldType = typeof(string) },
                new FieldDefinition { FieldName = "data", FieldType = typeof(int) },
            };
            ITypeInformation info = TypeGenerator.GenerateType("Rows", "Result", fields);

            var row = (IGetSetData)Activator.CreateInstance(info.Type);
            row.SetData(new object[] { "ok", 7 });
            Assert.Equal(new object[] { "ok", 7 }, row.GetData());
        }

        [Fact]
        public void CancelFlagSetFromAnotherThreadIsSeenOnTheOwningThread()
        {
            Guid mine = TabularDataThreadLocalData.GetCurrentThreadGuid();
            Assert.False(TabularDataThreadLocalData.GetCancelFlag());

            Guid other = Guid.Empty;
            var t = new Thread(() =>
            {
                other = TabularDataThreadLocalData.GetCurrentThreadGuid();
                TabularDataThreadLocalData.SetCancelFlag(true, mine);
            });
            t.Start();
            t.Join();

            Assert.NotEqual(mine, other);
            Assert.Equal(mine, TabularDataThreadLocalData.GetCurrentThreadGuid());
            Assert.True(TabularDataThreadLocalData.GetCancelFlag());
            Assert.False(TabularDataThreadLocalData.GetCancelFlag(other));
            TabularDataThreadLocalData.SetCancelFlag(false);
        }

        [Fact]
        public void AwsHeadersCarryTheSignatureOfOperationAndTimestamp()
        {
            IUpdateUnknownSoapHeaders manager = new AWSHmacCustomHeadersManager("AKID", "secret-key", "ItemSearch");
            SoapUnknownHeader[] headers = manager.Update();

            Assert.Equal(new[] { "AWSAccessKeyId", "Timestamp", "Signature" }, headers.Select(h => h.Element.LocalName));
            Assert.All(headers, h => Assert.Equal("http://security.amazonaws.com/doc/2007-01-01/", h.Element.NamespaceURI));
            Assert.Equal("AKID", headers[0].Element.InnerText);
            string timestamp = headers[1].Element.InnerText;
            Assert.Matches(@"^\d{4}-\d\d-\d\dT\d\d:\d\d:\d\dZ$", timestamp);
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes("secret-key")))
            {
                string expected = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes("ItemSearch" + timestamp)));
                Assert.Equal(expected, headers[2].Element.InnerText);
            }
        }

        class FailingPage : System.Web.UI.Page
        {
            public void Fail(Exception ex)
            {
                HttpContext.Current.AddError(ex);
                OnError(EventArgs.Empty);
            }
        }

        [Fact]
        public void ErrorModuleWritesThePageErrorToAnXmlFile()
        {
            // System.Web keeps the site's virtual path for the whole domain once read: the site gets a domain of its own.
            AppDomain domain = TestDomain.Create("ErrorModule");
            string location, xml;
            try
            {
                domain.DoCallBack(ErrorModuleWritesThePageErrorToAnXmlFileInTheSite);
                location = (string)domain.GetData("location");
                xml = (string)domain.GetData("info");
            }
            finally
            {
                AppDomain.Unload(domain);
            }

            Assert.StartsWith("/site/Error.aspx?info=", location);
            var info = XDocument.Parse(xml).Root;
            Assert.Equal("info", info.Name.LocalName);
            Assert.Equal("http://localhost/site/Report.aspx", info.Element("Url").Value);
            Assert.Equal("report failed", info.Element("Message").Value);
            Assert.Contains("ErrorModuleWritesThePageErrorToAnXmlFile", info.Element("StackTrace").Value);
        }

        static void ErrorModuleWritesThePageErrorToAnXmlFileInTheSite()
        {
            // The site's virtual path, as the ASP.NET host gives it, so that "~/" resolves.
            AppDomain.CurrentDomain.SetData(".appVPath", "/site");
            var response = new HttpResponse(new StringWriter());
            var context = new HttpContext(new HttpRequest("Report.aspx", "http://localhost/site/Report.aspx", ""), response);
            HttpContext.Current = context;
            // Page's constructor reads the site's configuration, which only a hosted site has.
            var page = (FailingPage)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(FailingPage));
            context.Handler = page;
            try
            {
                var module = new DVERROR.ErrorModule();
                typeof(DVERROR.ErrorModule).GetMethod("app_PostMapRequestHandler", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(module, new object[] { null, EventArgs.Empty });
                Exception thrown;
                try { throw new InvalidOperationException("report failed"); } catch (Exception e) { thrown = e; }
                try { page.Fail(thrown); } catch (ThreadAbortException) { Thread.ResetAbort(); }

                string location = response.RedirectLocation;
                AppDomain.CurrentDomain.SetData("location", location);
                string file = Path.Combine(Path.GetTempPath(), location.Substring(location.IndexOf("info=") + 5));
                AppDomain.CurrentDomain.SetData("info", File.ReadAllText(file));
                File.Delete(file);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        /// <summary>119's length-prefixed string, its bytes sent in two parts, read with the default delay and maximum length.</summary>
        [Fact]
        public void StringSentInTwoPartsIsReceivedWhole()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            using (var sender = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp))
            {
                sender.Connect(listener.LocalEndpoint);
                using (var receiver = listener.AcceptSocket())
                {
                    listener.Stop();
                    ZalviRo.Net.Sockets.Extensions.Send(sender, 10);
                    sender.Send(Encoding.UTF8.GetBytes("hello"));
                    var later = new Thread(() => { Thread.Sleep(300); sender.Send(Encoding.UTF8.GetBytes("world")); });
                    later.Start();
                    Assert.Equal("helloworld", ZalviRo.Net.Sockets.Extensions.ReceiveString(receiver));
                    later.Join();
                }
            }
        }
    }
}
