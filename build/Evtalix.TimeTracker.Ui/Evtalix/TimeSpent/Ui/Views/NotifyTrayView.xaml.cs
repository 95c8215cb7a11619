/*
 * Code-behind for the tray window. It keeps the active-timers view model's IsActivated flag in
 * step with the visibility of ActiveTimersView, and disposes the taskbar icon when the application
 * exits.
 */
using System.Windows;
using Evtalix.TimeSpent.Ui.ViewModels;
using Hardcodet.Wpf.TaskbarNotification;

namespace Evtalix.TimeSpent.Ui.Views
{
    /// <summary>
    /// Interaction logic for NotifyTrayView.xaml
    /// </summary>
    public partial class NotifyTrayView : Window
    {
        public NotifyTrayView()
        {
            InitializeComponent();
            Application.Current.Exit += Current_Exit;
            ActiveTimersView.IsVisibleChanged += ActiveTimersViewOnIsVisibleChanged;
        }

        private void ActiveTimersViewOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // If the DataContext is not a NotifyTrayViewModel, the change is ignored; NewValue
            // carries the new visibility as a bool.
            var viewModel = DataContext as NotifyTrayViewModel;
            if (viewModel != null)
            {
                viewModel.ActiveTimersViewModel.IsActivated = (bool)dependencyPropertyChangedEventArgs.NewValue;
            }
        }

        private void Current_Exit(object sender, ExitEventArgs e)
        {
            this.TaskbarIcon.Dispose();
        }
    }
}
