// Stand-in for Caliburn.Micro 2.x: XamlPlatformProvider, the platform provider of WPF (dispatcher, view loading, window closing).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>Runs UI work on the dispatcher of the thread that created it.</summary>
    public class XamlPlatformProvider : IPlatformProvider
    {
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        public bool InDesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());

        /// <summary>Non-public on purpose: the project's NonBlockingExecuteOnUI calls it by reflection.</summary>
        protected bool CheckAccess() => _dispatcher.CheckAccess();

        public void BeginOnUIThread(Action action) => _dispatcher.BeginInvoke(action);

        public Task OnUIThreadAsync(Action action) => _dispatcher.InvokeAsync(action).Task;

        public void OnUIThread(Action action)
        {
            if (CheckAccess())
                action();
            else
                _dispatcher.Invoke(action);
        }

        public void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            if (!(view is FrameworkElement element) || element.IsLoaded)
            {
                handler(view);
                return;
            }

            RoutedEventHandler loaded = null;
            loaded = (sender, e) =>
            {
                element.Loaded -= loaded;
                handler(view);
            };
            element.Loaded += loaded;
        }

        /// <summary>
        /// Closes the window that shows the screen, reporting dialogResult when it is a dialog; a
        /// screen with no window is deactivated with close.
        /// </summary>
        public Action GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult) => () =>
        {
            var window = views.OfType<DependencyObject>().Select(Window.GetWindow).FirstOrDefault(x => x != null);
            if (window == null)
                (viewModel as IScreen)?.Deactivate(true);
            else if (dialogResult != null && WindowManager.Dialogs.Contains(window))
                window.DialogResult = dialogResult;
            else
                window.Close();
        };
    }
}
