using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Autofac;
using Caliburn.Micro;
using Caliburn.Micro.Extras;
using Evtalix.Framework.Events;
using Evtalix.Framework.Settings;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook;
using Evtalix.Office.Outlook.Addin.EasyProjects;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Events;
using Evtalix.Office.Outlook.Sync;
using Evtalix.Office.Outlook.Ui;
using Evtalix.Services;
using Evtalix.TimeTracker.Ui;
using Evtalix.TimeTracker.Ui.Model;
using Evtalix.TimeTracker.Ui.Repository;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Linq;
using Xunit;
using FolderWrapper = Evtalix.Office.Outlook.FolderWrapper;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Tests.Outlook
{
    /// <summary>
    /// The add-in's ribbon, request handlers and Outlook event handlers (UseConnectorUiEvents) in
    /// the Outlook stand-in. Where a job goes through a WPF window (the wait window of the Outlook
    /// event handlers, a message box named in the same method), Mono cannot run that method: the
    /// test runs the job up to it and then what that window runs.
    /// </summary>
    public class OutlookAddinTests : OutlookTestsBase
    {
        private readonly Answers _answers = new Answers();
        private readonly List<object> _windows = new List<object>();

        /// <summary>A concrete ribbon, as the add-in's own derives from the base.</summary>
        private class TestRibbon : ServiceRibbonViewModelBase
        {
            public override string GetTabTitle() => "Easy Projects";

            public override string GetCustomUI(string RibbonID) => "<customUI />";

            protected override Predicate<MenuContext> OlTrackItemMenuViewPattern => OlTaskViewPattern;
        }

        /// <summary>
        /// A ribbon control as Office passes it to a callback. The add-in's IRibbonControl is an
        /// embedded interop type, which another assembly cannot name or implement, so the control
        /// is the add-in's own implementation of it (MenuContext) with the control's id, tag and
        /// context.
        /// </summary>
        private static object Control(string id, object context, string tag = null)
        {
            var control = FormatterServices.GetUninitializedObject(typeof(MenuContext));
            foreach (var part in new[] { Tuple.Create("Id", (object)id), Tuple.Create("Context", context), Tuple.Create("Tag", (object)tag) })
                typeof(MenuContext).GetField($"<{part.Item1}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(control, part.Item2);
            return control;
        }

        /// <summary>Calls a ribbon callback by its name, as Office does.</summary>
        private object Callback(string name, object control) =>
            typeof(TestRibbon).InvokeMember(name, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, Ribbon, new[] { control });

        /// <summary>Keeps the messages of one type the add-in publishes.</summary>
        private class Published<T> : IHandle<T>
        {
            public readonly List<T> Seen = new List<T>();
            public void Handle(T message) => Seen.Add(message);
        }

        /// <summary>The user: answers every question the add-in asks with Answer.</summary>
        private class Answers : IMessageService
        {
            public MessageResult Answer = MessageResult.Yes;
            public readonly List<string> Asked = new List<string>();

            public MessageResult Show(string text, string caption, MessageButton button, MessageImage icon)
            {
                Asked.Add(text);
                return Answer;
            }

            public Task<MessageResult> ShowAsync(string text, string caption, MessageButton button, MessageImage icon) =>
                Task.FromResult(Show(text, caption, button, icon));
        }

        private class Windows : IWindowManager
        {
            private readonly List<object> _shown;
            public Windows(List<object> shown) => _shown = shown;

            public bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
            {
                _shown.Add(rootModel);
                return true;
            }

            public void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null) => _shown.Add(rootModel);
        }

        /// <summary>The add-in's parts: the ribbon, the request and Outlook event handlers, the time tracker.</summary>
        private void StartAddin(Action<ContainerBuilder> more = null)
        {
            Start(builder =>
            {
                builder.RegisterType<TestRibbon>().AsSelf().As<IRibbonViewModel>().PropertiesAutowired().SingleInstance();
                builder.RegisterInstance(_answers).As<IMessageService>();
                builder.RegisterInstance(new Windows(_windows)).As<IWindowManager>();
                builder.UseConnectorUiEvents();
                builder.RegisterType<NullEntryService>().As<IEntryService>();
                builder.RegisterType<TimeTrackerStore>().SingleInstance();
                builder.RegisterType<TimeEntryStorage>();
                builder.RegisterType<TimeEntryLogRepository>().SingleInstance();
                more?.Invoke(builder);
            });
            IoC.GetInstance = (type, key) => _container.Resolve(type);
            IoC.GetAllInstances = type => ((System.Collections.IEnumerable)_container.Resolve(typeof(IEnumerable<>).MakeGenericType(type))).Cast<object>();
        }

        private TestRibbon Ribbon => _container.Resolve<TestRibbon>();

        private Explorer Explorer => _outlook.ActiveExplorer();

        private TaskItem SyncedTask(int id, params string[] folder) =>
            Root.Items<TaskItem>(folder).Single(t => Convert.ToInt32(Property(t, "Task Id")) == id);

        /// <summary>The server's activity (null when it has none of that id), or with no id all of them.</summary>
        private async Task<JToken> Activity(int? id = null)
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes("ann:tide-2024")));
                var response = await client.GetAsync(_server + "/rest/v1/activities/" + id);
                return response.IsSuccessStatusCode ? JToken.Parse(await response.Content.ReadAsStringAsync()) : null;
            }
        }

        /// <summary>A mail Ann sent herself, now in her Inbox.</summary>
        private MailItem ReceivedMail()
        {
            var mail = (MailItem)_outlook.CreateItem(OlItemType.olMailItem);
            mail.Subject = "Crane booking";
            mail.Body = "Book the crane for Monday.";
            ((MailItemClass)mail).Send();
            mail.Move(_outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox));
            return mail;
        }

        [Fact]
        public async Task TheRibbonsSyncPublishesTheSyncRequest()
        {
            StartAddin();
            var listener = new ProgressListener(_progress);
            _container.Resolve<IEventAggregator>().Subscribe(listener);

            Callback("Pull", Control("buttonSync", Explorer));

            Assert.Same(listener.Done.Task, await Task.WhenAny(listener.Done.Task, Task.Delay(TimeSpan.FromMinutes(2))));
        }

        /// <summary>
        /// The ribbon's find (findByID) keeps the typed id and looks it up in the store before it
        /// asks the service. Its search names the not-found message box (WPF) in the same method,
        /// which Mono cannot compile: the test runs the store lookup and the display it starts with,
        /// through the connection the container gave the ribbon.
        /// </summary>
        [Fact]
        public async Task FindByIdOfASyncedTaskOpensItFromTheStore()
        {
            StartAddin();
            await Sync();
            var ribbon = Ribbon;

            ribbon.OlConnection.Tasks.Get(103).First().Display();

            var opened = (TaskItem)_outlook.Inspectors.Cast<Inspector>().Single().CurrentItem;
            Assert.Equal("Clear the yard", opened.Subject);
            Assert.Equal(103, Convert.ToInt32(Property(opened, "Task Id")));
        }

        /// <summary>
        /// Converting a selected mail opens a new task of the add-in made from it; saving it posts
        /// the activity. The Outlook event handler runs that save under its wait window (WPF), so
        /// the test runs what the window runs, TaskItemEventHandler.OnWrite, once Ann has picked the
        /// project and saved the task.
        /// </summary>
        [Fact]
        public async Task ConvertingASelectedMailIntoATaskOpensItAndSavingItPostsANewActivity()
        {
            StartAddin();
            await Sync();
            var mail = ReceivedMail();
            Explorer.AddToSelection(mail);

            Callback("CreateTaskFromContext", Control("CreateTask", Explorer.Selection));

            var task = (TaskItem)_outlook.Inspectors.Cast<Inspector>().Single().CurrentItem;
            Assert.Equal("IPM.Task.EasyProjects", task.MessageClass);
            Assert.Equal("Crane booking", task.Subject);
            Assert.Contains("Book the crane for Monday.", task.Body);
            var adapter = new TaskAdapter(task, true);
            Assert.Equal(mail.EntryID, adapter.ConvertedFromEntryID);
            Assert.Equal(1, adapter.TaskTypeId);

            adapter.ProjectId = 1;
            task.Save();
            var cancelled = await _container.Resolve<TaskItemEventHandler>().OnWrite(new TaskAdapter(task, true));

            Assert.False(cancelled);
            Assert.Empty(_answers.Asked);
            var posted = await Activity();
            var activity = posted.Single(a => (string)a["Name"] == "Crane booking");
            Assert.Equal(1, (int)activity["ProjectID"]);
        }

        /// <summary>
        /// Ann edits a synced task in Outlook and saves it: the Outlook event handler sends it under
        /// its wait window (WPF); the test runs what the window runs.
        /// </summary>
        [Fact]
        public async Task EditingASyncedTasksSubjectAndSavingItChangesTheActivity()
        {
            StartAddin();
            await Sync();
            var task = SyncedTask(103, "My Work");

            task.Subject = "Clear the north yard";
            task.Save();
            var cancelled = await _container.Resolve<TaskItemEventHandler>().OnWrite(new TaskAdapter(task, true));

            Assert.False(cancelled);
            Assert.Equal("Clear the north yard", (string)(await Activity(103))["Name"]);
        }

        /// <summary>
        /// What the add-in's Outlook event handlers are told when Ann moves a synced task out of a
        /// project folder the explorer shows: into another project's folder it is a move
        /// (FolderEventHandler changes its project), into Deleted Items a delete (TaskItemListener
        /// deletes it on the service).
        /// </summary>
        [Theory]
        [InlineData("Riverside Flats", "move")]
        [InlineData("Deleted Items", "delete")]
        public async Task MovingOrDeletingASyncedTaskIsAnAddinItemMoveOrDelete(string to, string expected)
        {
            Start();
            await Sync();
            var seen = new List<string>();
            var wrapper = _container.Resolve<OlApplicationWrapper>();
            wrapper.BeforeAddinItemMove += (s, e) => seen.Add($"move {((TaskItem)e.Value).Subject}: {e.From.Name} > {e.To.Name}");
            wrapper.BeforeAddinItemDelete += (s, e) => seen.Add($"delete {((TaskItem)e.Value).Subject}: {e.From.Name} > {e.To.Name}");
            Explorer.SelectFolder(Root.Folder("Projects", "Harbour Office"));
            var task = SyncedTask(103, "Projects", "Harbour Office");

            if (expected == "move")
                task.Move(Root.Folder("Projects", to));
            else
                task.Delete();

            Assert.Equal(new[] { $"{expected} Clear the yard: Harbour Office > {to}" }, seen);
        }

        /// <summary>
        /// A task moved into another project's folder gets that project on the service. The move's
        /// handler (FolderEventHandler) names a message box (WPF) and runs the change under its wait
        /// window, so the test runs what that window runs.
        /// </summary>
        [Fact]
        public async Task MovingASyncedTaskToAnotherProjectsFolderChangesItsProject()
        {
            StartAddin();
            await Sync();
            var task = SyncedTask(103, "Projects", "Harbour Office");
            var handler = _container.Resolve<FolderEventHandler>();
            var change = typeof(FolderEventHandler).GetMethod("ChangeItemProject", BindingFlags.Instance | BindingFlags.NonPublic);

            var changed = await (Task<bool>)change.Invoke(handler, new object[] { new TaskAdapter(task), new FolderWrapper(Root.Folder("Projects", "Riverside Flats")) });

            Assert.True(changed);
            Assert.Equal(2, (int)(await Activity(103))["ProjectID"]);
        }

        /// <summary>
        /// Deleting a synced task asks Ann first; only a Yes deletes it on the service, anything
        /// else cancels the delete. TaskItemListener runs both steps under its wait window (WPF);
        /// the test runs them in its order.
        /// </summary>
        [Theory]
        [InlineData(MessageResult.Yes, true)]
        [InlineData(MessageResult.No, false)]
        public async Task DeletingASyncedTaskAsksAndDeletesItOnTheServiceOnlyOnYes(MessageResult answer, bool deleted)
        {
            StartAddin();
            await Sync();
            _answers.Answer = answer;
            var handler = _container.Resolve<TaskItemEventHandler>();
            var adapter = new TaskAdapter(SyncedTask(103, "My Work"), true);

            var cancelled = await handler.OnBeforeDelete(adapter) || await handler.OnDelete(adapter);

            Assert.Single(_answers.Asked);
            Assert.Equal(!deleted, cancelled);
            Assert.Equal(deleted, await Activity(103) == null);
        }

        [Fact]
        public async Task LoggingTimeForASelectedMailAddsItsHoursToTheTimeTracker()
        {
            StartAddin();
            var mail = ReceivedMail();
            Explorer.AddToSelection(mail);

            Callback("SubmitToTimeSheet", Control("LogTime", Explorer.Selection, "2"));

            var store = _container.Resolve<TimeTrackerStore>();
            IList<TimeTrackerEntryModel> entries = null;
            for (var i = 0; i < 100 && (entries == null || entries.Count == 0); i++)
            {
                await Task.Delay(100);
                entries = await store.GetTimeTracker();
            }
            var entry = entries.Single();
            Assert.Equal(EntryType.MailItem, entry.EntryType);
            Assert.Equal("Crane booking", entry.Subject);
            Assert.Equal(TimeSpan.FromHours(2), entry.Duration);
        }

        /// <summary>
        /// Ann has deleted a view of My Work; the ribbon's reset of the folder views asks her and on
        /// Yes (OutlookConnection's ResetFolderViewsRequest) builds the add-in's views again.
        /// </summary>
        [Fact]
        public async Task TheRibbonsResetFolderViewsRestoresADeletedViewOfMyWork()
        {
            StartAddin();
            await Sync();
            var views = Root.Folder("My Work").Views;
            views["Activities Detailed"].Delete();

            Callback("ResetFolderViews", Control("ResetFolderViews", Explorer));

            Assert.Single(_answers.Asked);
            Assert.NotNull(views["Activities Detailed"]);
        }

        /// <summary>
        /// The full re-sync reads every task again: a task changed on the server, and one whose items
        /// the store lost (the repository deletes them as the sync does), which a plain sync does not
        /// file again, nothing having changed on the server since the last one.
        /// </summary>
        [Fact]
        public async Task TheRibbonsFullReSyncReReadsATaskChangedOnTheServer()
        {
            StartAddin();
            await Sync();
            await Send(new HttpMethod("PUT"), "activities/103", "{\"Name\": \"Clear the north yard\"}");
            await Ribbon.OlConnection.Tasks.Delete(101);
            var listener = new ProgressListener(_progress);
            _container.Resolve<IEventAggregator>().Subscribe(listener);

            Callback("FullReSync", Control("FullReSync", Explorer));

            Assert.Same(listener.Done.Task, await Task.WhenAny(listener.Done.Task, Task.Delay(TimeSpan.FromMinutes(2))));
            Assert.Equal("Clear the north yard", SyncedTask(103, "My Work").Subject);
            Assert.Equal("Survey the site", SyncedTask(101, "My Work").Subject);
        }

        /// <summary>
        /// A plain task shows the task menu without its project menu, and its Open in Browser is off
        /// (the callback the add-in's ribbon XML names for it) while a synced task's is on. A
        /// selected mail has no project menu either.
        /// </summary>
        [Fact]
        public async Task APlainTaskOrAMailsContextMenuAnswersWithoutItsProjectMenu()
        {
            StartAddin();
            await Sync();
            var task = (TaskItem)_outlook.CreateItem(OlItemType.olTaskItem);
            task.Subject = "Buy stamps";
            task.Save();
            Explorer.AddToSelection(task);
            var openInBrowser = XDocument.Parse(new EasyProjectsRibbonViewModel().GetCustomUI("Microsoft.Outlook.Explorer"))
                .Descendants().Single(e => (string)e.Attribute("id") == "contextOpenTask");
            var getEnabled = (string)openInBrowser.Attribute("getEnabled");

            Assert.False((bool)Callback("GetVisible", Control("Evtalix.ProjectTaskItemContextMenu", Explorer.Selection)));
            Assert.False((bool)Callback(getEnabled, Control("contextOpenTask", Explorer.Selection)));
            Assert.True((bool)Callback(getEnabled, Control("contextOpenTask", SyncedTask(103, "My Work"))));

            Explorer.SelectFolder(_outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox));
            Explorer.AddToSelection(ReceivedMail());
            Assert.False((bool)Callback("GetVisible", Control("Evtalix.ProjectTaskItemContextMenu", Explorer.Selection)));
        }

        /// <summary>
        /// Linking a mail to a task tags its subject; unlinking it gives the subject back. The
        /// linked-task pane that calls them is WPF: the test calls the mail's link as the pane does.
        /// </summary>
        [Fact]
        public void UnlinkingAMailFromATaskGivesItsSubjectBack()
        {
            Start();
            var mail = ReceivedMail();
            mail.Subject = "Order BVT kits";
            var link = new MailItemLink(mail);

            link.LinkItemWithTaskId(103);
            Assert.NotEqual("Order BVT kits", mail.Subject);
            link.UnlinkItemWithTaskId(103);

            Assert.Equal("Order BVT kits", mail.Subject);
        }

        [Fact]
        public async Task TheStoresProjectFoldersShowTheirFolderMenus()
        {
            StartAddin();
            await Sync();

            Assert.True((bool)Callback("GetVisible", Control("Evtalix.FolderContextMenu.Root", Root.Folder("Projects"))));
            Assert.True((bool)Callback("GetVisible", Control("Evtalix.FolderContextMenu.Projects", Root.Folder("Projects", "Harbour Office"))));
        }

        /// <summary>
        /// Copy Links (a request per selected task) and the task menu's Copy Link ask for the task's
        /// address; the handler puts it on the clipboard (WPF's, which Mono lacks: the test reads the
        /// address its Url branch gives) and opens no copy of the task.
        /// </summary>
        [Theory]
        [InlineData("OnCopyTasksInBothClick", "contextCopyTasksLinks")]
        [InlineData("OnTaskCopyLinkClick", "contextTaskCopyLink")]
        public async Task CopyingATasksLinkGivesItsAddressAndOpensNoCopy(string callback, string control)
        {
            StartAddin();
            await Sync();
            var requests = new Published<CopyAndDisplayRequest>();
            _container.Resolve<IEventAggregator>().Subscribe(requests);
            Explorer.AddToSelection(SyncedTask(103, "My Work"));

            Callback(callback, Control(control, Explorer.Selection));

            Assert.Empty(_outlook.Inspectors);
            Assert.Equal(_server + "/TaskDetails.aspx?ID=103", _container.Resolve<CopyAndDisplayRequestHandler>().UrlHandle(requests.Seen.Single()));
        }

        /// <summary>
        /// With "Add Body As New Note When Reply" on, Ann's reply to a mail whose subject carries task
        /// 103's id ([BV#103]) goes to the task as a note: the part above the quoted mail. The hook
        /// starts on AppInitialized, which also reaches handlers that name WPF (Mono can't run
        /// them): the test hands it to the add-in's hook (created with the container, as no service).
        /// </summary>
        [Fact]
        public async Task AReplyToALinkedMailPostsItsNoteToTheActivity()
        {
            StartAddin();
            await Sync();
            _container.Resolve<ISettingsProvider>().UpdateSettings<ConvertToSettings>(s => s.AddPartBodyAsNewNoteWhenReply = true);
            var hook = _container.ComponentRegistry.Registrations.Single(r => r.Activator.LimitType == typeof(ItemSendHook));
            ((ItemSendHook)_container.ResolveComponent(hook, Enumerable.Empty<Autofac.Core.Parameter>())).Handle(new AppInitialized());
            var reply = (MailItem)_outlook.CreateItem(OlItemType.olMailItem);
            reply.Subject = "RE: [BV#103] Clear the yard";
            reply.Body = "The yard is clear.\nFrom: Bob Lane\nPlease clear the yard.";

            ((MailItemClass)reply).Send();

            var details = await (await _container.Resolve<Task<IConnection>>()).Ui.GetActivityDetails("103");
            var notes = (await details.Messages.All()).Select(m => m.MessageText).ToList();
            for (var i = 0; i < 100 && !notes.Contains("The yard is clear."); i++)
            {
                await Task.Delay(100);
                notes = (await details.Messages.All()).Select(m => m.MessageText).ToList();
            }
            Assert.Equal(new[] { "The skip comes on Friday.", "The yard is clear." }, notes);
        }

        /// <summary>
        /// The stored task menu's Display (like its Edit and Open) shows the synced task itself; it
        /// makes no new task from it.
        /// </summary>
        [Fact]
        public async Task TheStoredTaskMenusDisplayShowsTheSyncedTaskItself()
        {
            StartAddin();
            await Sync();
            Explorer.AddToSelection(SyncedTask(103, "My Work"));

            Callback("DisplayOfflineTask", Control("contextDisplayOfflineTask", Explorer.Selection));

            var opened = (TaskItem)_outlook.Inspectors.Cast<Inspector>().Single().CurrentItem;
            Assert.Equal(103, Convert.ToInt32(Property(opened, "Task Id")));
        }

        /// <summary>
        /// Mark as Done of the menu for several selected tasks marks Ann's work done on each of them.
        /// </summary>
        [Fact]
        public async Task MarkingSelectedTasksAsDoneMarksEachOnTheService()
        {
            StartAddin();
            await Sync();
            Explorer.AddToSelection(SyncedTask(103, "My Work"));
            Explorer.AddToSelection(SyncedTask(101, "My Work"));

            Callback("MarkAsDone", Control("contextMarkSelectedAsDone", Explorer.Selection));

            var done = new List<int>();
            for (var i = 0; i < 50 && done.Count < 2; i++)
            {
                await Task.Delay(100);
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes("ann:tide-2024")));
                    done = JArray.Parse(await client.GetStringAsync(_server + "/rest/v1/activities-assignees"))
                        .Where(a => (int)a["ProjectMemberID"] == 1 && (bool)a["WorkIsDone"]).Select(a => (int)a["TaskID"]).OrderBy(id => id).ToList();
                }
            }
            Assert.Equal(new[] { 101, 103 }, done);
        }

        /// <summary>The copy's licence, unlicensed; counts the reads of its key.</summary>
        private class CountedLicence : Evtalix.Framework.Common.ILicenseService
        {
            private readonly Evtalix.Framework.Core.ExtraLicense _license;
            public int Reads;
            public CountedLicence(string key) => _license = new Evtalix.Framework.Core.ExtraLicense { LicenseKey = key, LicenseType = Evtalix.Framework.Core.LicenseType.Limited };
            public Evtalix.Framework.Core.ExtraLicense License { get { Reads++; return _license; } }
            public Task Activate(string serialNumber) => throw new InvalidOperationException("Not to be activated.");
            public void Deactivate() { }
            public Task GetTrialLicense() => Task.CompletedTask;
            public Task UpdateFromServer() => Task.CompletedTask;
            public bool ShouldAutoActivation(Evtalix.Framework.AccountInfo accountInfo) => _license.IsNotLicensedVersion;
            public Uri GetClientPortalWebUrl() => null;
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        }

        /// <summary>
        /// Outlook tells of new mails in one event with their ids; a licence mail after a plain one
        /// is still read for its serial (here the copy's own key, so no activation is offered).
        /// </summary>
        [Fact]
        public async Task ALicenceMailArrivingWithAPlainMailIsReadForItsSerial()
        {
            var licence = new CountedLicence("0a1b2c3d-0000-0000-0000-00000000abcd");
            StartAddin(builder => builder.RegisterInstance(licence).As<Evtalix.Framework.Common.ILicenseService>());
            var check = _container.ComponentRegistry.Registrations.Single(r => r.Activator.LimitType == typeof(AutoActivateLicenseByMail));
            ((AutoActivateLicenseByMail)_container.ResolveComponent(check, Enumerable.Empty<Autofac.Core.Parameter>())).Handle(new AppInitialized());
            var plain = ReceivedMail();
            var licenceMail = (MailItem)_outlook.CreateItem(OlItemType.olMailItem);
            licenceMail.Subject = "Easy Projects for Outlook - Serial Number";
            licenceMail.Body = "Your serial number: 0a1b2c3d-0000-0000-0000-00000000abcd\nEvtalix Software Online Account notification system";
            licenceMail.Save();

            typeof(ApplicationClass).GetMethod("OnNewMail", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_outlook, new object[] { plain.EntryID + "," + licenceMail.EntryID });

            for (var i = 0; i < 50 && licence.Reads == 0; i++)
                await Task.Delay(100);
            Assert.Equal(1, licence.Reads);
        }

        private class FailingSync : QuickSyncServiceBase
        {
            public override Task Sync(System.Threading.CancellationToken ts) => throw new InvalidOperationException("The server went away.");
            public override string Name => "Failing";
            public override SyncFrequency Frequency => SyncFrequency.Everytime;
            public override int Order => 1;
        }

        /// <summary>
        /// A sync one of whose services failed leaves the sync button failed and the store's folders
        /// offering Sync Again.
        /// </summary>
        [Fact]
        public async Task AFailedSyncLeavesTheSyncButtonFailedAndOffersSyncAgain()
        {
            StartAddin(builder => builder.RegisterType<FailingSync>().As<IQuickSyncService>().PropertiesAutowired());
            var ribbon = Ribbon;

            await Sync();

            Assert.Equal(ribbon.GetLabelText("Sync_Failed"), Callback("GetSyncLabel", Control("buttonSyncLabel", Explorer)));
            Assert.True((bool)Callback("GetVisible", Control("Evtalix.ServiceContextMenu", Root.Folder("Projects"))));
        }
    }
}
