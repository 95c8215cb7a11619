/*
 * Base for event handlers that show a window once and bring it forward on repeat requests.
 * ShowSingleWindow resolves the view model from the Autofac context when none is passed. It then
 * asks the window manager, through the application dispatcher helper, to focus or show the window.
 * It keeps only a weak reference to the view model, so a closed screen can be collected. IsActive
 * and Activate read that reference to decide whether to reuse the existing window.
 */
using System;
using Evtalix.Framework.Events;
using Evtalix.Framework.Ui.Controls;
using Autofac;
using Caliburn.Micro;
using NLog;

namespace Evtalix.Framework.Ui.Events
{
    public abstract class StartableUiEventBase<T> : StartableEventBase<T>, IStartableUiEventBase where T : EventBase
    {
        static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private WeakReference<IScreen> Reference { get; set; }
        /// <summary>
        /// Both WindowManager and Context are plain settable properties and must be assigned before
        /// ShowSingleWindow runs.
        /// </summary>
        public IWindowManager WindowManager { get; set; }
        public IComponentContext Context { get; set; }

        protected void SetViewModel(IScreen viewModel)
        {
            Reference = new WeakReference<IScreen>(viewModel);
        }

        protected TViewModel ShowSingleWindow<TViewModel>(TViewModel viewModel = null)
            where TViewModel : class, IScreen
        {
            // If the last shown screen is still alive and active, it is refocused and returned
            // instead of a new one being shown.
            if (IsActive)
            {
                return (TViewModel)Activate();
            }

            if (viewModel == null)
            {
                viewModel = Context.Resolve<TViewModel>();
            }

            _logger.DoInBackgroundApplicationDispatcher(() =>
            {
                WindowManager.FocusOrShowWindow(viewModel);
            }, nameof(ShowSingleWindow));

            SetViewModel(viewModel);
            return viewModel;
        }

        private IScreen Activate()
        {
            IScreen viewModel;
            if (Reference != null && Reference.TryGetTarget(out viewModel))
            {
                _logger.DoInBackgroundApplicationDispatcher(() =>
                {
                    WindowManager.FocusOrShowWindow(viewModel);
                }, nameof(Activate));
                return viewModel;
            }

            return null; 
        }

        public bool IsActive
        {
            get
            {
                IScreen viewModel;
                // False when nothing has been shown yet, when the screen has been collected, or
                // when it exists but is not active.
                return Reference != null && Reference.TryGetTarget(out viewModel) && viewModel.IsActive;
            }
        }
    }
}
