/*
 * Grid view model whose rows can be shown in different modes. Each change of CurrentView resets
 * grouping, sorting and the text filter.
 */
using Evtalix.Framework.Extensions;

namespace Evtalix.Framework.Ui
{
	#region Using Directives

	#endregion

	public class CurrentViewModelBase<T, TMode> : GridViewModel<T>
	{
		private TMode _currentView;
		public TMode CurrentView
		{
			get { return _currentView; }
			set
			{
				// The static Equals also handles null values of a reference-type TMode. Setting
				// the same value twice raises no notification.
				if (Equals(_currentView, value)) return;
				_currentView = value;
				this.NotifyOfPropertyChange("CurrentView");
			}
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			// The subscription is added to Handlers, so it is disposed along with the view model's
			// other handlers.
			this.IfChanged(p => p.CurrentView)
				.Do(vm => SetCurrentView(vm.CurrentView))
				.DisposeWith(Handlers);
		}

		protected virtual void SetCurrentView(TMode view)
		{
			// A grid laid out for one view should not carry its grouping, sort order or filter
			// into the next view.
			Ungroup();
			ClearSorting();
			FilterString = "";
		}
	}
}
