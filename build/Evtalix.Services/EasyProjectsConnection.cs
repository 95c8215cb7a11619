/*
 * Builds, for one set of client settings, an Autofac container that supplies the client and the
 * services, then exposes them through properties. Initialize runs at construction and, with the
 * settings-manager constructor, again on every settings update. Each run builds a fresh container,
 * re-resolves every property, clears the cached current user and pushes false. It then forwards
 * the new client's Connected stream into one long-lived subject, so subscribers to Connected keep
 * working across reconfiguration. TryConnection is a static check that uses a separate, disposable
 * client.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Evtalix.Framework;
using Autofac;
using EvbeVel.Client;
using NLog;

namespace Evtalix.Services
{
	public class EasyProjectsConnection
	{
        private IComponentContext _container;

        private IDisposable _connectedSubscription;

        // Logger
	    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public EasyProjectsConnection(ISettingsManager settingsManager)
		{
            // The subject must exist before Initialize, which calls OnNext on it and subscribes it
            // to the client. Starting at false means new subscribers see disconnected until the
            // client reports otherwise.
            ConnectedSubject = new BehaviorSubject<bool>(false);
            _logger.Trace("Method: 'Void .ctor(ISettingsManager)'. Line: ~23. ");
            Initialize(settingsManager.LoadSettings());
            // Every later settings update rebuilds the container, so service references taken
            // earlier from these properties belong to the previous configuration.
            settingsManager.Updated.Subscribe(Initialize);
		}

        public EasyProjectsConnection(IClientSettings clientSettings)
        {
            ConnectedSubject = new BehaviorSubject<bool>(false);
            _logger.Trace("Method: 'Void .ctor(IClientSettings)'. Line: ~31. ");
            Initialize(clientSettings);
        }

        protected void Initialize(IClientSettings settings)
        {
            _logger.Trace("Method: 'Void Initialize(IClientSettings)'. Line: ~40. ");
	        var epSettings = new EpClientSettings
	        {
                EasyProjectsRoot = settings.EasyProjectsRoot,
                UserName = settings.UserName,
                Password = settings.Password,
                UseWindowsCredential = settings.UseWindowsCredential
            };

            var cb = new ContainerBuilder();
            cb.RegisterModule<EasyProjectsServicesModule>();
            cb.RegisterInstance(settings);
            cb.RegisterInstance(epSettings);
            // Registering this instance lets the services resolve the connection. ExternallyOwned
            // keeps the container from disposing it.
            cb.RegisterInstance(this).ExternallyOwned();
            _container = cb.Build();

            Client = _container.Resolve<IEasyProjectsClient>();
            Account = _container.Resolve<IAccountService>();
            Users = _container.Resolve<IUserService>();
            Tasks = _container.Resolve<ITaskService>();
            Projects = _container.Resolve<IProjectService>();
            CalendarEvents = _container.Resolve<ICalendarService>();
            Settings = _container.Resolve<IClientSettings>();
            Cache = new Office.Outlook.CacheContainer(this);
            // Detaches the previous client's Connected stream so it no longer feeds the shared
            // subject. The subscription is null on the first run.
            if (_connectedSubscription != null) _connectedSubscription.Dispose();
            // Forces CurrentUser to fetch the user again under the new settings.
            _currentUser = null;
            ConnectedSubject.OnNext(false);
            // The subject is passed as the observer. If the client's stream completes or errors,
            // the subject is terminated too and stops relaying later values.
            _connectedSubscription = Client.Connected.Subscribe(ConnectedSubject);
        }

		internal IEasyProjectsClient Client { get; set; }

        public IClientSettings Settings { get; set; }

        public virtual IAccountService Account { get; private set; }

        public virtual IUserService Users { get; private set; }

        public virtual ITaskService Tasks { get; private set; }

        public virtual IProjectService Projects { get; private set; }

        public virtual ICalendarService CalendarEvents { get; private set; }

        public virtual Office.Outlook.CacheContainer Cache { get; private set; }

        private Model.User _currentUser;

        public Model.User CurrentUser
        {
            get
            {
                // Lazily blocks on the first access. Wait returns the last user emitted and throws
                // if the lookup yields no user.
                if(_currentUser == null) _currentUser = GetCurrentUser().Wait();
                return _currentUser;
            }
        }

        public IObservable<Model.User> GetCurrentUser()
        {
            // Chains the account's current user id into Users.Get, which runs the full user query
            // and filters it by that id.
            return Account.GetCurrentUserId().SelectMany(i => Users.Get(i));
        }

        protected readonly BehaviorSubject<bool> ConnectedSubject;

        public virtual IObservable<bool> Connected
        {
            get
            {
                return ConnectedSubject;
            }
        }

        public void Connect()
        {
            _logger.Trace("Method: 'Void Connect()'. Line: ~110. ");
            // Delegates to the client. The resulting state reaches Connected through the
            // subscription made in Initialize.
            Client.TryConnect();
        }

        public static void TryConnection(IClientSettings clientSettings)
        {
            _logger.Trace("Method: 'Void TryConnection(IClientSettings)'. Line: ~121. ");
            var settings = new EpClientSettings
            {
                EasyProjectsRoot = clientSettings.EasyProjectsRoot,
                UserName = clientSettings.UserName,
                Password = clientSettings.Password,
                UseWindowsCredential = clientSettings.UseWindowsCredential
            };
            // The using block disposes this throwaway client whether or not the connection attempt
            // succeeds.
            using (var client = new EvbeVel.Client.EasyProjectsClient(settings))
            {
                try
                {
                 client.TryConnect();
                 _logger.Trace("TryConnection successful");
                }
                catch (Exception ex)
                {
                    _logger.Trace("TryConnection is failed. {0}", ex);
                    // Rethrows after logging, so the caller still receives the original failure.
                    throw;
                }
                
            }
        }
    }
}
