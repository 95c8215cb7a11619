/*
 * Exposes the Time Spent tab of the settings window as bindable properties that read and write
 * TimeSpentSettings.Default directly. The view model holds no copies of these values. Each setter
 * saves the store at once when the value differs, then raises a change notification. OnInitialize
 * also listens for IsShowIcon changes made to the store from elsewhere, so the bound view
 * refreshes even when this setter is not used.
 */
using System.Reactive.Linq;
using Evtalix.Framework;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels;
using Evtalix.TimeSpent.Ui.Properties;
using Caliburn.Micro;

namespace Evtalix.TimeSpent.Ui.ViewModels
{
    public class TimeSpentSettingsViewModel : ViewModelBase, ISettingsTabViewModel
    {
        #region Fields

        /// <summary>
        /// Backing field for IsChangedSettings; nothing in this class writes it, so it stays false
        /// unless set from outside.
        /// </summary>
        private bool _isChangedSettings;

        #endregion

        #region Properties

        public bool IsChangedSettings
        {
            get { return _isChangedSettings; }
            set
            {
                if (_isChangedSettings == value) return;
                _isChangedSettings = value;
                this.NotifyOfPropertyChange(() => IsChangedSettings);
            }
        }

        public bool IsShowIcon
        {
            get { return TimeSpentSettings.Default.IsShowIcon; }
            set
            {
                // Reads through to the stored value, so a write equal to the current setting
                // returns before any save or notification.
                if (IsShowIcon == value) return;

                if (TimeSpentSettings.Default.IsShowIcon !=  value)
                {
                    TimeSpentSettings.Default.IsShowIcon = value;
                    TimeSpentSettings.Default.Save();
                }

                this.NotifyOfPropertyChange(() => IsShowIcon);
            }
        }

        /// <summary>
        /// Minute threshold kept in the settings store; this setter accepts any int, including zero
        /// or negatives, and saves it as given.
        /// </summary>
        public int DoNotStoreEntriesLessThanMinutes
        {
            get { return TimeSpentSettings.Default.DoNotStoreEntriesLessThanMinutes; }
            set
            {
                if (DoNotStoreEntriesLessThanMinutes == value) return;

                if (TimeSpentSettings.Default.DoNotStoreEntriesLessThanMinutes != value)
                {
                    TimeSpentSettings.Default.DoNotStoreEntriesLessThanMinutes = value;
                    TimeSpentSettings.Default.Save();
                }

                this.NotifyOfPropertyChange(() => DoNotStoreEntriesLessThanMinutes);
            }
        }

        public bool IsDoNotStoreEntriesLessThanEnabled
        {
            get { return TimeSpentSettings.Default.IsDoNotStoreEntriesLessThanEnabled; }
            set
            {
                if (IsDoNotStoreEntriesLessThanEnabled == value) return;

                if (TimeSpentSettings.Default.IsDoNotStoreEntriesLessThanEnabled != value)
                {
                    TimeSpentSettings.Default.IsDoNotStoreEntriesLessThanEnabled = value;
                    TimeSpentSettings.Default.Save();
                }

                this.NotifyOfPropertyChange(() => IsDoNotStoreEntriesLessThanEnabled);
            }
        }

        #endregion

        #region Constructors

        public TimeSpentSettingsViewModel(IWindowManager windowManager)
        {
            DisplayName = "Time Spent";
        }

        public TimeSpentSettingsViewModel()
        { }

        #endregion

        #region Methods

        /// <summary>
        /// Restores IsShowIcon to true and the threshold to 1 through the property setters, so each
        /// changed value is saved and notified. IsDoNotStoreEntriesLessThanEnabled is left as it
        /// is.
        /// </summary>
        public void Reset()
        {
            IsShowIcon = true;
            DoNotStoreEntriesLessThanMinutes = 1;
        }

        #endregion

        #region ViewModelBase Members

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Adding the subscription to Handlers ties its disposal to the view model's handler
            // collection.
            TimeSpentSettings
                .Default
                .IfChanged(p => p.IsShowIcon)
                .Do(() => NotifyOfPropertyChange(() => IsShowIcon))
                .DisposeWith(Handlers);
        }

        #endregion
    }
}
