using System;
using System.IO;
using System.Web.Services.Protocols;

namespace ZalviRo.Web.Services
{
    /// <summary>
    /// Put by 031 on each web method of a generated proxy when tracing is asked for
    /// (SoapExtensionsConfigEnum.Trace): the SOAP request and response are appended to FileName
    /// (SoapTrace.log when empty) in Directory.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SoapTraceExtensionAttribute : SoapExtensionAttribute
    {
        private int priority = 0;

        public SoapTraceExtensionAttribute(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; set; }

        public string Directory { get; set; }

        public override Type ExtensionType
        {
            get { return typeof(SoapTraceExtension); }
        }

        public override int Priority
        {
            get { return priority; }
            set { priority = value; }
        }
    }

    public class SoapTraceExtension : SoapExtension
    {
        private Stream oldStream;
        private MemoryStream newStream;
        private string path;

        public override Stream ChainStream(Stream stream)
        {
            oldStream = stream;
            newStream = new MemoryStream();
            return newStream;
        }

        public override object GetInitializer(LogicalMethodInfo methodInfo, SoapExtensionAttribute attribute)
        {
            var attr = (SoapTraceExtensionAttribute)attribute;
            string fileName = String.IsNullOrEmpty(attr.FileName) ? "SoapTrace.log" : attr.FileName;
            return Path.Combine(attr.Directory ?? String.Empty, fileName);
        }

        public override object GetInitializer(Type WebServiceType)
        {
            return "SoapTrace.log";
        }

        public override void Initialize(object initializer)
        {
            path = (string)initializer;
        }

        /// <summary>
        /// The request is written after serialization, the response before deserialization; both
        /// are copied on between the wire stream and the chained one.
        /// </summary>
        public override void ProcessMessage(SoapMessage message)
        {
            switch (message.Stage)
            {
                case SoapMessageStage.AfterSerialize:
                    newStream.Position = 0;
                    write("request " + message.Url, newStream);
                    newStream.Position = 0;
                    newStream.CopyTo(oldStream);
                    break;
                case SoapMessageStage.BeforeDeserialize:
                    oldStream.CopyTo(newStream);
                    newStream.Position = 0;
                    write("response " + message.Url, newStream);
                    newStream.Position = 0;
                    break;
            }
        }

        private void write(string title, MemoryStream stream)
        {
            using (var w = new StreamWriter(path, true))
            {
                w.WriteLine("---- " + DateTime.Now.ToString("s") + " " + title);
                w.WriteLine(new StreamReader(stream).ReadToEnd());
            }
        }
    }
}
