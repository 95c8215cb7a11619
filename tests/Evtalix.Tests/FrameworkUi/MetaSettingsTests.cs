/*
 * Tests MetaSettingsViewModel<T> as it reads and writes a JSON settings provider. Each test
 * instance points XDG_CONFIG_HOME at its own temporary folder and subscribes to its own aggregator
 * to see ResetDataStoreEvent. Answers stands in for the message service, so questions get scripted
 * replies and are counted. Open builds, activates and refreshes a tab. The tests then edit its
 * setting models and read the results back through a newly built provider.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Caliburn.Micro;
using Caliburn.Micro.Extras;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Settings.Events;
using Evtalix.Framework.Ui.ViewModels.Settings;
using Xunit;

namespace Evtalix.Tests.FrameworkUi
{
    /// <summary>The settings window's tab built from the Settings/Meta attributes of a settings class.</summary>
    public class MetaSettingsTests : IDisposable, IHandle<ResetDataStoreEvent>
    {
        /// <summary>
        /// One folder per test instance ("N" gives the Guid as 32 hex digits without hyphens).
        /// Dispose removes it.
        /// </summary>
        private readonly string _appData = Path.Combine(Path.GetTempPath(), "evtalix-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Set by Handle when a ResetDataStoreEvent is published. The trigger test waits on it.
        /// </summary>
        private readonly ManualResetEventSlim _reset = new ManualResetEventSlim();
        private readonly EventAggregator _aggregator = new EventAggregator();
        private readonly Answers _answers = new Answers();

        private class TestProductInfo : ProductInfo { }

        /// <summary>The user's answers to the questions the tab asks, in order.</summary>
        private class Answers : IMessageService
        {
            /// <summary>
            /// The reply to every question, Yes unless a test changes it. Asked counts the
            /// questions.
            /// </summary>
            public MessageResult Next = MessageResult.Yes;
            public int Asked;

            public MessageResult Show(string text, string caption, MessageButton button, MessageImage icon)
            {
                Asked++;
                return Next;
            }

            public Task<MessageResult> ShowAsync(string text, string caption, MessageButton button, MessageImage icon) =>
                Task.FromResult(Show(text, caption, button, icon));
        }

        public MetaSettingsTests()
        {
            // Environment variables are process-wide, so this is set in the constructor, before
            // any provider is built.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _appData);
            _aggregator.Subscribe(this);
        }

        public void Dispose()
        {
            // The folder may never have been created if the test saved nothing.
            if (Directory.Exists(_appData)) Directory.Delete(_appData, true);
        }

        void IHandle<ResetDataStoreEvent>.Handle(ResetDataStoreEvent message) => _reset.Set();

        /// <summary>
        /// Builds a new container on each call, so a later call reads the settings through an
        /// instance separate from the one the tab wrote with.
        /// </summary>
        private ISettingsProvider Provider()
        {
            var builder = new ContainerBuilder();
            builder.RegisterInstance(_aggregator).As<IEventAggregator>();
            builder.RegisterInstance(new TestProductInfo()).As<IProductInfo>();
            builder.UseJsonSettingsProvider();
            return builder.Build().Resolve<ISettingsProvider>();
        }

        private async Task<MetaSettingsViewModel<T>> Open<T>(ISettingsProvider provider) where T : new()
        {
            var tab = new MetaSettingsViewModel<T>(provider, _aggregator, _answers);
            ((IScreen)tab).Activate();
            // Loads the settings into the tab, so its group and setting models exist before the
            // test reads them.
            await tab.RefreshData();
            return tab;
        }

        [Fact]
        public async Task GroupsDependentSettingsAndEnumNamesComeFromTheAttributesAndEditsAreSaved()
        {
            var tab = await Open<ConvertToSettings>(Provider());

            Assert.Equal(600, tab.TabOrder);
            Assert.Equal(new[] { "Attachments", "Reply / Forward", "Misc" }, tab.GroupModels.Select(g => g.DisplayName));
            var misc = tab.GroupModels.Last().SettingModels;
            Assert.Equal(new[] { "AddIdToEmailSubject", "IncludeRecipientsWhenLinking", "CustomEmailPrefixCheckBox" }, misc.Select(s => s.PropertyInfo.Name));
            var prefix = misc.Last();
            Assert.Equal("EmailPrefixAs", prefix.Childs.Single().PropertyInfo.Name);
            Assert.Same(prefix, prefix.Childs.Single().Parent);
            Assert.False(prefix.Childs.Single().ActualEnabled);

            var attachments = tab.GroupModels.First().SettingModels;
            var saveAs = attachments.SelectMany(s => s.Childs).Single(s => s.PropertyInfo.Name == nameof(ConvertToSettings.SaveEmailAs));
            // ValuesDictionary pairs each enum value (Item1) with a display name (Item2), in
            // Enum.GetValues order.
            Assert.Equal(Enum.GetValues(typeof(SaveEmailAsFormat)).Cast<Enum>(), saveAs.ValuesDictionary.Select(v => v.Item1));
            Assert.Equal(new[] { "Msg", "Txt", "Html", "Rtf" }, saveAs.ValuesDictionary.Select(v => v.Item2));

            prefix.Value = true;
            saveAs.Value = SaveEmailAsFormat.Html;
            Assert.True(tab.IsChangedSettings);
            Assert.True(prefix.Childs.Single().ActualEnabled);

            await tab.SubmitModelAsync();

            Assert.False(tab.IsChangedSettings);
            var saved = Provider().LoadSettings<ConvertToSettings>();
            Assert.True(saved.CustomEmailPrefixCheckBox);
            Assert.Equal(SaveEmailAsFormat.Html, saved.SaveEmailAs);
            // None of these settings is a trigger, so no question is asked.
            Assert.Equal(0, _answers.Asked);
        }

        [Theory]
        [InlineData(MessageResult.Yes)]
        [InlineData(MessageResult.No)]
        public async Task ATriggeredSettingAsksFirstAndIsSavedAndAnnouncedOnlyOnYes(MessageResult answer)
        {
            var tab = await Open<StorageSettings>(Provider());
            var setting = tab.GroupModels.Single().SettingModels.Single();
            Assert.Equal(nameof(StorageSettings.UseIndependentStore), tab.TriggerModels.Single().PropertyName);
            var before = (bool)setting.Value;
            _answers.Next = answer;

            // The question is asked on assignment, before any submit.
            setting.Value = !before;

            var yes = answer == MessageResult.Yes;
            Assert.Equal(1, _answers.Asked);
            // On Yes it waits up to 5 s and expects the reset event. On No it waits only 300 ms
            // and expects a timeout.
            Assert.True(yes == _reset.Wait(yes ? 5000 : 300), "announced");
            // The stored value is flipped only when the answer is Yes.
            Assert.True((yes ? !before : before) == Provider().LoadSettings<StorageSettings>().UseIndependentStore, "saved");
        }

        [Fact]
        public async Task ADeclinedTriggerIsNotAskedAgainWhenAnotherSettingIsEdited()
        {
            var tab = await Open<ConvertToSettings>(Provider());
            var settings = tab.GroupModels.SelectMany(g => g.SettingModels).ToList();
            _answers.Next = MessageResult.No;

            // This setting asks a question. It is declined here.
            settings.Single(s => s.PropertyInfo.Name == nameof(ConvertToSettings.AddEmailAsAttachmentWhenReply)).Value = true;
            var other = settings.Single(s => s.PropertyInfo.Name == nameof(ConvertToSettings.AddIdToEmailSubject));
            other.Value = !(bool)other.Value;

            // Still 1: the earlier No is not asked again when an unrelated setting changes.
            Assert.Equal(1, _answers.Asked);
        }
    }
}
