using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Caliburn.Micro;
using Evtalix.Office.Outlook.ViewModels;

namespace Evtalix.Office.Outlook.Ui.Panels
{
    /// <summary>
    /// The control of the linked-task pane (CustomPane adds it to the explorer's task panes): the
    /// LinkedTaskPaneView of a LinkedTaskPaneViewModel from the container, which shows the task the
    /// selected item is linked to, or offers to link or create one.
    /// </summary>
    public class LinkedTaskUserControl : UserControl
    {
        private readonly LinkedTaskPaneViewModel _viewModel;
        private readonly ElementHost _host;

        public LinkedTaskUserControl()
        {
            _viewModel = IoC.Get<LinkedTaskPaneViewModel>();
            var view = new System.Windows.Controls.ContentControl();
            Caliburn.Micro.View.SetModel(view, _viewModel);
            _viewModel.Activate();
            _host = new ElementHost { Dock = DockStyle.Fill, Child = view };
            Controls.Add(_host);
        }

        /// <summary>
        /// A pinned pane keeps its task whatever is selected.
        /// </summary>
        public bool IsPinned => _viewModel.IsPinned;

        /// <summary>
        /// Shows the item (null: nothing selected); the pane calls it from a worker thread, the
        /// view model takes it on the UI thread.
        /// </summary>
        public void SelectItem(PaneItemLink item)
        {
            PlatformProvider.Current.OnUIThread(() => _viewModel.SelectItem(item));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _viewModel.Deactivate(true);
                _host.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
