/*
 * Wraps a task as an observable that emits its result, throwing on a null task or a null returned
 * observable.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

namespace EvbeVel.Extensions
{
    public static class ReactiveExtensions
    {
        public static IObservable<T> ToObservable2<T>(this Task<T> source)
        {
            if (source == null) throw new ArgumentNullException("source", "[NullGuard] source is null.");

            // Reading the exception of a faulted task marks it as observed, so no
            // unobserved-task-exception event is raised for it.
            source.ContinueWith(t => { var exception = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted);
            return source.ToObservable() ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<T> EvbeVel.Extensions.ReactiveExtensions::ToObservable2(System.Threading.Tasks.Task`1<T>)' is null.");
        }
    }
}
