// Stand-in for Caliburn.Micro 2.x: IWindowManager and WindowManager, which show a view model in a window.
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Caliburn.Micro
{
    public interface IWindowManager
    {
        bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null);

        void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    /// <summary>
    /// Locates the view of the model, binds it, puts it in a window (unless it is one), applies the
    /// settings as window properties, activates the model and closes it with the window.
    /// </summary>
    public class WindowManager : IWindowManager
    {
        /// <summary>The windows now shown modally; only they take a dialog result.</summary>
        internal static readonly HashSet<Window> Dialogs = new HashSet<Window>();

        public virtual bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            var window = CreateWindow(rootModel, true, context, settings);
            Dialogs.Add(window);
            try
            {
                return window.ShowDialog();
            }
            finally
            {
                Dialogs.Remove(window);
            }
        }

        public virtual void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            CreateWindow(rootModel, false, context, settings).Show();
        }

        private static Window CreateWindow(object rootModel, bool isDialog, object context, IDictionary<string, object> settings)
        {
            var view = ViewLocator.LocateForModelType(rootModel.GetType(), null, context);
            var window = view as Window ?? new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight };
            ViewModelBinder.Bind(rootModel, view, context);
            window.DataContext = rootModel;

            if (rootModel.GetType().GetProperty("DisplayName") != null && window.ReadLocalValue(Window.TitleProperty) == DependencyProperty.UnsetValue)
                window.SetBinding(Window.TitleProperty, "DisplayName");

            var owner = isDialog ? Application.Current?.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive && x != window) : null;
            if (owner != null)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            foreach (var pair in settings ?? new Dictionary<string, object>())
                window.GetType().GetProperty(pair.Key)?.SetValue(window, pair.Value);

            if (rootModel is IScreen screen)
            {
                screen.Activate();
                window.Closed += (sender, e) => screen.Deactivate(true);
            }

            return window;
        }
    }
}
