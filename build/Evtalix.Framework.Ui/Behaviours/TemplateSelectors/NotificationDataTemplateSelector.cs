/*
 * Picks a notification's template by checking, in order, its special type, then the kind of
 * exception attached, then its notify level; some exception cases also overwrite the
 * notification's message.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evtalix.Framework.Ui.Behaviours.TemplateSelectors
{
    public class NotificationDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ErrorDataTemplate { get; set; }
        public DataTemplate HelpToConnectDataTemplate { get; set; }
        public DataTemplate DefaultDataTemplate { get; set; }
        public DataTemplate InfoDataTemplate { get; set; }
        public DataTemplate WarnDataTemplate { get; set; }
        public DataTemplate UpdateAvailableDataTemplate { get; set; }
        public DataTemplate LicenseExpiredDataTemplate { get; set; }
        public DataTemplate IsNotLicensedVersionDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var notificationData = item as NotificationData;

            // Items that are not NotificationData get no template.
            if (notificationData == null)
            {
                return null;
            }

            // Special types take priority over any exception or level, so a notification marked as
            // an available update that also carries an error still uses the update template.
            if (notificationData.SpecialType == SpecialNotify.UpdateIsAvailable)
            {
                return UpdateAvailableDataTemplate;
            }

            if (notificationData.SpecialType == SpecialNotify.LicenseIsExpired)
            {
                return LicenseExpiredDataTemplate;
            }

            if (notificationData.SpecialType == SpecialNotify.IsNotLicensedVersion)
            {
                return IsNotLicensedVersionDataTemplate;
            }

            if (notificationData.SpecialType == SpecialNotify.NoValidEmailAccount)
            {
                return HelpToConnectDataTemplate;
            }

            // Overwriting Message is a side effect of selection: the shown text is replaced each
            // time the template is chosen, whatever message the notification carried.
            if (notificationData.Exception is EntityNotFoundException)
            {
                notificationData.Message = "Sorry, the requested object cannot be found or you don't have"
                                           + " permissions to access it. Please check the requested object and connection.";
                return ErrorDataTemplate;
            }

            if (notificationData.Exception is ServiceQuotaExceededException)
            {
                return ErrorDataTemplate;
            }

            if (notificationData.Exception is NotConfiguredException)
            {
                notificationData.Message = "The add-in is not configured correctly. Please check your connection settings.";
                return HelpToConnectDataTemplate;
            }

            // Only when none of the three level templates is set does the default template apply;
            // if just some are set, the unset ones come back as null.
            if (ErrorDataTemplate == null && InfoDataTemplate == null && WarnDataTemplate == null)
            {
                return DefaultDataTemplate;
            }

            if (notificationData.NotifyLevel == NotifyLevel.Warning)
            {
                return WarnDataTemplate;
            }

            if (notificationData.NotifyLevel == NotifyLevel.Error)
            {
                return ErrorDataTemplate;
            }

            // Any level other than Warning or Error falls through to the info template.
            return InfoDataTemplate;
        }
    }
}
