/*
 * Checks that LoggedEventAggregator delivers a message only once to a handler subscribed twice,
 * and logs the publish. The test class is the handler itself, and all NLog output goes to an
 * in-memory target so the log can be read back.
 */
using System;
using Caliburn.Micro;
using Evtalix.Framework.Ui;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace Evtalix.Tests.FrameworkUi
{
    /// <summary>The event aggregator of the UI: it logs what is published.</summary>
    public class EventAggregatorTests : IHandle<EventAggregatorTests.Saved>
    {
        public class Saved
        {
        }

        /// <summary>
        /// The number of Saved messages delivered to this instance. xUnit builds a new instance for
        /// each test, so it starts at 0.
        /// </summary>
        private int _received;

        void IHandle<Saved>.Handle(Saved message) => _received++;

        [Fact]
        public void APublishedMessageReachesItsHandlerOnceAndIsLogged()
        {
            var memory = new MemoryTarget { Layout = "${message}" };
            var config = new LoggingConfiguration();
            config.AddRuleForAllLevels(memory);
            // Replaces the global NLog configuration, so every level of every logger lands in
            // memory.
            LogManager.Configuration = config;
            var aggregator = new LoggedEventAggregator();
            aggregator.Subscribe(this);
            // The same instance is subscribed a second time. The count of 1 below shows it is not
            // delivered twice.
            aggregator.Subscribe(this);

            aggregator.PublishOnCurrentThread(new Saved());

            Assert.Equal(1, _received);
            Assert.Contains("Published event Saved.", memory.Logs);
        }
    }
}
