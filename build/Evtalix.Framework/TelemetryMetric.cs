/*
 * Members take implicit values 0 to 10 in declaration order, so inserting one in the middle shifts
 * the number of every member after it.
 */
namespace Evtalix.Framework
{
    /// <summary>
    /// Counted usage metrics (TelemetryProvider.TrackMetric).
    /// </summary>
    public enum TelemetryMetric
    {
        AddNewTask,
        EasyProjectsTaskChanged,
        EasyProjectsTaskDeleted,
        ExportCustomTaskUsagePDF,
        ExportTaskToPdf,
        GetStartedMaxPage,
        New_Project_Creating_Count,
        Project_Updating_Count,
        SyncDuration,
        TaskCalendarEventDelete,
        TaskCalendarEventWrite
    }
}
