/*
 * Autofac module that registers the framework's UI event and listener types. Each is exposed under
 * every interface it implements and is created once per container.
 */
namespace Evtalix.Framework.Ui.Modules
{
    #region using directives

    using Evtalix.Framework.Ui.Events;

    using Autofac;

    #endregion

    public class FrameworkUiModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            // SingleInstance means each resolution of any of these interfaces from the same
            // container returns the same object. Any state a handler keeps is therefore shared
            // across the application.
            builder.RegisterType<ShowHelpEvent>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<ShowAboutEvent>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<ShowActivationEvent>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<SuggestAFeatureRequest>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<ReportABugListener>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<ShowSupportPageEvent>().AsImplementedInterfaces().SingleInstance();
        }
    }
}
