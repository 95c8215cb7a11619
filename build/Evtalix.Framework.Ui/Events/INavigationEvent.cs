namespace Evtalix.Framework.Ui.Events
{
    /// <summary>
    /// Asks a NavigableConductor to show the view model of type ViewModelType (T).
    /// </summary>
    public interface INavigationEvent<out T>
    {
        System.Type ViewModelType { get; }
    }

    /// <summary>
    /// A navigation to a tab of the settings.
    /// </summary>
    public interface ISettingsNavigationEvent<out T> : INavigationEvent<T>
    {
    }

    /// <summary>
    /// An event handler that shows one window for its event type.
    /// </summary>
    public interface IStartableUiEventBase
    {
    }
}
