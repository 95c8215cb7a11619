namespace Evtalix.Framework.Ui.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evtalix.Framework.Ui.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AboutView_BuyButton {
            get {
                return ResourceManager.GetString("AboutView_BuyButton", resourceCulture);
            }
        }

        public static string AboutView_CheckUpdatesLink {
            get {
                return ResourceManager.GetString("AboutView_CheckUpdatesLink", resourceCulture);
            }
        }
        
        public static string AboutView_CloseButton {
            get {
                return ResourceManager.GetString("AboutView_CloseButton", resourceCulture);
            }
        }

        public static string AboutView_Copyright {
            get {
                return ResourceManager.GetString("AboutView_Copyright", resourceCulture);
            }
        }
        
        public static string AboutView_DaysToExpiration {
            get {
                return ResourceManager.GetString("AboutView_DaysToExpiration", resourceCulture);
            }
        }
        
        public static string AboutView_Description {
            get {
                return ResourceManager.GetString("AboutView_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Technical Support &amp; FAQ.
        /// </summary>
        public static string AboutView_GetSupportLink {
            get {
                return ResourceManager.GetString("AboutView_GetSupportLink", resourceCulture);
            }
        }

        public static string AboutView_GetTrialButton {
            get {
                return ResourceManager.GetString("AboutView_GetTrialButton", resourceCulture);
            }
        }
        
        public static string AboutView_Header {
            get {
                return ResourceManager.GetString("AboutView_Header", resourceCulture);
            }
        }
        
        public static string AboutView_LicenseLabel {
            get {
                return ResourceManager.GetString("AboutView_LicenseLabel", resourceCulture);
            }
        }
        
        public static string AboutView_Title {
            get {
                return ResourceManager.GetString("AboutView_Title", resourceCulture);
            }
        }
        
        public static string AboutView_VersionLabel {
            get {
                return ResourceManager.GetString("AboutView_VersionLabel", resourceCulture);
            }
        }
        
        public static string ConfirmationBox_Default_Confirm_Cancel {
            get {
                return ResourceManager.GetString("ConfirmationBox_Default_Confirm_Cancel", resourceCulture);
            }
        }
        
        public static string ConfirmationBox_Default_Confirm_Message {
            get {
                return ResourceManager.GetString("ConfirmationBox_Default_Confirm_Message", resourceCulture);
            }
        }
        
        public static string ConfirmationBox_Default_Confirm_Ok {
            get {
                return ResourceManager.GetString("ConfirmationBox_Default_Confirm_Ok", resourceCulture);
            }
        }
        
        public static string ConfirmationBox_Default_Confirm_Title {
            get {
                return ResourceManager.GetString("ConfirmationBox_Default_Confirm_Title", resourceCulture);
            }
        }

        public static string HelpView_Title {
            get {
                return ResourceManager.GetString("HelpView_Title", resourceCulture);
            }
        }

        public static string LicensetView_ActivateButton {
            get {
                return ResourceManager.GetString("LicensetView_ActivateButton", resourceCulture);
            }
        }
        
        public static string LicensetView_CloseButton {
            get {
                return ResourceManager.GetString("LicensetView_CloseButton", resourceCulture);
            }
        }

        public static string LicensetView_DaysToExpiration {
            get {
                return ResourceManager.GetString("LicensetView_DaysToExpiration", resourceCulture);
            }
        }

        public static string LicensetView_DeactivateLink {
            get {
                return ResourceManager.GetString("LicensetView_DeactivateLink", resourceCulture);
            }
        }

        public static string LicensetView_ExpiresOn {
            get {
                return ResourceManager.GetString("LicensetView_ExpiresOn", resourceCulture);
            }
        }
        
        public static string LicensetView_GetTrialButton {
            get {
                return ResourceManager.GetString("LicensetView_GetTrialButton", resourceCulture);
            }
        }
        
        public static string LicensetView_PurchaseHint {
            get {
                return ResourceManager.GetString("LicensetView_PurchaseHint", resourceCulture);
            }
        }
        
        public static string LicensetView_PurchaseLink {
            get {
                return ResourceManager.GetString("LicensetView_PurchaseLink", resourceCulture);
            }
        }
        
        public static string LicensetView_SerialNumberHint {
            get {
                return ResourceManager.GetString("LicensetView_SerialNumberHint", resourceCulture);
            }
        }
        
        public static string LicensetView_Volume {
            get {
                return ResourceManager.GetString("LicensetView_Volume", resourceCulture);
            }
        }

        public static string LicenseView_Group_Activation_Header {
            get {
                return ResourceManager.GetString("LicenseView_Group_Activation_Header", resourceCulture);
            }
        }
        
        public static string LicenseView_Group_Company_Label {
            get {
                return ResourceManager.GetString("LicenseView_Group_Company_Label", resourceCulture);
            }
        }
        
        public static string LicenseView_Group_LicenseInfo_Header {
            get {
                return ResourceManager.GetString("LicenseView_Group_LicenseInfo_Header", resourceCulture);
            }
        }
        
        public static string LicenseView_Group_LicenseType_Label {
            get {
                return ResourceManager.GetString("LicenseView_Group_LicenseType_Label", resourceCulture);
            }
        }
        
        public static string LicenseView_Header {
            get {
                return ResourceManager.GetString("LicenseView_Header", resourceCulture);
            }
        }

        public static string LicenseView_ProductKeyLabel {
            get {
                return ResourceManager.GetString("LicenseView_ProductKeyLabel", resourceCulture);
            }
        }
        
        public static string LicenseView_Title {
            get {
                return ResourceManager.GetString("LicenseView_Title", resourceCulture);
            }
        }
        
        public static string LicenseView_WaitIndicator {
            get {
                return ResourceManager.GetString("LicenseView_WaitIndicator", resourceCulture);
            }
        }

        public static string LoginView_CheckUrl {
            get {
                return ResourceManager.GetString("LoginView_CheckUrl", resourceCulture);
            }
        }

        public static string LoginView_Connected {
            get {
                return ResourceManager.GetString("LoginView_Connected", resourceCulture);
            }
        }
        
        public static string LoginView_EasyProjectRootHint {
            get {
                return ResourceManager.GetString("LoginView_EasyProjectRootHint", resourceCulture);
            }
        }

        public static string LoginView_EasyProjectRootLabel {
            get {
                return ResourceManager.GetString("LoginView_EasyProjectRootLabel", resourceCulture);
            }
        }
        
        public static string LoginView_PasswordHint {
            get {
                return ResourceManager.GetString("LoginView_PasswordHint", resourceCulture);
            }
        }
        
        public static string LoginView_PasswordLabel {
            get {
                return ResourceManager.GetString("LoginView_PasswordLabel", resourceCulture);
            }
        }
        
        public static string LoginView_SendReportLink {
            get {
                return ResourceManager.GetString("LoginView_SendReportLink", resourceCulture);
            }
        }

        public static string LoginView_UsernameHint {
            get {
                return ResourceManager.GetString("LoginView_UsernameHint", resourceCulture);
            }
        }
        
        public static string LoginView_UsernameLabel {
            get {
                return ResourceManager.GetString("LoginView_UsernameLabel", resourceCulture);
            }
        }
        
        public static string LoginView_UseWindowsCredentialsLabel {
            get {
                return ResourceManager.GetString("LoginView_UseWindowsCredentialsLabel", resourceCulture);
            }
        }

        public static string LoginView_ValidateButton {
            get {
                return ResourceManager.GetString("LoginView_ValidateButton", resourceCulture);
            }
        }
        
        public static string LoginView_ValidateButtonHint {
            get {
                return ResourceManager.GetString("LoginView_ValidateButtonHint", resourceCulture);
            }
        }
        
        public static string LoginView_WaitIndicator {
            get {
                return ResourceManager.GetString("LoginView_WaitIndicator", resourceCulture);
            }
        }
        
        public static string LogWindowView_CloseButton {
            get {
                return ResourceManager.GetString("LogWindowView_CloseButton", resourceCulture);
            }
        }
        
        public static string LogWindowView_Title {
            get {
                return ResourceManager.GetString("LogWindowView_Title", resourceCulture);
            }
        }

        public static string ReportABugView_EmailHint {
            get {
                return ResourceManager.GetString("ReportABugView_EmailHint", resourceCulture);
            }
        }

        public static string ReportABugView_Header {
            get {
                return ResourceManager.GetString("ReportABugView_Header", resourceCulture);
            }
        }
        
        public static string ReportABugView_MessageHint {
            get {
                return ResourceManager.GetString("ReportABugView_MessageHint", resourceCulture);
            }
        }

        public static string ReportABugView_ReportHint {
            get {
                return ResourceManager.GetString("ReportABugView_ReportHint", resourceCulture);
            }
        }
        
        public static string ReportABugView_SendButton {
            get {
                return ResourceManager.GetString("ReportABugView_SendButton", resourceCulture);
            }
        }

        public static string ReportABugView_Title {
            get {
                return ResourceManager.GetString("ReportABugView_Title", resourceCulture);
            }
        }

        public static string ReportABugView_WaitIndicator {
            get {
                return ResourceManager.GetString("ReportABugView_WaitIndicator", resourceCulture);
            }
        }
    }
}
