using System.Windows;
using System.Windows.Controls;
using Evtalix.EasyProjects.Ui.ViewModels.Connection;

namespace Evtalix.EasyProjects.Ui.Views.Connection
{
    /// <summary>
    /// The connection tab of the settings: address, user name and password or single sign-on, test and login.
    /// </summary>
    public partial class EasyProjectsLoginView : UserControl
    {
        public EasyProjectsLoginView()
        {
            InitializeComponent();
        }

        /// <summary>A password box cannot be bound: what is typed goes to the view model's Password.</summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is EasyProjectsLoginViewModel viewModel)
                viewModel.Password = PasswordBox.Password;
        }
    }
}
