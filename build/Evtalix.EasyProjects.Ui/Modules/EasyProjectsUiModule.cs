/*
 * Autofac module that registers this assembly's UI event handlers, lookups, view models and UI
 * settings provider. Event handlers are single instances registered under their implemented
 * interfaces, with properties injected. Lookups use the default per-dependency lifetime and are
 * externally owned, so each resolve gives a new instance that the container will not dispose. A
 * report appender is created as soon as the container is built and adds its settings action to a
 * shared static list.
 */
using Autofac;

using Evtalix.EasyProjects.Ui.Events;
using Evtalix.EasyProjects.Ui.LookUps;
using Evtalix.Framework.Events;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Settings.Provider;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.Events;
using Evtalix.EasyProjects.Ui.Settings;
using Evtalix.Services;
using Evtalix.Services.Ui.Events;

namespace Evtalix.EasyProjects.Ui.Modules
{
    public class EasyProjectsUiModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            // Register Events
            builder.RegisterType<ShowSettingsEvent>().AsImplementedInterfaces().SingleInstance().PropertiesAutowired();
            // PropertiesAutowired lets the container fill settable public properties after
            // construction, so handlers get their dependencies without constructor parameters.
            builder.RegisterType<ShowActivityEvent>().AsImplementedInterfaces().SingleInstance().PropertiesAutowired();
            builder.RegisterType<ShowNewActivityEvent>().AsImplementedInterfaces().SingleInstance().PropertiesAutowired();
            builder.RegisterType<ShowNewTaskEvent>().AsImplementedInterfaces().SingleInstance().PropertiesAutowired();
            builder.RegisterType<ShowNewIssueEvent>().AsImplementedInterfaces().SingleInstance().PropertiesAutowired();
            builder.RegisterType<ShowNewRequestEvent>().AsImplementedInterfaces().SingleInstance().PropertiesAutowired();
            builder.RegisterType<ShowNewProjectEvent>().AsImplementedInterfaces().SingleInstance().PropertiesAutowired();
            builder.RegisterType<ShowGetStartedEvent>().AsImplementedInterfaces().SingleInstance().PropertiesAutowired();

            // Register Lookups
            builder.RegisterType<ActivityLookUp>().PropertiesAutowired().ExternallyOwned();
            // ProjectLookUp depends on this autowiring to receive TaskServiceSettings before it
            // binds.
            builder.RegisterType<ProjectLookUp>().PropertiesAutowired().ExternallyOwned();
            builder.RegisterType<UserLookUp>().PropertiesAutowired().ExternallyOwned();
            // Registered with the same lifetime and interface settings as the other event
            // handlers, although it appears after the lookups.
            builder.RegisterType<ShowEpTimeSheetWindowEvent>().AsImplementedInterfaces().SingleInstance().PropertiesAutowired();

            builder.WithViewModels(ThisAssembly);

            // UI settings
            builder.RegisterType<EvtalixTypedSettingsProvider<UiSettings>>().As<ISettingsProvider<UiSettings>>();

            // Report a Bug extensions
            builder.RegisterType<ReportABugAppender>().AutoActivate()
                .OnActivated(x => Evtalix.Framework.Events.ReportABugRequest.AppendReportActions.Add(x.Instance.AppendEpSettings));
        }
    }
}
