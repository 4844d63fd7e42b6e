namespace TelneVia.Ens21xDashboard.Localization {
    using System;


    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der Option /str erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TelneVia.Ens21xDashboard.Localization.Strings", typeof(Strings).Assembly);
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
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge für den Link zur Website.
        /// </summary>
        public static string AboutWindowAt2Link {
            get {
                return ResourceManager.GetString("AboutWindowAt2Link", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge für den Firmennamen.
        /// </summary>
        public static string AboutWindowAt2Text {
            get {
                return ResourceManager.GetString("AboutWindowAt2Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Visit us at ähnelt.
        /// </summary>
        public static string AboutWindowAt2VisitUsText {
            get {
                return ResourceManager.GetString("AboutWindowAt2VisitUsText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge für den Link zur neuesten Version.
        /// </summary>
        public static string AboutWindowLatestVersionLink {
            get {
                return ResourceManager.GetString("AboutWindowLatestVersionLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Latest Version ähnelt.
        /// </summary>
        public static string AboutWindowLatestVersionText {
            get {
                return ResourceManager.GetString("AboutWindowLatestVersionText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die License ähnelt.
        /// </summary>
        public static string AboutWindowLicenseLinkText {
            get {
                return ResourceManager.GetString("AboutWindowLicenseLinkText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge für den Link zur Produktseite.
        /// </summary>
        public static string AboutWindowProductsLink {
            get {
                return ResourceManager.GetString("AboutWindowProductsLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Supported devices ähnelt.
        /// </summary>
        public static string AboutWindowProductsText {
            get {
                return ResourceManager.GetString("AboutWindowProductsText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Release Notes ähnelt.
        /// </summary>
        public static string AboutWindowReleaseNotesLinkText {
            get {
                return ResourceManager.GetString("AboutWindowReleaseNotesLinkText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die App description ähnelt.
        /// </summary>
        public static string AboutWindowSubheadline {
            get {
                return ResourceManager.GetString("AboutWindowSubheadline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A PC dashboard application that lets you quickly
        ///evaluate the ENS21x... ähnelt.
        /// </summary>
        public static string AboutWindowText {
            get {
                return ResourceManager.GetString("AboutWindowText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die About ENS21x Dashboard ähnelt.
        /// </summary>
        public static string AboutWindowTitle {
            get {
                return ResourceManager.GetString("AboutWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dashboard ähnelt.
        /// </summary>
        public static string DashboardHeadline {
            get {
                return ResourceManager.GetString("DashboardHeadline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No device found. Please plug in your device. ähnelt.
        /// </summary>
        public static string DashboardNoDevicesWarning {
            get {
                return ResourceManager.GetString("DashboardNoDevicesWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sensor UID ähnelt.
        /// </summary>
        public static string DashboardParamSensorUid {
            get {
                return ResourceManager.GetString("DashboardParamSensorUid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bridge UID ähnelt.
        /// </summary>
        public static string DashboardParamUid {
            get {
                return ResourceManager.GetString("DashboardParamUid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ENS21x humidity sensor ähnelt.
        /// </summary>
        public static string DashboardSubheadline {
            get {
                return ResourceManager.GetString("DashboardSubheadline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Are you sure you want to close the application? ähnelt.
        /// </summary>
        public static string DialogCloseAppPromptText {
            get {
                return ResourceManager.GetString("DialogCloseAppPromptText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Close application ähnelt.
        /// </summary>
        public static string DialogCloseAppPromptTitle {
            get {
                return ResourceManager.GetString("DialogCloseAppPromptTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No ähnelt.
        /// </summary>
        public static string DialogConfirmNoButton {
            get {
                return ResourceManager.GetString("DialogConfirmNoButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Do not show me this message again ähnelt.
        /// </summary>
        public static string DialogConfirmSuppressOption {
            get {
                return ResourceManager.GetString("DialogConfirmSuppressOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Yes ähnelt.
        /// </summary>
        public static string DialogConfirmYesButton {
            get {
                return ResourceManager.GetString("DialogConfirmYesButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cancel ähnelt.
        /// </summary>
        public static string DialogPromptCancelButton {
            get {
                return ResourceManager.GetString("DialogPromptCancelButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ok ähnelt.
        /// </summary>
        public static string DialogPromptOkButton {
            get {
                return ResourceManager.GetString("DialogPromptOkButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Change folder ähnelt.
        /// </summary>
        public static string DialogStoreDataChangeFolderTitle {
            get {
                return ResourceManager.GetString("DialogStoreDataChangeFolderTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ACTIVE ähnelt.
        /// </summary>
        public static string Ens21x_OperatingMode_ACTIVE {
            get {
                return ResourceManager.GetString("Ens21x.OperatingMode.ACTIVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die IDLE ähnelt.
        /// </summary>
        public static string Ens21x_OperatingMode_IDLE {
            get {
                return ResourceManager.GetString("Ens21x.OperatingMode.IDLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Accept ähnelt.
        /// </summary>
        public static string EulaWindowAcceptButton {
            get {
                return ResourceManager.GetString("EulaWindowAcceptButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Exit ähnelt.
        /// </summary>
        public static string EulaWindowExitButton {
            get {
                return ResourceManager.GetString("EulaWindowExitButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die In order to use this application, you need to
        ///read and accept the following c... ähnelt.
        /// </summary>
        public static string EulaWindowSubheadline {
            get {
                return ResourceManager.GetString("EulaWindowSubheadline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die X Axis Type ähnelt.
        /// </summary>
        public static string GraphsAbscissaTypeOption {
            get {
                return ResourceManager.GetString("GraphsAbscissaTypeOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fit graph ähnelt.
        /// </summary>
        public static string GraphsAutoFitOption {
            get {
                return ResourceManager.GetString("GraphsAutoFitOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Graphs ähnelt.
        /// </summary>
        public static string GraphsHeadline {
            get {
                return ResourceManager.GetString("GraphsHeadline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sampled count ähnelt.
        /// </summary>
        public static string GraphsLegendSamples {
            get {
                return ResourceManager.GetString("GraphsLegendSamples", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fit to graph ähnelt.
        /// </summary>
        public static string GraphsNaviFitGraphButton {
            get {
                return ResourceManager.GetString("GraphsNaviFitGraphButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Use the right mouse button to draw a rectangular region and zoom into... ähnelt.
        /// </summary>
        public static string GraphsNaviRegionZoomHint {
            get {
                return ResourceManager.GetString("GraphsNaviRegionZoomHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zoom in ähnelt.
        /// </summary>
        public static string GraphsNaviZoomInToolTip {
            get {
                return ResourceManager.GetString("GraphsNaviZoomInToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zoom out ähnelt.
        /// </summary>
        public static string GraphsNaviZoomOutToolTip {
            get {
                return ResourceManager.GetString("GraphsNaviZoomOutToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Selection ähnelt.
        /// </summary>
        public static string GraphsSelectionSubheadline {
            get {
                return ResourceManager.GetString("GraphsSelectionSubheadline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Settings ähnelt.
        /// </summary>
        public static string GraphsSettingsSubheadline {
            get {
                return ResourceManager.GetString("GraphsSettingsSubheadline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Track mouse position ähnelt.
        /// </summary>
        public static string GraphsTrackMouseLabel {
            get {
                return ResourceManager.GetString("GraphsTrackMouseLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Track mouse position ähnelt.
        /// </summary>
        public static string GraphsTrackMouseOption {
            get {
                return ResourceManager.GetString("GraphsTrackMouseOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Absolute humidity ähnelt.
        /// </summary>
        public static string GraphsTypeAbsoluteHumidity {
            get {
                return ResourceManager.GetString("GraphsTypeAbsoluteHumidity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dew point ähnelt.
        /// </summary>
        public static string GraphsTypeDewPoint {
            get {
                return ResourceManager.GetString("GraphsTypeDewPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Relative humidity ähnelt.
        /// </summary>
        public static string GraphsTypeRelativeHumidity {
            get {
                return ResourceManager.GetString("GraphsTypeRelativeHumidity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Temperature (°C) ähnelt.
        /// </summary>
        public static string GraphsTypeTemperatureCelsius {
            get {
                return ResourceManager.GetString("GraphsTypeTemperatureCelsius", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Temperature (°F) ähnelt.
        /// </summary>
        public static string GraphsTypeTemperatureFahrenheit {
            get {
                return ResourceManager.GetString("GraphsTypeTemperatureFahrenheit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Temperature (K) ähnelt.
        /// </summary>
        public static string GraphsTypeTemperatureKelvin {
            get {
                return ResourceManager.GetString("GraphsTypeTemperatureKelvin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dashboard readings ähnelt.
        /// </summary>
        public static string HelpPanelDashboard {
            get {
                return ResourceManager.GetString("HelpPanelDashboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Graphs ähnelt.
        /// </summary>
        public static string HelpPanelGraphs {
            get {
                return ResourceManager.GetString("HelpPanelGraphs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Help tips ähnelt.
        /// </summary>
        public static string HelpPanelHeadline {
            get {
                return ResourceManager.GetString("HelpPanelHeadline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Logging outputs ähnelt.
        /// </summary>
        public static string HelpPanelLogging {
            get {
                return ResourceManager.GetString("HelpPanelLogging", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Measurement modes ähnelt.
        /// </summary>
        public static string HelpPanelOperatingModes {
            get {
                return ResourceManager.GetString("HelpPanelOperatingModes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Managing your system ähnelt.
        /// </summary>
        public static string HelpPanelSystem {
            get {
                return ResourceManager.GetString("HelpPanelSystem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Click top open storage location chooser dialog. ähnelt.
        /// </summary>
        public static string LoggingChangeLocationButton {
            get {
                return ResourceManager.GetString("LoggingChangeLocationButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Current file: ähnelt.
        /// </summary>
        public static string LoggingCurrentFileSubheadline {
            get {
                return ResourceManager.GetString("LoggingCurrentFileSubheadline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Comma (,) ähnelt.
        /// </summary>
        public static string LoggingDecimalComma {
            get {
                return ResourceManager.GetString("LoggingDecimalComma", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Decimal point (.) ähnelt.
        /// </summary>
        public static string LoggingDecimalPoint {
            get {
                return ResourceManager.GetString("LoggingDecimalPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Reset folder ähnelt.
        /// </summary>
        public static string LoggingDefaultLocationButton {
            get {
                return ResourceManager.GetString("LoggingDefaultLocationButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Enable logging ähnelt.
        /// </summary>
        public static string LoggingEnable {
            get {
                return ResourceManager.GetString("LoggingEnable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Output format ähnelt.
        /// </summary>
        public static string LoggingFormat {
            get {
                return ResourceManager.GetString("LoggingFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die CSV ähnelt.
        /// </summary>
        public static string LoggingFormatCsv {
            get {
                return ResourceManager.GetString("LoggingFormatCsv", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Logging ähnelt.
        /// </summary>
        public static string LoggingHeadline {
            get {
                return ResourceManager.GetString("LoggingHeadline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Interval ähnelt.
        /// </summary>
        public static string LoggingInterval {
            get {
                return ResourceManager.GetString("LoggingInterval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Open logging folder ähnelt.
        /// </summary>
        public static string LoggingOpenLogFolderButton {
            get {
                return ResourceManager.GetString("LoggingOpenLogFolderButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Settings ähnelt.
        /// </summary>
        public static string LoggingSubheadline {
            get {
                return ResourceManager.GetString("LoggingSubheadline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Date / Time ähnelt.
        /// </summary>
        public static string Models_AbscissaType_DateTime {
            get {
                return ResourceManager.GetString("Models.AbscissaType.DateTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sample count ähnelt.
        /// </summary>
        public static string Models_AbscissaType_SampleCount {
            get {
                return ResourceManager.GetString("Models.AbscissaType.SampleCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die About ähnelt.
        /// </summary>
        public static string NavigationAbout {
            get {
                return ResourceManager.GetString("NavigationAbout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Copyright © ähnelt.
        /// </summary>
        public static string NavigationCopyright {
            get {
                return ResourceManager.GetString("NavigationCopyright", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dashboard ähnelt.
        /// </summary>
        public static string NavigationDashboard {
            get {
                return ResourceManager.GetString("NavigationDashboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Export ähnelt.
        /// </summary>
        public static string NavigationExport {
            get {
                return ResourceManager.GetString("NavigationExport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Graphs ähnelt.
        /// </summary>
        public static string NavigationGraphs {
            get {
                return ResourceManager.GetString("NavigationGraphs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Logging ähnelt.
        /// </summary>
        public static string NavigationLoggingSettings {
            get {
                return ResourceManager.GetString("NavigationLoggingSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Open ähnelt.
        /// </summary>
        public static string NavigationOpenConfig {
            get {
                return ResourceManager.GetString("NavigationOpenConfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Measurement mode ähnelt.
        /// </summary>
        public static string NavigationOperatingMode {
            get {
                return ResourceManager.GetString("NavigationOperatingMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Absolute humidity: ähnelt.
        /// </summary>
        public static string NavigationQuickInfoAbsoluteHumidity {
            get {
                return ResourceManager.GetString("NavigationQuickInfoAbsoluteHumidity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dew point temperature: ähnelt.
        /// </summary>
        public static string NavigationQuickInfoDewPoint {
            get {
                return ResourceManager.GetString("NavigationQuickInfoDewPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No device ähnelt.
        /// </summary>
        public static string NavigationQuickInfoNoDevice {
            get {
                return ResourceManager.GetString("NavigationQuickInfoNoDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OFF ähnelt.
        /// </summary>
        public static string NavigationQuickInfoOff {
            get {
                return ResourceManager.GetString("NavigationQuickInfoOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ON ähnelt.
        /// </summary>
        public static string NavigationQuickInfoOn {
            get {
                return ResourceManager.GetString("NavigationQuickInfoOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Measurement: ähnelt.
        /// </summary>
        public static string NavigationQuickInfoOpMode {
            get {
                return ResourceManager.GetString("NavigationQuickInfoOpMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Measurement: No device ähnelt.
        /// </summary>
        public static string NavigationQuickInfoOpModeNoDevice {
            get {
                return ResourceManager.GetString("NavigationQuickInfoOpModeNoDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Relative humidity: ähnelt.
        /// </summary>
        public static string NavigationQuickInfoRelativeHumidity {
            get {
                return ResourceManager.GetString("NavigationQuickInfoRelativeHumidity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Temperature: ähnelt.
        /// </summary>
        public static string NavigationQuickInfoTemperature {
            get {
                return ResourceManager.GetString("NavigationQuickInfoTemperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die START MEASUREMENT ähnelt.
        /// </summary>
        public static string NavigationStartMeasurement {
            get {
                return ResourceManager.GetString("NavigationStartMeasurement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die STOP MEASUREMENT ähnelt.
        /// </summary>
        public static string NavigationStopMeasurement {
            get {
                return ResourceManager.GetString("NavigationStopMeasurement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die System ähnelt.
        /// </summary>
        public static string NavigationSystem {
            get {
                return ResourceManager.GetString("NavigationSystem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Measurement mode ähnelt.
        /// </summary>
        public static string OperatingModeHeadline {
            get {
                return ResourceManager.GetString("OperatingModeHeadline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ADC is put into sleep mode, driving sensor current is disabled, and heating current sources are disconnected (default).
        ///Only use 16 Bytes protocol loop if sensor communication is required..
        /// </summary>
        public static string OperatingModeIdleDesc {
            get {
                return ResourceManager.GetString("OperatingModeIdleDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ADC runs in continuos mode. Sensor current is enabled and processed according to the data processing configuration. The ENS210 internal RC oscillator and its PLL are enabled to lock to external clock for best timing accuracy..
        /// </summary>
        public static string OperatingModeStandardDesc {
            get {
                return ResourceManager.GetString("OperatingModeStandardDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please select a measurement mode. Prefer standard mode if you want to use the full bandwith and accuracy of recorded samples. ähnelt.
        /// </summary>
        public static string OperatingModeSubheadline {
            get {
                return ResourceManager.GetString("OperatingModeSubheadline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Description ähnelt.
        /// </summary>
        public static string OperatingModeTableDescHeader {
            get {
                return ResourceManager.GetString("OperatingModeTableDescHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mode ähnelt.
        /// </summary>
        public static string OperatingModeTableModeHeader {
            get {
                return ResourceManager.GetString("OperatingModeTableModeHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Do you want to reset all dashboard settings? The application will close. This process cannot be undone. ähnelt.
        /// </summary>
        public static string ResetDashboardMessage {
            get {
                return ResourceManager.GetString("ResetDashboardMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Reset dashboard? ähnelt.
        /// </summary>
        public static string ResetDashboardMessageTitle {
            get {
                return ResourceManager.GetString("ResetDashboardMessageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bridge UID ähnelt.
        /// </summary>
        public static string SystemHardwareInfoBridgeUid {
            get {
                return ResourceManager.GetString("SystemHardwareInfoBridgeUid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Chip type ähnelt.
        /// </summary>
        public static string SystemHardwareInfoChipType {
            get {
                return ResourceManager.GetString("SystemHardwareInfoChipType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die n/a ähnelt.
        /// </summary>
        public static string SystemHardwareInfoChipTypeNoDevice {
            get {
                return ResourceManager.GetString("SystemHardwareInfoChipTypeNoDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sensor UID ähnelt.
        /// </summary>
        public static string SystemHardwareInfoSensorUid {
            get {
                return ResourceManager.GetString("SystemHardwareInfoSensorUid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Hardware info ähnelt.
        /// </summary>
        public static string SystemHardwareInfoSubheadline {
            get {
                return ResourceManager.GetString("SystemHardwareInfoSubheadline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die System ähnelt.
        /// </summary>
        public static string SystemHeadline {
            get {
                return ResourceManager.GetString("SystemHeadline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die RESET DASHBOARD ähnelt.
        /// </summary>
        public static string SystemResetDashboardButton {
            get {
                return ResourceManager.GetString("SystemResetDashboardButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Reset dashboard ähnelt.
        /// </summary>
        public static string SystemResetDashboardSubheadline {
            get {
                return ResourceManager.GetString("SystemResetDashboardSubheadline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die After you pressed the RESET DASHBOARD button all settings will be cleared and restored to factory defaults. ähnelt.
        /// </summary>
        public static string SystemResetDashboardText {
            get {
                return ResourceManager.GetString("SystemResetDashboardText", resourceCulture);
            }
        }
    }
}
