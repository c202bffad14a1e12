using System;
using System.Globalization;
using System.IO;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.Model.DataLog;
using Keysight.BenchVue.Common.ApplicationBase.Model.Export;
using Keysight.BenchVue.Common.ApplicationBase.Model.Licensing;
using Keysight.BenchVue.Common.ApplicationBase.Model.Screenshot;
using Keysight.BenchVue.Common.ApplicationBase.Model.Services;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.UI.Controls;
using Keysight.BenchVue.DataManagerShared;

namespace ExampleApp
{
    /// <summary>
    /// The app's manager: makes the calls the base leaves to the app once the host's services are connected,
    /// runs the shown mode on play and stop, and opens a saved data log in the Data Viewer.
    /// </summary>
    public class ExampleAppManager : BaseAppManager
    {
        public ExampleAppManager(BaseAppService baseAppService, BaseInstrumentManager baseInstrumentManager,
            BaseSettingsManager baseSettingsManager, BaseBlackoutManager baseBlackoutManager, BaseNotificationManager baseNotificationManager, BaseMobileManager baseMobileManager)
            : base(baseAppService, baseInstrumentManager, baseSettingsManager, baseBlackoutManager, baseNotificationManager, baseMobileManager)
        {
        }

        public override void OnServiceConnected()
        {
            Init();
            BaseInstrumentManager.Init();
            BaseNotificationManager.OnServiceConnected();
            BaseServiceLocator.BaseDataLogManager.OnServiceConnected();
            BaseServiceLocator.BaseDataLogManager.Init(BaseInstrumentManager);
        }

        public override void OnApplicationLoaded()
        {
            base.OnApplicationLoaded();

            // The data log mode shows unless the settings brought back another mode.
            if (SelectedApplicationMode == null)
            {
                SetApplicationMode(BaseApplicationMode.DataLog);
            }
        }

        /// <summary>
        /// The connection view chose the instrument: its settings are loaded, as a start naming it with -address
        /// loads them, before it is connected.
        /// </summary>
        public override void OnInstrumentConnectionViewCompleted()
        {
            BaseSettingsManager.Load();
            base.OnInstrumentConnectionViewCompleted();
        }

        /// <summary>Play starts the shown mode's run: a data log, or a screen capture.</summary>
        public override void PlayPressed()
        {
            LastModeToInteractWithPlayStopButton = SelectedApplicationMode;
            if (SelectedApplicationMode == BaseApplicationMode.DataLog)
            {
                BaseServiceLocator.BaseDataLogManager.StartDatalog();
            }
            else if (SelectedApplicationMode == BaseApplicationMode.Screenshot)
            {
                BaseServiceLocator.BaseScreenshotManager.StartScreenCapture();
            }
        }

        /// <summary>Stop ends the run that play started, whichever mode shows now.</summary>
        public override void StopPressed()
        {
            if (LastModeToInteractWithPlayStopButton == BaseApplicationMode.DataLog)
            {
                BaseServiceLocator.BaseDataLogManager.StopDatalog();
            }
            else if (LastModeToInteractWithPlayStopButton == BaseApplicationMode.Screenshot)
            {
                BaseServiceLocator.BaseScreenshotManager.CancelScreenCapture();
            }
        }

        /// <summary>Started with -datafile: the Data Viewer opens that saved data log.</summary>
        protected override void OnLoadDataFile()
        {
            BaseServiceLocator.BaseDataLogManager.OpenExistingDatalog(DataFileName);
        }
    }

    public class ExampleAppService : BaseAppService
    {
        public ExampleAppService()
            : base(BaseConstants.ApplicationId)
        {
        }
    }

    /// <summary>The app's state is its settings: a state file holds them as the settings file does.</summary>
    public class ExampleStateManager : BaseStateManager
    {
        public override void SaveStateToFile(string filename)
        {
            File.WriteAllText(filename, BaseServiceLocator.BaseSettingsManager.SaveSettingsToText());
        }

        public override void LoadStateFromFile(string filename)
        {
            BaseServiceLocator.BaseSettingsManager.LoadSettingsFromText(File.ReadAllText(filename));
        }
    }

    public class ExampleLicenseManager : BaseLicenseManager
    {
    }

