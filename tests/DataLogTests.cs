/*
 * Tests BaseDataLogManager through the nested DataLog subclass, which reaches its protected steps:
 * writing and reading the dataset configuration, joining a settings file, and logging samples.
 * Configuration tests write the configuration string and put it into a new dataset's metadata
 * under "Configuration". They then read it back into a second DataLog and compare each setting.
 * Settings tests join a writer and a reader SettingsManager under "BaseDataLogManager" and check
 * what the reading log ends with. One test logs three samples and waits for a CSV export to hold
 * them. The last test checks the notification StartDatalog gives for each unmet precondition.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.Model.DataLog;
using Keysight.BenchVue.Common.ApplicationBase.Model.Export.BVExportTemplates;
using Keysight.BenchVue.Common.ApplicationBase.Resources.Strings;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.DataManagerClientInterface;
using Keysight.BenchVue.DataManagerShared;
using Keysight.CommunicationsFabric.Protocol;
using Xunit;

namespace Keysight.BenchVue.Common.ApplicationBase.Tests
{
    public class DataLogTests
    {
        private class DataLog : BaseDataLogManager
        {
            public DataLog()
                : base(null, null, new BaseNotificationManager(), null, new BaseBlackoutManager())
            {
                // The instrument manager is built in the body because it takes this log as an
                // argument, and the base-constructor call cannot refer to this.
                BaseInstrumentManager = new BaseInstrumentManager(null, null, null, this, null);
            }

            public string Save()
            {
                return GetApplicationConfiguration();
            }

            // As the data viewer reads a saved log's configuration back from its metadata.
            public void Load(string configuration)
            {
                // Each Load makes its own dataset under a fresh GUID name in the temp folder.
                datasetHandle = DataManagerClientProxy.CreateDataset(Path.GetTempPath(), Guid.NewGuid().ToString());
                DataManagerClientProxy.AddMetadata(datasetHandle, CustomStringMetadata.CreateCustomMetadata("Configuration", configuration));
                // Reads the configuration back from the metadata just added to that dataset.
                LoadDatasetConfiguration();
            }

            // As Init joins the log to the settings file.
            public void JoinSettings(BaseSettingsManager settings)
            {
                // The registration key is the one the reader's LoadObject is later indexed with.
                // OnSaveSettings and OnLoadSettings run when the settings manager writes and reads
                // the file.
                SubscribeToSettings(settings, "BaseDataLogManager", OnSaveSettings, OnLoadSettings);
            }

            // As a run logs after its start: the dataset is made, then each sample is processed and written.
            public void Log(params double[] values)
            {
                noLatestMeasurementCount = new Dictionary<string, int>();
                // The dataset is made once, before any sample, so all the values of one call go
                // into it.
                InitializeDatalog();
                foreach (double value in values)
                {
                    ProcessNewData(DateTime.Now, new List<BaseDataLogTraceMeasurementData> { new BaseDataLogTraceMeasurementData { Key = "V", CurrentValue = value } });
                    WriteNextRecord();
                    // Blocks until the record writer signals, so each sample is written before the
                    // next is processed and all three are in the dataset before the export.
                    recordWriterCompleteEvent.WaitOne();
                }
            }
        }

        [Theory]
        [InlineData(null, null)]
        [InlineData("DC Voltage", @"C:\run.bat")]
        public void DatasetConfigurationComesBackFromTheSavedLog(string limitKey, string batchFile)
        {
            var saved = new DataLog
            {
                StartTime = new DateTime(2024, 5, 6, 7, 8, 9), LastSampleRate = 0.25, IsCustomSampleRateEnabled = true,
                DatalogStartCondition = DatalogStartConditions.AtTime, DatalogEndCondition = DatalogEndConditions.Duration,
                DatalogDuration = TimeSpan.FromSeconds(90), IsAdvancedDataloggingAvailable = true, IsLimitEnabled = true,
                SelectedLimitTraceKey = limitKey, UpperLimit = 7, UpperLimitOverload = true, LowerLimit = -2.5,
                BatchFilePath = batchFile, IsBatchFile = true, IsSystemBeep = true, IsEmailNotification = true
            };

            var read = new DataLog();
            // Save returns the configuration string, and Load stores it in a new dataset and reads
            // it back.
            read.Load(saved.Save());

            Assert.Equal(saved.StartTime, read.StartTime);
            // The saved LastSampleRate comes back as DatalogSampleRate, and
            // IsAdvancedDataloggingAvailable comes back as IsDataViewerAdvancedDatalogAvailable.
            Assert.Equal(0.25, read.DatalogSampleRate);
            Assert.True(read.IsCustomSampleRateEnabled && read.IsDataViewerAdvancedDatalogAvailable && read.IsLimitEnabled);
            Assert.Equal(DatalogStartConditions.AtTime, read.DatalogStartCondition);
            Assert.Equal(DatalogEndConditions.Duration, read.DatalogEndCondition);
            Assert.Equal(TimeSpan.FromSeconds(90), read.DatalogDuration);
            // A limit key or batch file never chosen must not take the next setting's value.
            Assert.Equal(limitKey, read.SelectedLimitTraceKey);
            Assert.Equal(7, read.UpperLimit);
            // LowerLimitOverload was never set on the saved log, so it must come back false.
            Assert.True(read.UpperLimitOverload && !read.LowerLimitOverload);
            Assert.Equal(-2.5, read.LowerLimit);
            Assert.Equal(batchFile, read.BatchFilePath);
            Assert.True(read.IsBatchFile && read.IsSystemBeep && read.IsEmailNotification);
        }

        [Fact]
        public void SettingsComeBackThroughTheSettingsFileAndOnToTheViewModel()
        {
            var app = new TestApp();
            // A random folder name keeps this run's settings file apart from others in the temp
            // folder.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "settings.json");
            var saved = new DataLog
            {
                DatalogStartCondition = DatalogStartConditions.AtTime, IsCustomSampleRateEnabled = true, DatalogSampleRate = 0.25,
                DatalogEndCondition = DatalogEndConditions.Duration, DatalogDuration = TimeSpan.FromSeconds(90), WarnOnTimingFailure = false,
                StopOnTimingFailure = true, IsLimitEnabled = true, SelectedLimitTraceKey = "V", LowerLimit = -2.5, LowerLimitOverload = true,
                UpperLimit = 7, IsSystemBeep = true, IsEmailNotification = true, IsBatchFile = true, BatchFilePath = @"C:\run.bat"
            };
            // Model number M gives the file name's test name "M Data Log", which the reading log
            // must end with.
            saved.BaseInstrumentManager.InstrumentResource = new InstrumentResource { Instrument = new Instrument { ModelNumber = "M" } };
            var writer = new SettingsManager();
            saved.JoinSettings(writer);
            // Saved before anything read the log's file name.
            writer.Write(file);

            var read = new DataLog();
            var reader = new SettingsManager();
            read.JoinSettings(reader);
            ArgMap handedOn = null;
            // Captures the map handed on by the load, so it can be checked as the same object the
            // reader holds under the log's key.
            read.LoadSettings += (s, e) => handedOn = e.LoadObject;
            reader.Read(file);

            // Reading the file must raise no notification in the app.
            Assert.Empty(app.Notifications);
            Assert.Same(reader.LoadObject["BaseDataLogManager"], handedOn);
            // The reading log has no instrument, so this test name can only have come from the
            // file.
            Assert.Equal("M Data Log", read.DatalogFilename.TestName);
            Assert.Equal(DatalogStartConditions.AtTime, read.DatalogStartCondition);
            Assert.Equal(0.25, read.DatalogSampleRate);
            Assert.Equal(DatalogEndConditions.Duration, read.DatalogEndCondition);
            Assert.Equal(TimeSpan.FromSeconds(90), read.DatalogDuration);
            Assert.True(read.IsCustomSampleRateEnabled && !read.WarnOnTimingFailure && read.StopOnTimingFailure);
            Assert.Equal("V", read.SelectedLimitTraceKey);
            Assert.Equal(-2.5, read.LowerLimit);
            Assert.Equal(7, read.UpperLimit);
            Assert.True(read.LowerLimitOverload && !read.UpperLimitOverload);
            Assert.True(read.IsSystemBeep && read.IsEmailNotification && read.IsBatchFile);
            Assert.Equal(@"C:\run.bat", read.BatchFilePath);
            // Limit testing needs the Pro licence, which the licence manager refuses.
            Assert.False(read.IsLimitEnabled);
        }

        [Fact]
        public void ALogSavedBeforeAnyInstrumentKeepsItsNumberedNameOnceOneConnects()
        {
            var app = new TestApp();
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "settings.json");
            var writer = new SettingsManager();
            // A log with no instrument writes its settings.
            new DataLog().JoinSettings(writer);
            writer.Write(file);

            var read = new DataLog();
            var reader = new SettingsManager();
            read.JoinSettings(reader);
            reader.Read(file);
            string model = Guid.NewGuid().ToString();
            // The instrument connects only after the settings are read, with a model number no
            // other run uses.
            read.BaseInstrumentManager.InstrumentResource = new InstrumentResource { Instrument = new Instrument { ModelNumber = model } };

            // The name follows the new model and keeps test number 1 as its suffix, e.g. model "X"
            // gives "X Data Log_1".
            Assert.Equal(model + " Data Log_1", read.DatalogFilename.Filename);
        }

        [Fact]
        public void ACsvExportWritesTheLoggedValues()
        {
            var app = new TestApp();
            var log = new DataLog
            {
                StartTime = DateTime.Now,
                Traces = new List<BaseDatalogTrace> { new BaseDatalogTrace { Key = "V", IsChecked = true, Units = new Units.UnitsSingle(UnitEnum.VAL_UNIT_V, 1) } }
            };
            log.BaseInstrumentManager.InstrumentResource = new InstrumentResource { Instrument = new Instrument { ModelNumber = "M" } };
            log.DatalogFilename.TestName = Guid.NewGuid().ToString();
            // Registers this log in the app's container as the single BaseDataLogManager instance
            // before logging and exporting.
            app.Container.RegisterInstance(typeof(BaseDataLogManager), null, log, new Microsoft.Practices.Unity.ContainerControlledLifetimeManager());
            log.Log(1.5, -2.25, 3);
            string csv = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".csv");

            // The export finishes on its own time, so the rows are polled below rather than read
            // at once.
            DataManagerClientProxy.Export(BVExportTemplateFactory.GetBVExportTemplate(BenchInteropExportTargets.Csv, new ExportDataPreference1 { FileNameWithPath = csv }, false));

            string[] rows = null;
            TestApp.WaitFor(() =>
            {
                // Opening the file before the export has opened it would keep the export from it.
                if (!File.Exists(csv) || new FileInfo(csv).Length == 0) return false;
                try { rows = File.ReadAllLines(csv); } catch (IOException) { return false; }
                // Done only when the last row ends with ",3", the third logged value.
                return rows.Length > 0 && rows.Last().EndsWith(",3");
            });
            Assert.Contains("Model,M", rows);
            // Only the last four rows are compared. Each data row is cut at its first comma,
            // because the timestamp before it differs between runs: "12.3,1.5" becomes ",1.5".
            Assert.Equal(new[] { "Time (s),V (V)", ",1.5", ",-2.25", ",3" }, rows.Skip(rows.Length - 4).Select(r => r.StartsWith("Time") ? r : r.Substring(r.IndexOf(','))));
            File.Delete(csv);
        }

        [Fact]
        public void StartIsRefusedWithTheReasonUntilTheSettingsAllowIt()
        {
            var log = new DataLog { Traces = new List<BaseDatalogTrace>() };
            log.BaseInstrumentManager.InstrumentResource = new InstrumentResource { Instrument = new Instrument { ModelNumber = "M" } };
            var messages = new List<string>();
            log.BaseNotificationManager.NewNotification += (s, e) => messages.Add(e.Notification.Message);

            // With no traces at all, start is refused with NoMeasurementsExist.
            log.StartDatalog();
            log.Traces.Add(new BaseDatalogTrace { Key = "V" });
            // A trace now exists but is not checked, giving NoMeasurementsSelected.
            log.StartDatalog();
            log.Traces[0].IsChecked = true;
            log.DatalogStartCondition = DatalogStartConditions.AtTime;
            log.StartTime = DateTime.Now.AddMinutes(-1);
            // An AtTime start one minute in the past gives the warning, with the time formatted
            // yyyy-MM-dd HH:mm:ss.
            log.StartDatalog();
            log.DatalogStartCondition = DatalogStartConditions.StartClicked;
            log.IsBatchFile = true;
            // The batch file is switched on with no path set, giving NoBatchFileConfigured.
            log.StartDatalog();

            Assert.Equal(new[] { BaseStrings.DataLog_NoMeasurementsExist, BaseStrings.DataLog_NoMeasurementsSelected,
                string.Format(BaseStrings.DataLog_StartTimeInPastWarning, log.StartTime.ToString("yyyy-MM-dd HH:mm:ss")),
                BaseStrings.DataLog_NoBatchFileConfigured }, messages);
            // None of the four attempts started a log.
            Assert.False(log.IsDatalogInProgress);
        }
    }
}
