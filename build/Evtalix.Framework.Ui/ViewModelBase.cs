/*
 * Serves as the base view model for a conductor that keeps all its children active, binding its
 * data in stages and routing errors into a shared Notificator. Binding runs when the view becomes
 * ready or a refresh is requested, in three stages: BindUiData, then OnModelBind on a pool thread,
 * then OnModelBindAsync. Two flags are shared across these calls: _isDataBinding marks a bind in
 * progress and _isDataBinded marks a completed one. Refresh recurses into children, and a child
 * binds itself only when its parent is not mid-bind. Initialization gives every delegate command
 * property the shared BusyWatcher, and Dispose releases handlers and disposable children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui.Helpers;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Autofac;
using Caliburn.Micro;
using NLog;

namespace Evtalix.Framework.Ui
{
    public class ViewModelBase : Conductor<IViewModelBase>.Collection.AllActive, IDataErrorInfo, IViewModelBase, IChild<IViewModelBase>, IDoNotAutoSubscribeOnEvents, IDisposable
    {
        private static readonly ILogger _logger = NLog.LogManager.GetCurrentClassLogger();

        #region fields

        /// <summary>
        /// Set to true only after all three binding stages succeed. ResetDataBindStatus clears it
        /// so that the next EnsureDataBinded or RefreshData binds again.
        /// </summary>
        protected internal bool _isDataBinded;
        /// <summary>
        /// True only while DataBind runs. It blocks a second DataBind from starting and stops
        /// ResetDataBindStatus from clearing _isDataBinded. A child's RefreshData also reads this
        /// flag on its parent.
        /// </summary>
        private bool _isDataBinding;
        private bool _isDataChanged;
        private bool _isEnabled = true;
        private IEventAggregator _eventAggregator;
        private ISettingsProvider _settingsProvider;
        private IWindowManager _windowManager;
        private bool _clearNotificationInRefresh;
        /// <summary>
        /// Disposed one by one and then set to null in Dispose.
        /// </summary>
        private IList<IDisposable> _handlers;
        private Notificator _notificator;
        #endregion fields

        public bool IsDataBinding => _isDataBinding;

        public virtual bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled == value) return;
                _isEnabled = value;
                OnPropertyChanged(() => IsEnabled);
            }
        }

        public IEventAggregator EventAggregator
        {
            get => _eventAggregator;
            set
            {
                if (Equals(_eventAggregator, value)) return;
                _eventAggregator = value;
                OnPropertyChanged(() => EventAggregator);
            }
        }

        public ISettingsProvider SettingsProvider
        {
            get => _settingsProvider;
            set
            {
                if (Equals(_settingsProvider, value))
                    return;
                _settingsProvider = value;
                OnPropertyChanged(() => SettingsProvider);
            }
        }

        // For IoC only
        public IWindowManager WindowManager
        {
            get => _windowManager;
            set
            {
                if (Equals(_windowManager, value))
                    return;
                _windowManager = value;
                OnPropertyChanged(() => WindowManager);
            }
        }

        /// <summary>
        /// Defaults to true. When true, a root view model clears its notifications at the start of
        /// each DataBind.
        /// </summary>
        protected bool ClearNotificationInRefresh
        {
            get => _clearNotificationInRefresh;
            set
            {
                if (_clearNotificationInRefresh == value) return;
                _clearNotificationInRefresh = value;
                OnPropertyChanged(() => ClearNotificationInRefresh);
            }
        }

        protected IList<IDisposable> Handlers
        {
            get => _handlers;
            private set
            {
                if (Equals(Handlers, value))
                    return;
                _handlers = value;
                OnPropertyChanged(() => Handlers);
            }
        }

        /// <summary>
        /// Runs RefreshData. Because it is a public ICommand property, the OnInitialize scan gives
        /// it the BusyWatcher.
        /// </summary>
        public ICommand RefreshDataCommand { get; }

        public IBusyWatcher BusyWatcher { get; } = new BusyWatcher();

        #region ctors

        /// <summary>
        /// Passing true restricts this constructor to the designer: outside design mode it throws.
        /// </summary>
        public ViewModelBase(bool assertDesignMode)
            : this()
        {
            if (assertDesignMode && !IsInDesignMode)
                throw new InvalidOperationException("Default constructor call in runtime.");
        }

        public ViewModelBase()
        {
            // Property notifications are switched off while the defaults are assigned and switched
            // back on at the end of the constructor.
            IsNotifying = false;
            ResetDataBindIfDeactivated = true;
            ClearNotificationInRefresh = true;
            Notificator = new Notificator(this);
            Handlers = new List<IDisposable>();
            RefreshDataCommand = new DelegateAsyncCommand(RefreshData);

            // In design mode an INotifyPanel gets a sample error notification. Exceptions from
            // InitOnDesign are recorded in the Notificator rather than thrown from the
            // constructor.
            if (IsInDesignMode)
            {
                // Create fake data in designer mode.
                var notifyPanel = this as INotifyPanel;
                if (notifyPanel != null)
                {
                    notifyPanel.NotificationsViewModel = new NotificationsViewModel();
                    notifyPanel.NotificationsViewModel.Parent = this;
                    notifyPanel.NotificationsViewModel.ClearAll();
                    notifyPanel.NotificationsViewModel.ProcessNotification(new NotificationData
                    {
                        NotifyDate = DateTime.Now,
                        Level = NLog.LogLevel.Error,
                        Message =
                            "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Donec eget viverra nunc. Duis feugiat eget diam at commodo. In hac habitasse platea dictumst."
                    });
                }

                BusyWatcher.RemoveWatch();

                try
                {
                    InitOnDesign();
                }
                catch (Exception ex)
                {
                    Notificator.AddException(ex);
                }
            }

            IsNotifying = true;
        }

        #endregion ctors

        /// <summary>
        /// Gets parent.
        /// </summary>
        public virtual new IViewModelBase Parent { get => base.Parent as IViewModelBase; set => base.Parent = value; }

        /// <summary>
        /// False when the Caliburn parent is null or is not an IViewModelBase. Such a model is
        /// treated as a root for telemetry and for clearing notifications.
        /// </summary>
        public bool HasParent => base.Parent is IViewModelBase;

        public Notificator Notificator
        {
            get => _notificator;
            private set
            {
                if (Equals(_notificator, value))
                    return;
                _notificator = value;
                OnPropertyChanged(() => Notificator);
            }
        }

        public static bool IsInDesignMode => Execute.InDesignMode;

        /// <summary>
		/// Gets/sets whether this view model is activ
		/// </summary>
		public bool IsActivated
        {
            get => IsActive;
            set
            {
                if (IsActivated == value) return;

                if (value && !IsActive)
                    Activate();
                if (!value && IsActive)
                    Deactivate(false);

                OnPropertyChanged(() => IsActivated);
            }
        }

        /// <summary>
		/// Gets whether this view model has changes that can be submitted
		/// </summary>
		public bool IsDataChanged
        {
            get => _isDataChanged;
            protected set
            {
                if (value == _isDataChanged)
                    return;

                _isDataChanged = value;
                OnPropertyChanged(() => IsDataChanged);

                _logger.Debug($"{GetType().Name}: IsDataChanged -> {value}");
                NotifyOfPropertyChange(() => IsDataChanged);
            }
        }

        /// <summary>
        /// Telemetry records activation only for root view models, keyed by type name.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            if (!HasParent)
            {
                EvtalixApplication.Telemetry.TrackViewModelActivated(this.GetType().Name);
            }
        }

        /// <summary>
        /// The first time the view is ready, or after the bound flag was reset, this starts a
        /// background bind.
        /// </summary>
        protected override void OnViewReady(object view)
        {
            base.OnViewReady(view);
            EnsureDataBinded();
        }

        private bool _resetDataBindIfDeactivated;

        /// <summary>
        /// Gets/sets reset of data binding flag on deactivation.
        /// </summary>
        public bool ResetDataBindIfDeactivated
        {
            get => _resetDataBindIfDeactivated;
            set
            {
                if (_resetDataBindIfDeactivated == value)
                    return;

                _resetDataBindIfDeactivated = value;
                OnPropertyChanged(() => ResetDataBindIfDeactivated);
            }
        }

        /// <summary>
        /// After deactivation, clearing the bound flag (true by default) makes the next view-ready
        /// or refresh bind again.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            _logger.DoAndHandleAsCriticalExceptionInBackground(() => base.OnDeactivate(close));

            if (ResetDataBindIfDeactivated)
                ResetDataBindStatus();
        }

        /// <summary>
        /// The INotifyPanel's NotificationsViewModel must already be assigned before this runs,
        /// because it is dereferenced here.
        /// </summary>
        protected override void OnInitialize()
        {
            {
                var notifyPanel = this as INotifyPanel;
                if (notifyPanel != null)
                {
                    notifyPanel.NotificationsViewModel.Parent = this;
                    notifyPanel.NotificationsViewModel.ConductWith(this);
                }
            }

            // Maps each command property name to its PropertyInfo and the command instance seen
            // during the scan below. The command can be null when the value is not an
            // IDelegateCommandBase.
            var commandPropertyNamesList = new SortedDictionary<string, Tuple<PropertyInfo, IDelegateCommandBase>>();

            foreach (var propertyInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy | BindingFlags.GetProperty).Where(x => x.PropertyType.IsInterfaceImplemented(typeof(ICommand))))
            {
                IDelegateCommandBase command = propertyInfo.GetValue(this) as IDelegateCommandBase;
                if (command != null)
                {
                    command.BusyWatcher = BusyWatcher;
                    Notificator.RegisterCommand(command);
                }
                commandPropertyNamesList.Add(propertyInfo.Name, new Tuple<PropertyInfo, IDelegateCommandBase>(propertyInfo, command));
            }

            // When a scanned property raises PropertyChanged and now holds a different
            // IDelegateCommandBase than the scanned one, the new command is registered and shares
            // the BusyWatcher. For example, assigning a new instance to a command property and
            // raising its name wires that instance up.
            if (commandPropertyNamesList.Count >= 1)
            {
                // Registers recreated commands.
                PropertyChanged += (sender, args) =>
                {
                    {
                        Tuple<PropertyInfo, IDelegateCommandBase> commandsInfo;
                        if (commandPropertyNamesList.TryGetValue(args.PropertyName, out commandsInfo))
                        {
                            IDelegateCommandBase command = commandsInfo.Item1.GetValue(this) as IDelegateCommandBase;
                            if (command != null && !ReferenceEquals(command, commandsInfo.Item2))
                            {
                                Notificator.RegisterCommand(command);
                                command.BusyWatcher = BusyWatcher;
                            }
                        }
                    }
                };
            }

            // Subscription happens after base initialization. A model implementing IHandle needs
            // EventAggregator to be set by this point.
            base.OnInitialize();

            // Adds this model into event aggregator subscribers.
            SubscribeOnAggregatorIfNeeded(this);
        }

        private void SubscribeOnAggregatorIfNeeded(IViewModelBase model)
        {
            var aggregatorHandler = model as IHandle;
            if (aggregatorHandler != null)
            {
                EventAggregator.Subscribe(aggregatorHandler);
                _logger.Trace("Handler {0} activated and subscribed.", aggregatorHandler);
            }
        }

        /// <summary>
        /// Runs the action while holding a busy ticket and clears notifications first. Any
        /// exception is recorded in the Notificator and not rethrown.
        /// </summary>
        protected void ExecuteActionSafe(Action action)
        {
            using (BusyWatcher.GetTicket())
            {
                Notificator.Clear();
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Notificator.AddException(ex);
                }
            }
        }

        #region data binding

        /// <summary>
        /// Does nothing while a bind is running, so that the running bind still marks the model as
        /// bound when it finishes.
        /// </summary>
        public void ResetDataBindStatus()
        {
            if (!_isDataBinding)
            {
                _isDataBinded = false;
            }
        }

        /// <summary>
        /// Binds models if it not binded
        /// </summary>
        public void EnsureDataBinded()
        {
            if (!_isDataBinded && !_isDataBinding)
                BeginRefreshData();
        }

        /// <summary>
        /// Clears the bound flag and then stops if the model is disabled, in which case children
        /// are not refreshed either. Only an active model binds itself, and only when its parent is
        /// not mid-bind. Eligible children then refresh concurrently from a snapshot of Items. If
        /// this model's bind throws, the exception propagates and the children are skipped. For
        /// example, a parent with child A and child B (IDoNotBindWithParent) binds itself and then
        /// refreshes A only.
        /// </summary>
        public virtual async Task RefreshData()
        {
            var parent = Parent as ViewModelBase;
            if (parent == null)
            {
                _logger.TraceCall();
            }

            ResetDataBindStatus();

            if (!IsEnabled) return;

            if (IsActive)
            {
                if (parent == null || !parent._isDataBinding)
                {
                    await DataBind().ConfigureAwait(false);
                }
            }

            await Task.WhenAll(Items
                .OfType<ViewModelBase>()
                .Where(x => !(x is IDoNotBindWithParent))
                .ToList()
                .Select(x => x.RefreshData())).ConfigureAwait(false);
        }

        /// <summary>
        /// Starts RefreshData on the thread pool without awaiting it. Bind failures surface only
        /// through the Notificator.
        /// </summary>
        public virtual void BeginRefreshData()
        {
            ResetDataBindStatus();

            Task.Run(RefreshData);
        }

        /// <summary>
        /// Returns at once if the model is already bound or binding. The bound flag, IsDataChanged
        /// = false and the ModelBinded event all happen only after every stage succeeds. On failure
        /// the exception is recorded and rethrown. The finally block always clears _isDataBinding,
        /// and the using block releases the busy ticket.
        /// </summary>
        protected virtual async Task DataBind()
        {
            if (_isDataBinded)
                return;

            if (_isDataBinding)
                return;

            using (BusyWatcher.GetTicket())
            {
                try
                {
                    _isDataBinding = true;

                    // Only a root view model clears notifications here, so a child bind leaves
                    // existing messages alone.
                    if (!HasParent && ClearNotificationInRefresh)
                    {
                        Notificator.Clear();
                    }

                    //On UI thread
                    await Task.Yield();
                    await BindUiData();

                    //On dedicated thread
                    await Task.Yield();
                    await Task.Run(OnModelBind);

                    //On UI thread
                    await Task.Yield();
                    await OnModelBindAsync();

                    _isDataBinded = true;
                    IsDataChanged = false;

                    OnModelBinded();
                }
                catch (Exception ex)
                {
                    IsDataChanged = false;
                    Notificator.AddException(ex);
                    throw;
                }
                finally
                {
                    _isDataBinding = false;
                }
            }
        }

        protected virtual Task BindUiData()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Submits view model data to storage.
        /// </summary>
        public async Task SubmitModelAsync(bool skipExceptionFromNotificator)
        {
            using (BusyWatcher.GetTicket())
            {
                try
                {
                    _logger.Debug("{0}: Submitting changes...", this.GetType().Name);

                    if (!HasParent)
                    {
                        Notificator.Clear();
                    }

                    //On DispatcherThread
                    await Task.Yield();
                    OnSubmitModel();

                    //On dedicated thread
                    await Task.Yield();
                    await OnSubmitModelAsync();

                    _logger.Debug("{0}: Submitted.", this.GetType().Name);
                    IsDataChanged = false;
                }
                catch (Exception ex)
                {
                    if (!skipExceptionFromNotificator)
                    {
                        Notificator.AddException(ex);
                    }
                    throw;
                }
            }
        }

        public Task SubmitModelAsync()
        {
            return SubmitModelAsync(false);
        }

        /// <summary>
        /// Fire-and-forget. Failures are visible only through the Notificator.
        /// </summary>
        public void SubmitModelInBackground()
        {
            Task.Run(SubmitModelAsync);
        }

        protected virtual void OnModelBind()
        {
        }

        protected virtual Task OnModelBindAsync()
        {
            return Task.FromResult(true);
        }

        public event EventHandler ModelBinded;
        public event EventHandler ModelSubmited;

        /// <summary>
        /// Called after _isDataBinded is set, so ModelBinded handlers see the model as bound.
        /// </summary>
        protected virtual void OnModelBinded()
        {
            ModelBinded?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnSubmitModel()
        {
        }

        /// <summary>
        /// ModelSubmited is raised from here. An override that does not call the base method
        /// suppresses the event.
        /// </summary>
        protected virtual Task OnSubmitModelAsync()
        {
            ModelSubmited?.Invoke(this, EventArgs.Empty);
            return Task.FromResult(true);
        }

        #endregion data binding

        protected virtual void InitOnDesign()
        {
        }

        #region data validation

        /// <summary>
        /// IsValid is derived from Error, so both raise change notifications.
        /// </summary>
        public string Error
        {
            get => _error;

            set
            {
                if (string.Equals(_error, value, StringComparison.Ordinal))
                    return;
                _error = value;
                OnPropertyChanged(() => IsValid);
                OnPropertyChanged(() => Error);
            }
        }

        private string _error;
        public virtual bool IsValid => string.IsNullOrWhiteSpace(Error);

        /// <summary>
        /// Validates the named property's current value against its data-annotation attributes. It
        /// returns the first failure's message, or an empty string when validation passes. For
        /// example, a [Required] property holding null returns that attribute's message.
        /// </summary>
        public virtual string this[string property]
        {
            get
            {
                var prop = GetType().GetProperty(property);
                var errors = new List<ValidationResult>();
                if (
                    !Validator.TryValidateProperty(prop.GetValue(this, null), new ValidationContext(this, null, null)
                    {
                        MemberName = property
                    }, errors))
                {
                    return errors.First().ErrorMessage;
                }
                return string.Empty;
            }
        }

        #endregion data validation

        /// <summary>
        /// With OnLoad caching, EndInit reads the whole stream, and Freeze lets the image cross
        /// threads. The caller keeps ownership of the stream. Only the width is set, so the height
        /// scales to keep the aspect ratio. Any failure is logged as a warning and returns null.
        /// </summary>
        public static ImageSource loadImageSource(Stream stream, int decodePixelWidth = 45)
        {
            try
            {
                var oImg = new System.Windows.Media.Imaging.BitmapImage();
                oImg.BeginInit();
                oImg.StreamSource = stream;
                oImg.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                oImg.DecodePixelWidth = decodePixelWidth;
                oImg.EndInit();
                oImg.Freeze();
                return oImg;
            }
            catch (Exception ex)
            {
                _logger.Warn(ex, $"Error loading image from stream");
            }
            return null;
        }

        private string _description;
        private string _glyph;

        public void TryClose()
        {
            base.TryClose();
        }

        /// <summary>
        /// Disposes the handlers from a copy of the list and then disposable children. Handlers is
        /// null afterwards, so it must not be used after disposal.
        /// </summary>
        public virtual void Dispose()
        {
            Handlers?.ToList().ForEach(h => h.Dispose());
            Handlers = null;
            this.GetChildren().OfType<IDisposable>().Apply(h => h.Dispose());
        }

        /// <summary>
        /// The type name is also what appears in log messages that format the view model, such as
        /// the subscription trace.
        /// </summary>
        public override string ToString()
        {
            return GetType().Name;
        }

        public virtual string Description
        {
            get => _description;
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal))
                    return;
                _description = value;
                OnPropertyChanged(() => Description);
            }
        }

        public string Glyph
        {
            get => _glyph;
            set
            {
                if (string.Equals(_glyph, value, StringComparison.Ordinal))
                    return;
                _glyph = value;
                OnPropertyChanged(() => Glyph);
            }
        }
    }
}
