// Stand-in for Caliburn.Micro 2.x: coroutines (IResult, Coroutine.BeginExecute) and the Task-to-IResult adapter.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    /// <summary>One step of a coroutine: runs, then raises Completed.</summary>
    public interface IResult
    {
        void Execute(CoroutineExecutionContext context);

        event EventHandler<ResultCompletionEventArgs> Completed;
    }

    public class ResultCompletionEventArgs : EventArgs
    {
        public Exception Error;
    }

    /// <summary>Where a coroutine runs: the element that started it, its view and the view model.</summary>
    public class CoroutineExecutionContext
    {
        public object Source { get; set; }

        public object View { get; set; }

        public object Target { get; set; }
    }

    public static class Coroutine
    {
        /// <summary>
        /// Runs the results one after another, each after the previous one completed, and calls
        /// callback once: with the first error, or with none after the last result.
        /// </summary>
        public static void BeginExecute(IEnumerator<IResult> coroutine, CoroutineExecutionContext context = null, EventHandler<ResultCompletionEventArgs> callback = null)
        {
            context = context ?? new CoroutineExecutionContext();

            void Next(object sender, ResultCompletionEventArgs args)
            {
                if (sender is IResult previous)
                    previous.Completed -= Next;

                if (args.Error == null)
                {
                    bool moved;
                    try
                    {
                        moved = coroutine.MoveNext();
                    }
                    catch (Exception e)
                    {
                        args = new ResultCompletionEventArgs { Error = e };
                        moved = false;
                    }

                    if (moved)
                    {
                        var result = coroutine.Current;
                        IoC.BuildUp(result);
                        result.Completed += Next;
                        result.Execute(context);
                        return;
                    }
                }

                coroutine.Dispose();
                callback?.Invoke(sender, args);
            }

            Next(null, new ResultCompletionEventArgs());
        }
    }

    public static class TaskExtensions
    {
        /// <summary>A result that completes when the task does, with the task's error.</summary>
        public static IResult AsResult(this Task task) => new TaskResult(task);

        private sealed class TaskResult : IResult
        {
            private readonly Task _task;

            public TaskResult(Task task)
            {
                _task = task;
            }

            public event EventHandler<ResultCompletionEventArgs> Completed;

            public void Execute(CoroutineExecutionContext context)
            {
                _task.ContinueWith(t => Completed?.Invoke(this, new ResultCompletionEventArgs
                {
                    Error = t.Exception?.InnerExceptions.Count == 1 ? t.Exception.InnerException : t.Exception
                }), TaskContinuationOptions.ExecuteSynchronously);
            }
        }
    }
}
