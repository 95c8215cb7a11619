// Stand-in for Caliburn.Micro 2.x: Screen and its contracts (IScreen, IChild<T>), with the activation life cycle.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Caliburn.Micro
{
    /// <summary>An object with a name to show (a window title, a tab header).</summary>
    public interface IHaveDisplayName
    {
        string DisplayName { get; set; }
    }

    /// <summary>A change-notifying object that can be told to raise a change from outside.</summary>
    public interface INotifyPropertyChangedEx : INotifyPropertyChanged
    {
        void NotifyOfPropertyChange(string propertyName = null);
    }

    /// <summary>A screen that can be activated, deactivated and closed.</summary>
    public interface IScreen : IHaveDisplayName, INotifyPropertyChangedEx
    {
        bool IsActive { get; }

        void Activate();

        void Deactivate(bool close);

        /// <summary>Asks the screen to close (Screen.TryClose).</summary>
        void TryClose(bool? dialogResult = null);
    }

    /// <summary>An item that knows its parent.</summary>
    public interface IChild<TParent>
    {
        TParent Parent { get; set; }
    }

    /// <summary>
    /// Initializes on first activation, tracks IsActive, and closes through its conductor, or else
    /// through its views (the platform provider says how), or else by deactivating with close.
    /// </summary>
    public class Screen : PropertyChangedBase, IScreen
    {
        private readonly List<object> _views = new List<object>();
        private string _displayName;
        private bool _isActive;
        private bool _isInitialized;
        private object _parent;

        public Screen()
        {
            _displayName = GetType().FullName;
        }

        internal event EventHandler<ActivationEventArgs> Activated;

        internal event Action<bool> Deactivated;

        public object Parent
        {
            get => _parent;
            set
            {
                _parent = value;
                NotifyOfPropertyChange(nameof(Parent));
            }
        }

        public virtual string DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                NotifyOfPropertyChange(nameof(DisplayName));
            }
        }

        public bool IsActive
        {
            get => _isActive;
            private set
            {
                _isActive = value;
                NotifyOfPropertyChange(nameof(IsActive));
            }
        }

        public void Activate()
        {
            if (IsActive) return;

            var initialized = false;
            if (!_isInitialized)
            {
                _isInitialized = initialized = true;
                OnInitialize();
            }

            IsActive = true;
            OnActivate();
            Activated?.Invoke(this, new ActivationEventArgs { WasInitialized = initialized });
        }

        public void Deactivate(bool close)
        {
            if (!IsActive && !(_isInitialized && close)) return;

            IsActive = false;
            OnDeactivate(close);
            Deactivated?.Invoke(close);
            if (close) _views.Clear();
        }

        /// <summary>Closes this screen; dialogResult is what a dialog window reports.</summary>
        public void TryClose(bool? dialogResult = null)
        {
            if (Parent is IConductor conductor)
                conductor.CloseItem(this);
            else
                PlatformProvider.Current.OnUIThread(PlatformProvider.Current.GetViewCloseAction(this, _views.ToArray(), dialogResult));
        }

        protected virtual void OnInitialize() { }

        protected virtual void OnActivate() { }

        protected virtual void OnDeactivate(bool close) { }

        /// <summary>Called once the view attached to this screen has loaded.</summary>
        protected virtual void OnViewReady(object view) { }

        /// <summary>Keeps the view the binder attached and waits for it to load.</summary>
        internal void AttachView(object view)
        {
            _views.Add(view);
            PlatformProvider.Current.ExecuteOnFirstLoad(view, OnViewReady);
        }
    }

    /// <summary>What Screen.TryClose needs of the conductor that holds it.</summary>
    internal interface IConductor
    {
        void CloseItem(object item);
    }
}
