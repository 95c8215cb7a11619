namespace Evtalix.Framework.Licensing
{
    /// <summary>
    /// The products a licence can be issued for.
    /// </summary>
    public enum LicenseProduct
    {
        OutlookAddin,
        QBConnector,
        RedmineOutlookAddin,
        RedmineQBConnector,
        JiraAddin,
        YouTrackOutlookAddin,
        TimeTracker,
        ActivityTracker,
        OLTimeTracking,
        Outlook,
        CogsBusiness
    }
}
