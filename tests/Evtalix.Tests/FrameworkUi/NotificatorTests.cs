using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Caliburn.Micro;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.Helpers;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Xunit;

namespace Evtalix.Tests.FrameworkUi
{
    /// <summary>How notices reach the notifications panel of a screen, and the busy state of screens.</summary>
    public class NotificatorTests
    {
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

        private readonly PanelScreen _window = new PanelScreen
        {
            NotificationsViewModel = new NotificationsViewModel(null, new TestProductInfo(), null, null, null)
        };

        private readonly ViewModelBase _tab = new ViewModelBase();

        private NotificationsViewModel Panel => _window.NotificationsViewModel;

        public NotificatorTests()
        {
            ((Screen)_tab).Parent = _window;
        }

        [Fact]
        public void ExceptionsOfAChildScreenReachThePanelAboveItOneNoticeEachWithoutRepeats()
        {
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
            _tab.Notificator.AddSpecialMessage(SpecialNotify.IsNotLicensedVersion);
            _tab.Notificator.AddMessage("Saved.");

            Assert.Equal(2, Panel.SpecialEvents.Count);
            Assert.Equal(SpecialNotify.UpdateAvailable, Panel.SpecialEvents[0].SpecialType);
            Assert.Equal(SpecialNotify.IsNotLicensedVersion, Panel.SpecialEvents[1].SpecialType);
            Assert.Contains("Add-in", Panel.SpecialEvents[0].Message);
            Assert.Contains("2.0", Panel.SpecialEvents[0].Message);
            Assert.Equal(Evtalix.Resrces.UiResx.NotificationsView_LicenseDoesNotAllowVersion_Text, Panel.SpecialEvents[1].Message);

            _tab.Notificator.Clear();
            Assert.Empty(Panel.Events);
            Assert.Equal(2, Panel.SpecialEvents.Count);

            _tab.Notificator.ClearSpecial(SpecialNotify.UpdateIsAvailable);
            Assert.Equal(SpecialNotify.IsNotLicensedVersion, Panel.SpecialEvents.Single().SpecialType);

            _tab.Notificator.ClearAll();
            Assert.Empty(Panel.SpecialEvents);
        }

        [Fact]
        public void BusyWatcherIsBusyWhileATicketIsOpenAndTellsOnlyTheStartAndTheEnd()
        {
            IBusyWatcher watcher = new BusyWatcher();
            var changes = new List<bool>();
            watcher.PropertyChanged += (s, e) => changes.Add(watcher.IsBusy);

            using (watcher.GetTicket())
            {
                using (watcher.GetTicket())
                {
                    Assert.True(watcher.IsBusy);
                }

                Assert.True(watcher.IsBusy);
            }

            Assert.False(watcher.IsBusy);
            Assert.Equal(new[] { true, false }, changes);
        }
    }
}
