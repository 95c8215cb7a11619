/*
 * Registers the time-spent UI's components with Autofac: one shared store, per-resolve storage and
 * view models with properties injected, and two event types exposed as singletons only through
 * their interfaces.
 */
using Evtalix.Framework.Ui.ViewModels;
using Evtalix.TimeSpent.Ui.Repository;
using Evtalix.TimeSpent.Ui.ViewModels;
using Autofac;

namespace Evtalix.TimeSpent.Ui
{
	public class TimeSpentModule : Module
	{
		public const string TimeSpentEventsLoggerName = "TimeSpentEvents";

		protected override void Load( ContainerBuilder builder )
		{
			base.Load( builder );
			builder.RegisterType<TimeSpentStore>().SingleInstance();
			builder.RegisterType<TimeEntryStorage>();
			builder.RegisterType<TimeSheetViewModel>()
				.PropertiesAutowired();
			builder.RegisterType<TimeSpentSettingsViewModel>()
					.PropertiesAutowired();
			builder.RegisterType<ShowTimeSpentSettingsEvent>().AsImplementedInterfaces().SingleInstance();
			builder.RegisterType<ShowTimeSpentLogsEvent>().AsImplementedInterfaces().SingleInstance();
			// This second registration also exposes the settings view model as
			// ISettingsTabViewModel, and Autofac makes it the default when the type itself is
			// resolved.
			builder.RegisterType<TimeSpentSettingsViewModel>().AsSelf().As<ISettingsTabViewModel>().PropertiesAutowired();

		}
	}
}
