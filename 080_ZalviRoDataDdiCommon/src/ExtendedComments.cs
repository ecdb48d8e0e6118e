using System.Xml;

namespace ZalviRo.Data.Ddi.Common
{
    public class ExtendedComments
    {
        public string Comment { get; set; }
        public string Extra { get; set; }
        public static ExtendedComments FromString(string xml)
        {
            XmlDocument doc = new XmlDocument()
            {
                InnerXml = xml
            };
            XmlNode nodeComment = doc.SelectSingleNode("//comment");
            XmlNode nodeExtra = doc.SelectSingleNode("//extra");
            return new ExtendedComments()
            {
                Comment = nodeComment.InnerText,
                Extra = nodeExtra.InnerText
            };
        }
        public override string ToString()
        {
            string emptyXml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<document>\r\n<type>ddi_extended_comment</type>\r\n<comment></comment>\r\n<extra>zzz</extra>\r\n</document>";
            XmlDocument doc = new XmlDocument()
            {
                InnerXml = emptyXml
            };
            XmlNode nodeComment = doc.SelectSingleNode("//comment");
            XmlNode nodeExtra = doc.SelectSingleNode("//extra");
            nodeComment.InnerText = Comment;
           nodeExtra.InnerText = Extra;
            return doc.InnerXml;
        }
    }
}
