using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Caliburn.Micro;

namespace Evtalix.Office.Outlook.Addin.FormRegions
{
    /// <summary>
    /// A Windows Forms panel (what Outlook hosts in a form region or a task pane) that shows a WPF
    /// view bound to its view model. The panel's place, size and window handle are where the
    /// binders put their progress dialog.
    /// </summary>
    public class WpfPanelHost : UserControl
    {
        private readonly ElementHost _host = new ElementHost { Dock = DockStyle.Fill };

        public WpfPanelHost()
        {
            Controls.Add(_host);
        }

        /// <summary>
        /// Shows a new TView bound to viewModel (by Caliburn's conventions) and activates the view
        /// model.
        /// </summary>
        public void SetViewModel<TView>(object viewModel) where TView : System.Windows.UIElement, new()
        {
            var view = new TView();
            ViewModelBinder.Bind(viewModel, view, null);
            (viewModel as IScreen)?.Activate();
            _host.Child = view;
        }

        /// <summary>
        /// Drops the view; the view model is the caller's to close.
        /// </summary>
        public void ReleaseView()
        {
            _host.Child = null;
        }
    }
}
