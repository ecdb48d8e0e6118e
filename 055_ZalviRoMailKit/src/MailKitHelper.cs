/*
 * Builds a MimeKit message from a config object and sends it over SMTP with MailKit; it also maps
 * MIME types to file extensions. SendMail first checks for recipients and adds them, then
 * assembles the text and HTML bodies and the attachments with a BodyBuilder. It opens the SMTP
 * connection only after that. So a missing recipient or an unreadable attachment file fails before
 * any network traffic.
 */
using ZalviRo.Core.Collections.Generic;
using MailKit;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ZalviRo.MailKit
{
    /// <summary>
    /// MailKit helper
    /// </summary>
    [ComVisible(true)]
    [Guid("BAAF44AB-0797-4D34-9D10-C574BF454D68")]
    public class MailKitHelper : IMailKitHelper
    {
        public MailKitHelper()
        {
        }

        public void SendMail(IMailKitHelperConfig config)
        {
            // Create Mime Message
            MimeMessage message = new MimeMessage();
            // A null subject becomes empty and surrounding whitespace is trimmed, so "  Report "
            // becomes "Report".
            message.Subject = (config.Subject ?? string.Empty).Trim();
            // The From value serves as both the display name and the address.
            message.From.Add(new MailboxAddress(config.From, config.From));
            // Throws only when To, Cc and Bcc all pass the IsNullOrEmpty check; a list holding
            // only blank entries gets past it, but no recipient is added from it.
            if (config.To.IsNullOrEmpty() && config.Cc.IsNullOrEmpty() && config.Bcc.IsNullOrEmpty())
            {
                throw new InvalidOperationException("No recipient have been specified.");
            }
            if (!config.To.IsNullOrEmpty())
            {
                foreach (string to in config.To)
                    if (!string.IsNullOrWhiteSpace(to.Trim()))
                        message.To.Add(new MailboxAddress(to.Trim(), to.Trim()));
            }
            if (!config.Cc.IsNullOrEmpty())
            {
                foreach (string cc in config.Cc)
                    if (!string.IsNullOrWhiteSpace(cc.Trim()))
                        message.Cc.Add(new MailboxAddress(cc.Trim(), cc.Trim()));
            }
            if (!config.Bcc.IsNullOrEmpty())
            {
                foreach (string bcc in config.Bcc)
                    if (!string.IsNullOrWhiteSpace(bcc.Trim()))
                        message.Bcc.Add(new MailboxAddress(bcc.Trim(), bcc.Trim()));
            }
            BodyBuilder bodyBuilder = new BodyBuilder();
            string TextBody = (config.Body ?? string.Empty);
            // With an HTML body, plain text is added only if it is not blank, which gives a
            // multipart/alternative body; without HTML, Body is assigned as it is, even when null.
            if (config.HtmlBody != null)
            {
                bodyBuilder.HtmlBody = config.HtmlBody;
                if (!string.IsNullOrWhiteSpace(TextBody))
                    bodyBuilder.TextBody = TextBody;
            }
            else
            {
                bodyBuilder.TextBody = config.Body;
            }
            if (!config.Attachments.IsNullOrEmpty())
            {
                foreach (string attachmentFilePath in config.Attachments)
                {
                    // The lookup uses the exact path string stored with
                    // SetAttachmentExtraInformation; on a miss, MimeKit reads the file itself and
                    // chooses the content type from the path.
                    IAttachmentExtraInformation attachmentExtraInformation = config.GetAttachmentExtraInformation(attachmentFilePath);
                    if (attachmentExtraInformation == null)
                    {
                        bodyBuilder.Attachments.Add(attachmentFilePath);
                    }
                    else
                    {
                        // With extra information, the whole file is loaded into memory so it can
                        // be added under another name and an explicit content type.
                        byte[] content = File.ReadAllBytes(attachmentFilePath);
                        ContentType contentType;
                        // Type and subtype are used only if both are non-blank; MediaType "text"
                        // with a blank subtype falls back to application/octet-stream.
                        if (!string.IsNullOrWhiteSpace(attachmentExtraInformation.MediaType) && !string.IsNullOrWhiteSpace(attachmentExtraInformation.MediaSubtype))
                        {
                            contentType = new ContentType(attachmentExtraInformation.MediaType, attachmentExtraInformation.MediaSubtype);
                        }
                        else
                        {
                            contentType = new ContentType("application", "octet-stream");
                        }
                        if (!string.IsNullOrWhiteSpace(attachmentExtraInformation.Charset))
                        {
                            contentType.Charset = attachmentExtraInformation.Charset;
                        }
                        // A blank DisplayName falls back to the full file path as the attachment
                        // name.
                        bodyBuilder.Attachments.Add(
                             string.IsNullOrWhiteSpace(attachmentExtraInformation.DisplayName) ? attachmentFilePath : attachmentExtraInformation.DisplayName,
                             content,
                              contentType
                        );
                    }
                }
            }
            message.Body = bodyBuilder.ToMessageBody();

            // Send Mail
            using (SmtpClient client = new SmtpClient())
            {
                client.Connect(config.Host, config.Port, config.EnableTLS ? SecureSocketOptions.StartTls : SecureSocketOptions.None);
                // A non-blank AccessToken takes precedence and logs in with OAuth2 as EMail.
                // Otherwise a non-blank EMail triggers a password login, and with neither the
                // message is sent without logging in.
                if (!string.IsNullOrWhiteSpace(config.AccessToken))
                {
                    client.Authenticate(new SaslMechanismOAuth2(config.EMail, config.AccessToken));
                }
                else if (!string.IsNullOrWhiteSpace(config.EMail))
                {
                    client.Authenticate(config.EMail, config.Password);
                }
                client.Send(message);
                // Disconnect(true) sends QUIT; the using block disposes the client even if
                // connecting, logging in or sending throws.
                client.Disconnect(true);
            }
        }

        public string GetExtension(string mimeType)
        {
            // Returns null instead of throwing when MimeKit's MimeTypes table has no extension for
            // the type.
            if (!MimeTypes.TryGetExtension(mimeType, out string extension))
            {
                extension = null;
            }
            return extension;
        }
    }
}
