namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// Kind of a special notice; at most one of each kind is shown. Names that callers spell two
    /// ways stand for one kind: the update notice is raised under four names, each time when
    /// an update is available and not dismissed.
    /// </summary>
    public enum SpecialNotify
    {
        None,
        Error,
        UpdateAvailable,
        UpdateIsAvailable = UpdateAvailable,
        Update = UpdateAvailable,
        NewVersion = UpdateAvailable,
        SoftwareUpdate = UpdateAvailable,
        LicenseExpired,
        LicenseIsExpired = LicenseExpired,
        IsNotLicensedVersion,
        NotLicensedVersion = IsNotLicensedVersion,
        TrialLicenseExpired,
        License_InvalidOrExpired,
        License_NA,
        LicenseError,
        FreeVersion,
        EditingInFreeMode,
        DataUnavailable,
        ConnectionWarn,
        HelpToConnect,
        NoValidEmailAccount,
        UnableToConnectJiraToken
    }
}
