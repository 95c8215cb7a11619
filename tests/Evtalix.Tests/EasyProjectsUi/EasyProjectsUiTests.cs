/*
 * Builds the project and task windows' view models through an Autofac container that repeats the
 * add-in's registrations, then checks what they load from and send to a locally started server
 * seeded from a JSON file. Each test that needs the container calls Start first. Start starts the
 * server, builds the container, points Caliburn's IoC at it and, unless told otherwise, saves a
 * sign-in into the client settings. Open then activates a screen and awaits its RefreshData, as
 * its window would. Settings live under a per-test temporary folder chosen in the constructor, and
 * Saved reads them back through a second container. Dispose removes both the container and the
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Caliburn.Micro;
using Caliburn.Micro.Extras;
using Evtalix.EasyProjects.Ui.LookUps;
using Evtalix.EasyProjects.Ui.ViewModels;
using Evtalix.EasyProjects.Ui.ViewModels.Connection;
using Evtalix.EasyProjects.Ui.ViewModels.Dialogs;
using Evtalix.EasyProjects.Ui.ViewModels.GettingStarted;
using ProjectDetailsViewModel = Evtalix.EasyProjects.Ui.ViewModels.ProjectView.ProjectDetailsViewModel;
using TasksGridViewModel = Evtalix.EasyProjects.Ui.ViewModels.ProjectView.TasksGridViewModel;
using Evtalix.EasyProjects.Ui.ViewModels.TaskView;
using Evtalix.Framework;
using Evtalix.Framework.Common;
using Evtalix.Framework.Core;
using Evtalix.Framework.Infrastructure;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Settings.Provider;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels;
using Evtalix.Framework.Ui.ViewModels.Common;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Office.Outlook.Ui;
using Evtalix.Office.Outlook.ViewModels;
using Evtalix.Services;
using Evtalix.Services.EasyProjects;
using Evtalix.Services.Ui.Events;
using Evtalix.Services.Ui.ViewModels;
using Evtalix.TimeTracker.Ui;
using Evtalix.TimeTracker.Ui.Model;
using Evtalix.TimeTracker.Ui.Repository;
using Evtalix.TimeTracker.Ui.ViewModels;
using Newtonsoft.Json.Linq;
using Xunit;
using Task = System.Threading.Tasks.Task;
using ProjectMembers = Evtalix.EasyProjects.Ui.ViewModels.ProjectView.MembersGridViewModel;
using ProjectAttachments = Evtalix.EasyProjects.Ui.ViewModels.ProjectView.AttachmentsGridViewModel;

namespace Evtalix.Tests.EasyProjectsUi
{
    /// <summary>
    /// The Easy Projects windows' view models as the add-in's container builds them (FrameworkModule,
    /// UseEpService, the registrations of EasyProjectsUiModule and of the add-in's module for the task
    /// tabs), against the Easy Projects server stand-in seeded from Services/seed.json, unlicensed.
    /// TaskDetailsViewModel itself does not load under Mono (its drop handlers are typed with WPF's
    /// DragEventArgs), so the task's test drives the tabs it conducts, handed the task's details as it
    /// hands them over.
    /// </summary>
    public class EasyProjectsUiTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so every test gets its own
        /// folder; the "N" format gives the GUID's 32 hex digits with no hyphens. Files the tests
        /// write are placed here too, so Dispose removes them with the settings.
        /// </summary>
        private readonly string _appData = Path.Combine(Path.GetTempPath(), "evtalix-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The same instance is registered in the container, so the getting-started test can read
        /// from Shown the wizard the code opened.
        /// </summary>
        private readonly Windows _windows = new Windows();
        /// <summary>
        /// Stays null until Start runs; the weekly dialog test never calls Start, which is why
        /// Dispose uses a null-conditional call.
        /// </summary>
        private IContainer _container;
        /// <summary>
        /// The server's base address with a trailing slash appended by Start; tests compare
        /// screens' service roots with it and build Uris from it.
        /// </summary>
        private string _address;

        /// <summary>
        /// Gives the product info a fixed licence file path; it is registered both in Start and in
        /// Saved, so the two containers are built with the same product info.
        /// </summary>
        private class TestProductInfo : ProductInfo
        {
            public TestProductInfo()
            {
                LicenseFilePath = "EvtalixSoftware/Tests/license.lic";
            }
        }

        /// <summary>The window manager: keeps the screens the code opens, and says OK to dialogs.</summary>
        private class Windows : IWindowManager
        {
            /// <summary>
            /// Kept in call order; a test can use Single() on it only when exactly one screen was
            /// shown.
            /// </summary>
            public readonly List<object> Shown = new List<object>();

            /// <summary>
            /// Answering true lets any code that checks a dialog's result carry on as if the user
            /// accepted it.
            /// </summary>
            public bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
            {
                Shown.Add(rootModel);
                return true;
            }

            /// <summary>
            /// A plain window returns nothing, so it is only recorded.
            /// </summary>
            public void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null) => Shown.Add(rootModel);
        }

        /// <summary>
        /// Sets XDG_CONFIG_HOME, the variable that locates per-user configuration on Unix-like
        /// systems, to this test's folder before any container or settings provider exists. The
        /// variable is process-wide, so each test sets it again in its own constructor.
        /// </summary>
        public EasyProjectsUiTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _appData);
            MultiplatformDllLoader.Initialize();
        }

        public void Dispose()
        {
            // Disposing the container also disposes the components it owns; those registered as
            // ExternallyOwned are left alone.
            _container?.Dispose();
            // The delete is recursive because the folder holds both the settings file and the
            // files tests attach.
            if (Directory.Exists(_appData)) Directory.Delete(_appData, true);
        }

        /// <summary>Starts the server and the container; with signedIn, Ann's sign-in is saved.</summary>
        private IContainer Start(bool signedIn = true)
        {
            // The seed is copied to a temporary file and the server gets that copy, so the file in
            // the output folder is never the one it is handed. Each test's server therefore starts
            // from the same data.
            var file = Path.GetTempFileName();
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Services", "seed.json"), file, true);
            // Start returns the server's address; the appended "/" makes later relative paths and
            // Uri comparisons line up with what the screens report.
            _address = EasyProjectsServer.Program.Start(file) + "/";
            // The copy is deleted as soon as Start returns, so the server must already have read
            // it by then.
            File.Delete(file);

            var builder = new ContainerBuilder();
            builder.RegisterModule<EventAggregationAutoSubscriptionModule>();
            builder.RegisterInstance(new EventAggregator()).As<IEventAggregator>();
            builder.RegisterInstance(new TestProductInfo()).As<IProductInfo>();
            builder.RegisterInstance(_windows).As<IWindowManager>();
            builder.UseJsonSettingsProvider();
            builder.RegisterModule<FrameworkModule>();
            // ExternallyOwned keeps the container from disposing the shared default credentials
            // when a test disposes it.
            builder.RegisterInstance(CredentialCache.DefaultNetworkCredentials).As<ICredentials>().ExternallyOwned();
            builder.UseEpService();
            builder.RegisterType<MessageService>().As<IMessageService>();
            builder.RegisterType<OpenFileService>().As<IOpenFileService>();
            builder.RegisterType<SaveFileService>().As<ISaveFileSerivce>();
            // A single instance registered under its interfaces; the getting-started test
            // publishes a ShowGetStartedEvent and expects the wizard to appear in the window
            // manager.
            builder.RegisterType<ShowGetStartedEvent>().AsImplementedInterfaces().SingleInstance().PropertiesAutowired();
            // ExternallyOwned: each resolve returns a new look-up that the container does not
            // dispose.
            builder.RegisterType<ActivityLookUp>().PropertiesAutowired().ExternallyOwned();
            builder.RegisterType<ProjectLookUp>().PropertiesAutowired().ExternallyOwned();
            builder.RegisterType<EasyProjectsLoginViewModel>().As<ISettingsTabViewModel>().ExternallyOwned().PropertiesAutowired();
            // These are the task view's tabs, each registered as ITaskDetailsTabViewModel.
            // Resolving IEnumerable<ITaskDetailsTabViewModel> therefore yields one of each of the
            // seven, and tests pick one with OfType<>().Single(). The project view's grids of the
            // same names are used through the ProjectMembers and ProjectAttachments aliases.
            foreach (var tab in new[] { typeof(MembersGridViewModel), typeof(AttachmentsGridViewModel), typeof(MessagesGridViewModel),
                         typeof(TimeLogsGridViewModel), typeof(AdditionalFieldsViewModel), typeof(CustomFieldsViewModel), typeof(DescriptionViewModel) })
                builder.RegisterType(tab).As<ITaskDetailsTabViewModel>().ExternallyOwned().PropertiesAutowired();
            builder.WithViewModel<NotificationsViewModel>();
            builder.WithViewModel<TaskHistoryViewModel>();
            builder.WithViewModel<RichTextDescriptionViewModel>();
            builder.WithViewModel<ProjectDetailsViewModel>();
            builder.WithViewModel<ProjectMembers>();
            builder.WithViewModel<ProjectAttachments>();
            builder.WithViewModel<TasksGridViewModel>();
            builder.WithViewModel<EasyProjectsLoginViewModel>();
            builder.WithViewModel<GettingStartedViewModel>();
            builder.WithViewModel<ServiceWebAddressViewModel>();
            builder.WithViewModel<ConnectionCheckViewModel>();
            builder.WithViewModel<EpTimeSheetViewModel>();
            builder.WithViewModel<ToolbarViewModel>();
            builder.RegisterType<NullEntryService>().As<IEntryService>();
            // One store per container, so entries a test writes through it are the ones the time
            // sheet resolved from the same container reads.
            builder.RegisterType<TimeTrackerStore>().SingleInstance();
            builder.RegisterType<TimeEntryStorage>();
            builder.RegisterType<TimeEntryLogRepository>().SingleInstance();
            _container = builder.Build();
            // Caliburn's static IoC is pointed at this test's container, so code that resolves
            // through IoC gets the same registrations. The next test's Start replaces it.
            IoC.GetInstance = (type, key) => _container.Resolve(type);

            // With signedIn the service, root and credentials are written through the provider.
            // Connections resolved later in the test read them, and the login theory expects them
            // to remain when a typed password fails.
            if (signedIn)
                _container.Resolve<ISettingsProvider>().UpdateSettings<ClientSettings>(s =>
                {
                    s.Service = ConnectTo.EasyProjects;
                    s.EasyProjectsRoot = new Uri(_address);
                    s.UserName = "ann";
                    s.Password = "tide-2024";
                });
            return _container;
        }

        /// <summary>Activates the screen and binds it and its children, as its window would.</summary>
        private static async Task<T> Open<T>(T screen) where T : ViewModelBase
        {
            ((IScreen)screen).Activate();
            // The screen is activated before its data is loaded. It is returned, so a call such as
            // "await Open(container.Resolve<...>())" both opens it and hands it back.
            await screen.RefreshData();
            return screen;
        }

        /// <summary>The saved client settings, read from the settings file again.</summary>
        private ClientSettings Saved()
        {
            // A container with only the aggregator, the product info and the JSON settings
            // provider. It loads from the file, so an assertion sees only what was written, not
            // what the test's container holds in memory. The container is disposed once the
            // settings are loaded.
            var builder = new ContainerBuilder();
            builder.RegisterInstance(new EventAggregator()).As<IEventAggregator>();
            builder.RegisterInstance(new TestProductInfo()).As<IProductInfo>();
            builder.UseJsonSettingsProvider();
            using (var container = builder.Build())
                return container.Resolve<ISettingsProvider>().LoadSettings<ClientSettings>();
        }

        /// <summary>
        /// Reduces a screen's notifications to their kinds, for Contains assertions.
        /// </summary>
        private static IEnumerable<SpecialNotify> Notices(INotifyPanel panel) =>
            panel.NotificationsViewModel.SpecialEvents.Select(x => x.SpecialType);

        [Fact]
        public async Task ATasksTabsLoadItsAssigneesCommentsTimeLogsAndHistory()
        {
            // Every tab and the history are given the same metadata, task 101, project 1 and the
            // details loaded from the server before Open. Open awaits RefreshData, which needs
            // these values already set.
            var container = Start();
            var connection = await container.Resolve<Task<IConnection>>();
            var details = await connection.Ui.GetActivityDetails("101");
            var tabs = container.Resolve<IEnumerable<ITaskDetailsTabViewModel>>().ToList();
            var history = container.Resolve<TaskHistoryViewModel>();
            foreach (var tab in tabs.Concat(new[] { history }))
            {
                tab.Metadata = connection.Ui.Metadata;
                tab.TaskId = 101;
                tab.ProjectId = 1;
                tab.ActivityDetails = details;
                await Open((ViewModelBase)tab);
            }

            // The names are sorted because only the set of members is asserted, not the order the
            // grid loaded them in.
            Assert.Equal(new[] { "Ann Hale", "Bob Marsh" }, tabs.OfType<MembersGridViewModel>().Single().Data.Select(x => x.UserName).OrderBy(x => x));
            Assert.Equal("Tide tables attached.", tabs.OfType<MessagesGridViewModel>().Single().Data.Single().MessageText);
            Assert.Equal(1.5m, tabs.OfType<TimeLogsGridViewModel>().Single().Data.Single().Duration);
            Assert.Equal(2, history.History.Count);
        }

        [Fact]
        public async Task AFileAddedToATasksAttachmentsIsSentWhenTheTaskIsSaved()
        {
            var container = Start();
            var details = await (await container.Resolve<Task<IConnection>>()).Ui.GetActivityDetails("101");
            var attachments = container.Resolve<IEnumerable<ITaskDetailsTabViewModel>>().OfType<AttachmentsGridViewModel>().Single();
            attachments.ActivityDetails = details;
            attachments.TaskId = 101;
            await Open(attachments);
            var file = Path.Combine(_appData, "tide-tables.txt");
            File.WriteAllText(file, "high water 06:12");

            // The file is only pre-added here and marks the tab changed; nothing reaches the
            // server until the tab is submitted.
            attachments.AddAttachmentFromFile(file);
            Assert.True(attachments.IsDataChanged);
            // As the details screen submits its tabs once the task is saved.
            await attachments.SubmitModelAsync();
            // After the reload the grid lists the file from the server, and the pre-added list is
            // expected to be empty again.
            await attachments.RefreshData();

            // Reads the attachment back through the details' collection and its stream, so both
            // the name and the content that reached the server are checked.
            var sent = (await details.Attachments.All()).Single();
            Assert.Equal("tide-tables.txt", sent.FileName);
            Assert.Equal("high water 06:12", new StreamReader(await sent.GetAsStream()).ReadToEnd());
            Assert.Equal("tide-tables.txt", attachments.Data.Single().FileName);
            Assert.Empty(attachments.PreAddedAttachments);
        }

        [Fact]
        public async Task AProjectOpensWithItsMembersAndTasksReadOnlyUnlicensed()
        {
            // As the display request opens a project to edit it.
            var project = Start().Resolve<ProjectDetailsViewModel>();
            // The id must be set before Open, because RefreshData loads the project by it.
            project.ProjectId = 1;
            await Open(project);

            Assert.Equal("Harbour Office", project.Name);
            Assert.Equal(new[] { "Ann Hale", "Bob Marsh" }, project.MembersGridViewModel.Data.Select(x => x.UserName).OrderBy(x => x));
            // The tasks grid starts on the user's own tasks: Ann is assigned to 101 only.
            Assert.Equal("Survey the site", project.TasksGridViewModel.Data.Single().Name);
            // Unlicensed, the window opens disabled and posts the free-mode notice instead of
            // refusing to open.
            Assert.False(project.IsEnabled);
            Assert.Contains(SpecialNotify.EditingInFreeMode, Notices(project));
            // The server's descriptions are HTML: the description opens in the HTML editor.
            Assert.Equal(Evtalix.Framework.Ui.Code.TypeOfRichText.HTML, project.DescriptionViewModel.TypeOfRichText);
        }

        [Fact]
        public async Task ANewProjectWithoutImportedMembersAfterOneWithThemOffersEveryUser()
        {
            var container = Start();
            var ui = (await container.Resolve<Task<IConnection>>()).Ui;
            var members = container.Resolve<ProjectMembers>();
            members.ProjectDetails = await ui.GetProjectDetails("1");
            // Replaces the loaded project's imported member list with one user who is not a
            // member, so after Open that user appears as a new row.
            members.ProjectDetails.Project.Members = new List<string> { "Cara Lund" };
            await Open(members);
            Assert.Equal("Cara Lund", members.Data.Single(x => x.IsNew).UserName);

            // A new project's details have no imported member list (null).
            members.ProjectDetails = await ui.LoadDefaultNewProject();
            await members.RefreshData();

            Assert.Equal(0, members.AllEmbedMembersCount);
            // Available users and rows are joined and sorted, because each user must show in one
            // of the two lists whichever list that is.
            Assert.Equal(new[] { "Ann Hale", "Bob Marsh", "Cara Lund" },
                members.AvailableUsers.Select(x => x.Name).Concat(members.Data.Select(x => x.UserName)).OrderBy(x => x));
        }

        [Theory]
        [InlineData("keel-77", true)]
        [InlineData("wrong", false)]
        public async Task TheLoginTabTestsWhatIsTypedAndSavesItOnlyWhenItConnects(string password, bool connects)
        {
            var container = Start();
            // Open returns the tab with its data loaded, so the service root shown already comes
            // from the settings that Start saved.
            var login = await Open(container.Resolve<EasyProjectsLoginViewModel>());
            Assert.Equal(_address, login.ServiceRoot);

            login.UserName = "bob";
            login.Password = password;
            await login.Login();

            Assert.Equal(connects, login.IsSuccessfull);
            // Only a successful login writes the typed credentials; after a failed one the file
            // still holds the credentials Start saved.
            var saved = connects ? new[] { "bob", "keel-77" } : new[] { "ann", "tide-2024" };
            // Saved is called twice, and each call builds its own container and reads the file
            // again.
            Assert.Equal(saved, new[] { Saved().UserName, Saved().Password });
            // The test connected with a copy: the settings in use are still the saved ones.
            Assert.Equal(saved[1], container.Resolve<ISettingsProvider>().LoadSettings<ClientSettings>().Password);
            if (connects)
                Assert.Equal("Bob Marsh", (await container.Resolve<Task<IConnection>>()).AccountInfo.CurrentUser.Name);
            else
                Assert.Contains(SpecialNotify.ConnectionWarn, Notices(login));
        }

        [Fact]
        public async Task TheTimeSheetOfTrackedTimeIsReadOnlyUnlicensedSoNothingIsSent()
        {
            var container = Start();
            var store = container.Resolve<TimeTrackerStore>();
            // Steps back to this week's Monday at 09:00. DayOfWeek counts Sunday as 0, so (day +
            // 6) % 7 is the number of days since Monday: on a Wednesday (3) it gives 9 % 7 = 2,
            // and on a Sunday (0) it gives 6.
            var monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7)).AddHours(9);
            foreach (var hours in new[] { 1.5, 2.0 })
            {
                // Each loop iteration builds a different EntryID from its hours, so the two
                // entries stay apart in the store.
                var key = new EntryKey { EntryID = "0000" + hours, Subject = "Survey the site", EntryType = EntryType.Activity, LinkedId = "101" };
                var entry = await store.SubmitTimeEntry(key, monday, TimeSpan.FromHours(hours), "Harbour Works");
                // The activity id is set on the returned entry and then persisted with
                // UpdateEntry.
                entry.ActivityId = "101";
                await store.UpdateEntry(entry);
            }

            // The sheet is resolved from the same container, so it reads the single store that the
            // entries were just written to.
            var sheet = await Open(container.Resolve<EpTimeSheetViewModel>());

            Assert.Equal(new[] { 1.5, 2.0 }, sheet.Data.Select(x => x.Duration.TotalHours).OrderBy(x => x));
            Assert.All(sheet.Data, x => Assert.Equal("101", x.ActivityId));
            Assert.False(sheet.IsEnabled);
            Assert.Contains(SpecialNotify.NotLicensedVersion, Notices(sheet));
            var connection = await container.Resolve<Task<IConnection>>();
            // The task still has just one time log on the server, so the read-only sheet sent
            // neither tracked entry.
            Assert.Single(await (await connection.Ui.GetActivityDetails("101")).TimeLogs.All());
        }

        [Fact]
        public async Task TheGettingStartedPagesLeadToTheTypedAddressAndFinishWithALogin()
        {
            // Starts signed out. Publishing the event makes the code show the wizard through the
            // test window manager, which is how the wizard is obtained.
            var container = Start(signedIn: false);
            container.Resolve<IEventAggregator>().PublishOnCurrentThread(new ShowGetStartedEvent());
            var wizard = (GettingStartedViewModel)_windows.Shown.Single();
            wizard.Activate();
            // Steps forward with NextClick until the address page is the active item.
            while (!(wizard.ActiveItem is ServiceWebAddressViewModel))
                wizard.NextClick();

            wizard.ServiceWebAddressViewModel.ServiceWebAddress = _address;
            // Saves the typed address and moves on to the connection check page; the next two
            // assertions check both.
            await wizard.NextSaveWebAddressClick();

            Assert.Same(wizard.ConnectionCheckViewModel, wizard.ActiveItem);
            Assert.Equal(new Uri(_address), Saved().EasyProjectsRoot);
            // The check page's connection view model is the login tab; opening it loads the root
            // that was just saved.
            var login = (EasyProjectsLoginViewModel)await Open(wizard.ConnectionCheckViewModel.ConnectionViewModel);
            Assert.Equal(_address, login.ServiceRoot);
            login.UserName = "ann";
            login.Password = "tide-2024";
            // Finishing logs in with the typed credentials, closes the wizard and saves the user
            // name.
            await wizard.FinishClick();

            Assert.False(wizard.IsActive);
            Assert.Equal("ann", Saved().UserName);
        }

        /// <summary>
        /// The licence tab's Get Trial asks the licence service, which refuses (its stand-in always
        /// does): the tab shows the refusal as a notice, and the copy stays unlicensed.
        /// </summary>
        [Fact]
        public async Task TheLicenceTabShowsARefusedTrialAndTheCopyStaysUnlicensed()
        {
            var container = Start(signedIn: false);
            // The licence server is started on its own, and the settings point at it before the
            // tab is built.
            var address = LicensingServer.Program.Start();
            container.Resolve<ISettingsProvider>().UpdateSettings<CommonSettings>(s => s.LicensingServiceUrl = address);
            var licence = await Open(new LicenseDetailViewModel(container.Resolve<IProductInfo>(), container.Resolve<IWebBrowserService>(),
                container.Resolve<ISettingsProvider>(), container.Resolve<ILicenseService>()) { NotificationsViewModel = container.Resolve<NotificationsViewModel>() });

            licence.GetTrialCommand.Execute(null);

            // The command does not return its work to await, so the test polls for up to 50 × 100
            // ms, five seconds, for the first notification.
            for (var i = 0; i < 50 && licence.NotificationsViewModel.LastEvent == null; i++)
                await Task.Delay(100);
            Assert.Equal(NotifyLevel.Error, licence.NotificationsViewModel.LastEvent?.NotifyLevel);
            Assert.True(container.Resolve<ILicenseService>().License.IsReadOnly);
        }

        [Theory]
        [InlineData("", "")]
        [InlineData("harbour office", "Url is incorrect")]
        public async Task TheWebAddressPageKeepsTheSavedAddressForABlankOrWrongOne(string typed, string error)
        {
            // Signed out, so nothing is saved yet. The indexer returns the validation message for
            // the named property: empty for a blank address, an error for one that is not a URL.
            var page = Start(signedIn: false).Resolve<ServiceWebAddressViewModel>();
            page.ServiceWebAddress = typed;

            Assert.Equal(error, page[nameof(page.ServiceWebAddress)]);
            await page.SubmitModelAsync();
            // Submitting either value leaves the root the settings hold before any address is
            // saved.
            Assert.Equal(new Uri("https://YourUrl/"), Saved().EasyProjectsRoot);
        }

        [Fact]
        public async Task AFileAddedToAProjectAndSavedTwiceGoesUpOnce()
        {
            var container = Start();
            var project = container.Resolve<ProjectDetailsViewModel>();
            project.ProjectId = 1;
            await Open(project);
            var file = Path.Combine(_appData, "quay-plan.txt");
            File.WriteAllText(file, "berth 4");
            project.AttachmentsGridViewModel.AddAttachmentFromFile(file);

            // The window's Save, then Save and Close.
            await project.SubmitModelAsync();
            await project.SubmitModelAsync();

            var details = await (await container.Resolve<Task<IConnection>>()).Ui.GetProjectDetails("1");
            Assert.Equal("quay-plan.txt", (await details.Attachments.All()).Single().FileName);
        }

        /// <summary>
        /// The folder menu's New Sub-Project opens a new project with the folder's project as its
        /// parent (DisplayRequestHandler names a message box: the test opens the window's view model
        /// as it does); the window loads and its save creates the project.
        /// </summary>
        [Fact]
        public async Task ANewSubProjectFromAProjectsFolderOpensAndIsCreated()
        {
            var container = Start();
            var project = container.Resolve<ProjectDetailsViewModel>();
            // A template with a parent and no ProjectId opens the window as a new sub-project of
            // project 1.
            project.TemplateProject = new ProjectDetailsViewModel.ProjectTemplate { ParentId = 1 };
            await Open(project);

            project.Name = "Quay wall";
            await project.SubmitModelAsync();

            var ui = (await container.Resolve<Task<IConnection>>()).Ui;
            // After the save, ProjectId holds the created project's id, and reading it back shows
            // the typed name.
            Assert.Equal("Quay wall", (await ui.GetProjectDetails(project.ProjectId.ToString())).Project.Name);
        }

        /// <summary>
        /// A new task's Assignees tab offers the members of the task's project (Cara is none of
        /// Harbour Office's), and the task is created with the one picked, as the details window
        /// submits its tabs once the task is inserted.
        /// </summary>
        [Fact]
        public async Task ANewTasksAssigneesTabOffersItsProjectsMembersAndAssignsThePickedOne()
        {
            var container = Start();
            var ui = (await container.Resolve<Task<IConnection>>()).Ui;
            // Default details of a new activity, with its project and name filled in before the
            // tab is opened.
            var details = await ui.LoadDefaultNewActivity();
            details.Activity.ProjectId = "1";
            details.Activity.Name = "Moor the barge";
            var assignees = container.Resolve<IEnumerable<ITaskDetailsTabViewModel>>().OfType<MembersGridViewModel>().Single();
            assignees.Metadata = ui.Metadata;
            assignees.ActivityDetails = details;
            await Open(assignees);

            // The offered members come from project 1 in the order the server returns them, since
            // this assertion does not sort.
            Assert.Equal(new[] { "Ann Hale", "Bob Marsh" }, assignees.AvailableProjectMembers.Select(x => x.UserName));
            var bob = assignees.AvailableProjectMembers.Single(x => x.UserName == "Bob Marsh");
            // Adds the row the tab would add when the user picks a member; IsNew marks it as one
            // to send.
            assignees.Data.Add(new TaskAssigneeRow { ProjectMemberId = bob.Id.ToId(), UserId = bob.UserId, UserName = bob.UserName, IsNew = true });
            // The callback receives the new task's id; the tab's TaskId has to be set before it is
            // submitted, or the assignee has no task to go to.
            await details.CreateThisActivityWithAutoInserted(async id => { assignees.TaskId = id; await assignees.SubmitModelAsync(); });

            var created = await ui.GetActivityDetails(details.Activity.Id);
            Assert.Equal("Bob Marsh", (await created.Assignees.All()).Single().UserName);
        }

        [Fact]
        public void TheWeeklyTimeLogsDialogOpenedMidWeekShowsThatWeeksSevenDays()
        {
            var firstDay = CultureInfo.CurrentUICulture.DateTimeFormat.FirstDayOfWeek;
            var weekStart = DateTime.Today;
            // Walks forward from today to the next day that starts a week in the current UI
            // culture, which is zero to six days ahead.
            while (weekStart.DayOfWeek != firstDay)
                weekStart = weekStart.AddDays(1);
            var dialog = new WeeklyTimeLogsViewModel();

            // Two days into that week, for example on the Wednesday when weeks start on Monday.
            // The dialog is expected to move back to the week's first day and list seven days from
            // it.
            dialog.WeeklyFrom = weekStart.AddDays(2);

            Assert.Equal(Enumerable.Range(0, 7).Select(d => weekStart.AddDays(d)), dialog.Days.Select(x => x.Date));
        }

        /// <summary>
        /// A minimal linked item: only its task id matters, its bodies are empty, and Save and
        /// AsRead do nothing.
        /// </summary>
        private class LinkedMail : PaneItemLink
        {
            public LinkedMail(int taskId) => SubjectId = taskId;
            public override string Subject { get; set; }
            public override int? SubjectId { get; }
            public override string HTMLBody => "";
            public override object RTFBody => "";
            public override string Body => "";
            public override DateTime? StartDate => null;
            public override void Save() { }
            public override void AsRead() { }
        }

        [Fact]
        public async Task AMailSelectedWhileThePaneLoadsAnotherIsShownOnceTheLoadEnds()
        {
            var container = Start();
            // TaskDetailsViewModel's constructor does not run under Mono (its lambdas' cache names
            // WPF's DragEventArgs): the pane gets one with the tabs only.
            var details = (TaskDetailsViewModel)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(TaskDetailsViewModel));
            // Only the private tab list is filled in, which is what the pane hands the selected
            // task to.
            typeof(TaskDetailsViewModel).GetField("_tabs", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(details, container.Resolve<IEnumerable<ITaskDetailsTabViewModel>>().ToBindableList());
            var pane = new LinkedTaskPaneViewModel(null, container.Resolve<ISoftwareService>(), container.Resolve<Func<Task<IConnection>>>(),
                container.Resolve<IEventAggregator>(), container.Resolve<IMessageService>())
            {
                TaskDetailsViewModel = details,
                NotificationsViewModel = container.Resolve<NotificationsViewModel>()
            };
            // The load of the first mail's task holds until the second mail is selected.
            var second = new LinkedMail(104);
            var selected = new ManualResetEventSlim();
            // Any change of ItemLink to a link other than the second one blocks the thread raising
            // it, for at most five seconds, until the event is set. This holds back the first load
            // until after the second selection.
            pane.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(pane.ItemLink) && pane.ItemLink != second) selected.Wait(5000); };

            pane.SelectItem(new LinkedMail(101));
            pane.SelectItem(second);
            // Releases the held first load; it ends only after the second mail has been selected.
            selected.Set();

            // Polls for up to five seconds until the details show task 104. The assertions then
            // check that the late first load did not replace it and that the pane still holds the
            // second mail.
            for (var i = 0; i < 50 && details.Task?.Id != "104"; i++)
                await Task.Delay(100);
            Assert.Equal("104", details.Task?.Id);
            Assert.Same(second, pane.ItemLink);
        }
    }
}