    /// <summary>
    /// The app's instrument manager. No instrument is here: in demo mode it stands in for the device and
    /// answers a query with a simulated reading, a voltage that drifts with the time of the call.
    /// </summary>
    public class ExampleInstrumentManager : BaseInstrumentManager
    {
        public ExampleInstrumentManager(BaseAppService baseAppService, BaseBlackoutManager baseBlackoutManager,
            BaseScreenshotManager baseScreenShotManager, BaseDataLogManager baseDataLogManager, BaseMobileManager baseMobileManager)
            : base(baseAppService, baseBlackoutManager, baseScreenShotManager, baseDataLogManager, baseMobileManager)
        {
        }

        public override string SendSCPI(string cmd, bool isQuery)
        {
            if (!BaseAppManager.DemoMode || !isQuery)
            {
                return base.SendSCPI(cmd, isQuery);
            }

            lock (InstrumentLock)
            {
                double seconds = DateTime.Now.TimeOfDay.TotalSeconds;
                return (5 + 0.5 * Math.Sin(seconds / 10)).ToString("R", CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>The app's data log: one trace, the DC voltage read through the instrument manager at each sample.</summary>
    public class ExampleDataLogManager : BaseDataLogManager
    {
        public const string VoltageTraceKey = "DC Voltage";

        public ExampleDataLogManager(BaseExportManager baseExportManager, BaseAppService baseAppService,
            BaseNotificationManager baseNotificationManager, BaseViewManager baseViewManager, BaseBlackoutManager baseBlackout)
            : base(baseExportManager, baseAppService, baseNotificationManager, baseViewManager, baseBlackout)
        {
        }

        public override void Init(BaseInstrumentManager baseInstrumentManager)
        {
            base.Init(baseInstrumentManager);
            if (!IsDataViewer)
            {
                Traces.Add(new BaseDatalogTrace { Key = VoltageTraceKey, Units = new Units.UnitsSingle(UnitEnum.VAL_UNIT_V, 1.0) });
            }
        }

        protected override void CollectData()
        {
            base.CollectData();
            string reading = BaseInstrumentManager.SendSCPI("MEAS:VOLT:DC?", true);
            if (reading != null)
            {
                newTraceData.Add(new BaseDataLogTraceMeasurementData { Key = VoltageTraceKey, CurrentValue = double.Parse(reading, CultureInfo.InvariantCulture) });
            }
        }
    }

    /// <summary>The app's export: the base's exporters export the screen and the data log's data.</summary>
    public class ExampleExportManager : BaseExportManager
    {
        public ExampleExportManager(BaseAppService baseAppService, BaseNotificationManager baseNotificationManager, BaseBlackoutManager baseBlackoutManager)
            : base(baseAppService, baseNotificationManager, baseBlackoutManager)
        {
        }

        protected override void ExportData(BenchInteropExportOptions exportType, BenchInteropExportTargets exportDestination, AppExportContext context, bool isGlobalExport)
        {
            PrepareExportContext(context);
            ExporterFactory.Create(exportType, isGlobalExport, BenchVueServiceProxyClassFactory.CreateInstance<INotificationServiceProxy>())
                .ExportData(exportType, exportDestination, context);
        }

        public override void BeginExport(BenchInteropExportOptions exportType, BenchInteropExportTargets exportDestination, AppExportContext context)
        {
            ExportDataManagerData(exportDestination, context.ExportPreferences);
        }

        public override FilenameModel GetExportFilename(BenchInteropExportOptions exportType, BenchInteropExportTargets exportDestination)
        {
            return BaseServiceLocator.BaseDataLogManager.GetExportFilename(exportType, exportDestination);
        }

        public override bool CheckExportPrerequisites(BenchInteropExportOptions exportType, BenchInteropExportTargets exportDestination)
        {
            return BaseServiceLocator.BaseDataLogManager.CheckExportPrerequisites(exportType, exportDestination);
        }

        public override void PrepareExportContext(AppExportContext context)
        {
            BaseServiceLocator.BaseDataLogManager.PrepareExportContext(context);
        }

        public override void PrepareExportDialog(BenchInteropExportTargets exportDestination, AppExportContext context, GenericExportDialogSettings dialogSettings)
        {
            BaseServiceLocator.BaseDataLogManager.PrepareExportDialog(exportDestination, dialogSettings);
        }
    }
}
