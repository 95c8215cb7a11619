/*
 * Abstract grid view model that offers add, open, update and delete commands. Each command calls
 * an overridable hook that does nothing unless a subclass overrides it. Each command is built on
 * the first read of its property and then cached, so every reader gets the same instance.
 * OnInitialize registers all four commands with Notificator and gives SelectedEntries a new empty
 * collection before it runs the base initialization.
 */
using System.Threading.Tasks;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Caliburn.Micro;

namespace Evtalix.Framework.Ui.Code
{
    /// <summary>
    /// Enhanced Grid View Model
    /// </summary>
    public abstract class EnhGridViewModelBase<T> : GridViewModel<T> 
    {
        protected EnhGridViewModelBase()
        {
        }

        /// <summary>
        /// For the designer: throws outside it when assertDesignMode is true.
        /// </summary>
        protected EnhGridViewModelBase(bool assertDesignMode) : base(assertDesignMode)
        {
        }

        /// <summary>
        /// Command backing fields stay null until their property is first read.
        /// </summary>
        private DelegateAsyncCommand _deleteItemCommand;
        private DelegateCommand _addItemCommand;
        private DelegateCommand<T> _openItemCommand;
        private DelegateCommand<T> _updateItemCommand;
        private BindableCollection<T> _selectedEntries;
        private NotificationsViewModel _notificationsViewModel;

        public DelegateCommand AddItemCommand
        {
            get
            {
                // The null-coalescing assignment builds the command once, so the instance
                // registered in OnInitialize is the same one a view binds to.
                return _addItemCommand ??
                        (_addItemCommand = new DelegateCommand(AddItem));
            }
        }

        public DelegateCommand<T> OpenItemCommand
        {
            get
            {
                // The lambda calls the virtual OpenItem, so an override is used even though the
                // command is built here in the base class.
                return _openItemCommand ?? (_openItemCommand = new DelegateCommand<T>(k => OpenItem(k)));
            }
        }
        public DelegateAsyncCommand DeleteItemCommand
        {
            get
            {
                // DeleteEntries returns a Task, so this command is a DelegateAsyncCommand and not
                // a plain DelegateCommand.
                return _deleteItemCommand ??
                      (_deleteItemCommand = new DelegateAsyncCommand(() => DeleteEntries()));
            }
        }


        public DelegateCommand<T> UpdateItemCommand
        {
            get
            {
                return _updateItemCommand ??
                        (_updateItemCommand = new DelegateCommand<T>(k => UdpateEntry(k)));
            }
        }

        public BindableCollection<T> SelectedEntries
        {
            get { return _selectedEntries; }
            set
            {
                // Only a different instance raises the change notification; assigning the same
                // collection again does nothing.
                if (ReferenceEquals(_selectedEntries, value)) return;
                _selectedEntries = value;
                NotifyOfPropertyChange(() => SelectedEntries);
            }
        }

        public NotificationsViewModel NotificationsViewModel
        {
            get { return _notificationsViewModel; }
            set
            {
                if (ReferenceEquals(_notificationsViewModel, value)) return;
                _notificationsViewModel = value;
                NotifyOfPropertyChange(() => NotificationsViewModel);
            }
        }

        /// <summary>
        /// The default hooks are empty, and the task-returning ones return a task that has already
        /// completed, so a subclass overrides only what it supports.
        /// </summary>
        public virtual void AddItem()
        {
        }

        public virtual void OpenItem(T key)
        {
        }

        public virtual Task DeleteEntries()
        {
            return Task.FromResult(true);
        }

        public virtual Task UdpateEntry(T entry)
        {
            return Task.FromResult(true);
        }

        public void Close()
        {
            TryClose();
        }

        protected override void OnInitialize()
        {
            // Reading each property here forces its command to be created, so later reads return
            // these registered instances.
            Notificator.RegisterCommand(AddItemCommand);
            Notificator.RegisterCommand(OpenItemCommand);
            Notificator.RegisterCommand(UpdateItemCommand);
            Notificator.RegisterCommand(DeleteItemCommand);
            
            // The selection starts empty rather than null, so an override such as DeleteEntries
            // can loop over it without a null check.
            SelectedEntries = new BindableCollection<T>();

            base.OnInitialize();
        }
    }
}
