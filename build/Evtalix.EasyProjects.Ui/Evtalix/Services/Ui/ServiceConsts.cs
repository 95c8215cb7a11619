namespace Evtalix.Services.Ui
{
    /// <summary>
    /// Constants of the add-in's sign-in to the service.
    /// </summary>
    public static class ServiceConsts
    {
        /// <summary>
        /// The client id the add-in gives the service's OAuth sign-in (the authorize query's
        /// client_id); the service knows the add-in by it.
        /// </summary>
        public const string AppKey = "EvtalixOutlookAddin";
    }
}
