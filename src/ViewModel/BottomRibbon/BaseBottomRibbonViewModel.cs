/*
 * Drives the bottom ribbon of an instrument application. It keeps enable, visibility and label
 * properties in step with run, connection, mobile, language and automation events, and turns
 * button clicks into calls on the shared service managers. The constructor sets the initial flags,
 * subscribes the event handlers through BaseServiceLocator and the lazily resolved manager
 * properties, and fills the pause/resume gear strings once. Run-control and connection-view events
 * gate Play, Save, Load, Export, Settings and Mobile, and the blackout manager passed in can keep
 * controls disabled after a stop. The modal settings, about and ".state" save/load dialogs clear
 * BaseAppManager.IsAbleToPopIn while open, and save/load outcomes go out through
 * BaseNotificationManager.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.Resources.Strings;
using Keysight.BenchVue.Common.ApplicationBase.View;
using Keysight.BenchVue.Common.Automation;
using Keysight.BenchVue.Common.Resources.Resources;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.UI.Assets.Wsl;
using Keysight.BenchVue.Common.UI.Controls;
using Keysight.BenchVue.Common.UI.ErrorManager;
using Keysight.BenchVue.Common.UI.ViewModels;


namespace Keysight.BenchVue.Common.ApplicationBase.ViewModel.BottomRibbon
{
    /// <summary>
    /// Most handlers are protected virtual, so a derived ribbon can replace one reaction, such as
    /// which buttons a run mode disables, without redoing the subscriptions made in the
    /// constructor.
    /// </summary>
    public class BaseBottomRibbonViewModel : CommonBottomRibbonViewModel
    {
        /// <summary>
        /// The blackout manager is stored before any subscription is made, because the Stopped
        /// branch of the run-control handler and the connect/disconnect command both read it.
        /// </summary>
        public BaseBottomRibbonViewModel(BaseBlackoutManager baseBlackoutManager)
        {
            // Starts in the idle, connected state: Play is shown rather than Stop, and the
            // app-state controls stay usable until a run-control event says otherwise.
            ConnectedEnabled = true;
            IsConnected = true;
            PlayShowing = true;
            AppStateEnabled = true;
            BaseBlackoutManager = baseBlackoutManager;

            // BaseAppManager and BaseNotificationManager here go through the lazy properties
            // below, so this first access resolves them from BaseServiceLocator. Assigning those
            // properties later does not move these subscriptions to the new instance.
            BaseServiceLocator.BaseMobileManager.IsMobileEnabledChanged += MobileManager_IsMobileEnabledChanged;
            BaseAppManager.LanguageChanged += AppManager_LanguageChanged;
            BaseNotificationManager.NewNotification += NotificationManager_NewNotification;
            BaseAppManager.InstrumentConnectionViewVisibilityChanged += AppManager_InstrumentConnectionViewVisibilityChanged;
            BaseAppManager.RunControlEvent += ApplicationManager_RunControlEvent;
            BaseServiceLocator.BaseInstrumentManager.ConnectionResumed += BaseInstrumentManager_ConnectionResumed;
            BaseServiceLocator.BaseInstrumentManager.ConnectionPaused += BaseInstrumentManager_ConnectionPaused;
          

            // Automation events are wired only when the application is not standalone, so in
            // standalone mode this class never changes AutomationVisible or the three automation
            // payloads.
            if (!BaseAppManager.IsStandaloneApplication)
            {
                BaseServiceLocator.BaseAppService.BaseAutomationAppService.AutomationDesignModeChanged += AutomationInterop_AutomationDesignModeChanged;
                BaseServiceLocator.BaseAppService.BaseAutomationAppService.AutomationAppInUse += AutomationInterop_AutomationAppInUse;
                BaseServiceLocator.BaseAppService.BaseAutomationAppService.AutomationAppNotInUse += AutomationInterop_AutomationAppNotInUse;
            }

            // Initializes the gear menu header and tooltip from the current paused state. After
            // this they change only on pause/resume events or a language change.
            UpdateGearPauseResumeInstrumentStrings();
        }


        /// <summary>
        /// Each payload is fetched only while it is still null, so the first design-mode change
        /// fills them and later changes reuse them. A lookup that returns null is simply retried on
        /// the next change. The event arguments are not inspected.
        /// </summary>
        protected virtual void AutomationInterop_AutomationDesignModeChanged(object sender, AutomationDesignModeChangedArgs e)
        {
            if (StateAutomationPayload == null)
            {
                StateAutomationPayload = BaseServiceLocator.BaseAppService.BaseAutomationAppService.GetAutomationProperty("StateFileAutomationProperty");
            }

            if (DatalogAutomationPayload == null)
            {
                DatalogAutomationPayload = BaseServiceLocator.BaseAppService.BaseAutomationAppService.GetAutomationProperty("DatalogAutomationProperty");
            }

            if (ExportAutomationPayload == null)
            {
                ExportAutomationPayload = BaseServiceLocator.BaseAppService.BaseAutomationAppService.GetAutomationProperty("ExportAutomationProperty");
            }

        }

        /// <summary>
        /// These two handlers map the automation app's in-use notifications straight onto
        /// AutomationVisible; nothing else in the ribbon changes with them.
        /// </summary>
        protected virtual void AutomationInterop_AutomationAppNotInUse(object sender, EventArgs e)
        {
            AutomationVisible = false;
        }

        protected virtual void AutomationInterop_AutomationAppInUse(object sender, EventArgs e)
        {
            AutomationVisible = true;
        }

        /// <summary>
        /// Modes arrive as exact, case-sensitive strings, and any other value leaves every flag
        /// untouched. Started hides Play (showing Stop) and locks Save, Load and app state. Stopped
        /// restores Play, Export and app state, and restores Settings, Save and Load only when no
        /// blackout is active. WaitingForTrigger disables Settings and Export but not Save or Load.
        /// CancelWaitingForTrigger only brings Play back.
        /// </summary>
        protected virtual void ApplicationManager_RunControlEvent(object sender, RunControlArgs e)
        {
            if (e.CurrentMode == "Started")
            {
                PlayShowing = false;
                SaveEnabled = false;
                LoadEnabled = false;
                AppStateEnabled = false;
            }
            else if (e.CurrentMode == "Stopped")
            {
                PlayShowing = true;
                ExportEnabled = true;
                AppStateEnabled = true;

                // The blackout check is made at the moment of the stop, and this handler does not
                // revisit it when the blackout later clears.
                if (!BaseBlackoutManager.IsAnyBlackoutActive())
                {
                    SettingEnabled = true;
                    SaveEnabled = true;
                    LoadEnabled = true;
                }
            }
            else if (e.CurrentMode == "Aborting")
            {
                PlayShowing = false;
            }
            else if (e.CurrentMode == "WaitingForTrigger")
            {
                PlayShowing = false;
                SettingEnabled = false;
                ExportEnabled = false;
            }
            else if (e.CurrentMode == "CancelWaitingForTrigger")
            {
                PlayShowing = true;
            }
        }

        /// <summary>
        /// While the instrument connection view is visible, all six action controls are disabled.
        /// Hiding the view enables all six again regardless of run mode or blackouts, so a hide
        /// during a run re-enables Save and Load that the Started branch had disabled.
        /// </summary>
        protected virtual void AppManager_InstrumentConnectionViewVisibilityChanged(object sender, InstrumentConnectionViewVisibilityChangedEventArgs e)
        {
            if (e.IsVisible)
            {
                PlayPauseEnabled = false;
                ExportEnabled = false;
                SaveEnabled = false;
                LoadEnabled = false;
                MobileEnabled = false;
                SettingEnabled = false;
            }
            else
            {
                PlayPauseEnabled = true;
                ExportEnabled = true;
                SaveEnabled = true;
                LoadEnabled = true;
                MobileEnabled = true;
                SettingEnabled = true;
            }
        }

        /// <summary>
        /// Set by ToggleMobileClicked and cleared by the next mobile-enabled event. It marks that
        /// the Mobile button was disabled by a click and is waiting for the manager to report back.
        /// </summary>
        protected bool _toggleMobileButtonClicked;

        /// <summary>
        /// Only a change that follows a click re-enables the button, so changes raised from
        /// elsewhere update MobileOn without touching MobileEnabled. MobileOn always takes the
        /// reported state, overriding what ToggleMobileClicked set.
        /// </summary>
        protected virtual void MobileManager_IsMobileEnabledChanged(object sender, MobileEnabledEventArgs e)
        {
            if (_toggleMobileButtonClicked)
            {
                MobileEnabled = true;
                _toggleMobileButtonClicked = false;
            }

            MobileOn = e.IsEnabled;
        }

        /// <summary>
        /// The button is disabled before toggling, so repeated clicks wait for the changed event.
        /// MobileOn is read from IsRunning both before and after the toggle. If ToggleMobileRunning
        /// completes synchronously, the second read shows the new state at once; otherwise the
        /// handler above sets it when the event fires.
        /// </summary>
        public override void ToggleMobileClicked()
        {
            _toggleMobileButtonClicked = true;
            MobileEnabled = false;
            MobileOn = BaseMobileManager.IsRunning;
            BaseMobileManager.ToggleMobileRunning();

            MobileOn = BaseMobileManager.IsRunning;
        }

        /// <summary>
        /// An empty property name is the INotifyPropertyChanged convention for "all properties
        /// changed", which makes bindings re-read every localized getter. The pause/resume header
        /// and tooltip are stored in fields rather than read on demand, so they are refreshed
        /// explicitly afterwards.
        /// </summary>
        protected virtual void AppManager_LanguageChanged(object sender, LanguageChangedEventArgs e)
        {
            OnPropertyChanged(string.Empty);
            UpdateDefaultTooltips();
            UpdateGearPauseResumeInstrumentStrings();
        }

        protected virtual void NotificationManager_NewNotification(object sender, NotificationEventArgs e)
        {
            AddNotification(e);
        }

        /// <summary>
        /// Both additions happen inside the delegate handed to Utility.BeginInvokeSafe, so the
        /// ribbon's own list and CommonUIErrorManager each receive the notification from the same
        /// call. It is public, so other code can route a notification to the ribbon without raising
        /// the manager event.
        /// </summary>
        public void AddNotification(NotificationEventArgs e)
        {
            Utility.BeginInvokeSafe(() =>
            {
                AddNotification(e.Notification);
                CommonUIErrorManager.Instance.AddNotification(e.Notification);
            });
        }

        /// <summary>
        /// Supplied through the constructor and never replaced afterwards. It is read by the
        /// Stopped run-mode branch and by HandleConnectDisconnectCommand.
        /// </summary>
        public BaseBlackoutManager BaseBlackoutManager { get; private set; }

        /// <summary>
        /// Both branches use the same key, InstrumentConnectionPaused, so the hide removes exactly
        /// the blackout the show added. The method reads IsConnected but does not change it.
        /// </summary>
        public virtual void HandleConnectDisconnectCommand()
        {
            if (IsConnected)
            {
                BaseBlackoutManager.ShowBlackout("InstrumentConnectionPaused", new BaseBlackout("InstrumentConnectionPaused"));
            }
            else
            {
                BaseBlackoutManager.HideBlackout("InstrumentConnectionPaused");
            }
        }

        protected ICommand _ConnectDisconnectCommand;
        /// <summary>
        /// Created on first read and cached, so every binding receives the same command instance;
        /// the other command properties below follow the same pattern.
        /// </summary>
        public ICommand ConnectDisconnectCommand
        {
            get
            {
                if (_ConnectDisconnectCommand == null)
                {
                    _ConnectDisconnectCommand = new TypeSystem.RelayCommand(param => 
                    {
                        HandleConnectDisconnectCommand();
                    });
                }

                return _ConnectDisconnectCommand;
            }
        }

		/// <summary>
		/// Clears only the ribbon's own list; notifications already passed to CommonUIErrorManager
		/// are not removed here.
		/// </summary>
		public override void ClearNotificationsClicked()
        {
            NotificationsList.Clear();
        }

        public override void HandleAboutBoxCommand()
        {
            ShowAboutBox();
        }

        /// <summary>
        /// Fills the about box from localized strings and the running application version. A Pro
        /// license appends " Pro" to the subtitle and hides the upgrade link; otherwise the link is
        /// shown. Pop-in is disallowed until the modal dialog returns.
        /// </summary>
        public virtual void ShowAboutBox()
        {
            AboutBox aboutBox = new AboutBox();
            aboutBox.ApplicationName = CommonStrings.CommonApplicationTitle;
            aboutBox.ApplicationNameSubtitle = BaseConstants.ApplicationDisplayName;
            aboutBox.Copyright = CommonStrings.CommonApplicationCopyright;
            aboutBox.MatlabCopyright = CommonStrings.CommonApplicationCopyrightMatlab;
            aboutBox.ApplicationVersionInformation = BaseAppManager.GetApplicationVersion();
            aboutBox.SupportLink = new Uri(CommonStrings.CommonApplicationSupportURL);
            aboutBox.LicenseUpgradeLink = new Uri(CommonStrings.CommonApplicationLicenseURL);

            if (BaseServiceLocator.BaseLicenseManager.IsProVersionLicensed)
            {
                aboutBox.ApplicationNameSubtitle += " Pro";
                aboutBox.LicenseUpgradeVisibility = Visibility.Collapsed;
            }
            else
            {
                aboutBox.LicenseUpgradeVisibility = Visibility.Visible;
            }

            BaseAppManager.IsAbleToPopIn = false;
            aboutBox.ShowDialogModal(BaseServiceLocator.BaseAppService.BaseBenchAppService.IsPoppedIn);
            BaseAppManager.IsAbleToPopIn = true;
        }

        public override void NotificationClicked()
        {
            NotificationPopupOpen = true;
        }

        /// <summary>
        /// Toggles between pausing and resuming based on the manager's current state. The gear
        /// strings are not set here; they follow from the ConnectionPaused and ConnectionResumed
        /// events subscribed in the constructor.
        /// </summary>
        public override void PauseInstrumentCommunicationClicked()
        {
            if (!BaseServiceLocator.BaseInstrumentManager.IsConnectionPaused)
            {
                BaseServiceLocator.BaseInstrumentManager.PauseInstrumentCommunication();
            }
            else
            {
                BaseServiceLocator.BaseInstrumentManager.ResumeInstrumentConnection();
            }
        }

        /// <summary>
        /// Backing field for the gear menu entry that flips between pause and resume wording. This
        /// setter and the tooltip setter below raise a change notification even when the value is
        /// unchanged.
        /// </summary>
        protected string _GearPauseResumeInstrumentHeader;
        public string GearPauseResumeInstrumentHeader
        {
            get { return _GearPauseResumeInstrumentHeader; }
            set
            {
                _GearPauseResumeInstrumentHeader = value;
                RaiseChanged(() => GearPauseResumeInstrumentHeader);
            }
        }

        protected string _GearPauseResumeInstrumentToolTip;
        public string GearPauseResumeInstrumentToolTip
        {
            get { return _GearPauseResumeInstrumentToolTip; }
            set
            {
                _GearPauseResumeInstrumentToolTip = value;
                RaiseChanged(() => GearPauseResumeInstrumentToolTip);
            }
        }

        /// <summary>
        /// These four getters read the localized strings on every call, unlike the stored combined
        /// header and tooltip above.
        /// </summary>
        public string GearPauseInstrumentHeader
        {
            get { return CommonStrings.CommonUIGearIconPauseInstrumentCommunication; }
        }

        public string GearPauseInstrumentToolTip
        {
            get { return CommonStrings.CommonUIGearIconPauseInstrumentCommunicationToolTip; }
        }

        public string GearResumeInstrumentHeader
        {
            get { return CommonStrings.CommonUIGearIconResumeInstrumentCommunication; }
        }

        public string GearResumeInstrumentToolTip
        {
            get { return CommonStrings.CommonUIGearIconResumeInstrumentCommunicationToolTip; }
        }


        /// <summary>
        /// The entry names the action currently available: while communication runs it shows the
        /// pause text, and once paused it shows the resume text.
        /// </summary>
        public void UpdateGearPauseResumeInstrumentStrings()
        {
            if (!BaseServiceLocator.BaseInstrumentManager.IsConnectionPaused)
            {
                GearPauseResumeInstrumentHeader = GearPauseInstrumentHeader;
                GearPauseResumeInstrumentToolTip = GearPauseInstrumentToolTip;
            }
            else
            {
                GearPauseResumeInstrumentHeader = GearResumeInstrumentHeader;
                GearPauseResumeInstrumentToolTip = GearResumeInstrumentToolTip;
            }
        }

        protected virtual void BaseInstrumentManager_ConnectionResumed(object sender, EventArgs e)
        {
            UpdateGearPauseResumeInstrumentStrings();
        }

        protected virtual void BaseInstrumentManager_ConnectionPaused(object sender, EventArgs e)
        {
            UpdateGearPauseResumeInstrumentStrings();
        }

        public override void ExportOpenClicked()
        {
            ExportPopupOpen = true;
        }

        /// <summary>
        /// PlayShowing decides the action: true starts a run and false stops it. This click does
        /// not flip the flag; the run-control events do.
        /// </summary>
        public override void PlayPauseClicked()
        {
            if (PlayShowing)
            {
                BaseAppManager.PlayPressed();
            }
            else
            {
                BaseAppManager.StopPressed();
            }
        }

		public string GearAboutHeader
        {
            get { return CommonStrings.CommonUIGearIconAbout;  }
        }

        public string GearSettingsHeader
        {
            get { return CommonStrings.CommonUIGearIconSettings; }
        }

        /// <summary>
        /// Returns a fixed string that is not localized, unlike the other gear headers, so a
        /// language change leaves it as it is.
        /// </summary>
        public string GearWslDisplaySettingsHeader
        {
            get { return "Dev: Wsl Display Settings"; }
        }

        protected ICommand _SettingsCommand;
        public ICommand SettingsCommand
        {
            get
            {
                if (_SettingsCommand == null)
                {
                    _SettingsCommand = new RelayCommand(param => 
                    {
                        HandleSettingsCommand();
                    });
                }

                return _SettingsCommand;
            }
        }

        /// <summary>
        /// IsAbleToPopIn is cleared for the whole modal settings dialog and restored once
        /// ShowSettings returns.
        /// </summary>
        public void HandleSettingsCommand()
        {
            BaseAppManager.IsAbleToPopIn = false;
            ShowSettings();
            BaseAppManager.IsAbleToPopIn = true;
        }

        /// <summary>
        /// A translated view is created on each call and paired with a view model resolved from
        /// BaseServiceLocator. OnOK is called only when the dialog returns true, so on cancel it is
        /// skipped.
        /// </summary>
        public void ShowSettings()
        {
            BaseSettingsView settingsView = AppTemplateClassFactory.Instance.CreateTranslatedInstance<BaseSettingsView>();
            BaseSettingsViewModel settingsViewModel = BaseServiceLocator.Resolve<BaseSettingsViewModel>();
            settingsView.DataContext = settingsViewModel;

            if (settingsView.ShowDialogModal(BaseServiceLocator.BaseAppService.BaseBenchAppService.IsPoppedIn).Value)
            {
                settingsViewModel.OnOK();
            }
        }

        protected ICommand _WslDisplaySettingsCommand;
        public ICommand WslDisplaySettingsCommand
        {
            get
            {
                if (_WslDisplaySettingsCommand == null)
                {
                    _WslDisplaySettingsCommand = new RelayCommand(param => 
                    {
                        HandleWslDisplaySettingsCommand();
                    });
                }

                return _WslDisplaySettingsCommand;
            }
        }

        /// <summary>
        /// Opens a non-modal window with its own taskbar entry. Each call creates another window,
        /// and unlike the modal dialogs it does not touch IsAbleToPopIn.
        /// </summary>
        public void HandleWslDisplaySettingsCommand()
        {
            Window window = new WslDisplaySettingsDialog();
            window.ShowInTaskbar = true;
            window.Show();
        }

        /// <summary>
        /// Resolved from BaseServiceLocator on first read unless a value was assigned first, and
        /// assigning null makes the next read resolve again. BaseNotificationManager and
        /// BaseMobileManager below work the same way.
        /// </summary>
        private BaseAppManager _BaseAppManager;
        public BaseAppManager BaseAppManager
        {
            get
            {
                if (_BaseAppManager == null)
                {
                    _BaseAppManager = BaseServiceLocator.BaseAppManager;
                }

                return _BaseAppManager;
            }
            set
            {
                _BaseAppManager = value;
            }
        }
        private BaseNotificationManager _BaseNotificationManager;
        public BaseNotificationManager BaseNotificationManager
        {
            get
            {
                if (_BaseNotificationManager == null)
                {
                    _BaseNotificationManager = BaseServiceLocator.BaseNotificationManager;
                }

                return _BaseNotificationManager;
            }
            set
            {
                _BaseNotificationManager = value;
            }
        }
        private BaseMobileManager _BaseMobileManager;
        public BaseMobileManager BaseMobileManager
        {
            get
            {
                if (_BaseMobileManager == null)
                {
                    _BaseMobileManager = BaseServiceLocator.BaseMobileManager;
                }

                return _BaseMobileManager;
            }
            set
            {
                _BaseMobileManager = value;
            }
        }

        /// <summary>
        /// Opens the save-state dialog. SaveStateClicked and LoadStateClicked below do nothing in
        /// this class, so saving and loading run through this command and
        /// LoadInstrumentStateCommand.
        /// </summary>
        protected ICommand _SaveInstrumentStateCommand;
        public ICommand SaveInstrumentStateCommand
        {
            get
            {
                if (_SaveInstrumentStateCommand == null)
                {
                    _SaveInstrumentStateCommand = new RelayCommand(param => 
                    {
                        HandleSaveInstrumentStateCommand();
                    });
                }

                return _SaveInstrumentStateCommand;
            }
        }

        public override void SaveStateClicked()
        {
        }

        protected ICommand _LoadInstrumentStateCommand;
        public ICommand LoadInstrumentStateCommand
        {
            get
            {
                if (_LoadInstrumentStateCommand == null)
                {
                    _LoadInstrumentStateCommand = new RelayCommand(param => 
                    {
                        HandleLoadInstrumentStateCommand();
                    });
                }

                return _LoadInstrumentStateCommand;
            }
        }

        public override void LoadStateClicked()
        {
        }

        /// <summary>
        /// The visibility backing fields are protected, so a derived class can assign them without
        /// raising a change notification. The setters always notify.
        /// </summary>
        protected Visibility _PlayVisibility;
        public Visibility PlayVisibility
        {
            get
            {
                return _PlayVisibility;
            }
            set
            {
                _PlayVisibility = value;
                RaiseChanged(() => PlayVisibility);
            }
        }

        protected Visibility _GearVisibility;
        public Visibility GearVisibility
        {
            get
            {
                return _GearVisibility;
            }
            set
            {
                _GearVisibility = value;
                RaiseChanged(() => GearVisibility);
            }
        }

        protected Visibility _MobileVisibility;
        public Visibility MobileVisibility
        {
            get
            {
                return _MobileVisibility;
            }
            set
            {
                _MobileVisibility = value;
                RaiseChanged(() => MobileVisibility);
            }
        }

        protected Visibility _SaveVisibility;
        public Visibility SaveVisibility
        {
            get
            {
                return _SaveVisibility;
            }
            set
            {
                _SaveVisibility = value;
                RaiseChanged(() => SaveVisibility);
            }
        }

        protected Visibility _LoadVisibility;
        public Visibility LoadVisibility
        {
            get
            {
                return _LoadVisibility;
            }
            set
            {
                _LoadVisibility = value;
                RaiseChanged(() => LoadVisibility);
            }
        }

        protected Visibility _NotificationsVisibility;
        public Visibility NotificationsVisibility
        {
            get
            {
                return _NotificationsVisibility;
            }
            set
            {
                _NotificationsVisibility = value;
                RaiseChanged(() => NotificationsVisibility);
            }
        }

        protected Visibility _ExportVisibility;
        public Visibility ExportVisibility
        {
            get
            {
                return _ExportVisibility;
            }
            set
            {
                _ExportVisibility = value;
                RaiseChanged(() => ExportVisibility);
            }
        }

        public virtual void HandleSaveInstrumentStateCommand()
        {
            ShowSaveStateDialog();
        }

        /// <summary>
        /// The dialog suggests a name from the connected instrument's model number: model M gives
        /// "M State.state". It opens in the state manager's last directory or, when that is null or
        /// empty, in the default state folder under the documents directory.
        /// </summary>
        public virtual void ShowSaveStateDialog()
        {
            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
            dlg.DefaultExt = ".state";
            dlg.Filter = CommonStrings.CommonUIStateSaveFileFilter + " (*.state)|*.state";

            string stateModelName = BaseServiceLocator.BaseInstrumentManager.InstrumentResource.Instrument.ModelNumber;

            dlg.FileName = stateModelName + " State.state";

            string StateDirectory = string.IsNullOrEmpty(BaseServiceLocator.BaseStateManager.StateDirectory) ?
                Constant.StateFileDirectoryForApp(BaseConstants.DocumentsDirectory) : BaseServiceLocator.BaseStateManager.StateDirectory;
            dlg.InitialDirectory = StateDirectory;

            // Pop-in is disabled only while the file dialog is open.
            BaseAppManager.IsAbleToPopIn = false;
            System.Windows.Forms.DialogResult result = dlg.ShowDialog();
            BaseAppManager.IsAbleToPopIn = true;
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // Saving is skipped when the trimmed name is empty. The stored directory is
                    // taken from the untrimmed name.
                    string input = dlg.FileName.Trim();
                    if (input != string.Empty)
                    {
                        // Either inner catch sets ErrorsFound, so the success notification is
                        // raised only when the save and the directory update both completed.
                        bool ErrorsFound = false;
                        try
                        {
                            // StateDirectory is updated only after SaveStateToFile returns, so
                            // after a failed save the next dialog still opens in the previous
                            // folder.
                            BaseServiceLocator.BaseStateManager.SaveStateToFile(input);
                            BaseServiceLocator.BaseStateManager.StateDirectory = System.IO.Path.GetDirectoryName(dlg.FileName);
                        }
                        catch (StateSaveFailedException ex)
                        {
                            // Both inner catches build the same message: the failure text, a blank
                            // line, then the exception message.
                            ErrorsFound = true;

                            string msg = BaseStrings.StateFile_SaveFailed;
                            msg += "\n\n" + ex.Message;
                            BaseNotificationManager.RaiseNotification(msg, CommonErrorSeverity.Error);
                        }
                        catch (Exception ex)
                        {
                            ErrorsFound = true;

                            string msg = BaseStrings.StateFile_SaveFailed;
                            msg += "\n\n" + ex.Message;
                            BaseNotificationManager.RaiseNotification(msg, CommonErrorSeverity.Error);
                        }

                        if (!ErrorsFound)
                        {
                            string msg = BaseStrings.StateFile_Saved;
                            BaseNotificationManager.RaiseNotification(msg);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reached only by exceptions thrown outside the inner try, such as from
                    // trimming the file name or from the notification calls. This message joins
                    // the text with a space instead of a blank line.
                    string msg = BaseStrings.StateFile_SaveFailed;
                    msg += " " + ex.Message;
                    BaseNotificationManager.RaiseNotification(msg, CommonErrorSeverity.Error);
                }
            }

            // The save popup is closed whether the user saved, failed or cancelled.
            SavePopupOpen = false;
        }

        public virtual void HandleLoadInstrumentStateCommand()
        {
            ShowLoadStateDialog();
        }

        /// <summary>
        /// Unlike saving, no file name or starting folder is suggested. A name that is empty after
        /// trimming, or that does not exist on disk, is ignored without any notification.
        /// </summary>
        protected virtual void ShowLoadStateDialog()
        {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.DefaultExt = ".state";
            dlg.Filter = CommonStrings.CommonUIStateSaveFileFilter + " (*.state)|*.state";

            BaseAppManager.IsAbleToPopIn = false;
            System.Windows.Forms.DialogResult result = dlg.ShowDialog();
            BaseAppManager.IsAbleToPopIn = true;
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                string filename = dlg.FileName.Trim();
                if (filename != string.Empty
                    && System.IO.File.Exists(filename))
                {
                    // Each failure kind raises its own error notification and writes the full
                    // exception to the log. ErrorsFound keeps the success notification from
                    // following it.
                    bool ErrorsFound = false;
                    try
                    {
                        BaseServiceLocator.BaseStateManager.LoadStateFromFile(filename);
                    }
                    catch (StateLoadFailedException ex)
                    {
                        ErrorsFound = true;

                        string msg = CommonStrings.NOTIFICATION_MESSAGE_StateFileLoadFailed;

                        BaseNotificationManager.RaiseNotification(msg, CommonErrorSeverity.Error);
                        BenchVueLogger.Instance.LogError(ex.ToString());
                    }
                    catch (StateLoadFailedWrongVersionException ex)
                    {
                        ErrorsFound = true;

                        // The version carried by the exception is passed as both format arguments.
                        string version = ex.StateVersion;
                        string msg = string.Format(BaseStrings.StateFile_VersionIncompatible, version, version);

                        BaseNotificationManager.RaiseNotification(msg, CommonErrorSeverity.Error);
                        BenchVueLogger.Instance.LogError(ex.ToString());
                    }
                    catch (StateLoadFailedWrongInstrumentException ex)
                    {
                        ErrorsFound = true;

                        // The message names the connected instrument's model, then adds the
                        // manufacturer and model carried by the exception after a blank line.
                        string model = BaseServiceLocator.BaseInstrumentManager.InstrumentResource.Instrument.ModelNumber;
                        string msg = string.Format(BaseStrings.StateFile_InsturmentIncompatible, model);
                        msg += string.Format("\n\n{0} {1}", ex.Manufacturer, ex.Model);

                        BaseNotificationManager.RaiseNotification(msg, CommonErrorSeverity.Error);
                        BenchVueLogger.Instance.LogError(ex.ToString());
                    }
                    catch (StateLoadFailedInstrumentErrors ex)
                    {
                        ErrorsFound = true;

                        // Builds one line per error. Errors A and B give "\nA\nB\n", which is
                        // trimmed to "\nA\nB" and appended to the base message. With no errors,
                        // the lone "\n" trims to empty and nothing is appended.
                        string errorMessages = "\n";
                        foreach (string error in ex.Errors)
                        {
                            errorMessages += error + "\n";
                        }
                        errorMessages = errorMessages.TrimEnd('\n');

                        string msg = string.Format(BaseStrings.StateFile_LoadInstrumentErrors);
                        if (!string.IsNullOrEmpty(errorMessages))
                        {
                            msg += errorMessages;
                        }

                        BaseNotificationManager.RaiseNotification(msg, CommonErrorSeverity.Error);
                        BenchVueLogger.Instance.LogError(ex.ToString());
                    }
                    catch (Exception ex)
                    {
                        ErrorsFound = true;

                        // Any other failure appends the exception message after a space.
                        string msg = CommonStrings.NOTIFICATION_MESSAGE_StateFileLoadFailed;
                        msg += " " + ex.Message;

                        BaseNotificationManager.RaiseNotification(msg, CommonErrorSeverity.Error);
                        BenchVueLogger.Instance.LogError(ex.ToString());
                    }

                    if (!ErrorsFound)
                    {
                        string msg = BaseStrings.StateFile_Loaded;
                        BaseNotificationManager.RaiseNotification(msg);
                    }
                }
            }
        }

        /// <summary>
        /// Virtual and empty in this class; a derived ribbon may override it.
        /// </summary>
        public virtual void Update()
        {

        }
    }
}
