/*
 * Provides a conductor that keeps only one child active at a time and implements IViewModelBase
 * with its own Notificator, BusyWatcher, description and glyph. It has none of the data-binding
 * pipeline, validation or disposal of ViewModelBase. If it implements INotifyPanel, initialization
 * parents its notifications view model to it and conducts that model with it. In design mode a
 * placeholder notifications view model is created. Design-mode detection and image loading
 * delegate to ViewModelBase.
 */
using Evtalix.Framework.Ui.Helpers;
using Caliburn.Micro;

namespace Evtalix.Framework.Ui
{
    public class ViewModelBaseOneActive : Conductor<IViewModelBase>.Collection.OneActive, IViewModelBase, IDoNotAutoSubscribeOnEvents
    {
        #region fields
        private string _description;
        private string _glyph;
        private Notificator _notificator;
        #endregion fields

        /// <summary>
        /// At runtime no NotificationsViewModel is created here. An INotifyPanel must receive one
        /// before OnInitialize, which dereferences it.
        /// </summary>
        public ViewModelBaseOneActive()
        {
            Notificator = new Notificator(this);

            // Create fake data in designer mode.
            var notifyPanel = this as INotifyPanel;
            if (notifyPanel != null)
            {
                if (IsInDesignMode)
                {
                    notifyPanel.NotificationsViewModel = new Evtalix.Framework.Ui.ViewModels.Framework.NotificationsViewModel();
                }
            }
        }

        /// <summary>
        /// The getter returns null when the Caliburn parent is not an IViewModelBase. Change
        /// notification fires only when the value actually changes.
        /// </summary>
        public new IViewModelBase Parent
        {
            get => base.Parent as IViewModelBase;
            set
            {
                if (Equals(Parent, value))
                    return;
                base.Parent = value;
                OnPropertyChanged(() => Parent);
            }
        }

        private readonly IBusyWatcher _busyWatcher = new BusyWatcher();

        public IBusyWatcher BusyWatcher => _busyWatcher;

        public string Description
        {
            get => _description;
            set
            {
                if (string.Equals(_description, value, System.StringComparison.Ordinal))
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
                if (string.Equals(_glyph, value, System.StringComparison.Ordinal))
                    return;
                _glyph = value;
                OnPropertyChanged(() => Glyph);
            }
        }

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

        /// <summary>
        /// Unlike ViewModelBase, base initialization runs before the notifications panel is wired.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            var notifyPanel = this as INotifyPanel;
            if (notifyPanel != null)
            {
                notifyPanel.NotificationsViewModel.Parent = this;
                notifyPanel.NotificationsViewModel.ConductWith(this);
            }
        }

        protected bool IsInDesignMode => ViewModelBase.IsInDesignMode;

        #region methods

        protected static System.Windows.Media.ImageSource loadImageSource(System.IO.Stream stream, int decodePixelWidth = 45)
        {
            return ViewModelBase.loadImageSource(stream, decodePixelWidth);
        }
        #endregion methods
    }
}
