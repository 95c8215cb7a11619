/*
 * Settings navigation events, with a non-generic base fixed to ViewModelBase.
 */
namespace Evtalix.Framework.Ui.Events
{
    public class SettingsNavigationEvent<T>
        : NavigationEvent<T>, ISettingsNavigationEvent<T>
    {
    }

    public abstract class SettingsNavigationEvent : SettingsNavigationEvent<ViewModelBase>
    {
    }
}
