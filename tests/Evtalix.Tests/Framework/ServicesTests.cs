/*
 * Resolves framework services from an Autofac container built with FrameworkModule and checks them
 * against live endpoints: a licensing server started in process and a Python aiosmtpd server run
 * as a child process. Each test gets its own temporary app-data folder through XDG_CONFIG_HOME,
 * and Dispose removes that folder along with the container. Settings are written through the
 * provider before a service is resolved. The SMTP tests wait for the port to open and then read
 * what the server prints.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Caliburn.Micro;
using Evtalix.Framework;
using Evtalix.Framework.Common;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace Evtalix.Tests.Framework
{
    /// <summary>The framework services as FrameworkModule registers them: licence, update, mail.</summary>
    public class ServicesTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh folder and
        /// container.
        /// </summary>
        private readonly string _appData = Path.Combine(Path.GetTempPath(), "evtalix-tests-" + Guid.NewGuid().ToString("N"));
        private readonly IContainer _container;

        private class TestProductInfo : ProductInfo
        {
            public TestProductInfo()
            {
                LicenseFilePath = "EvtalixSoftware/Tests/license.lic";
            }
        }

        public ServicesTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _appData);
            var builder = new ContainerBuilder();
            builder.RegisterInstance(new EventAggregator()).As<IEventAggregator>();
            builder.RegisterInstance(new TestProductInfo()).As<IProductInfo>();
            builder.UseJsonSettingsProvider();
            builder.RegisterModule<FrameworkModule>();
            _container = builder.Build();
        }

        public void Dispose()
        {
            _container.Dispose();
            if (Directory.Exists(_appData)) Directory.Delete(_appData, true);
        }

        /// <summary>
        /// Settings are written before T is resolved, so a service that reads them when it is built
        /// sees the test's values.
        /// </summary>
        private T Resolve<T>(Action<ISettingsProvider> settings)
        {
            settings(_container.Resolve<ISettingsProvider>());
            return _container.Resolve<T>();
        }

        /// <summary>
        /// Binding to port 0 lets the system pick a port, which is read and then released for the
        /// test to use.
        /// </summary>
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public async Task LicenceServiceRefusalsLeaveTheCopyUnlicensedAndReadOnly()
        {
            // Start returns the server's address, and the common settings point the licence
            // service at it.
            var address = LicensingServer.Program.Start();
            var software = Resolve<ISoftwareService>(p => p.UpdateSettings<CommonSettings>(s => s.LicensingServiceUrl = address));
            var licence = software.LicenseService;

            Assert.True(licence.License.IsNotLicensedVersion);
            Assert.True(licence.License.IsReadOnly);
            Assert.True(licence.ShouldAutoActivation(null));

            // Activation is refused with a message about the serial number, and the trial request
            // fails with HttpRequestException. After both, the copy stays read-only with no key.
            var activation = await Assert.ThrowsAsync<Exception>(() => licence.Activate("11111111-2222-3333-4444-555555555555"));
            Assert.Contains("serial number", activation.Message);
            await Assert.ThrowsAsync<HttpRequestException>(() => licence.GetTrialLicense());
            Assert.True(licence.License.IsReadOnly);
            Assert.Null(licence.License.LicenseKey);

            await software.CheckForUpdatesClick();
            Assert.False(software.UpdateAvailable);
        }

        [Fact]
        public async Task MailWithAttachmentReachesTheSmtpServer()
        {
            var port = FreePort();
            // -u keeps Python's output unbuffered, so each line the server prints reaches
            // OutputDataReceived as soon as it is written.
            var smtp = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-u -m aiosmtpd -n -l 127.0.0.1:{port}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            try
            {
                var received = new StringWriterWithWait();
                smtp.OutputDataReceived += (s, e) => received.Add(e.Data);
                smtp.BeginOutputReadLine();
                // The mail is sent once the server accepts a connection or the wait gives up.
                WaitForPort(port);

                var log = Path.Combine(_appData, "log.txt");
                Directory.CreateDirectory(_appData);
                File.WriteAllText(log, "a line of the log");
                var mail = Resolve<IMailService>(p => p.UpdateSettings<MailSettings>(s =>
                {
                    s.SmtpServer = "127.0.0.1";
                    s.SmtpPort = port;
                }));

                await mail.SendToEvtalix("user@mailhost.example", "Bug report", "It broke.", new[] { log });

                // The server prints each mail it receives, and the wait ends when both the X-Peer
                // line and the end marker have arrived.
                var text = received.WaitFor("X-Peer");
                Assert.Contains("Subject: Bug report", text);
                Assert.Contains("log.txt", text);
                Assert.Contains("support@mailhost.example", text);
            }
            finally
            {
                smtp.Kill();
            }
        }

        [Fact]
        public async Task MailToAMissingSmtpServerIsLoggedAndThrown()
        {
            // The layout keeps only the message text, so Logs can be searched for the exact
            // phrase.
            var memory = new MemoryTarget { Layout = "${message}" };
            var config = new LoggingConfiguration();
            // Only the mail service's logger: tests running beside this one log too.
            config.AddRuleForAllLevels(memory, "Evtalix.Framework.Common.MailService");
            LogManager.Configuration = config;

            var mail = Resolve<IMailService>(p => p.UpdateSettings<MailSettings>(s =>
            {
                s.SmtpServer = "127.0.0.1";
                // A port that was just released has nothing listening on it, so the connection is
                // refused.
                s.SmtpPort = FreePort();
            }));

            await Assert.ThrowsAnyAsync<Exception>(() => mail.Send("to@mailhost.example", "user@mailhost.example", "Feature", "An idea.", null));

            Assert.Contains("An error while send email", memory.Logs);
        }

        /// <summary>
        /// Tries to connect up to 100 times, 100 ms apart, and returns on the first success. After
        /// about ten seconds it returns without an error and the test goes on.
        /// </summary>
        private static void WaitForPort(int port)
        {
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port)) return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Collects the server's output lines. The lock is needed because OutputDataReceived is
        /// raised on another thread while the test reads.
        /// </summary>
        private class StringWriterWithWait
        {
            private readonly System.Text.StringBuilder _text = new System.Text.StringBuilder();

            public void Add(string line)
            {
                lock (_text) _text.AppendLine(line);
            }

            public string WaitFor(string marker)
            {
                for (var i = 0; i < 100; i++)
                {
                    lock (_text)
                    {
                        var text = _text.ToString();
                        if (text.Contains(marker) && text.Contains("END MESSAGE")) return text;
                    }
                    Thread.Sleep(100);
                }
                // When the markers never arrive, whatever came is returned, so the assertions fail
                // and show it.
                lock (_text) return _text.ToString();
            }
        }
    }
}
