// Stand-in for the suite's common string resources (Keysight.BenchVue.Common.Resources.Resources):
// plain English text of what each name says.
namespace Keysight.BenchVue.Common.Resources.Resources
{
    /// <summary>
    /// Each property in this stub returns a fixed English literal, whatever the thread's current UI
    /// culture, so a language chosen through StringProvider.ChangeLanguage does not change these
    /// texts. The strongly typed resource class it imitates instead looks each name up through its
    /// ResourceManager for the current culture.
    /// </summary>
    public static class CommonStrings
    {
        public static string AutomationInProgress { get { return "Automation in progress"; } }
        public static string CommonApplicationCopyright { get { return "All rights reserved."; } }
        public static string CommonApplicationCopyrightMatlab { get { return "MATLAB is a registered trademark of The MathWorks, Inc."; } }
        public static string CommonApplicationLicenseURL { get { return "https://www.example.com/license"; } }
        public static string CommonApplicationSupportURL { get { return "https://www.example.com/support"; } }
        public static string CommonApplicationTitle { get { return "Application"; } }
        public static string CommonBenchTileCloseTileDialogMessage { get { return "Closing this window also closes its tile in the bench."; } }
        public static string CommonBenchTileCloseTileDialogTitle { get { return "Close tile"; } }
        public static string CommonNotificationEmailFailedToSend { get { return "The e-mail could not be sent."; } }
        public static string CommonNotificationEmailGenericSubject { get { return "Notification"; } }
        public static string CommonUIBlackoutConnectingMainMessage { get { return "Connecting to the instrument..."; } }
        public static string CommonUIBlackoutConnectionLostExportDataSubMessage { get { return "You can still export the data that was acquired."; } }
        public static string CommonUIBlackoutConnectionLostMainMessage { get { return "The connection to the instrument was lost."; } }
        public static string CommonUIBlackoutConnectionLostReconnectString { get { return "Reconnect"; } }
        public static string CommonUIBlackoutConnectionLostReconnectTooltip { get { return "Connect to the instrument again"; } }
        public static string CommonUIBlackoutInstrumentFirmwareUnsupportedMainMessage { get { return "The instrument firmware is not supported."; } }
        public static string CommonUIBlackoutInstrumentFirmwareUnsupportedWebpageString { get { return "Firmware updates"; } }
        public static string CommonUIBlackoutInstrumentFirmwareUnsupportedWebpageTooltip { get { return "Open the web page with firmware updates"; } }
        public static string CommonUIBlackoutInstrumentKeyPressedMainMessage { get { return "A key was pressed on the instrument front panel."; } }
        public static string CommonUIBlackoutInstrumentKeyPressedResumeString { get { return "Resume"; } }
        public static string CommonUIBlackoutInstrumentKeyPressedResumeTooltip { get { return "Resume remote control of the instrument"; } }
        public static string CommonUIBlackoutInstrumentPausedResumeString { get { return "Resume"; } }
        public static string CommonUIBlackoutInstrumentPausedResumeTooltip { get { return "Resume communication with the instrument"; } }
        public static string CommonUIBlackoutMessageInstrumentConnectionPausedMainMessage { get { return "Communication with the instrument is paused."; } }
        public static string CommonUIBlackoutMessageMobileStartingMainMessage { get { return "Starting mobile access..."; } }
        public static string CommonUIBlackoutMessageMobileStoppingMainMessage { get { return "Stopping mobile access..."; } }
        public static string CommonUIBottomRibbonData { get { return "Data"; } }
        public static string CommonUIBottomRibbonMeasurements { get { return "Measurements"; } }
        public static string CommonUIBottomRibbonScreenShots { get { return "Screenshots"; } }
        public static string CommonUIExportInProgress { get { return "Export in progress..."; } }
        public static string CommonUIGearIconAbout { get { return "About"; } }
        public static string CommonUIGearIconPauseInstrumentCommunication { get { return "Pause instrument communication"; } }
        public static string CommonUIGearIconPauseInstrumentCommunicationToolTip { get { return "Pause communication with the instrument"; } }
        public static string CommonUIGearIconResumeInstrumentCommunication { get { return "Resume instrument communication"; } }
        public static string CommonUIGearIconResumeInstrumentCommunicationToolTip { get { return "Resume communication with the instrument"; } }
        public static string CommonUIGearIconSettings { get { return "Settings"; } }
        public static string CommonUIMobileMobileAccessTitle { get { return "Mobile access"; } }
        public static string CommonUIMobileShellNotRunning { get { return "The mobile service is not running."; } }
        public static string CommonUIMobileShellNotRunningInstructions { get { return "Start the mobile service in the bench settings, then try again."; } }
        public static string CommonUIRestoreDatasetInProgress { get { return "Opening the data log..."; } }
        public static string CommonUISerial { get { return "Serial"; } }
        public static string CommonUIStateSaveFileFilter { get { return "State files"; } }
        public static string LBL_Address { get { return "Address"; } }
        public static string LBL_CSV { get { return "CSV"; } }
        public static string LBL_Cancel { get { return "Cancel"; } }
        public static string LBL_Date { get { return "Date"; } }
        public static string LBL_Excel { get { return "Excel"; } }
        public static string LBL_ExcelRowLimitReached { get { return "Excel row limit reached"; } }
        public static string LBL_FirmwareVersion { get { return "Firmware version"; } }
        public static string LBL_HDF5 { get { return "HDF5"; } }
        public static string LBL_MATLAB { get { return "MATLAB"; } }
        public static string LBL_Microsoft { get { return "Microsoft"; } }
        public static string LBL_Model { get { return "Model"; } }
        public static string LBL_NumberOfChannels { get { return "Number of channels"; } }
        public static string LBL_SamplePeriod { get { return "Sample period"; } }
        public static string LBL_SerialNumber { get { return "Serial number"; } }
        public static string LBL_StartTime { get { return "Start time"; } }
        public static string LBL_StopTime { get { return "Stop time"; } }
        public static string LBL_Summary { get { return "Summary"; } }
        public static string LBL_TotalSamples { get { return "Total samples"; } }
        public static string LBL_Word { get { return "Word"; } }
        public static string LBL_WordReoprtBenchVueFooter { get { return "Report created by the bench"; } }
        public static string MeasurementSpecialValueClipHigh { get { return "Clipped high"; } }
        public static string MeasurementSpecialValueClipLow { get { return "Clipped low"; } }
        public static string MeasurementSpecialValueHole { get { return "No data"; } }
        public static string MeasurementSpecialValueNegativeInfinity { get { return "-Infinity"; } }
        public static string MeasurementSpecialValuePositiveInfinity { get { return "+Infinity"; } }
        public static string Msg_ExcelRowLimitReached { get { return "The data has more rows than Excel can hold; only the first rows were exported."; } }
        public static string NOTIFICATION_MESSAGE_Copy_Failed { get { return "Copying to the clipboard failed."; } }
        public static string NOTIFICATION_MESSAGE_StateFileLoadFailed { get { return "The state file could not be loaded."; } }
        public static string STR_DefectReportMessageApps { get { return "The application has stopped because of an error. Please send the report below."; } }
    }
}
