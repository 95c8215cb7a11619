/*
 * Sends plain-text, high-priority mail through the SMTP server described by MailSettings, always
 * from the configured FromMailAddress. SendToEvtalix only supplies the configured ToMailAddress
 * and delegates to Send. Send builds the message, adds an optional sender as CC and reply address,
 * attaches files, configures an SmtpClient and awaits the send. Any failure is logged and
 * rethrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;
using Evtalix.Framework.Settings;
using NLog;

namespace Evtalix.Framework.Common
{
    /// <summary>
    /// Send Emails using Settings provided SMTP.
    /// </summary>
    public class MailService : IMailService
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private MailSettings _mailSettings { get; set; }

        public MailService(MailSettings mailSettings)
        {
            _mailSettings = mailSettings;
        }

        public virtual async Task SendToEvtalix(string from, string subject, string text, string[] attachments)
        {
            await Send(_mailSettings.ToMailAddress, from, subject, text, attachments);
        }

        public virtual async Task Send(string to, string from, string subject, string text, string[] attachments)
        {
            try
            {
                var message = new MailMessage(_mailSettings.FromMailAddress, to, subject, text)
                {
                    IsBodyHtml = false,
                    Priority = MailPriority.High,
                };
                // A mail with no sender address (suggest a feature) gets no copy and no reply-to.
                if (!string.IsNullOrEmpty(from))
                {
                    message.CC.Add(from);
                    message.ReplyToList.Add(new MailAddress(from));
                    message.Headers.Add("Return-Path", from);
                }

                if (attachments != null)
                {
                    // Paths that do not exist are skipped without error rather than failing the
                    // send; a null array means no attachments.
                    attachments.Where(File.Exists).ToList().ForEach(x =>
                    {
                        message.Attachments.Add(new Attachment(x));
                    });
                }

                // Timeout is in milliseconds, so five minutes becomes 300000.
                var smtp = new SmtpClient
                {
                    Host = _mailSettings.SmtpServer,
                    Port = _mailSettings.SmtpPort,
                    EnableSsl = _mailSettings.SmtpRequiresSSL,
                    Timeout = Convert.ToInt32(TimeSpan.FromMinutes(5).TotalMilliseconds)
                };

                // Without a user name no credentials are set, so the server must accept the mail
                // without authentication; with a user name, the password is passed even when
                // empty.
                if (!string.IsNullOrEmpty(_mailSettings.SmtpUserName))
                {
                    var credentials = new NetworkCredential(_mailSettings.SmtpUserName, _mailSettings.SmtpPassword);
                    smtp.Credentials = credentials;
                }

                await smtp.SendMailAsync(message);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error while send email");
                // A bare throw keeps the original stack trace for the caller after logging.
                throw;
            }
        }
    }
}
