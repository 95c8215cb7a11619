namespace Evtalix.Services.Events
{
    /// <summary>
    /// What happened to an entity, on the server or in Outlook; the sync counts its calendar
    /// work by these values.
    /// </summary>
    public enum EntityEventType
    {
        Create,
        Created,
        Added,
        Inserted,
        Updated,
        Changed,
        Edit,
        Deleted,
        NotFound,
        RemovedFromServer,
        Executed,
        OutlookCalendarAdd,
        OutlookCalendarUpdate,
        OutlookCalendarDelete,
        OutlookCalendarSkip,
        OutlookCalendarUnassign,
        CalendarSyncError,
        CalendarExportError
    }
}
