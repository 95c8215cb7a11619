/*
 * Holds the current Outlook store and lazily built repositories for tasks, calendar events,
 * contacts, customers, queries and watched tasks. It also answers aggregator messages that concern
 * the store. The constructor builds the store through the injected factory. It then hooks folder
 * switches, so that opening the store's root in the mail or tasks module moves Outlook to the
 * folder list with that root selected. Store resets delete the store, build a new one, and publish
 * StoreReCreated followed by FullReSyncRequest. At startup it checks folder orders. It then either
 * offers a store resync or replays a view reset that a settings flag still marks as pending.
 */
using System;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Settings.Events;
using Evtalix.Model;
using Evtalix.Office.Common;
using Evtalix.Office.Common.Services;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Events;
using Evtalix.Office.Outlook.Folders;
using Evtalix.Office.Outlook.OutlookIntegration;
using Evtalix.Services.Events;
using Autofac;
using Caliburn.Micro;
using NLog;
using Task = System.Threading.Tasks.Task;
using EventArgs = Evtalix.Office.Common.EventArgs<Evtalix.Office.Outlook.FolderWrapper>;

namespace Evtalix.Office.Outlook.Repositories
{
    public partial class OutlookConnection : IHandle<ResetStoreRequest>, IHandle<ResetFolderViewsRequest>,
        IHandle<CleanTaskFoldersRequest>, IHandleWithTask<ProjectCreatedEvent>, IHandle<ResetDataStoreEvent>,
        IHandle<Framework.Events.AppInitialized>
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Each repository's constructor takes an OutlookConnection, so holding them as Lazy lets
        /// this object finish construction before any repository is resolved.
        /// </summary>
        private readonly Lazy<CalendarRepository> _calendarRepository;
        private readonly Lazy<ContactRepository> _contactRepository;
        private readonly Lazy<CustomerRepository> _customerRepository;
        private readonly Lazy<TaskCalendarRepository> _taskCalendarRepository;
        private readonly Lazy<TaskQueryRepository> _taskQueryRepository;
        private readonly Lazy<TaskWatchedRepository> _taskWatchedRepository;
        private readonly ISettingsProvider _settingsProvider;

        internal readonly IEventAggregator _eventAggregator;

        private readonly IComponentContext _context;
        /// <summary>
        /// The factory is called on every InitStore, so each reset gets a new store instance rather
        /// than reusing the deleted one.
        /// </summary>
        private readonly Func<OutlookStore> _storeFunc;
        private readonly Lazy<TaskRepository> _taskRepository;

        /// <summary>
        /// This is replaced on reset, and the handlers below read it through Store so they always
        /// see the current instance.
        /// </summary>
        private OutlookStore _store;

        /// <summary>
        /// This constructor only exists for tests: passing false throws NotSupportedException, and
        /// passing true leaves every dependency unset.
        /// </summary>
        public OutlookConnection(
            bool unittest = true)
        {
            if (!unittest)
                throw new NotSupportedException();
        }

        public OutlookConnection(
            Lazy<TaskRepository> taskRepository,
            Lazy<CalendarRepository> calendarRepository,
            Lazy<ContactRepository> contactRepository,
            Lazy<CustomerRepository> customerRepository,
            Lazy<TaskQueryRepository> taskQueryRepository,
            Lazy<TaskWatchedRepository> taskWatchedRepository,
            Lazy<TaskCalendarRepository> taskCalendarRepository,
            OutlookService outlookService,
            ISettingsProvider settingsProvider,
            OlApplicationWrapper olApplication,
            IEventAggregator eventAggregator,
            IComponentContext context,
            Func<OutlookStore> storeFunc)
        {
            _taskRepository = taskRepository;
            _calendarRepository = calendarRepository;
            _contactRepository = contactRepository;
            _customerRepository = customerRepository;
            _taskCalendarRepository = taskCalendarRepository;
            _taskQueryRepository = taskQueryRepository;
            _taskWatchedRepository = taskWatchedRepository;
            _settingsProvider = settingsProvider;
            _eventAggregator = eventAggregator;
            _context = context;
            _storeFunc = storeFunc;

            Application = olApplication;
            Service = outlookService;
            // The store must exist before the FolderSwitchAsync handler below runs, because that
            // handler reads _store.RootFolder.
            InitStore();

            olApplication.FolderSwitchAsync += (sender, args) =>
            {
                var module = Application.GetCurrentNavigationModule();
                switch (module)
                {
                    case Microsoft.Office.Interop.Outlook.OlNavigationModuleType.olModuleMail:
                    case Microsoft.Office.Interop.Outlook.OlNavigationModuleType.olModuleTasks:
                        // A switch with no folder gives a null id instead of throwing.
                        var entryID = args.Value?.EntryID;
                        // The add-in root always counts as a match; the store's top-level folder
                        // counts only when the store belongs to the add-in.
                        if ((entryID == _store.RootFolder.EntryID) ||
                            (_store.IsOwnStore && (entryID == _store.StoreRootFolder.EntryID)))
                        {
                            // Switching to the folder list module first keeps the user inside the
                            // add-in's own folder tree instead of the mail or task view of its
                            // root.
                            Application.NavigateTo(Microsoft.Office.Interop.Outlook.OlNavigationModuleType
                                .olModuleFolderList);
                            Application.SelectFolder(_store.RootFolder);
                        }

                        break;
                }
            };
        }

