using System;
using System.Collections.Generic;
using System.IO;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.Model.DataLog;
using Keysight.BenchVue.Common.ApplicationBase.Resources.Strings;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.DataManagerClientInterface;
using Keysight.BenchVue.DataManagerShared;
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
                BaseInstrumentManager = new BaseInstrumentManager(null, null, null, this, null);
            }

            public string Save()
            {
                return GetApplicationConfiguration();
            }

            // As the data viewer reads a saved log's configuration back from its metadata.
            public void Load(string configuration)
            {
                datasetHandle = DataManagerClientProxy.CreateDataset(Path.GetTempPath(), Guid.NewGuid().ToString());
                DataManagerClientProxy.AddMetadata(datasetHandle, CustomStringMetadata.CreateCustomMetadata("Configuration", configuration));
                LoadDatasetConfiguration();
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
            read.Load(saved.Save());

            Assert.Equal(saved.StartTime, read.StartTime);
            Assert.Equal(0.25, read.DatalogSampleRate);
            Assert.True(read.IsCustomSampleRateEnabled && read.IsDataViewerAdvancedDatalogAvailable && read.IsLimitEnabled);
            Assert.Equal(DatalogStartConditions.AtTime, read.DatalogStartCondition);
            Assert.Equal(DatalogEndConditions.Duration, read.DatalogEndCondition);
            Assert.Equal(TimeSpan.FromSeconds(90), read.DatalogDuration);
            // A limit key or batch file never chosen must not take the next setting's value.
            Assert.Equal(limitKey, read.SelectedLimitTraceKey);
            Assert.Equal(7, read.UpperLimit);
            Assert.True(read.UpperLimitOverload && !read.LowerLimitOverload);
            Assert.Equal(-2.5, read.LowerLimit);
            Assert.Equal(batchFile, read.BatchFilePath);
            Assert.True(read.IsBatchFile && read.IsSystemBeep && read.IsEmailNotification);
        }

        [Fact]
        public void StartIsRefusedWithTheReasonUntilTheSettingsAllowIt()
        {
            var log = new DataLog { Traces = new List<BaseDatalogTrace>() };
            log.BaseInstrumentManager.InstrumentResource = new InstrumentResource { Instrument = new Instrument { ModelNumber = "M" } };
            var messages = new List<string>();
            log.BaseNotificationManager.NewNotification += (s, e) => messages.Add(e.Notification.Message);

            log.StartDatalog();
            log.Traces.Add(new BaseDatalogTrace { Key = "V" });
            log.StartDatalog();
            log.Traces[0].IsChecked = true;
            log.DatalogStartCondition = DatalogStartConditions.AtTime;
            log.StartTime = DateTime.Now.AddMinutes(-1);
            log.StartDatalog();
            log.DatalogStartCondition = DatalogStartConditions.StartClicked;
            log.IsBatchFile = true;
            log.StartDatalog();

            Assert.Equal(new[] { BaseStrings.DataLog_NoMeasurementsExist, BaseStrings.DataLog_NoMeasurementsSelected,
                string.Format(BaseStrings.DataLog_StartTimeInPastWarning, log.StartTime.ToString("yyyy-MM-dd HH:mm:ss")),
                BaseStrings.DataLog_NoBatchFileConfigured }, messages);
            Assert.False(log.IsDatalogInProgress);
        }
    }
}
