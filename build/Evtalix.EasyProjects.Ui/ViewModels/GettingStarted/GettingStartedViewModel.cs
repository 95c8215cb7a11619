/*
 * Drives a getting-started wizard. On initialization it records telemetry, builds the page list
 * from four generated slide pages followed by the injected web-address and connection-check view
 * models, and activates the first page. Prev and next move ActiveItem one step within Items and
 * stop at either end. The web-address step submits its address before advancing. The finish step
 * tests the connection and closes the wizard only after a successful test and submit. On close,
 * the index of the page that was active is reported as a metric.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.EasyProjects.Ui.ViewModels;
using Evtalix.Resrces;

namespace Evtalix.EasyProjects.Ui.ViewModels.GettingStarted
{
    public class GettingStartedViewModel : ViewModelBaseOneActive, INotifyPanel
    {
        private NotificationsViewModel _notificationsViewModel;
        private ServiceWebAddressViewModel _serviceWebAddressViewModel;
        private ConnectionCheckViewModel _connectionCheckViewModel;

        public NotificationsViewModel NotificationsViewModel
        {
            get => _notificationsViewModel;
            set
            {
                if(Equals(_notificationsViewModel, value)) return;
                _notificationsViewModel = value;
                OnPropertyChanged(nameof(NotificationsViewModel));
            }
        }
        
        public ServiceWebAddressViewModel ServiceWebAddressViewModel
        {
            get => _serviceWebAddressViewModel;
            set
            {
                if(Equals(_serviceWebAddressViewModel, value))
                    return;
                _serviceWebAddressViewModel = value;
                
                OnPropertyChanged(nameof(ServiceWebAddressViewModel));
            }
        }

        public ConnectionCheckViewModel ConnectionCheckViewModel
        {
            get => _connectionCheckViewModel;
            set
            {
                if(Equals(ConnectionCheckViewModel, value))
                    return;
                _connectionCheckViewModel = value;

                OnPropertyChanged(nameof(ConnectionCheckViewModel));
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Both page views are tracked together when the wizard initializes, not when their
            // pages later become active.
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.GetStartedWelcomeViewModel);
            EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.GetStartedCheckViewModel);

            DisplayName = ProductInfo.Current.ProductName;
            // Items ends up as Welcome, About, Navigation, CreateEdit, then
            // ServiceWebAddressViewModel at index 4 and ConnectionCheckViewModel at index 5. The
            // last two are added as whatever instances the properties hold at this moment.
            Items.AddRange(GeneratePages()
                .Concat(new IViewModelBase[]
                {
                    ServiceWebAddressViewModel,
                    ConnectionCheckViewModel,
                }));

            ActiveItem = Items[0];
        }

        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                // Reports the index of the page that was active when the wizard closed. For
                // example, closing on the connection check page gives 5, and an ActiveItem not
                // found in Items gives -1.
                EvtalixApplication.Telemetry.TrackMetric(TelemetryMetric.GetStartedMaxPage, Items.IndexOf(ActiveItem));
            }
            base.OnDeactivate(close);
        }

        public void PrevClick()
        {
            if (ActiveItem == null)
                return;
            var cur = Items.IndexOf(ActiveItem);
            // Index 0 has no page before it, and a -1 from IndexOf also stops here, so ActiveItem
            // is left unchanged.
            if (cur <= 0)
                return;

            ActiveItem = Items[cur - 1];
        }
        
        public void NextClick()
        {
            if (ActiveItem == null)
                return;

            var cur = Items.IndexOf(ActiveItem);
            // On the last page, index Items.Count - 1 (5 with the six default pages), the call
            // does nothing.
            if (cur >= Items.Count - 1)
                return;

            ActiveItem = Items[cur + 1];
        }

        public async Task FinishClick()
        {
            // Test runs first, and its IsSuccessfull result gates the rest. On failure the wizard
            // stays open on the current page and nothing is submitted.
            await ConnectionCheckViewModel.ConnectionViewModel.Test();
            if (ConnectionCheckViewModel.ConnectionViewModel.IsSuccessfull)
            {
                await ConnectionCheckViewModel.ConnectionViewModel.SubmitModelAsync();
                TryClose();
            }
        }

        public async Task NextSaveWebAddressClick()
        {
            // The submit is awaited before NextClick runs, so the wizard advances only after the
            // save returns. An exception from the submit propagates and the page does not change.
            await ServiceWebAddressViewModel.SubmitModelAsync();
            NextClick();
        }

        /// <summary>
        /// Lazily yields four new page instances on each enumeration. Every slide image is picked
        /// by ProductInfo.Current.IsRedmine, and headers and bodies come from resource strings
        /// formatted with the product, service or store name.
        /// </summary>
        public IEnumerable<IViewModelBase> GeneratePages()
        {
            yield return new WelcomeViewModel
            {
                DisplayName = string.Format(EpUiResx.GetStarted_Welcome_Header, ProductInfo.Current.ProductName),
                Slide = ProductInfo.Current.IsRedmine ?
                    ImagesLibrary.Redmineaddinlogo_Uri :
                    ImagesLibrary.EpOutlookLogo_Uri,
            };

            yield return new PageViewModel()
            {
                DisplayName = string.Format(EpUiResx.GetStarted_AboutTab_Header, ProductInfo.Current.ServiceName),
                Slide = ProductInfo.Current.IsRedmine ?
                    ImagesLibrary.RedmineRibbon_Uri :
                    ImagesLibrary.EpRibbon_Uri,
                Content = string.Format(EpUiResx.GetStarted_AboutTab_Body, ProductInfo.Current.ServiceName)
            };

            yield return new PageViewModel()
            {
                DisplayName = EpUiResx.GetStarted_Navigation_Header,
                Slide = ProductInfo.Current.IsRedmine ?
                    ImagesLibrary.RedmineLeftside_Uri :
                    ImagesLibrary.EpLeftside_Uri,
                Content = string.Format(EpUiResx.GetStarted_Navigation_Body, ProductInfo.Current.StoreDisplayName)
            };

            yield return new PageViewModel()
            {
                DisplayName = EpUiResx.GetStarted_CreateEdit_Header,
                Slide = ProductInfo.Current.IsRedmine ?
                    ImagesLibrary.RedmineTaskdetails_Uri : 
                    ImagesLibrary.EpTaskdetails_Uri,
                Content = EpUiResx.GetStarted_CreateEdit_Body
            };
        }
    }
}
