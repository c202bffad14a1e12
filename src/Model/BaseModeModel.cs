using System;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.TypeSystem.Interop.BenchInterop2;
using Keysight.CommunicationsFabric.Protocol;

namespace Keysight.BenchVue.Common.ApplicationBase.Model
{
    /// <summary>
    /// The Application Mode is used to determine the current mode of the application.
    /// </summary>
    public class BaseModeModel : BaseModel
    {
        /// <summary>
        /// Currently active application mode.  The possible values are defined by the
        /// deriving type.  Changing this property does not cause mode switching.
        /// </summary>
        public string ApplicationMode
        {
            get;
            set;
        }

        /// <summary>
        /// Occurs when this mode is about to be loaded
        /// </summary>
        public event EventHandler<SettingsLoadObjectEventArgs> LoadSettings;

        /// <summary>
        /// Raises the <see cref="LoadSettings"/> event for derived types.
        /// </summary>
        /// <remarks>
        /// Properly handles cases when there are no subscribers.
        /// </remarks>
        protected void RaiseLoadSettings(SettingsLoadObjectEventArgs e)
        {
            LoadSettings?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when this mode is about to be saved
        /// </summary>
        public event EventHandler<SettingsSaveObjectEventArgs> SaveSettings;

        /// <summary>
        /// Raises the <see cref="SaveSettings"/> event for derived types.
        /// </summary>
        /// <remarks>
        /// Properly handles cases when there are no subscribers.
        /// </remarks>
        protected void RaiseSaveSettings(SettingsSaveObjectEventArgs e)
        {
            SaveSettings?.Invoke(this, e);
        }

        /// <summary>
        /// Keeps this mode's settings in the application's settings file, in a section of their own:
        /// each time the settings manager saves or loads, save fills or load reads the section, and
        /// SaveSettings or LoadSettings then hands the same section on to the mode's view model.
        /// </summary>
        protected void SubscribeToSettings(BaseSettingsManager settingsManager, string section, Action<ArgMap> save, Action<ArgMap> load)
        {
            settingsManager.SaveSettings += (sender, e) =>
            {
                ArgMap settingsMap = new ArgMap();
                save(settingsMap);
                RaiseSaveSettings(new SettingsSaveObjectEventArgs { SaveObject = settingsMap });
                e.SaveObject[section] = settingsMap;
            };
            settingsManager.LoadSettings += (sender, e) =>
            {
                var settingsMap = (ArgMap)e.LoadObject[section];
                load(settingsMap);
                RaiseLoadSettings(new SettingsLoadObjectEventArgs { LoadObject = settingsMap });
            };
        }

        /// <summary>
        /// Occurs when the mode is about to be seen.
        /// </summary>
        public event EventHandler<ModeVisibilityChangedEventArgs> ModeWillAppear;

        /// <summary>
        /// Called when the Command Center detects a mode change, before the mode
        /// in question is viewed.
        /// </summary>
        /// <param name="e">Identifies the new mode and the previously viewed mode.</param>
        /// <remarks>
        /// All deriving types should override this function and perform special operations needed
        /// when a mode is about to be viewed.
        /// </remarks>
        public virtual void OnModeWillAppear(ModeVisibilityChangedEventArgs e)
        {
            ModeWillAppear?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when the mode is actually seen.
        /// </summary>
        public event EventHandler<ModeVisibilityChangedEventArgs> ModeAppeared;

        /// <summary>
        /// Called when the Command Center detects a mode change, after the mode
        /// in question is viewed.
        /// </summary>
        /// <param name="e">Identifies the viewed mode and the mode viewed prior to that.</param>
        /// <remarks>
        /// All deriving types should override this function and perform special operations needed
        /// when a mode is viewed.
        /// </remarks>
        public virtual void OnModeAppeared(ModeVisibilityChangedEventArgs e)
        {
            ModeAppeared?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when the mode is about to disappear.
        /// </summary>
        public event EventHandler<ModeVisibilityChangedEventArgs> ModeWillDisappear;

        /// <summary>
        /// Called when the Command Center detects a mode change, before the previously seen
        /// mode is actually replaced.
        /// </summary>
        /// <param name="e">Identifies the new mode to view and the currently viewed mode.</param>
        /// <remarks>
        /// All deriving types should override this function and perform special operations needed
        /// when a mode is about to go away, replaced by another mode.
        /// </remarks>
        public virtual void OnModeWillDisappear(ModeVisibilityChangedEventArgs e)
        {
            ModeWillDisappear?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when the mode is no longer seen.
        /// </summary>
        public event EventHandler<ModeVisibilityChangedEventArgs> ModeDisappeared;

        /// <summary>
        /// Called when the Command Center detects a mode change, after the previously seen
        /// mode is replaced.
        /// </summary>
        /// <param name="e">Identifies the new mode that is seen and the mode that
        /// that was replaced.</param>
        /// <remarks>
        /// All deriving types should override this function and perform special operations needed
        /// after a mode is replaced.
        /// </remarks>
        public virtual void OnModeDisappeared(ModeVisibilityChangedEventArgs e)
        {
            ModeDisappeared?.Invoke(this, e);
        }
    }

    /// <summary>
    /// Passed with the ModeWillAppear, ModeAppeared, ModeWillDisappear, and ModeDisappeared events.
    /// </summary>
    public class ModeVisibilityChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or Sets the NewMode property.
        /// </summary>
        public string NewMode
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or Sets the PreviousMode property.
        /// </summary>
        public string PreviousMode
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="newMode">New mode.</param>
        /// <param name="previousMode">Previous mode.</param>
        public ModeVisibilityChangedEventArgs(string newMode, string previousMode)
        {
            NewMode = newMode;
            PreviousMode = previousMode;
        }
    }
}
