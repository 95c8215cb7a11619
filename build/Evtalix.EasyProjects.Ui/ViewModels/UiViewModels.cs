/*
 * Provides four view-model bases: plain, grid, enhanced grid and bar. Each keeps a UiData object
 * and an asynchronous connection factory behind change-notifying setters. The properties are
 * repeated because each class derives from a different framework base. All four BindUiData
 * overrides delegate to one static routine, which awaits the factory and copies the connection's
 * UiData into the view model. GetConnection must be assigned before binding runs, or binding
 * throws.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Evtalix.Model;
using Evtalix.Services;
using Evtalix.Framework;
using Evtalix.Framework.Ui.Code;
using Caliburn.Micro;
using NLog;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.EasyProjects.Ui.ViewModels
{
    public class UiViewModelBase : Evtalix.Framework.Ui.ViewModelBase, IUiDataViewModel
    {
        UiData _ui;

        public UiViewModelBase()
        {
        }

        public UiData Ui
        {
            get => _ui;
            set
            {
                if (Equals(_ui, value))
                    return;

                _ui = value;
                OnPropertyChanged(() => Ui);
            }
        }

        public Func<Task<IConnection>> GetConnection
        {
            get => _getConnection;
            set
            {
                // Delegate equality compares target and method. Assigning an equivalent delegate
                // raises no notification.
                if (Equals(GetConnection, value))
                    return;

                _getConnection = value;
                OnPropertyChanged(() => GetConnection);
            }
        }
        Func<Task<IConnection>> _getConnection;

        /// <summary>
        /// Passes the design-mode flag to the framework base. The parameterless constructor above
        /// uses the base's default instead.
        /// </summary>
        public UiViewModelBase(bool assertDesignMode) : base(assertDesignMode)
        {
        }

        /// <summary>
        /// Binding fills Ui from the connection rather than from any state held here.
        /// </summary>
        protected override Task BindUiData()
        {
            return _bind(this);
        }

        /// <summary>
        /// Internal and static so the grid and bar classes can share it, since they do not derive
        /// from this class. It works only through IUiDataViewModel members.
        /// </summary>
        internal static async Task _bind(IUiDataViewModel vm)
        {
            // A missing factory fails fast with a clear message instead of a
            // NullReferenceException on the invoke below.
            if (vm.GetConnection == null)
                throw new InvalidOperationException($"{nameof(GetConnection)} is not initialized.");

            // Any exception thrown by the factory propagates out of BindUiData unchanged.
            var connection = await vm.GetConnection();

            // Goes through the view model's Ui setter. A notification is raised only when the
            // connection's UiData differs from the current value.
            vm.Ui = connection.Ui;
        }

        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
    }

    /// <summary>
    /// Grid variant with the same Ui and GetConnection contract, built on GridViewModel&lt;T&gt;.
    /// </summary>
    public class UiGridViewModel<T> : Evtalix.Framework.Ui.GridViewModel<T>, IUiDataViewModel
    {
        UiData _ui;

        public UiData Ui
        {
            get => _ui;
            set
            {
                if (Equals(_ui, value))
                    return;

                _ui = value;
                OnPropertyChanged(() => Ui);
            }
        }

        public Func<Task<IConnection>> GetConnection
        {
            get => _getConnection;
            set
            {
                if (Equals(GetConnection, value))
                    return;

                _getConnection = value;
                OnPropertyChanged(() => GetConnection);
            }
        }
        Func<Task<IConnection>> _getConnection;

        /// <summary>
        /// Reuses the shared binding routine, so a missing GetConnection throws
        /// InvalidOperationException here too.
        /// </summary>
        protected override Task BindUiData()
        {
            return UiViewModelBase._bind(this);
        }
    }

    /// <summary>
    /// Enhanced-grid variant built on EnhGridViewModelBase&lt;T&gt;. Its setters call the base
    /// class's OnPropertyChanged explicitly.
    /// </summary>
    public class UiEnhGridViewModelBase<T> : Evtalix.Framework.Ui.Code.EnhGridViewModelBase<T>, IUiDataViewModel
    {
        UiData _ui;

        public UiData Ui
        {
            get => _ui;
            set
            {
                if (Equals(_ui, value))
                    return;

                _ui = value;
                base.OnPropertyChanged(() => Ui);
            }
        }

        public Func<Task<IConnection>> GetConnection
        {
            get => _getConnection;
            set
            {
                if (Equals(GetConnection, value))
                    return;

                _getConnection = value;
                base.OnPropertyChanged(() => GetConnection);
            }
        }
        Func<Task<IConnection>> _getConnection;

        protected override Task BindUiData()
        {
            return UiViewModelBase._bind(this);
        }
    }

    /// <summary>
    /// Toolbar-style variant built on BarViewModel, binding through the same shared routine.
    /// </summary>
    public class UiBarViewModel : Evtalix.Framework.Ui.BarViewModel, IUiDataViewModel
    {
        UiData _ui;

        public UiData Ui
        {
            get => _ui;
            set
            {
                if (Equals(_ui, value))
                    return;

                _ui = value;
                OnPropertyChanged(() => Ui);
            }
        }

        public Func<Task<IConnection>> GetConnection
        {
            get => _getConnection;
            set
            {
                if (Equals(GetConnection, value))
                    return;

                _getConnection = value;
                OnPropertyChanged(() => GetConnection);
            }
        }
        Func<Task<IConnection>> _getConnection;

        protected override Task BindUiData()
        {
            return UiViewModelBase._bind(this);
        }
    }
}
