using System.Windows;
using System.Windows.Controls;
using Keysight.BenchVue.Common.TypeSystem;

namespace Keysight.BenchVue.Common.ApplicationBase.Model
{
    /// <summary>
    /// Blackout type constants.
    /// </summary>
    public class BaseBlackoutType
    {
        /// <summary>
        /// Instrument connecting.
        /// </summary>
        public const string InstrumentConnecting = "InstrumentConnecting";

        /// <summary>
        /// Instrument initailizing.
        /// </summary>
        public const string InstrumentInitializing = "InstrumentInitializing";

        /// <summary>
        /// Instrument connection paused.
        /// </summary>
        public const string InstrumentConnectionPaused = "InstrumentConnectionPaused";

        /// <summary>
        /// Instrument connection lost.
        /// </summary>
        public const string InstrumentConnectionLost = "InstrumentConnectionLost";

        /// <summary>
        /// Unable to connect.
        /// </summary>
        public const string InstrumentUnableToConnect = "InstrumentUnableToConnect";

        /// <summary>
        /// Unable to initialize.
        /// </summary>
        public const string InstrumentUnableToInitialize = "InstrumentUnableToInitialize";

        /// <summary>
        /// Mobile client lockout.
        /// </summary>
        public const string MobileClientLockout = "MobileClientLockout";

        /// <summary>
        /// Mobile starting.
        /// </summary>
        public const string MobileStarting = "MobileStarting";

        /// <summary>
        /// Mobile stopping.
        /// </summary>
        public const string MobileStopping = "MobileStopping";

        /// <summary>
        /// Waiting for trigger armed.
        /// </summary>
        public const string WaitingForTriggerArmed = "WaitingForTriggerArmed";
        
        /// <summary>
        /// Waiting for trigger.
        /// </summary>
        public const string WaitingForTrigger = "WaitingForTrigger";

        /// <summary>
        /// Waiting for acquisition after trigger.
        /// </summary>
        public const string WaitingForAcquisition = "WaitingForAcquisition";

        /// <summary>
        /// Instrument touch down key pressed.
        /// </summary>
        public const string InstrumentKeyPressed = "InstrumentKeyPressed";

        public const string InstrumentFirmwareUnsupported = "InstrumentFirmwareUnsupported";

        /// <summary>
        /// Exporting in progress.
        /// </summary>
        public const string ExportInProgress = "ExportInProgress";

        /// <summary>
        /// Instrument refresh in progress.
        /// </summary>
        public const string InstrumentRefresh = "InstrumentRefresh";

        /// <summary>
        /// Device clear in progress.
        /// </summary>
        public const string DeviceClear = "DeviceClear";

        public const string LoadingDataLogFile = "LoadingDataLogFile";

        public const string DatalogDataViewerUnrecoverable = "DatalogDataViewerUnrecoverable";

        public const string AutomationInProgress = "AutomationInProgress";

        public const string WaitingForScreenCapture = "WaitingForScreenCapture";
    }
}
