namespace Evtalix.Framework
{
    /// <summary>
    /// Named usage events (TelemetryProvider.TrackEvent).
    /// </summary>
    public enum TelemetryEvent
    {
        ExplorerOpened,
        PublishedEvent,
        SettingServiceAdded,
        SuccessfullyConnectedToBirdview
    }
}
