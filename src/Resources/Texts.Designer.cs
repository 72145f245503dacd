namespace DradeTia.Resources {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Texts {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Texts() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DradeTia.Resources.Texts", typeof(Texts).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string hDoubleClick {
            get {
                return ResourceManager.GetString("hDoubleClick", resourceCulture);
            }
        }
        
        public static string hDoubleClickEnabled {
            get {
                return ResourceManager.GetString("hDoubleClickEnabled", resourceCulture);
            }
        }
        
        public static string hEmulateJog {
            get {
                return ResourceManager.GetString("hEmulateJog", resourceCulture);
            }
        }
        
        public static string hExtensions {
            get {
                return ResourceManager.GetString("hExtensions", resourceCulture);
            }
        }
        
        public static string hFaderMaxPos {
            get {
                return ResourceManager.GetString("hFaderMaxPos", resourceCulture);
            }
        }
        
        public static string hNormallyOpenClosed {
            get {
                return ResourceManager.GetString("hNormallyOpenClosed", resourceCulture);
            }
        }
        
        public static string hStandardPreset {
            get {
                return ResourceManager.GetString("hStandardPreset", resourceCulture);
            }
        }
        
        public static string hSustainExp {
            get {
                return ResourceManager.GetString("hSustainExp", resourceCulture);
            }
        }
        
        public static string hTestMode {
            get {
                return ResourceManager.GetString("hTestMode", resourceCulture);
            }
        }
        
        public static string hVolAsFader {
            get {
                return ResourceManager.GetString("hVolAsFader", resourceCulture);
            }
        }
        
        public static string sAction {
            get {
                return ResourceManager.GetString("sAction", resourceCulture);
            }
        }
        
        public static string sActivePreset {
            get {
                return ResourceManager.GetString("sActivePreset", resourceCulture);
            }
        }
        
        public static string sConnected {
            get {
                return ResourceManager.GetString("sConnected", resourceCulture);
            }
        }
        
        public static string sConnecting {
            get {
                return ResourceManager.GetString("sConnecting", resourceCulture);
            }
        }
        
        public static string sConnectionHelp {
            get {
                return ResourceManager.GetString("sConnectionHelp", resourceCulture);
            }
        }
        
        public static string sConnectionHelpPressToSim {
            get {
                return ResourceManager.GetString("sConnectionHelpPressToSim", resourceCulture);
            }
        }
        
        public static string sCurrentVersion {
            get {
                return ResourceManager.GetString("sCurrentVersion", resourceCulture);
            }
        }
        
        public static string sDefault {
            get {
                return ResourceManager.GetString("sDefault", resourceCulture);
            }
        }
        
        public static string sDiscard {
            get {
                return ResourceManager.GetString("sDiscard", resourceCulture);
            }
        }
        
        public static string sDontShowAgain {
            get {
                return ResourceManager.GetString("sDontShowAgain", resourceCulture);
            }
        }
        
        public static string sDoubleClick {
            get {
                return ResourceManager.GetString("sDoubleClick", resourceCulture);
            }
        }
        
        public static string sDown {
            get {
                return ResourceManager.GetString("sDown", resourceCulture);
            }
        }
        
        public static string sDoYouWantToSave {
            get {
                return ResourceManager.GetString("sDoYouWantToSave", resourceCulture);
            }
        }
        
        public static string sEnabled {
            get {
                return ResourceManager.GetString("sEnabled", resourceCulture);
            }
        }
        
        public static string sFirmUpChechOk {
            get {
                return ResourceManager.GetString("sFirmUpChechOk", resourceCulture);
            }
        }
        
        public static string sFirmUpCheckFailedTryAgain {
            get {
                return ResourceManager.GetString("sFirmUpCheckFailedTryAgain", resourceCulture);
            }
        }
        
        public static string sFirmUpCheckingFirm {
            get {
                return ResourceManager.GetString("sFirmUpCheckingFirm", resourceCulture);
            }
        }
        
        public static string sFirmUpDeletingOld {
            get {
                return ResourceManager.GetString("sFirmUpDeletingOld", resourceCulture);
            }
        }
        
        public static string sFirmUpDevInUpdMode {
            get {
                return ResourceManager.GetString("sFirmUpDevInUpdMode", resourceCulture);
            }
        }
        
        public static string sFirmUpFileCorrupt {
            get {
                return ResourceManager.GetString("sFirmUpFileCorrupt", resourceCulture);
            }
        }
        
        public static string sFirmUpFileNotValid {
            get {
                return ResourceManager.GetString("sFirmUpFileNotValid", resourceCulture);
            }
        }
        
        public static string sFirmUpFirmDeleted {
            get {
                return ResourceManager.GetString("sFirmUpFirmDeleted", resourceCulture);
            }
        }
        
        public static string sFirmUpFirmFileLoaded {
            get {
                return ResourceManager.GetString("sFirmUpFirmFileLoaded", resourceCulture);
            }
        }
        
        public static string sFirmUpFirmOkSwitchToNormal {
            get {
                return ResourceManager.GetString("sFirmUpFirmOkSwitchToNormal", resourceCulture);
            }
        }
        
        public static string sFirmUpFirmUpFinished {
            get {
                return ResourceManager.GetString("sFirmUpFirmUpFinished", resourceCulture);
            }
        }
        
        public static string sFirmUpNoFirmFound {
            get {
                return ResourceManager.GetString("sFirmUpNoFirmFound", resourceCulture);
            }
        }
        
        public static string sFirmUpOpenFailed {
            get {
                return ResourceManager.GetString("sFirmUpOpenFailed", resourceCulture);
            }
        }
        
        public static string sFirmUpReconnecting {
            get {
                return ResourceManager.GetString("sFirmUpReconnecting", resourceCulture);
            }
        }
        
        public static string sFirmUpReconnectInUpdMode {
            get {
                return ResourceManager.GetString("sFirmUpReconnectInUpdMode", resourceCulture);
            }
        }
        
        public static string sFirmUpSelectFile {
            get {
                return ResourceManager.GetString("sFirmUpSelectFile", resourceCulture);
            }
        }
        
        public static string sFirmUpTryAgain {
            get {
                return ResourceManager.GetString("sFirmUpTryAgain", resourceCulture);
            }
        }
        
        public static string sFirmUpWarning {
            get {
                return ResourceManager.GetString("sFirmUpWarning", resourceCulture);
            }
        }
        
        public static string sFirmUpWritingFinished {
            get {
                return ResourceManager.GetString("sFirmUpWritingFinished", resourceCulture);
            }
        }
        
        public static string sFirmUpWritingNew {
            get {
                return ResourceManager.GetString("sFirmUpWritingNew", resourceCulture);
            }
        }
        
        public static string sFullStep {
            get {
                return ResourceManager.GetString("sFullStep", resourceCulture);
            }
        }
        
        public static string sHalfStep {
            get {
                return ResourceManager.GetString("sHalfStep", resourceCulture);
            }
        }
        
        public static string sHelp {
            get {
                return ResourceManager.GetString("sHelp", resourceCulture);
            }
        }
        
        public static string sHelpDlgContactUs {
            get {
                return ResourceManager.GetString("sHelpDlgContactUs", resourceCulture);
            }
        }
        
        public static string sHelpDlgContactUsText {
            get {
                return ResourceManager.GetString("sHelpDlgContactUsText", resourceCulture);
            }
        }
        
        public static string sHelpDlgFeedbackBugs {
            get {
                return ResourceManager.GetString("sHelpDlgFeedbackBugs", resourceCulture);
            }
        }
        
        public static string sHelpDlgFeedbackBugsText {
            get {
                return ResourceManager.GetString("sHelpDlgFeedbackBugsText", resourceCulture);
            }
        }
        
        public static string sHelpDlgHelpYourself {
            get {
                return ResourceManager.GetString("sHelpDlgHelpYourself", resourceCulture);
            }
        }
        
        public static string sHelpDlgHelpYourselfText {
            get {
                return ResourceManager.GetString("sHelpDlgHelpYourselfText", resourceCulture);
            }
        }
        
        public static string sHintEnableTestMode {
            get {
                return ResourceManager.GetString("sHintEnableTestMode", resourceCulture);
            }
        }
        
        public static string sKnob {
            get {
                return ResourceManager.GetString("sKnob", resourceCulture);
            }
        }
        
        public static string sKnobsMightNotAvail {
            get {
                return ResourceManager.GetString("sKnobsMightNotAvail", resourceCulture);
            }
        }
        
        public static string sLight {
            get {
                return ResourceManager.GetString("sLight", resourceCulture);
            }
        }
        
        public static string sLoading {
            get {
                return ResourceManager.GetString("sLoading", resourceCulture);
            }
        }
        
        public static string sManual {
            get {
                return ResourceManager.GetString("sManual", resourceCulture);
            }
        }
        
        public static string sManualsNotFound {
            get {
                return ResourceManager.GetString("sManualsNotFound", resourceCulture);
            }
        }
        
        public static string sMisc {
            get {
                return ResourceManager.GetString("sMisc", resourceCulture);
            }
        }
        
        public static string sMode {
            get {
                return ResourceManager.GetString("sMode", resourceCulture);
            }
        }
        
        public static string sMore {
            get {
                return ResourceManager.GetString("sMore", resourceCulture);
            }
        }
        
        public static string sOptions {
            get {
                return ResourceManager.GetString("sOptions", resourceCulture);
            }
        }
        
        public static string sPedals {
            get {
                return ResourceManager.GetString("sPedals", resourceCulture);
            }
        }
        
        public static string sRotate {
            get {
                return ResourceManager.GetString("sRotate", resourceCulture);
            }
        }
        
        public static string sSave {
            get {
                return ResourceManager.GetString("sSave", resourceCulture);
            }
        }
        
        public static string sSoftwareUpdate {
            get {
                return ResourceManager.GetString("sSoftwareUpdate", resourceCulture);
            }
        }
        
        public static string sSoftwareUpdateDlgAlreadyNewest {
            get {
                return ResourceManager.GetString("sSoftwareUpdateDlgAlreadyNewest", resourceCulture);
            }
        }
        
        public static string sSoftwareUpdateDlgCheckagain {
            get {
                return ResourceManager.GetString("sSoftwareUpdateDlgCheckagain", resourceCulture);
            }
        }
        
        public static string sSoftwareUpdateDlgChecking {
            get {
                return ResourceManager.GetString("sSoftwareUpdateDlgChecking", resourceCulture);
            }
        }
        
        public static string sSoftwareUpdateDlgErrorLater {
            get {
                return ResourceManager.GetString("sSoftwareUpdateDlgErrorLater", resourceCulture);
            }
        }
        
        public static string sSoftwareUpdateDlgNewVersionAvail {
            get {
                return ResourceManager.GetString("sSoftwareUpdateDlgNewVersionAvail", resourceCulture);
            }
        }
        
        public static string sSoftwareUpdateDlgNoInternet {
            get {
                return ResourceManager.GetString("sSoftwareUpdateDlgNoInternet", resourceCulture);
            }
        }
        
        public static string sTestMode {
            get {
                return ResourceManager.GetString("sTestMode", resourceCulture);
            }
        }
        
        public static string sUp {
            get {
                return ResourceManager.GetString("sUp", resourceCulture);
            }
        }
        
        public static string sUpdate {
            get {
                return ResourceManager.GetString("sUpdate", resourceCulture);
            }
        }
        
        public static string tCodesDlgEveryLEdUnique {
            get {
                return ResourceManager.GetString("tCodesDlgEveryLEdUnique", resourceCulture);
            }
        }
        
        public static string tEncoderDlgLedMode {
            get {
                return ResourceManager.GetString("tEncoderDlgLedMode", resourceCulture);
            }
        }
        
        public static string tEncoderDlgTestVal {
            get {
                return ResourceManager.GetString("tEncoderDlgTestVal", resourceCulture);
            }
        }
        
        public static string tEQDlgClickTo {
            get {
                return ResourceManager.GetString("tEQDlgClickTo", resourceCulture);
            }
        }
        
        public static string tEQDlgDblClickTo {
            get {
                return ResourceManager.GetString("tEQDlgDblClickTo", resourceCulture);
            }
        }
        
        public static string tEQDlgKnobFunc {
            get {
                return ResourceManager.GetString("tEQDlgKnobFunc", resourceCulture);
            }
        }
        
        public static string tEQDlgSettingsWill {
            get {
                return ResourceManager.GetString("tEQDlgSettingsWill", resourceCulture);
            }
        }
        
        public static string tEQDlgToggle22 {
            get {
                return ResourceManager.GetString("tEQDlgToggle22", resourceCulture);
            }
        }
        
        public static string tEQDlgToggle3 {
            get {
                return ResourceManager.GetString("tEQDlgToggle3", resourceCulture);
            }
        }
        
        public static string tJogShutDlgEmuJog {
            get {
                return ResourceManager.GetString("tJogShutDlgEmuJog", resourceCulture);
            }
        }
        
        public static string tJogShutDlgKnobFunc {
            get {
                return ResourceManager.GetString("tJogShutDlgKnobFunc", resourceCulture);
            }
        }
        
        public static string tMainPageMakeSureConnection {
            get {
                return ResourceManager.GetString("tMainPageMakeSureConnection", resourceCulture);
            }
        }
        
        public static string tMainPageNoDeviceFound {
            get {
                return ResourceManager.GetString("tMainPageNoDeviceFound", resourceCulture);
            }
        }
        
        public static string tMainPageSelectDevice {
            get {
                return ResourceManager.GetString("tMainPageSelectDevice", resourceCulture);
            }
        }
        
        public static string tOptionsDlgBright {
            get {
                return ResourceManager.GetString("tOptionsDlgBright", resourceCulture);
            }
        }
        
        public static string tOptionsDlgDark {
            get {
                return ResourceManager.GetString("tOptionsDlgDark", resourceCulture);
            }
        }
        
        public static string tOptionsDlgDefauPreset {
            get {
                return ResourceManager.GetString("tOptionsDlgDefauPreset", resourceCulture);
            }
        }
        
        public static string tOptionsDlgFactoryDefs {
            get {
                return ResourceManager.GetString("tOptionsDlgFactoryDefs", resourceCulture);
            }
        }
        
        public static string tOptionsDlgFast {
            get {
                return ResourceManager.GetString("tOptionsDlgFast", resourceCulture);
            }
        }
        
        public static string tOptionsDlgInSensitive {
            get {
                return ResourceManager.GetString("tOptionsDlgInSensitive", resourceCulture);
            }
        }
        
        public static string tOptionsDlgKnobBrightn {
            get {
                return ResourceManager.GetString("tOptionsDlgKnobBrightn", resourceCulture);
            }
        }
        
        public static string tOptionsDlgLedRingBrightn {
            get {
                return ResourceManager.GetString("tOptionsDlgLedRingBrightn", resourceCulture);
            }
        }
        
        public static string tOptionsDlgSensitive {
            get {
                return ResourceManager.GetString("tOptionsDlgSensitive", resourceCulture);
            }
        }
        
        public static string tOptionsDlgSlow {
            get {
                return ResourceManager.GetString("tOptionsDlgSlow", resourceCulture);
            }
        }
        
        public static string tOptionsDlgSpeed {
            get {
                return ResourceManager.GetString("tOptionsDlgSpeed", resourceCulture);
            }
        }
        
        public static string tOptionsDlgTheSameForEvry {
            get {
                return ResourceManager.GetString("tOptionsDlgTheSameForEvry", resourceCulture);
            }
        }
        
        public static string tOptionsDlgTouchSens {
            get {
                return ResourceManager.GetString("tOptionsDlgTouchSens", resourceCulture);
            }
        }
        
        public static string tOptionsDlgWarningReset {
            get {
                return ResourceManager.GetString("tOptionsDlgWarningReset", resourceCulture);
            }
        }
        
        public static string tOptionsPdDlgAccelMode {
            get {
                return ResourceManager.GetString("tOptionsPdDlgAccelMode", resourceCulture);
            }
        }
        
        public static string tOptionsPdDlgAssign1to8 {
            get {
                return ResourceManager.GetString("tOptionsPdDlgAssign1to8", resourceCulture);
            }
        }
        
        public static string tOptionsPdDlgDifferentForEvry {
            get {
                return ResourceManager.GetString("tOptionsPdDlgDifferentForEvry", resourceCulture);
            }
        }
        
        public static string tOptionsPdDlgDisabledButtons {
            get {
                return ResourceManager.GetString("tOptionsPdDlgDisabledButtons", resourceCulture);
            }
        }
        
        public static string tOptionsPdDlgEnableChanSw {
            get {
                return ResourceManager.GetString("tOptionsPdDlgEnableChanSw", resourceCulture);
            }
        }
        
        public static string tOptionsPdDlgExport {
            get {
                return ResourceManager.GetString("tOptionsPdDlgExport", resourceCulture);
            }
        }
        
        public static string tOptionsPdDlgFaderMaxPos {
            get {
                return ResourceManager.GetString("tOptionsPdDlgFaderMaxPos", resourceCulture);
            }
        }
        
        public static string tOptionsPdDlgFastMode {
            get {
                return ResourceManager.GetString("tOptionsPdDlgFastMode", resourceCulture);
            }
        }
        
        public static string tOptionsPdDlgIgnoreFaderUpdates {
            get {
                return ResourceManager.GetString("tOptionsPdDlgIgnoreFaderUpdates", resourceCulture);
            }
        }
        
        public static string tOptionsPdDlgImExport {
            get {
                return ResourceManager.GetString("tOptionsPdDlgImExport", resourceCulture);
            }
        }
        
        public static string tOptionsPdDlgImport {
            get {
                return ResourceManager.GetString("tOptionsPdDlgImport", resourceCulture);
            }
        }
        
        public static string tOptionsPdDlgKnobAssignFunc {
            get {
                return ResourceManager.GetString("tOptionsPdDlgKnobAssignFunc", resourceCulture);
            }
        }
        
        public static string tOptionsPdDlgNormalMode {
            get {
                return ResourceManager.GetString("tOptionsPdDlgNormalMode", resourceCulture);
            }
        }
        
        public static string tOptionsPdDlgOnlyUseThese {
            get {
                return ResourceManager.GetString("tOptionsPdDlgOnlyUseThese", resourceCulture);
            }
        }
        
        public static string tOptionsPdDlgVolAsFader {
            get {
                return ResourceManager.GetString("tOptionsPdDlgVolAsFader", resourceCulture);
            }
        }
        
        public static string tPedalsDlgConnected {
            get {
                return ResourceManager.GetString("tPedalsDlgConnected", resourceCulture);
            }
        }
        
        public static string tPedalsDlgInvert {
            get {
                return ResourceManager.GetString("tPedalsDlgInvert", resourceCulture);
            }
        }
        
        public static string tPedalsDlgPlugn {
            get {
                return ResourceManager.GetString("tPedalsDlgPlugn", resourceCulture);
            }
        }
        
        public static string tPedalsDlgPressed {
            get {
                return ResourceManager.GetString("tPedalsDlgPressed", resourceCulture);
            }
        }
        
        public static string tPedalsDlgType {
            get {
                return ResourceManager.GetString("tPedalsDlgType", resourceCulture);
            }
        }
        
        public static string tPedalsDlgWaitingFor {
            get {
                return ResourceManager.GetString("tPedalsDlgWaitingFor", resourceCulture);
            }
        }
    }
}
