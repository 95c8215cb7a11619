// Stand-in for Caliburn.Micro 2.x: the platform provider (IPlatformProvider, PlatformProvider.Current, DefaultPlatformProvider) and Execute.InDesignMode.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    /// <summary>What the framework needs of the UI platform: its thread, view loading and view closing.</summary>
    public interface IPlatformProvider
    {
        bool InDesignMode { get; }

        void BeginOnUIThread(Action action);

        /// <summary>Runs the work on the UI thread; the task ends when it has run.</summary>
        Task OnUIThreadAsync(Action action);

        void OnUIThread(Action action);

        void ExecuteOnFirstLoad(object view, Action<object> handler);

        Action GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult);
    }

    public static class PlatformProvider
    {
        public static IPlatformProvider Current { get; set; } = new DefaultPlatformProvider();
    }

    public static class Execute
    {
        /// <summary>Whether the code runs in a designer, as the platform provider tells.</summary>
        public static bool InDesignMode => PlatformProvider.Current.InDesignMode;
    }

    /// <summary>
    /// The provider with no UI: work runs at once on the calling thread, views count as loaded, and
    /// closing a screen deactivates it.
    /// </summary>
    public class DefaultPlatformProvider : IPlatformProvider
    {
        /// <summary>With no UI there is no designer.</summary>
        public bool InDesignMode => false;

        public void BeginOnUIThread(Action action) => action();

        public Task OnUIThreadAsync(Action action)
        {
            action();
            return Task.CompletedTask;
        }

        public void OnUIThread(Action action) => action();

        public void ExecuteOnFirstLoad(object view, Action<object> handler) => handler(view);

        public Action GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult) =>
            () => (viewModel as IScreen)?.Deactivate(true);
    }
}
