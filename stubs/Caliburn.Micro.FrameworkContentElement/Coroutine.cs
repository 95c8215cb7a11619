// Stand-in for the Caliburn.Micro FrameworkContentElement add-on: its coroutine types, run by the core's coroutine runner.
using System;
using System.Collections.Generic;

namespace Caliburn.Micro.FrameworkContentElement
{
    /// <summary>A coroutine step started from a content element.</summary>
    public interface IResult : Caliburn.Micro.IResult
    {
    }

    public class CoroutineExecutionContext : Caliburn.Micro.CoroutineExecutionContext
    {
    }

    public static class Coroutine
    {
        public static void BeginExecute(IEnumerator<IResult> coroutine, CoroutineExecutionContext context, EventHandler<ResultCompletionEventArgs> callback) =>
            Caliburn.Micro.Coroutine.BeginExecute(coroutine, context, callback);
    }
}
