namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// Marks a screen that subscribes itself to the event aggregator when it is initialized, so
    /// nothing else subscribes it on creation.
    /// </summary>
    public interface IDoNotAutoSubscribeOnEvents
    {
    }
}
