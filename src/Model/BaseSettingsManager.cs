/*
 * Saves application settings as a JSON file whose content comes from subscribers, not from this
 * class. SaveSettings handlers fill a fresh ArgMap that is then encoded; on load, the decoded map
 * goes to LoadSettings handlers. The file path is rebuilt from the instrument and app managers on
 * each access, so those managers must be available before Save or Load. If the content cannot be
 * decoded or applied, the user is notified and the file is deleted.
 */
using System;
using System.IO;
using System.Linq;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.CommunicationsFabric.Protocol;
using Keysight.BenchVue.Common.ApplicationBase.Resources.Strings;
using Keysight.BenchVue.Common.UI.ErrorManager;
using Keysight.BenchVue.Common.ApplicationBase.IoC;

namespace Keysight.BenchVue.Common.ApplicationBase.Model
{
    public class SettingsSaveObjectEventArgs : EventArgs
    {
        public ArgMap SaveObject { get; set; }
    }

    public class SettingsLoadObjectEventArgs : EventArgs
    {
        public ArgMap LoadObject { get; set; }
    }

    public class BaseSettingsManager : BaseModel
    {
        protected static volatile BaseSettingsManager _BaseInstance;

        public event EventHandler<SettingsSaveObjectEventArgs> SaveSettings;
        public event EventHandler<SettingsLoadObjectEventArgs> LoadSettings;
        public ArgMap SaveObject { get; set; }
        public ArgMap LoadObject { get; set; }
        public string SettingsDirectory { get; set; }
        /// <summary>
        /// Model and serial are read through null-conditional access, so they are null when no
        /// instrument resource is present. A change of instrument changes which file Save and Load
        /// use.
        /// </summary>
        public string SettingsFilename
        {
            get
            {
                var model = BaseServiceLocator.BaseInstrumentManager.InstrumentResource?.Instrument?.ModelNumber;
                var serial = BaseServiceLocator.BaseInstrumentManager.InstrumentResource?.Instrument?.SerialNumber;
                var instrAddress = BaseServiceLocator.BaseAppManager.InstrumentAddress;
                var fileName = Constant.GetSettingsFilename(BaseConstants.ApplicationDisplayName, instrAddress, model, serial);
                
                return Path.Combine(SettingsDirectory, fileName);
            }
        }
        protected static object syncRoot = new object();
        private BaseNotificationManager _BaseNotificationManager;

        public BaseSettingsManager()
        {
            SettingsDirectory = Constant.LocalApplicationDataForApp(BaseConstants.ApplicationDirectory);
        }

        public BaseNotificationManager BaseNotificationManager
        {
            // Resolved lazily from the service locator, so it need not exist when the settings
            // manager is constructed; the setter lets another manager be supplied.
            get
            {
                if (_BaseNotificationManager == null)
                {
                    _BaseNotificationManager = BaseServiceLocator.BaseNotificationManager;
                }
                return _BaseNotificationManager;
            }
            set { _BaseNotificationManager = value; }
        }

        /// <summary>
        /// This function saves the application settings to the disk.
        /// </summary>
        public void Save()
        {
            // Collect data from AppModel
            BenchVueLogger.Instance.Log("[BaseSettingsManager] Saving Settings");

            // Allows three attempts one second apart, in case the file is held open elsewhere.
            // Setting attempts to 0 ends the loop after a success; after the third failure the
            // loop ends without rethrowing.
            int attempts = 3;

            while (attempts > 0)
            {
                try
                {
                    WriteSettingsToFile(SettingsFilename);
                    attempts = 0;

                }
                catch
                {
                    //If this is already open, wait a second and try again
                    BenchVueLogger.Instance.Log("[BaseSettingsManager]: Save: Catch Block with Attempts at: " + attempts);
                    System.Threading.Thread.Sleep(1000);
                    --attempts;
                }
            }
        }

        /// <summary>
        /// This function loads the application settings from the disk.
        /// </summary>
        /// <exception cref="System.Exception">Contains the error message when we cannot read the settings file from the disk.</exception>
        public void Load()
        {
            BenchVueLogger.Instance.Log("[BaseSettingsManager] Loading Settings");
            ReadSettingsFromFile(SettingsFilename);
        }

        protected void WriteSettingsToFile(String filename)
        {
            // This runs outside the try, so an exception from a SaveSettings handler is not
            // wrapped in the write-failure message.
            var settingsContent = SaveSettingsToText();
            try
            {
                var dir = Path.GetDirectoryName(filename);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // FileMode.Create truncates an existing file, so the new text fully replaces the
                // old contents.
                using (var fileStream = new FileStream(filename, FileMode.Create))
                using (var sw = new StreamWriter(fileStream))
                {
                    sw.Write(settingsContent);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                BenchVueLogger.Instance.Log("[BaseSettingsManager] WriteSettings Exception: " + ex.Message);
                throw new Exception(String.Format(BaseStrings.Settings_FailedToWrite, ex.Message));
            }
        }

        public string SaveSettingsToText()
        {
            // Each call starts from a new empty map, so keys from an earlier save do not carry
            // over; with no subscribers, an empty map is encoded.
            SaveObject = new ArgMap();

            var saveObjectEventArgs = new SettingsSaveObjectEventArgs();
            saveObjectEventArgs.SaveObject = SaveObject;

            if (SaveSettings != null)
            {
                SaveSettings(this, saveObjectEventArgs);
            }

            return Json.Encode(SaveObject);
        }


        public void LoadSettingsFromText(string content)
        {

            var jsonMap = Json.DecodeToMap(content);
            // The cast throws if the decoded JSON is not a map. That exception, like one from a
            // LoadSettings handler, goes to the caller; for file loads, the caller is the catch in
            // ReadSettingsFromFile.
            LoadObject = (ArgMap)jsonMap; 

            var loadObjectEventArgs = new SettingsLoadObjectEventArgs();
            loadObjectEventArgs.LoadObject = LoadObject;

            if (LoadSettings != null)
            {
                LoadSettings(this, loadObjectEventArgs);
            }

        }
        protected void ReadSettingsFromFile(String filename)
        {
            string fileContents = null;
            try
            {
                // A missing file is not an error: the method returns and no LoadSettings handler
                // is called.
                if (!File.Exists(filename))
                {
                    return;
                }
                using (FileStream fr = new FileStream(filename, FileMode.Open))
                using (StreamReader sr = new StreamReader(fr))
                {
                    fileContents = sr.ReadToEnd();

                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                // Read failures are rethrown and leave the file in place, unlike decode failures.
                throw new Exception(String.Format(BaseStrings.Settings_FailedToRead, ex.Message));
            }

            try
            {
                LoadSettingsFromText(fileContents);
            } 
            catch (Exception ex) 
            {
                //Problem with loading settings, build with defaults, and notify the user
                TypeSystem.Utility.BeginInvokeSafe(() =>
                {
                    // This is posted through BeginInvokeSafe, so the notification is raised later
                    // rather than inside Load.
                    var notification = new NotificationMessageModel();
                    notification.Message = String.Format(BaseStrings.Settings_ProblemReadingSettings, ex.Message, BaseStrings.Settings_DefaultSettings);
                    notification.Severity = CommonErrorSeverity.Error;
                    notification.AnchorTag = CommonErrorAnchorTags.BottomRibbonExportErrorAnchor;
                    BaseNotificationManager.RaiseNotification(notification);
                });

                // Deleting the unreadable file means the next Save writes a fresh one from the
                // handlers' current state.
                File.Delete(filename);
            }
        }

    }
}
