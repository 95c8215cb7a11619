/*
 * Publishes an event-aggregator message on a background thread after a delay, returning to the
 * caller at once.
 */
using System.Threading.Tasks;
using Caliburn.Micro;

namespace Evtalix.Framework
{
    public static class CaliburnExtensions
    {
        public static void PublishOnBackgroundThreadWithDelay(this IEventAggregator aggregator, object message,
            int delayMs = 1000)
        {
            // The task is not returned, so nothing awaits it.
            Task.Run(async () =>
            {
                await Task.Delay(delayMs);
                aggregator.PublishOnBackgroundThread(message);
            });
        }
    }
}
