/*
 * Caliburn.Micro event aggregator that logs each published message type, sends telemetry for most
 * types, and logs rather than rethrows exceptions raised while publishing or while marshalling
 * handler calls.
 */
using System;
using Caliburn.Micro;
using NLog;

namespace Evtalix.Framework.Ui
{
    public class LoggedEventAggregator : EventAggregator
    {
        private static readonly ILogger _logger = LogManager.GetLogger("EventAggregator");

        public LoggedEventAggregator()
        {
        }

        public override void Publish(object message, Action<Action> marshal)
        {
            try
            {
                // A null message makes GetType throw; the outer catch logs it with an empty type
                // name.
                var messageType = message.GetType().Name;
                _logger.Debug("Published event {0}.", messageType);
                // Compared by short type name, so every closed SettingChanged<T> shows up as
                // SettingChanged`1; these two frequent types are kept out of telemetry.
                if (messageType != "SyncServiceProgressInfo" && messageType != "SettingChanged`1")
                    EvtalixApplication.Telemetry.TrackEvent(TelemetryEvent.PublishedEvent, messageType);
                base.Publish(message, a =>
                {
                    try
                    {
                        // Wrapping marshal means an exception from one marshalled call is logged
                        // here instead of escaping from Publish.
                        marshal(a);
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e, $"An error occurred while publishing event {message?.GetType()?.Name}.");
                    }
                });
            }
            catch (Exception e)
            {
                _logger.Error(e, $"An error occurred while publishing event {message?.GetType()?.Name}.");
            }
        }

        public override void Subscribe(object subscriber)
        {
            base.Subscribe(subscriber);
        }
    }
}
