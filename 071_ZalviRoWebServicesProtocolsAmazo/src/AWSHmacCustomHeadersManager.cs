/*
 * Builds the three AWS security SOAP headers for one call: the access key id, a UTC timestamp and
 * an HMAC-SHA256 signature. Update reads the three properties, so they must be set first, either
 * through the three-argument constructor or the setters. The signature covers Operation followed
 * directly by the timestamp string. It is keyed with the UTF-8 bytes of the secret and Base64
 * encoded. The same timestamp string goes into the Timestamp header so the receiver can recompute
 * the signature.
 */
using System;
using System.Text;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using System.Security.Cryptography;
using ZalviRo.dordelix.Xml;

namespace ZalviRo.Web.Services.Protocols.Amazon
{
    public class AWSHmacCustomHeadersManager : IUpdateUnknownSoapHeaders
    {
        public string AWSAccessKeyId { get; set; }
        public string AWSAccessSecretKeyIdSecret { get; set; }
        public string Operation { get; set; }

        public AWSHmacCustomHeadersManager() { }

        public AWSHmacCustomHeadersManager(string aWSAccessKeyId, string aWSAccessSecretKeyIdSecret, string operation)
        {
            AWSAccessKeyId = aWSAccessKeyId;
            AWSAccessSecretKeyIdSecret = aWSAccessSecretKeyIdSecret;
            Operation = operation;
        }

        /// <summary>
        /// Creates an element with the given name under the aws prefix and the security namespace,
        /// holding text as its content; it belongs to doc but is not appended to it.
        /// </summary>
        private XmlElement addAwsNode(XmlDocument doc, string name, string text)
        {
            XmlElement awsElement
                              = doc.CreateElement("aws",
                                       name,
                                       "http://security.amazonaws.com/doc/2007-01-01/");
            awsElement.Prefix = "aws";
            awsElement.InnerText = text;
            return awsElement;
        }

        SoapUnknownHeader[] IUpdateUnknownSoapHeaders.Update()
        {
            // Headers are filled in a fixed order: key id, timestamp, then signature.
            SoapUnknownHeader[] headers = new SoapUnknownHeader[3];
            XmlDocument doc = new XmlDocument();
            XmlDocumentTools.CreateXmlNamespaceManager(doc);
            SoapUnknownHeader header;
            XmlElement node;
            DateTime ts = DateTime.UtcNow;

            // The invariant culture keeps digits and separators independent of the thread culture;
            // ts comes from UtcNow, so the literal Z is accurate, and the precision is whole
            // seconds.
            string timestampEncoded = ts.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture);

            string formattedString = Operation + timestampEncoded;
            // convert the operation string into a byte array
            Byte[] plaintext = System.Text.Encoding.UTF8.GetBytes(formattedString);
            // create an HMACSHA256 object using the secret key as a key
            HMACSHA256 eHmac = new HMACSHA256(System.Text.Encoding.UTF8.GetBytes(AWSAccessSecretKeyIdSecret));

            // compute the digest
            string signedResult = Convert.ToBase64String(eHmac.ComputeHash(plaintext));

            header = new SoapUnknownHeader();
            node = addAwsNode(doc, "AWSAccessKeyId", AWSAccessKeyId);
            header.Element = node;
            headers[0] = header;
            header = new SoapUnknownHeader();
            node = addAwsNode(doc, "Timestamp", timestampEncoded);
            header.Element = node;
            headers[1] = header;
            header = new SoapUnknownHeader();
            node = addAwsNode(doc, "Signature", signedResult);
            header.Element = node;
            headers[2] = header;

            return headers;
        }
    }
}
