/*
 * Registers the UI layer's services with Autofac when the module loads. It registers open/save
 * file and message services, a notify service, a set of event and request types, and a bug-report
 * listener. It then adds this assembly's view models through WithViewModels and a module that
 * auto-subscribes event aggregation handlers.
 */
using Autofac;
using Caliburn.Micro;

namespace Evtalix.Framework.Ui
{
	public class FrameworkUiModule : Autofac.Module
	{
		protected override void Load(ContainerBuilder builder)
		{
			base.Load(builder);
			// The open and save file services get no lifetime call, so Autofac's default gives a
			// new instance on each resolve, while the message service and everything registered
			// below are shared single instances.
			builder.RegisterType<Caliburn.Micro.Extras.OpenFileService>().As<Caliburn.Micro.Extras.IOpenFileService>();
			builder.RegisterType<Caliburn.Micro.Extras.SaveFileService>().As<Caliburn.Micro.Extras.ISaveFileSerivce>();
			builder.RegisterType<Caliburn.Micro.Extras.MessageService>().As<Caliburn.Micro.Extras.IMessageService>().SingleInstance();
			builder.RegisterType<NotifyService>().SingleInstance();
			// Each event type is exposed under every interface it implements, and its settable
			// properties are filled from the container after construction.
			builder.RegisterType<Events.ShowHelpEvent>().AsImplementedInterfaces().PropertiesAutowired().SingleInstance();
			builder.RegisterType<Events.ShowAboutEvent>().AsImplementedInterfaces().PropertiesAutowired().SingleInstance();
			builder.RegisterType<Events.ShowPageEvent>().AsImplementedInterfaces().PropertiesAutowired().SingleInstance();
			builder.RegisterType<Events.ShowActivationEvent>().AsImplementedInterfaces().PropertiesAutowired().SingleInstance();
			builder.RegisterType<Events.SuggestAFeatureRequest>().AsImplementedInterfaces().PropertiesAutowired().SingleInstance();
			builder.RegisterType<Events.OpenGetTrialActiovationRequest>().AsImplementedInterfaces().PropertiesAutowired().SingleInstance();
			builder.RegisterType<ReportABugListener>().AsImplementedInterfaces().SingleInstance();
			builder.WithViewModels(ThisAssembly);
			builder.RegisterModule<EventAggregationAutoSubscriptionModule>();
		}
	}
}
