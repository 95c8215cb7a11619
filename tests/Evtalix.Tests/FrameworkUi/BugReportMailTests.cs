/*
 * Sends a bug report and a feature suggestion through the UI code and reads them back from a
 * Python aiosmtpd server started for each test on a free port. The constructor starts the server
 * and waits for it to listen. Dispose stops it, clears the NLog configuration and deletes the
 * temporary app-data folder. Mail finds a received message by its subject in the server's printed
 * output. The test points logging at a file, builds the container with the framework and the two
 * view models, and hands the container to Caliburn's IoC, so code that resolves through IoC gets
 * the same registrations.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Caliburn.Micro;
using Evtalix.Framework;
using Evtalix.Framework.Events;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.Events;
using Evtalix.Framework.Ui.ViewModels.Common;
using Evtalix.Framework.Ui.ViewModels.Framework;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace Evtalix.Tests.FrameworkUi
{
    /// <summary>Report a bug and suggest a feature: mails sent through MailService to a real SMTP server (aiosmtpd).</summary>
    public class BugReportMailTests : IDisposable
    {
        private readonly string _appData = Path.Combine(Path.GetTempPath(), "evtalix-tests-" + Guid.NewGuid().ToString("N"));
        private readonly int _port = FreePort();
        private readonly Process _smtp;
        /// <summary>
        /// Filled from the output event on another thread, so every access takes a lock on it.
        /// </summary>
        private readonly System.Text.StringBuilder _received = new System.Text.StringBuilder();

        private class TestProductInfo : ProductInfo
        {
            // The window's notifications panel reads the licence, kept in this file.
            public TestProductInfo() => LicenseFilePath = "EvtalixSoftware/Tests/license.lic";
        }

        public BugReportMailTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _appData);
            _smtp = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-u -m aiosmtpd -n -l 127.0.0.1:{_port}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            _smtp.OutputDataReceived += (s, e) => { lock (_received) _received.AppendLine(e.Data); };
            _smtp.BeginOutputReadLine();
            // The server takes a moment to listen: the mails below are sent once it does.
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", _port)) break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            _smtp.Kill();
            LogManager.Configuration = null;
            if (Directory.Exists(_appData)) Directory.Delete(_appData, true);
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>The text of the received mail with this subject, once the server has printed all of it.</summary>
        private string Mail(string subject)
        {
            for (var i = 0; i < 100; i++)
            {
                lock (_received)
                {
                    var text = _received.ToString();
                    var subjectAt = text.IndexOf("Subject: " + subject, StringComparison.Ordinal);
                    // Start is the last MESSAGE FOLLOWS before the subject and end is the first
                    // END MESSAGE after it, so when two mails have been printed the slice holds
                    // only the one with this subject.
                    var start = subjectAt < 0 ? -1 : text.LastIndexOf("MESSAGE FOLLOWS", subjectAt, StringComparison.Ordinal);
                    var end = start < 0 ? -1 : text.IndexOf("END MESSAGE", start, StringComparison.Ordinal);
                    // end > 0 also means start was found. Until then the loop sleeps 100 ms, up to
                    // 100 times, and then returns the whole output.
                    if (end > 0) return text.Substring(start, end - start);
                }
                Thread.Sleep(100);
            }
            lock (_received) return _received.ToString();
        }

        [Fact]
        public void TheBugReportArrivesWithTheLogAttachedAndTheFeatureIdeaArrivesToo()
        {
            var log = Path.Combine(_appData, "addin.log");
            Directory.CreateDirectory(_appData);
            // The default configuration has a file target named "file". Its path is moved into the
            // test folder and a line is written, so the log exists to be attached.
            LogManager.Configuration = NLogBootstrapper.GetDefaultConfiguration("file");
            ((FileTarget)LogManager.Configuration.FindTargetByName("file")).FileName = log;
            LogManager.GetLogger("test").Info("a line of the log");

            var builder = new ContainerBuilder();
            builder.RegisterInstance(new EventAggregator()).As<IEventAggregator>();
            builder.RegisterInstance(new TestProductInfo()).As<IProductInfo>();
            builder.UseJsonSettingsProvider();
            builder.RegisterModule<FrameworkModule>();
            builder.WithViewModel<NotificationsViewModel>();
            builder.WithViewModel<ReportABugViewModel>();
            var container = builder.Build();
            container.Resolve<ISettingsProvider>().UpdateSettings<MailSettings>(s =>
            {
                s.SmtpServer = "127.0.0.1";
                s.SmtpPort = _port;
            });
            // Caliburn's static IoC resolves from this container, so anything the view models
            // resolve through it uses the same settings.
            IoC.GetInstance = (type, key) => container.Resolve(type);

            var report = container.Resolve<ReportABugViewModel>();
            report.Exception = new InvalidOperationException("Sync failed");
            ((IScreen)report).Activate();
            report.Email = "user@mailhost.example";
            report.SendCommand.Execute(null);

            var mail = Mail(ReportABugListener.MailSubject);
            Assert.Contains("To: support@mailhost.example", mail);
            Assert.Contains("Reply-To: user@mailhost.example", mail);
            Assert.Contains("System.InvalidOperationException: Sync failed", mail);
            Assert.Contains("filename=addin.log", mail);
            // The attachment is sent base64-encoded, so the first 40 encoded characters of the
            // log, short enough to stay on one encoded line, must appear in the mail.
            Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(log)).Substring(0, 40), mail);

            // The request handles a new instance of itself, which sends the feature mail that is
            // checked below by its subject.
            new SuggestAFeatureRequest().Handle(new SuggestAFeatureRequest());

            Assert.Contains("To: support@mailhost.example", Mail("Suggest a Feature"));
        }
    }
}
