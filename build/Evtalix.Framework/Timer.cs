/*
 * A repeating timer built on Task.Delay: after dueTime milliseconds it starts callback(state) on
 * the thread pool, then again every period milliseconds, until Cancel or Dispose. Callbacks are
 * not awaited, so a slow callback can overlap the next one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Evtalix.Framework
{
	public sealed class Timer : CancellationTokenSource, IDisposable
	{
		public Timer(TimerCallback callback, object state, int dueTime, int period)
		{
			// If the timer is cancelled before dueTime, the delay ends as cancelled, and
			// OnlyOnRanToCompletion keeps the loop from ever starting.
			Task.Delay(dueTime, Token)
			    .ContinueWith(async (t, s) =>
			    {
				    var tuple = (Tuple<TimerCallback, object>)s;

				    while (true)
				    {
					    if (IsCancellationRequested)
						    break;

					    Task.Run(() => tuple.Item1(tuple.Item2));

					    // This delay ignores the token, so a cancel takes effect only at the next
					    // check, up to one period later.
					    await Task.Delay(period);
				    }
			    }, Tuple.Create(callback, state),
			    CancellationToken.None,
			    TaskContinuationOptions.OnlyOnRanToCompletion | TaskContinuationOptions.ExecuteSynchronously,
			    TaskScheduler.Default);
		}

		public void Dispose() => Cancel();
	}
}
