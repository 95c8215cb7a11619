using System;
using System.ComponentModel;
using System.Diagnostics;
using Evtalix.ZalteRex.Ui.ViewModels;
using Evtalix.Framework.Extensions;

namespace Evtalix.Framework.Ui
{
    public class CurrentViewModelBase<T, TMode> : UiEnhGridViewModelBase<T>
    {
        private TMode _currentView;

        public TMode CurrentView {
            get => _currentView;
            set
            {
                if (Equals(_currentView, value)) return;
                _currentView = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentView)));
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            this.IfChanged(p => p.CurrentView)
                .Do(vm =>
                {
                    #if DEBUG
                        var enumTypes = Enum.GetValues(typeof(TMode));
                        var index = Array.IndexOf(enumTypes, vm.CurrentView);
                        Debug.WriteLine($"{DisplayName} - {nameof(CurrentView)}: {vm.CurrentView} ({index})");
                    #endif
                    SetCurrentView(vm.CurrentView);   
                })
                .DisposeWith(Handlers);
        }

        protected virtual void SetCurrentView(TMode view)
        {
            Ungroup();
            ClearSorting();
            FilterString = "";
        }
    }
}
