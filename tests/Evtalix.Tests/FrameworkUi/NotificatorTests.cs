/*
 * Tests how ViewModelBase screens report notices and busy state. A tab whose Parent is a screen
 * implementing INotifyPanel has its Notificator's notices land in that screen's
 * NotificationsViewModel. The tests cover how exceptions are split and repeats dropped, special
 * notices and clearing, the licence window against a locally started licensing server, and
 * BusyWatcher's counting of nested tickets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using Caliburn.Micro;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.Helpers;
using Evtalix.Framework.Ui.ViewModels.Common;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Addin;
using Xunit;

namespace Evtalix.Tests.FrameworkUi
{
    /// <summary>How notices reach the notifications panel of a screen, and the busy state of screens.</summary>
    public class NotificatorTests
    {
        /// <summary>
        /// A fixed name and version, so the text of a special notice can be checked for them.
        /// </summary>
        private class TestProductInfo : ProductInfo
        {
            public TestProductInfo()
            {
                ProductName = "Add-in";
                Version = "2.0";
            }
        }

        private class PanelScreen : ViewModelBase, INotifyPanel
        {
            public NotificationsViewModel NotificationsViewModel { get; set; }
        }

        /// <summary>
        /// The panel gets only the product info; its other constructor arguments are null.
        /// </summary>
        private readonly PanelScreen _window = new PanelScreen
        {
            NotificationsViewModel = new NotificationsViewModel(null, new TestProductInfo(), null, null, null)
        };

        private readonly ViewModelBase _tab = new ViewModelBase();

        private NotificationsViewModel Panel => _window.NotificationsViewModel;

        /// <summary>
        /// The tests read the window's panel, so the tab must have the window as its Parent for its
        /// notices to appear there.
        /// </summary>
        public NotificatorTests()
        {
            ((Screen)_tab).Parent = _window;
        }

        [Fact]
        public void ExceptionsOfAChildScreenReachThePanelAboveItOneNoticeEachWithoutRepeats()
        {
            // Each inner exception becomes one notice. The first is shown with its inner message
            // after "Details:". The TargetInvocationException is shown as its inner message and
            // marked as a user error.
            _tab.Notificator.AddException(new AggregateException(
                new InvalidOperationException("Sync failed", new Exception("timeout")),
                new TargetInvocationException(new Exception("Incorrect username or password"))));
            _tab.Notificator.AddException(new InvalidOperationException("Sync failed", new Exception("timeout")));

            Assert.Equal(new[] { "Sync failed\nDetails: timeout", "Incorrect username or password" }, Panel.Events.Select(e => e.Message));
            Assert.Equal(new[] { false, true }, Panel.Events.Select(e => e.IsUserError));
            Assert.All(Panel.Events, e => Assert.Equal(NotifyLevel.Error, e.NotifyLevel));
            Assert.Equal("Sync failed\nDetails: timeout", Panel.LastEvent.Message);
        }

        [Fact]
        public void SpecialNoticesAreKeptOncePerKindWithTheirTextAndOutliveClear()
        {
            _tab.Notificator.AddSpecialMessage(SpecialNotify.UpdateAvailable);
            _tab.Notificator.AddSpecialMessage(SpecialNotify.NewVersion);
            // Three kinds are added but two are kept: no entry for NewVersion appears.
            _tab.Notificator.AddSpecialMessage(SpecialNotify.IsNotLicensedVersion);
            _tab.Notificator.AddMessage("Saved.");

            Assert.Equal(2, Panel.SpecialEvents.Count);
            Assert.Equal(SpecialNotify.UpdateAvailable, Panel.SpecialEvents[0].SpecialType);
            Assert.Equal(SpecialNotify.IsNotLicensedVersion, Panel.SpecialEvents[1].SpecialType);
            Assert.Contains("Add-in", Panel.SpecialEvents[0].Message);
            Assert.Contains("2.0", Panel.SpecialEvents[0].Message);
            Assert.Equal(Evtalix.Resrces.UiResx.NotificationsView_LicenseDoesNotAllowVersion_Text, Panel.SpecialEvents[1].Message);

            // Clear empties the ordinary events only. The special ones remain.
            _tab.Notificator.Clear();
            Assert.Empty(Panel.Events);
            Assert.Equal(2, Panel.SpecialEvents.Count);

            // ClearSpecial with UpdateIsAvailable removes the UpdateAvailable entry, leaving only
            // the licence notice.
            _tab.Notificator.ClearSpecial(SpecialNotify.UpdateIsAvailable);
            Assert.Equal(SpecialNotify.IsNotLicensedVersion, Panel.SpecialEvents.Single().SpecialType);

            _tab.Notificator.ClearAll();
            Assert.Empty(Panel.SpecialEvents);
        }

        /// <summary>
        /// The licence window as ShowActivationEvent opens it: resolved alone (no parent screen) and
        /// activated, its data bound as when its view is ready, with the product info the add-in
        /// registers, read from the assembly the add-in base makes the entry assembly.
        /// </summary>
        [Fact]
        public async Task TheLicenceWindowShowsARefusedActivationAsItsOwnNoticeAndTheProductsNameAndVersion()
        {
            var appData = Path.Combine(Path.GetTempPath(), "evtalix-tests-" + Guid.NewGuid().ToString("N"));
            // GetEntryAssembly is a static delegate, so the original is kept and restored in
            // finally for the other tests.
            var entryAssembly = EvtalixApplication.GetEntryAssembly;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            // Makes the add-in's assembly the entry assembly, the one the add-in's product info
            // reads its name and version from.
            EvtalixApplication.GetEntryAssembly = () => typeof(EvtalixOutlookAddinBase).Assembly;
            try
            {
                var builder = new ContainerBuilder();
                builder.RegisterInstance(new EventAggregator()).As<IEventAggregator>();
                builder.RegisterInstance(new EasyProjectsAddinProductInfo()).As<IProductInfo>();
                builder.UseJsonSettingsProvider();
                builder.RegisterModule<FrameworkModule>();
                builder.WithViewModel<NotificationsViewModel>();
                builder.WithViewModel<LicenseViewModel>();
                using (var container = builder.Build())
                {
                    // Starts the local licensing server and stores its address in CommonSettings,
                    // so the licence window's activation goes to it.
                    var address = LicensingServer.Program.Start();
                    container.Resolve<ISettingsProvider>().UpdateSettings<CommonSettings>(s => s.LicensingServiceUrl = address);

                    var licence = container.Resolve<LicenseViewModel>();
                    ((IScreen)licence).Activate();
                    await licence.RefreshData();
                    // A well-formed serial. The asserts below expect the server's refusal as an
                    // Error notice mentioning "serial number".
                    licence.SerialNumber = "11111111-2222-3333-4444-555555555555";
                    await licence.ActivateLicense();

                    Assert.Equal(NotifyLevel.Error, licence.NotificationsViewModel.LastEvent.NotifyLevel);
                    Assert.Contains("serial number", licence.NotificationsViewModel.LastEvent.Message);
                    Assert.False(string.IsNullOrEmpty(licence.ProductName));
                    Assert.NotEqual("0.0.0.0", licence.Version);
                }
            }
            finally
            {
                EvtalixApplication.GetEntryAssembly = entryAssembly;
                // Removes the temporary config folder whether or not the test passed.
                if (Directory.Exists(appData)) Directory.Delete(appData, true);
            }
        }

        [Fact]
        public void BusyWatcherIsBusyWhileATicketIsOpenAndTellsOnlyTheStartAndTheEnd()
        {
            IBusyWatcher watcher = new BusyWatcher();
            var changes = new List<bool>();
            // Records IsBusy at each PropertyChanged, so the list shows every change the watcher
            // reports.
            watcher.PropertyChanged += (s, e) => changes.Add(watcher.IsBusy);

            using (watcher.GetTicket())
            {
                // A nested ticket. Opening and closing it while the outer one is open changes
                // nothing that is reported.
                using (watcher.GetTicket())
                {
                    Assert.True(watcher.IsBusy);
                }

                Assert.True(watcher.IsBusy);
            }

            Assert.False(watcher.IsBusy);
            // Only two changes: busy when the first ticket opens, not busy when the last one
            // closes.
            Assert.Equal(new[] { true, false }, changes);
        }
    }
}
