/*
 * Keeps the active-timers view model's IsActivated flag in step with whether ActiveTimersView is
 * visible, and disposes the taskbar icon when the view closes.
 */
using System.ComponentModel;
using System.Windows;
using Evtalix.TimeTracker.Ui.ViewModels;

namespace Evtalix.TimeTracker.Ui.Views
{
    /// <summary>
    /// Interaction logic for NotifyTrayView.xaml
    /// </summary>
    public partial class NotifyTrayView
    {
        public NotifyTrayView()
        {
            InitializeComponent();

            // Subscribed after InitializeComponent, since ActiveTimersView is created by it.
            ActiveTimersView.IsVisibleChanged += ActiveTimersViewOnIsVisibleChanged;
        }

        private void ActiveTimersViewOnIsVisibleChanged(object sender,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Without a NotifyTrayViewModel as DataContext, visibility changes are ignored.
            if (DataContext is NotifyTrayViewModel vm)
            {
                vm.ActiveTimersViewModel.IsActivated = (bool)dependencyPropertyChangedEventArgs.NewValue;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            TaskbarIcon.Dispose();
            base.OnClosing(e);
        }

    }
}
