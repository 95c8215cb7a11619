/*
 * Checks the settings provider that stores each settings class as a JSON file under the app-data
 * folder set through XDG_CONFIG_HOME. The tests cover the change event, reading back through a
 * fresh container, the defaults of settings never saved, and what a load during a save returns.
 * The test class subscribes itself to the event aggregator to catch the ClientSettings change
 * message. Each provider comes from its own small container, so reading back in a new one shows
 * the values came from the file and not from memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autofac;
using Caliburn.Micro;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Settings.Provider;
using Evtalix.Office.Outlook;
using Evtalix.Office.Outlook.ViewModels;
using Xunit;

namespace Evtalix.Tests.Framework
{
    /// <summary>The settings job: saved through the provider, kept as JSON under the app-data folder.</summary>
    public class SettingsTests : IDisposable, IHandle<SettingChanged<ClientSettings>>
    {
        private readonly string _appData = Path.Combine(Path.GetTempPath(), "evtalix-tests-" + Guid.NewGuid().ToString("N"));
        private SettingChanged<ClientSettings> _changed;

        private class TestProductInfo : ProductInfo { }

        public SettingsTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _appData);
        }

        public void Dispose()
        {
            if (Directory.Exists(_appData)) Directory.Delete(_appData, true);
        }

        /// <summary>
        /// Keeps the last change message so the test can read its old and new values.
        /// </summary>
        void IHandle<SettingChanged<ClientSettings>>.Handle(SettingChanged<ClientSettings> message) => _changed = message;

        /// <summary>
        /// Only the aggregator, the product info and the JSON settings provider are registered;
        /// FrameworkModule is not needed here.
        /// </summary>
        private IContainer BuildContainer(IEventAggregator aggregator)
        {
            var builder = new ContainerBuilder();
            builder.RegisterInstance(aggregator).As<IEventAggregator>();
            builder.RegisterInstance(new TestProductInfo()).As<IProductInfo>();
            builder.UseJsonSettingsProvider();
            return builder.Build();
        }

        [Fact]
        public void SavedSettingsAreReadBackByANewProviderAndTheChangeIsPublished()
        {
            var aggregator = new EventAggregator();
            aggregator.Subscribe(this);
            var first = new EvtalixTypedSettingsProvider<ClientSettings>(BuildContainer(aggregator).Resolve<ISettingsProvider>());

            first.UpdateSettings(s =>
            {
                s.UserName = "alice";
                s.Password = "very-secret";
                s.EasyProjectsRoot = new Uri("http://127.0.0.1:8080/");
            });

            Assert.Equal("alice", _changed.NewValue.UserName);
            // Before any save, the user name starts as an empty string, not null.
            Assert.Equal("", _changed.OldValue.UserName);

            var file = Path.Combine(_appData, EvtalixApplication.AppDataProductFolder, "ClientSettings.settings");
            var json = File.ReadAllText(file);
            Assert.Contains("alice", json);
            // The file does not hold the password's text, yet the second provider reads the
            // password back as it was given.
            Assert.DoesNotContain("very-secret", json);

            var second = new EvtalixTypedSettingsProvider<ClientSettings>(BuildContainer(new EventAggregator()).Resolve<ISettingsProvider>());
            var read = second.Get();
            Assert.Equal("alice", read.UserName);
            Assert.Equal("very-secret", read.Password);
            Assert.Equal(new Uri("http://127.0.0.1:8080/"), read.EasyProjectsRoot);
        }

        [Fact]
        public void UnsavedSettingsTakeTheirDefaultsAndTheProductsServiceUrl()
        {
            var provider = BuildContainer(new EventAggregator()).Resolve<ISettingsProvider>();

            var client = provider.LoadSettings<ClientSettings>();
            var common = provider.LoadSettings<CommonSettings>();

            // Client settings that were never saved take the server root from the product's
            // DefaultServiceUrl.
            Assert.Equal(new Uri(new TestProductInfo().DefaultServiceUrl), client.EasyProjectsRoot);
            Assert.True(client.IgnoreSslErrors);
            Assert.True(client.IsNotConfigured);
            Assert.Equal("en", common.Localization);
            Assert.Null(common.DateOfDismissUpdateMessage);
        }

        [Fact]
        public void UnsavedSettingsKeepTheClassValuesAndTakeTheirDeclaredDefaultsUntilSaved()
        {
            var provider = BuildContainer(new EventAggregator()).Resolve<ISettingsProvider>();

            // A list that was never saved comes back empty, not null.
            Assert.Empty(provider.LoadSettings<CalendarSyncSettings>().SyncFolders);
            Assert.True(provider.LoadSettings<ConvertToSettings>().IncludeAttachments);

            provider.UpdateSettings<ConvertToSettings>(s => s.IncludeAttachments = false);

            // A new container reads the file, so the saved false replaces the default true.
            var read = BuildContainer(new EventAggregator()).Resolve<ISettingsProvider>().LoadSettings<ConvertToSettings>();
            Assert.False(read.IncludeAttachments);
        }

        /// <summary>The app-data store, where another caller loads the add-in settings while they are saved.</summary>
        private class LoadWhileSaving : ISettingsStorage
        {
            private readonly AppDataStorage _storage;
            /// <summary>
            /// Set after construction, since the provider is built with this storage and so cannot
            /// exist before it.
            /// </summary>
            public ISettingsProvider Provider;
            public AddinSettings Loaded;

            public LoadWhileSaving(string folder) => _storage = new AppDataStorage(folder);

            public void Save(string key, Dictionary<string, string> settings)
            {
                // Loading before the write stands for another caller that loads while the save is
                // under way.
                Loaded = Provider.LoadSettings<AddinSettings>();
                _storage.Save(key, settings);
            }

            public Dictionary<string, string> Load(string key) => _storage.Load(key);
        }

        /// <summary>
        /// A caller that loads the add-in settings while the full re-sync saves its reset sync dates
        /// (the new store's GerOrCreateStore, which saves them later with the store's id) gets the
        /// object being saved, so its own save keeps those dates.
        /// </summary>
        [Fact]
        public void ALoadWhileTheSettingsAreSavedGetsTheObjectBeingSaved()
        {
            var storage = new LoadWhileSaving(_appData);
            var provider = new EvtalixSettingsProvider(new EventAggregator(), storage, new TestProductInfo());
            storage.Provider = provider;
            var settings = provider.LoadSettings<AddinSettings>();
            settings.LastSuccessfullTaskSync = DateTime.MinValue;

            provider.SaveSettings(settings);

            // Same checks identity: the load inside Save returned this very instance, not a copy
            // read from storage.
            Assert.Same(settings, storage.Loaded);
        }
    }
}
