/*
 * Builds an Autofac container with the time tracker's store, repositories and view models, then
 * drives them through the store and the screens and checks what ends up stored and shown. Each
 * test instance points XDG_CONFIG_HOME at its own temporary folder before the container is built,
 * and deletes that folder in Dispose once the container is gone. Screens are opened as the app
 * would open them: Activate first, then an awaited RefreshData. The Windows class records screens
 * that the code asks to show, so tests can pick up a view model opened by another one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Caliburn.Micro;
using Evtalix.Framework;
using Evtalix.Framework.Infrastructure;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.TimeTracker.Ui;
using Evtalix.TimeTracker.Ui.Model;
using Evtalix.TimeTracker.Ui.Properties;
using Evtalix.TimeTracker.Ui.Repository;
using Evtalix.TimeTracker.Ui.ViewModels;
using Xunit;

namespace Evtalix.Tests.TimeTracker
{
    /// <summary>
    /// The time tracker on a SQLite file under a temporary app-data folder: timers and submitted time, the time
    /// sheet, invoices, the logs and the report, as TimeTrackerModule registers them (without its WPF views).
    /// </summary>
    public class TimeTrackerTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets its own folder and
        /// tests never see each other's entries.
        /// </summary>
        private readonly string _appData = Path.Combine(Path.GetTempPath(), "evtalix-tests-" + Guid.NewGuid().ToString("N"));
        private readonly IContainer _container;
        /// <summary>
        /// Kept in a field as well as registered, so a test can inspect the screens that
        /// MakeInvoice opened.
        /// </summary>
        private readonly Windows _windows = new Windows();
        private readonly TimeTrackerStore _store;

        /// <summary>
        /// The mail item that most tests track; its EntryID and Subject are what the stored entries
        /// are checked against.
        /// </summary>
        private readonly EntryKey _mail = new EntryKey
        {
            EntryID = "00000000AB12", Subject = "Re: offer", Email = "anna@client.example", EntryType = EntryType.MailItem
        };

        /// <summary>
        /// Registered as IProductInfo; it only sets LicenseFilePath.
        /// </summary>
        private class TestProductInfo : ProductInfo
        {
            public TestProductInfo()
            {
                LicenseFilePath = "EvtalixSoftware/Tests/license.lic";
            }
        }

        /// <summary>The window manager: keeps the screens the code opens.</summary>
        private class Windows : IWindowManager
        {
            public readonly List<object> Shown = new List<object>();

            /// <summary>
            /// Records the model and returns true, so callers carry on as if the dialog had been
            /// accepted; nothing is displayed.
            /// </summary>
            public bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
            {
                Shown.Add(rootModel);
                return true;
            }

            public void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null) => Shown.Add(rootModel);
        }

        public TimeTrackerTests()
        {
            // Has to run before any settings or storage service is resolved, so that their files
            // land under _appData instead of the user's real config location.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _appData);
            MultiplatformDllLoader.Initialize();

            var builder = new ContainerBuilder();
            builder.RegisterInstance(new EventAggregator()).As<IEventAggregator>();
            builder.RegisterInstance(new TestProductInfo()).As<IProductInfo>();
            builder.RegisterInstance(_windows).As<IWindowManager>();
            builder.UseJsonSettingsProvider();
            builder.RegisterModule<FrameworkModule>();
            builder.RegisterType<NullEntryService>().As<IEntryService>();
            // The store and both repositories are single instances, so _store and every view model
            // share one set of active timers. TimeEntryStorage and the users repository are
            // created anew on each resolve.
            builder.RegisterType<TimeTrackerStore>().SingleInstance();
            builder.RegisterType<TimeEntryStorage>();
            builder.RegisterType<TimeEntryLogRepository>().SingleInstance();
            builder.RegisterType<InvoiceRepository>().SingleInstance();
            builder.RegisterType<TimeTrackerUsersRepository>();
            builder.WithViewModel<NotificationsViewModel>();
            builder.WithViewModel<ToolbarViewModel>();
            builder.WithViewModel<TimeSheetViewModel>();
            builder.WithViewModel<TimeEntryLogsListViewModel>();
            builder.WithViewModel<InvoicesListViewModel>();
            builder.WithViewModel<InvoiceViewModel>();
            builder.WithViewModel<TimeTrackerReportViewModel>();
            builder.WithViewModel<TimeTrackerUsersListViewModel>();
            _container = builder.Build();
            // Caliburn's IoC is static, so each test re-points it at its own container; code that
            // resolves through IoC then gets this test's registrations.
            IoC.GetInstance = (type, key) => _container.Resolve(type);
            // Because the store is SingleInstance, this is the same object that the view models
            // receive.
            _store = _container.Resolve<TimeTrackerStore>();
        }

        public void Dispose()
        {
            // The container goes first, so the services it owns are disposed before the folder
            // holding their files is deleted.
            _container.Dispose();
            if (Directory.Exists(_appData)) Directory.Delete(_appData, true);
        }

        /// <summary>
        /// Returns the same instance after activating it and awaiting its data load, so a call can
        /// be chained as await Open(...).
        /// </summary>
        private static async Task<T> Open<T>(T screen) where T : ViewModelBase
        {
            ((IScreen)screen).Activate();
            await screen.RefreshData();
            return screen;
        }

        private Task<T> Open<T>() where T : ViewModelBase => Open(_container.Resolve<T>());

        /// <summary>
        /// Resolves a fresh storage object on each call and reads every entry back. Assertions
        /// therefore check what was saved, not what a screen holds in memory.
        /// </summary>
        private Task<IList<TimeTrackerEntryModel>> Stored() => _container.Resolve<TimeEntryStorage>().LoadAll();

        /// <summary>Two entries of this week: 1.5 h on Monday and 2 h on Wednesday.</summary>
        private async Task<TimeSheetViewModel> SheetOfTwoEntries()
        {
            // DayOfWeek counts Sunday as 0, so (day + 6) % 7 gives the number of days since
            // Monday. For example, Wednesday (3) gives 2 and Sunday (0) gives 6; the result is
            // then moved to 9:00 on that Monday.
            var monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7)).AddHours(9);
            // Start and end overload: 1.5 h on Monday. The next call uses the start and duration
            // overload for 2 h on Wednesday, giving a week total of 3.5 h.
            await _store.SubmitTimeEntry(_mail, monday, monday.AddHours(1.5), "Client Ltd");
            await _store.SubmitTimeEntry(new EntryKey { EntryID = "00000000CD34", Subject = "Plan", EntryType = EntryType.TaskItem },
                monday.AddDays(2), TimeSpan.FromHours(2), "Client Ltd");
            return await Open<TimeSheetViewModel>();
        }

        [Fact]
        public async Task ATimerStartedAndStoppedForOneItemStoresOneEntryWithItsTimeAndItsLogs()
        {
            var running = await _store.Activate(_mail);
            Assert.True(running.IsActive);
            Assert.Same(running, (await _store.GetTimeTracker()).Single());

            // Moving LastPing back by 90 minutes makes the timer appear to have run that long. The
            // 90–91 range below allows for the seconds that pass while the test runs.
            running.LastPing = DateTime.Now.AddMinutes(-90);
            await _store.Ping(_mail);
            await _store.Deactivate(_mail);

            Assert.Empty(_store.GetActiveEntries());
            var entry = (await Stored()).Single();
            Assert.Equal(_mail.EntryID, entry.EntryID);
            Assert.Equal("Re: offer", entry.Subject);
            Assert.InRange(entry.Duration.TotalMinutes, 90, 91);

            var logs = _container.Resolve<TimeEntryLogsListViewModel>();
            // Set before opening, because the log screen's filter is built from these entries, as
            // the FilterString assertion shows.
            logs.TimeTrackerEntries = new[] { entry };
            await Open(logs);
            Assert.Equal(new[] { TimeEntryLogStatus.Activated, TimeEntryLogStatus.Deactivated }, logs.Data.Select(l => l.Status).ToArray());
            Assert.Equal("[TimeTrackerEntryId] = " + entry.TimeTrackerEntryId, logs.FilterString);
        }

        /// <summary>
        /// Cases: half a minute without the minimum stores nothing; 2 minutes is kept as 2; 2
        /// minutes with the minimum switched on is raised to 5.
        /// </summary>
        [Theory]
        [InlineData(0.5, false, null)]
        [InlineData(2.0, false, 2.0)]
        [InlineData(2.0, true, 5.0)]
        public async Task AStoppedTimerShorterThanTheSettingsKeepIsDroppedOrRaisedToTheMinimum(double minutes, bool minimum, double? stored)
        {
            // Default is shared by every test, so the flag is reset in finally, even when a timer
            // call throws.
            var settings = TimeTrackerSettings.Default;
            settings.IsMinimumMinutesStoreForTimeEntries = minimum;
            try
            {
                (await _store.Activate(_mail)).LastPing = DateTime.Now.AddMinutes(-minutes);
                await _store.Deactivate(_mail);
            }
            finally
            {
                settings.IsMinimumMinutesStoreForTimeEntries = false;
            }

            // Rounding to whole minutes absorbs the seconds that elapse during the test.
            // SingleOrDefault yields null when nothing was stored, which matches the first case.
            Assert.Equal(stored, (await Stored()).Select(e => (double?)Math.Round(e.Duration.TotalMinutes)).SingleOrDefault());
        }

        [Fact]
        public async Task SubmittedTimeIsStoredAsHoursADayOfWorkOrTheSpanOfTheItem()
        {
            var start = new DateTime(2024, 3, 4, 9, 0, 0);
            // Three overloads: a bare duration (checked below as dated today), a start plus 1 day
            // (stored as WorkHoursPerDay hours), and a start and end 45 minutes apart (0.75 h).
            await _store.SubmitTimeEntry(_mail, TimeSpan.FromHours(2), "Client Ltd");
            await _store.SubmitTimeEntry(_mail, start, 1, "Client Ltd");
            await _store.SubmitTimeEntry(_mail, start, start.AddMinutes(45), "Client Ltd");

            // Sorting by id recovers the submit order, on the assumption that ids increase with
            // each insert.
            var entries = (await Stored()).OrderBy(e => e.TimeTrackerEntryId).ToList();
            Assert.Equal(new[] { 2.0, TimeTrackerSettings.Default.WorkHoursPerDay, 0.75 }, entries.Select(e => e.TotalHours));
            Assert.Equal(DateTime.Today, entries[0].EntryDate.Date);
            Assert.Equal(new[] { start, start }, entries.Skip(1).Select(e => e.EntryDate));
            Assert.All(entries, e => Assert.Equal("Client Ltd", e.Company));
            Assert.All(entries, e => Assert.Equal(_mail.EntryID, e.EntryID));
        }

        [Fact]
        public async Task TheTimeSheetShowsTheEntriesOfTheWeekWithTheirTotalAndSavesEdits()
        {
            var sheet = await SheetOfTwoEntries();

            Assert.Equal(new[] { "Re: offer", "Plan" }, sheet.Data.Select(e => e.Subject));
            // Compared to 6 decimal places: 1.5 + 2 = 3.5.
            Assert.Equal(3.5, sheet.SumHours, 6);
            Assert.Equal(new[] { "Client Ltd" }, sheet.PossibleCompanies);

            var plan = sheet.Data.Last();
            plan.Duration = TimeSpan.FromHours(3);
            plan.Company = "Other Co";
            // Saves the edit. The sum becomes 1.5 + 3 = 4.5, and the new company joins the
            // distinct company list.
            await sheet.UdpateEntry(plan);

            Assert.Equal(4.5, sheet.SumHours, 6);
            Assert.Equal(new[] { "Client Ltd", "Other Co" }, sheet.PossibleCompanies);
            Assert.Equal(new[] { 1.5, 3.0 }, (await Stored()).Select(e => e.TotalHours));
        }

        [Fact]
        public async Task AnInvoiceMadeFromEntriesListsThemAndMarksThemInvoiced()
        {
            var sheet = await SheetOfTwoEntries();
            // Both entries must be selected before MakeInvoice, which opens the invoice through
            // the window manager; Shown must hold exactly that one screen.
            sheet.SelectedEntries.AddRange(sheet.Data);

            await sheet.MakeInvoice();

            var invoice = Assert.IsType<InvoiceViewModel>(_windows.Shown.Single());
            // The shown view model has not loaded its data yet, so it is opened here like any
            // other screen.
            await Open(invoice);
            Assert.Equal("Invoice #" + invoice.Invoice.InvoiceId, invoice.Invoice.Name);
            Assert.Equal(new[] { "Re: offer", "Plan" }, invoice.Entries.Select(e => e.Subject));
            Assert.All(await Stored(), e =>
            {
                Assert.True(e.IsBilled);
                Assert.Equal(invoice.Invoice.InvoiceId, e.InvoiceId);
            });
            Assert.NotNull(invoice.ReportPreviewModel);

            var list = await Open<InvoicesListViewModel>();
            Assert.Equal(3.5, list.Data.Single().TotalHours, 6);
            Assert.Equal(invoice.Invoice.Name, list.Data.Single().Name);
        }

        [Fact]
        public async Task DeletingAnEntryRemovesItFromTheSheetAndTheStore()
        {
            var sheet = await SheetOfTwoEntries();
            // Only Monday's 1.5 h entry is selected, leaving Wednesday's 2 h entry.
            sheet.SelectedEntries.Add(sheet.Data.First());

            await sheet.DeleteEntries();

            Assert.Equal(new[] { "Plan" }, sheet.Data.Select(e => e.Subject));
            Assert.Equal(new[] { "Plan" }, (await Stored()).Select(e => e.Subject));
            Assert.Equal(2.0, sheet.SumHours, 6);
        }

        [Fact]
        public async Task WithoutALicenceTheTimeSheetAndTheInvoicesAreReadOnly()
        {
            var sheet = await SheetOfTwoEntries();
            var invoices = await Open<InvoicesListViewModel>();

            // No licence exists in this container, so both screens come up disabled, each posting
            // exactly one special notification of its own kind.
            Assert.False(sheet.IsEnabled);
            Assert.Equal(SpecialNotify.NotLicensedVersion, sheet.NotificationsViewModel.SpecialEvents.Single().SpecialType);
            Assert.False(invoices.IsEnabled);
            Assert.Equal(SpecialNotify.License_NA, invoices.NotificationsViewModel.SpecialEvents.Single().SpecialType);
        }

        [Fact]
        public async Task TheReportPrintsTheEntriesOfItsPeriod()
        {
            await _store.SubmitTimeEntry(_mail, DateTime.Today.AddDays(-3), TimeSpan.FromHours(1), "Client Ltd");
            // Two months back, with no company; the report below lists only the entry from three
            // days ago, so this one falls outside its period.
            await _store.SubmitTimeEntry(_mail, DateTime.Today.AddMonths(-2), TimeSpan.FromHours(4), null);

            var report = await Open<TimeTrackerReportViewModel>();

            Assert.Equal(DateTime.Today.AddDays(-3), report.Entries.Single().EntryDate);
            Assert.Equal(new[] { "Client Ltd" }, report.Companies);
            // The report model's date range follows the screen's DateFrom and DateTo.
            Assert.Equal(report.DateFrom, report.ReportModel.FromDate.Value);
            Assert.Equal(report.DateTo, report.ReportModel.ToDate.Value);
            Assert.True(report.IsExportVisible);
        }

        [Fact]
        public async Task TheUsersListShowsTheStoredUsers()
        {
            // The first user inserted into a fresh store; the screen is expected to show it with
            // Id "1".
            await _container.Resolve<TimeTrackerUsersRepository>().Insert(new TimeTrackerUserModel { Name = "Anna Berg", SyncSourcePath = "anna@client.example" });

            var users = await Open<TimeTrackerUsersListViewModel>();

            Assert.Equal("Anna Berg", users.Data.Single().Name);
            Assert.Equal("1", users.Data.Single().Id);
        }
    }
}
