using System.IO;
using MimeKit;
using Stubs.SmtpServer;
using Xunit;
using ZalviRo.MailKit;

namespace Backend.Tests
{
    public class MailTests
    {
        [Fact]
        public void SendMail_delivers_the_message_with_its_attachment()
        {
            using (var smtp = new SmtpServer())
            {
                var attachment = Path.Combine(smtp.Folder, "report.csv");
                File.WriteAllText(attachment, "a;b;1;2");
                var config = new MailKitHelperConfig
                {
                    Host = "127.0.0.1", Port = smtp.Port, EMail = "sender@example.org", Password = "secret",
                    From = "sender@example.org", To = new object[] { " someone@example.org " }, Subject = " Report ",
                    Body = "See attached.", Attachments = new object[] { attachment },
                };

                new MailKitHelper().SendMail(config);

                var sent = MimeMessage.Load(Assert.Single(smtp.Messages()));
                Assert.Equal("Report", sent.Subject);
                Assert.Equal("someone@example.org", Assert.Single(sent.To.Mailboxes).Address);
                var part = Assert.Single(sent.Attachments) as MimePart;
                Assert.Equal("report.csv", part.FileName);
                using (var content = new MemoryStream())
                {
                    part.Content.DecodeTo(content);
                    Assert.Equal("a;b;1;2", System.Text.Encoding.UTF8.GetString(content.ToArray()));
                }
            }
        }
    }
}