        private void InitStore()
        {
            _store = _storeFunc();
        }

        /// <summary>
        /// Each property builds its repository on first read and returns that same instance
        /// afterwards.
        /// </summary>
        public virtual CalendarRepository Calendar => _calendarRepository.Value;

        public virtual TaskCalendarRepository TaskCalendar => _taskCalendarRepository.Value;

        public virtual TaskQueryRepository Queries => _taskQueryRepository.Value;

        public virtual ContactRepository Contacts => _contactRepository.Value;

        public virtual CustomerRepository Customers => _customerRepository.Value;

        /// <summary>
        /// Callers that keep a reference across a ResetStore still hold the deleted store; reading
        /// Store again returns the new one.
        /// </summary>
        public virtual OutlookStore Store => _store;

        public virtual TaskRepository Tasks => _taskRepository.Value;

        public virtual TaskWatchedRepository WatchedTasks => _taskWatchedRepository.Value;

        public OutlookService Service { get; }

        public OlApplicationWrapper Application { get; }

        /// <summary>
        /// The order matters: the old store is deleted before the factory builds a new one, and
        /// only then are subscribers told to re-create state and resync.
        /// </summary>
        protected void ResetStore()
        {
            Store.Delete();
            InitStore();
            _eventAggregator.PublishOnBackgroundThread(new StoreReCreated());
            _eventAggregator.PublishOnBackgroundThread(new FullReSyncRequest());
        }

        public virtual void Handle(ResetStoreRequest message)
        {
            ResetStore();
        }

        public void Handle(ResetFolderViewsRequest message)
        {
            // The flag is set before the reset starts, so if the reset never reaches its finally
            // block, the next AppInitialized sees the flag and requests the reset again.
            _settingsProvider.UpdateSettings<AddinSettings>(x => x.ResetFolderViews = true);
            Application.SelectFolder(Store.RootFolder);
            // Failures in either ResetViews call are logged and reported as non-critical telemetry
            // but not rethrown, so the remaining steps still run.
            _logger.DoWithWaitCursor(() =>
            {
                try
                {
                    Store.RootFolder.MyWork.ResetViews();
                    Store.RootFolder.Projects.ResetViews();
                }
                catch (Exception ex)
                {
                    EvtalixApplication.Telemetry.TrackAsNonCriticalException(ex, "OlConnection.ResetFolderViews()");
                    _logger.Error(ex, "OlConnection.ResetFolderViews()");
                }
                finally
                {
                    // Both flags are cleared whether or not the reset succeeded, so a failed reset
                    // is not retried on the next start.
                    _settingsProvider.UpdateSettings<AddinSettings>(x => x.ResetFolderViews = x.ResetFolderViews2 = false);
                }
            });
        }

        public void Handle(CleanTaskFoldersRequest message)
        {
            Tasks.CleanUpFolders();
        }

        /// <summary>
        /// The project folder is created before this handler's task completes, so awaiting the
        /// handler awaits the folder creation.
        /// </summary>
        public async Task Handle(ProjectCreatedEvent message)
        {
            await Tasks.CreateProjectFolder(message.ProjectId, message.ProjectName);
        }

        public void Handle(Framework.Events.AppInitialized message)
        {
            _logger.DoAndHandleAsNonCriticalException(Store.RootFolder.CheckFolderOrders, nameof(Handle), false);

            // A needed store update takes precedence, and the pending-view-reset flags are then
            // not checked at all.
            if (Store.IsUpdateNeeded())
            {
                // The box offers only OK, so the reset request is published unless the dialog ends
                // some other way.
                var resetResult = System.Windows.MessageBox.Show($"{ProductInfo.Current.ProductName} Data Store will be resynced.", ProductInfo.Current.ProductName, System.Windows.MessageBoxButton.OK);
                if (resetResult == System.Windows.MessageBoxResult.OK)
                    _eventAggregator.PublishOnBackgroundThread(new ResetStoreRequest());
            }
            else
            {
                var settings = _settingsProvider.LoadSettings<AddinSettings>(nameof(Handle));
                if (settings.ResetFolderViews || settings.ResetFolderViews2)
                {
                    _logger.Debug("Found reset views flag. Resetting views...");
                    _eventAggregator.PublishOnBackgroundThread(new ResetFolderViewsRequest());
                }
            }
        }

        public void Handle(ResetDataStoreEvent message)
        {
            ResetStore();
        }
    }
}
