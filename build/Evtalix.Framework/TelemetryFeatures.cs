namespace Evtalix.Framework
{
    /// <summary>
    /// Features whose use is tracked (TelemetryProvider.TrackFeature).
    /// </summary>
    public enum TelemetryFeatures
    {
    }
}
