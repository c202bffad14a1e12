/*
 * Round-trips settings through a file in a random temp directory. Each SaveSettings handler writes
 * its own section into the save object, and reading the file back hands the whole map to
 * LoadSettings. A file that is not valid JSON is expected to be deleted with one error
 * notification, while a missing file raises none.
 */
using System.IO;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Resources.Strings;
using Keysight.BenchVue.Common.UI.ErrorManager;
using Keysight.CommunicationsFabric.Protocol;
using Xunit;

namespace Keysight.BenchVue.Common.ApplicationBase.Tests
{
    public class SettingsTests
    {
        private readonly TestApp app = new TestApp();
        /// <summary>
        /// The random directory keeps each test instance's file apart, and it is not created here.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "settings.json");

        [Fact]
        public void SavedSettingsComeBackToEachManagerSection()
        {
            var settings = (SettingsManager)BaseServiceLocator.BaseSettingsManager;
            // Values of several types, so the round trip must keep string, double and bool values
            // readable through their typed getters.
            settings.SaveSettings += (s, e) => e.SaveObject["Scope"] = new ArgMap { { "Mode", "DataLog" }, { "Rate", 0.25 }, { "Beep", true } };
            settings.SaveSettings += (s, e) => e.SaveObject["Meter"] = new ArgMap { { "Range", 10 } };
            ArgMap loaded = null;
            settings.LoadSettings += (s, e) => loaded = e.LoadObject;

            settings.Write(file);
            settings.Read(file);

            var scope = (ArgMap)loaded["Scope"];
            Assert.Equal("DataLog", scope.GetString("Mode"));
            Assert.Equal(0.25, scope.GetFloat64("Rate"));
            Assert.True(scope.GetBool("Beep"));
            Assert.Equal(10, ((ArgMap)loaded["Meter"]).GetInt("Range"));
            // A missing key falls back to the default that is passed in.
            Assert.Equal(30, scope.GetLong("Missing", 30));
        }

        [Fact]
        public void ACorruptSettingsFileIsDeletedWithANotice()
        {
            var settings = (SettingsManager)BaseServiceLocator.BaseSettingsManager;
            // No file exists yet, and the test expects no notification for that case.
            settings.Read(file);
            Assert.Empty(app.Notifications);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "{ not json");

            settings.Read(file);

            Assert.False(File.Exists(file));
            var notice = Assert.Single(app.Notifications).Notification;
            Assert.Equal(CommonErrorSeverity.Error, notice.Severity);
            // Only the text before the first format placeholder is compared, because the values
            // filled into the message are not known here.
            Assert.StartsWith(BaseStrings.Settings_ProblemReadingSettings.Split('{')[0], notice.Message);
            Assert.EndsWith(BaseStrings.Settings_DefaultSettings, notice.Message);
        }
    }
}
