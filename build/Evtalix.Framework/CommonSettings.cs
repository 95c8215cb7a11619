/*
 * Holds application and user settings as plain auto-properties: licence auto-update and first-run
 * screen flags, a folder path, a UI language code, the date an update message was dismissed, a
 * product-code generator name and the licensing service address.
 */
using System;
using System.ComponentModel;

namespace Evtalix.Framework
{
    public class CommonSettings
    {
        /// <summary>
        /// [DefaultValue] only records a default for serializers and designers that read it; a
        /// plain new CommonSettings() still starts with false, null or no date.
        /// </summary>
        [DefaultValue(true)]
        public bool IsAutoUpdateLicense { get; set; }

        [DefaultValue("")]
        public string FolderSelectionPath { get; set; }

        [DefaultValue(false)]
        public bool IsInstalledPre { get; set; }

        [DefaultValue(false)]
        public bool IsGetStartedDisplayed { get; set; }

        [DefaultValue(false)]
        public bool IsTrialActivationDisplayed { get; set; }

        [DefaultValue("en")]
        public string Localization { get; set; }

        public DateTime? DateOfDismissUpdateMessage { get; set; }

        [DefaultValue("FingerPrint")]
        public string ProductCodeGenerator { get; set; }

        /// <summary>
        /// Address of the licence and update web service (EvtalixServicesClient).
        /// </summary>
        [DefaultValue("https://licensing.example")]
        public string LicensingServiceUrl { get; set; }
    }
}
