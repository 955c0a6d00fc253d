namespace Secure.Auth.Suite.Mobile.Resx {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AppResources_ja_JP {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources_ja_JP() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.Equals(null, resourceMan)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Secure.Auth.Suite.Mobile.Resx.AppResources.ja-JP", typeof(AppResources_ja_JP).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string HomeTitle {
            get {
                return ResourceManager.GetString("HomeTitle", resourceCulture);
            }
        }
        
        internal static string HomeDescription {
            get {
                return ResourceManager.GetString("HomeDescription", resourceCulture);
            }
        }
        
        internal static string HomeSwitchAccount {
            get {
                return ResourceManager.GetString("HomeSwitchAccount", resourceCulture);
            }
        }
        
        internal static string HomeAddAccount {
            get {
                return ResourceManager.GetString("HomeAddAccount", resourceCulture);
            }
        }
        
        internal static string AccountSettingTitle {
            get {
                return ResourceManager.GetString("AccountSettingTitle", resourceCulture);
            }
        }
        
        internal static string ActionSync {
            get {
                return ResourceManager.GetString("ActionSync", resourceCulture);
            }
        }
        
        internal static string ContactSupportTitle {
            get {
                return ResourceManager.GetString("ContactSupportTitle", resourceCulture);
            }
        }
        
        internal static string ContactSupportDescription {
            get {
                return ResourceManager.GetString("ContactSupportDescription", resourceCulture);
            }
        }
        
        internal static string DiagnosticLogsTitle {
            get {
                return ResourceManager.GetString("DiagnosticLogsTitle", resourceCulture);
            }
        }
        
        internal static string DiagnosticLogsDescription {
            get {
                return ResourceManager.GetString("DiagnosticLogsDescription", resourceCulture);
            }
        }
        
        internal static string ActionSendlog {
            get {
                return ResourceManager.GetString("ActionSendlog", resourceCulture);
            }
        }
        
        internal static string AboutTitle {
            get {
                return ResourceManager.GetString("AboutTitle", resourceCulture);
            }
        }
        
        internal static string AboutDescription {
            get {
                return ResourceManager.GetString("AboutDescription", resourceCulture);
            }
        }
        
        internal static string ActionLearnmore {
            get {
                return ResourceManager.GetString("ActionLearnmore", resourceCulture);
            }
        }
        
        internal static string Tap {
            get {
                return ResourceManager.GetString("Tap", resourceCulture);
            }
        }
        
        internal static string Here {
            get {
                return ResourceManager.GetString("Here", resourceCulture);
            }
        }
        
        internal static string LearnMoreTerms {
            get {
                return ResourceManager.GetString("LearnMoreTerms", resourceCulture);
            }
        }
        
        internal static string AccountSDADescription {
            get {
                return ResourceManager.GetString("AccountSDADescription", resourceCulture);
            }
        }
        
        internal static string AccountPWLDescription {
            get {
                return ResourceManager.GetString("AccountPWLDescription", resourceCulture);
            }
        }
        
        internal static string RegisterTitle {
            get {
                return ResourceManager.GetString("RegisterTitle", resourceCulture);
            }
        }
        
        internal static string RegisterDescription {
            get {
                return ResourceManager.GetString("RegisterDescription", resourceCulture);
            }
        }
        
        internal static string ActionBegin {
            get {
                return ResourceManager.GetString("ActionBegin", resourceCulture);
            }
        }
        
        internal static string ActionLater {
            get {
                return ResourceManager.GetString("ActionLater", resourceCulture);
            }
        }
        
        internal static string RegisterTooltip {
            get {
                return ResourceManager.GetString("RegisterTooltip", resourceCulture);
            }
        }
        
        internal static string RegisterProgressTitle {
            get {
                return ResourceManager.GetString("RegisterProgressTitle", resourceCulture);
            }
        }
        
        internal static string RegisterProgressDescription {
            get {
                return ResourceManager.GetString("RegisterProgressDescription", resourceCulture);
            }
        }
        
        internal static string ActivateProgressTitle {
            get {
                return ResourceManager.GetString("ActivateProgressTitle", resourceCulture);
            }
        }
        
        internal static string ActivateProgressDescription {
            get {
                return ResourceManager.GetString("ActivateProgressDescription", resourceCulture);
            }
        }
        
        internal static string RegisterAwaitTitle {
            get {
                return ResourceManager.GetString("RegisterAwaitTitle", resourceCulture);
            }
        }
        
        internal static string RegisterAwaitDescription {
            get {
                return ResourceManager.GetString("RegisterAwaitDescription", resourceCulture);
            }
        }
        
        internal static string RegisterActionVerify {
            get {
                return ResourceManager.GetString("RegisterActionVerify", resourceCulture);
            }
        }
        
        internal static string ActionBack {
            get {
                return ResourceManager.GetString("ActionBack", resourceCulture);
            }
        }
        
        internal static string ActivateSuccessTitle {
            get {
                return ResourceManager.GetString("ActivateSuccessTitle", resourceCulture);
            }
        }
        
        internal static string ActivateSuccessDescriptionSDA {
            get {
                return ResourceManager.GetString("ActivateSuccessDescriptionSDA", resourceCulture);
            }
        }
        
        internal static string ActivateSuccessDescriptionPWL {
            get {
                return ResourceManager.GetString("ActivateSuccessDescriptionPWL", resourceCulture);
            }
        }
        
        internal static string ActionDone {
            get {
                return ResourceManager.GetString("ActionDone", resourceCulture);
            }
        }
        
        internal static string RegisterErrorTitle {
            get {
                return ResourceManager.GetString("RegisterErrorTitle", resourceCulture);
            }
        }
        
        internal static string ActivateErrorTitle {
            get {
                return ResourceManager.GetString("ActivateErrorTitle", resourceCulture);
            }
        }
        
        internal static string ProcessErrorDescription {
            get {
                return ResourceManager.GetString("ProcessErrorDescription", resourceCulture);
            }
        }
        
        internal static string AuthTitle {
            get {
                return ResourceManager.GetString("AuthTitle", resourceCulture);
            }
        }
        
        internal static string AuthDescription {
            get {
                return ResourceManager.GetString("AuthDescription", resourceCulture);
            }
        }
        
        internal static string ActionConnect {
            get {
                return ResourceManager.GetString("ActionConnect", resourceCulture);
            }
        }
        
        internal static string ActionReset {
            get {
                return ResourceManager.GetString("ActionReset", resourceCulture);
            }
        }
        
        internal static string ActionCancel {
            get {
                return ResourceManager.GetString("ActionCancel", resourceCulture);
            }
        }
        
        internal static string AuthProgressTitle {
            get {
                return ResourceManager.GetString("AuthProgressTitle", resourceCulture);
            }
        }
        
        internal static string AuthProgressDescription {
            get {
                return ResourceManager.GetString("AuthProgressDescription", resourceCulture);
            }
        }
        
        internal static string ActionActive {
            get {
                return ResourceManager.GetString("ActionActive", resourceCulture);
            }
        }
        
        internal static string ActionReInitiate {
            get {
                return ResourceManager.GetString("ActionReInitiate", resourceCulture);
            }
        }
        
        internal static string ActionRenew {
            get {
                return ResourceManager.GetString("ActionRenew", resourceCulture);
            }
        }
        
        internal static string ActionVerify {
            get {
                return ResourceManager.GetString("ActionVerify", resourceCulture);
            }
        }
        
        internal static string CertStatus {
            get {
                return ResourceManager.GetString("CertStatus", resourceCulture);
            }
        }
        
        internal static string SerialNumber {
            get {
                return ResourceManager.GetString("SerialNumber", resourceCulture);
            }
        }
        
        internal static string SubTitle {
            get {
                return ResourceManager.GetString("SubTitle", resourceCulture);
            }
        }
        
        internal static string CommonName {
            get {
                return ResourceManager.GetString("CommonName", resourceCulture);
            }
        }
        
        internal static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }
        
        internal static string Organization {
            get {
                return ResourceManager.GetString("Organization", resourceCulture);
            }
        }
        
        internal static string OrganizationUnit {
            get {
                return ResourceManager.GetString("OrganizationUnit", resourceCulture);
            }
        }
        
        internal static string Country {
            get {
                return ResourceManager.GetString("Country", resourceCulture);
            }
        }
        
        internal static string Locality {
            get {
                return ResourceManager.GetString("Locality", resourceCulture);
            }
        }
        
        internal static string IssuerSubTitle {
            get {
                return ResourceManager.GetString("IssuerSubTitle", resourceCulture);
            }
        }
        
        internal static string ValidityTitle {
            get {
                return ResourceManager.GetString("ValidityTitle", resourceCulture);
            }
        }
        
        internal static string ValidFrom {
            get {
                return ResourceManager.GetString("ValidFrom", resourceCulture);
            }
        }
        
        internal static string ValidTo {
            get {
                return ResourceManager.GetString("ValidTo", resourceCulture);
            }
        }
        
        internal static string SANTitle {
            get {
                return ResourceManager.GetString("SANTitle", resourceCulture);
            }
        }
        
        internal static string DNSName {
            get {
                return ResourceManager.GetString("DNSName", resourceCulture);
            }
        }
        
        internal static string RFC822Name {
            get {
                return ResourceManager.GetString("RFC822Name", resourceCulture);
            }
        }
        
        internal static string UPN {
            get {
                return ResourceManager.GetString("UPN", resourceCulture);
            }
        }
        
        internal static string NoIRPFound {
            get {
                return ResourceManager.GetString("NoIRPFound", resourceCulture);
            }
        }
        
        internal static string NoCapFound {
            get {
                return ResourceManager.GetString("NoCapFound", resourceCulture);
            }
        }
        
        internal static string ConnectionFailed {
            get {
                return ResourceManager.GetString("ConnectionFailed", resourceCulture);
            }
        }
        
        internal static string AuthFailed {
            get {
                return ResourceManager.GetString("AuthFailed", resourceCulture);
            }
        }
        
        internal static string FeatureNotSupported {
            get {
                return ResourceManager.GetString("FeatureNotSupported", resourceCulture);
            }
        }
        
        internal static string UnableToFindDeive {
            get {
                return ResourceManager.GetString("UnableToFindDeive", resourceCulture);
            }
        }
        
        internal static string ExpCertError {
            get {
                return ResourceManager.GetString("ExpCertError", resourceCulture);
            }
        }
        
        internal static string ImportDuplicateCert {
            get {
                return ResourceManager.GetString("ImportDuplicateCert", resourceCulture);
            }
        }
        
        internal static string NoValidPK {
            get {
                return ResourceManager.GetString("NoValidPK", resourceCulture);
            }
        }
        
        internal static string GenerateCertError {
            get {
                return ResourceManager.GetString("GenerateCertError", resourceCulture);
            }
        }
        
        internal static string InvalidCertNoPK {
            get {
                return ResourceManager.GetString("InvalidCertNoPK", resourceCulture);
            }
        }
        
        internal static string InvalidCSR {
            get {
                return ResourceManager.GetString("InvalidCSR", resourceCulture);
            }
        }
        
        internal static string InvalidCert {
            get {
                return ResourceManager.GetString("InvalidCert", resourceCulture);
            }
        }
        
        internal static string InstallCertFailure {
            get {
                return ResourceManager.GetString("InstallCertFailure", resourceCulture);
            }
        }
        
        internal static string SaveCertToDBFailure {
            get {
                return ResourceManager.GetString("SaveCertToDBFailure", resourceCulture);
            }
        }
        
        internal static string UnableToFindProfile {
            get {
                return ResourceManager.GetString("UnableToFindProfile", resourceCulture);
            }
        }
        
        internal static string UnableToInitLog {
            get {
                return ResourceManager.GetString("UnableToInitLog", resourceCulture);
            }
        }
        
        internal static string UnableToFindLogResource {
            get {
                return ResourceManager.GetString("UnableToFindLogResource", resourceCulture);
            }
        }
        
        internal static string UnsupportedFeatureTitle {
            get {
                return ResourceManager.GetString("UnsupportedFeatureTitle", resourceCulture);
            }
        }
        
        internal static string EmailNotSupported {
            get {
                return ResourceManager.GetString("EmailNotSupported", resourceCulture);
            }
        }
        
        internal static string Model {
            get {
                return ResourceManager.GetString("Model", resourceCulture);
            }
        }
        
        internal static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        internal static string SCASuccessDescription {
            get {
                return ResourceManager.GetString("SCASuccessDescription", resourceCulture);
            }
        }
        
        internal static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        
        internal static string PWLAuthTitle {
            get {
                return ResourceManager.GetString("PWLAuthTitle", resourceCulture);
            }
        }
        
        internal static string PWLSuccessDescription {
            get {
                return ResourceManager.GetString("PWLSuccessDescription", resourceCulture);
            }
        }
        
        internal static string LogEmailTitle {
            get {
                return ResourceManager.GetString("LogEmailTitle", resourceCulture);
            }
        }
        
        internal static string NotificationMsg {
            get {
                return ResourceManager.GetString("NotificationMsg", resourceCulture);
            }
        }
        
        internal static string RequestWifiControl {
            get {
                return ResourceManager.GetString("RequestWifiControl", resourceCulture);
            }
        }
        
        internal static string GrantWifiInstructionTitle {
            get {
                return ResourceManager.GetString("GrantWifiInstructionTitle", resourceCulture);
            }
        }
        
        internal static string GrantWifiInstructionSettingStep {
            get {
                return ResourceManager.GetString("GrantWifiInstructionSettingStep", resourceCulture);
            }
        }
        
        internal static string GrantWifiInstructionPostSetting {
            get {
                return ResourceManager.GetString("GrantWifiInstructionPostSetting", resourceCulture);
            }
        }
        
        internal static string GotoSettings {
            get {
                return ResourceManager.GetString("GotoSettings", resourceCulture);
            }
        }
    }
}
