using Autofac;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Infrastructure;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Settings.Provider;
using System.IO;

namespace Evtalix.Framework
{
    /// <summary>
    /// Autofac DI
    /// https://autofaccn.readthedocs.io/
    /// </summary>
    public static class FxContainerExtension
    {
        /// <summary>
        /// Registers Autofac logging to see instance life span
        /// </summary>
        /// <param name="builder">Autofac Contanier</param>
        public static void WithAutofacLogging(this ContainerBuilder builder, bool logResolve = false)
        {
            // LogResolving is use to see the logs of creating new instances every time we call the container.
            var logRequestModule = new LogRequestModule {LogResolving = logResolve};

            builder.RegisterModule(logRequestModule);
        }

        /// <summary>
        /// Registers the settings, the settings storage, the settings provider and the settings manager.
        /// </summary>
        /// <param name="builder">Autofac Contanier</param>
        public static ContainerBuilder UseJsonSettingsProvider(this ContainerBuilder builder)
        {
            // MailSettings is loaded once and cached for the container's lifetime.
            builder.Register(x => x.Resolve<ISettingsProvider>().LoadSettings<MailSettings>("UseJsonSettingsProvider"))
                .SingleInstance();
            // No SingleInstance here, so every resolve reloads CommonSettings through the
            // provider.
            builder.Register(x => x.Resolve<ISettingsProvider>().LoadSettings<CommonSettings>("UseJsonSettingsProvider"));

            // Settings files live under the roaming ApplicationData folder in the product
            // subfolder, one shared storage instance.
            builder.Register(c => new AppDataStorage(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), EvtalixApplication.AppDataProductFolder))).As<ISettingsStorage>().SingleInstance();
            // The provider is shared by both settings loads above and by SettingsManager.
            // SettingsManager is built when the container is built, published as
            // SettingsManager.Current, and never disposed by the container.
            builder.RegisterType<EvtalixSettingsProvider>().As<ISettingsProvider>().SingleInstance();

            // Hookup settings manager
            builder.RegisterType<SettingsManager>()
                .AutoActivate() //always using our settings
                .AsSelf()
                .AsImplementedInterfaces()
                .SingleInstance()
                .ExternallyOwned()
                .OnActivated(args => SettingsManager.Current = args.Instance);

            return builder;
        }
    }
}
