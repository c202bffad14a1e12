// Stand-in for the suite's common view models (Keysight.BenchVue.Common.UI.ViewModels): the state
// of the bottom ribbon's buttons, pop-ups and notification list, and the commands of the hooks its
// buttons call.
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Keysight.BenchVue.Common.Automation;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.UI.ErrorManager;

namespace Keysight.BenchVue.Common.UI.ViewModels
{
    public class CommonBottomRibbonViewModel : ViewModelBase
    {
        private bool _connectedEnabled, _isConnected, _playShowing, _playPauseEnabled, _appStateEnabled, _automationVisible;
        private bool _saveEnabled, _loadEnabled, _exportEnabled, _settingEnabled, _mobileEnabled, _mobileOn;
        private bool _notificationPopupOpen, _exportPopupOpen, _savePopupOpen;
        private BenchVueAutomationProperty _stateAutomationPayload, _datalogAutomationPayload, _exportAutomationPayload;
        private ICommand _aboutBoxCommand, _pauseInstrumentCommunicationCommand, _playPauseCommand, _saveStateCommand, _loadStateCommand;
        private ICommand _exportOpenCommand, _notificationCommand, _clearNotificationsCommand, _toggleMobileCommand;

        /// <summary>The ribbon's buttons start enabled; the app disables them while they cannot be used.</summary>
        public CommonBottomRibbonViewModel()
        {
            NotificationsList = new ObservableCollection<NotificationMessageModel>();
            PlayPauseEnabled = SaveEnabled = LoadEnabled = ExportEnabled = SettingEnabled = MobileEnabled = true;
        }

        public bool ConnectedEnabled { get { return _connectedEnabled; } set { Set(ref _connectedEnabled, value); } }
        public bool IsConnected { get { return _isConnected; } set { Set(ref _isConnected, value); } }
        public bool PlayShowing { get { return _playShowing; } set { Set(ref _playShowing, value); } }
        public bool PlayPauseEnabled { get { return _playPauseEnabled; } set { Set(ref _playPauseEnabled, value); } }
        public bool AppStateEnabled { get { return _appStateEnabled; } set { Set(ref _appStateEnabled, value); } }
        public bool AutomationVisible { get { return _automationVisible; } set { Set(ref _automationVisible, value); } }
        public bool SaveEnabled { get { return _saveEnabled; } set { Set(ref _saveEnabled, value); } }
        public bool LoadEnabled { get { return _loadEnabled; } set { Set(ref _loadEnabled, value); } }
        public bool ExportEnabled { get { return _exportEnabled; } set { Set(ref _exportEnabled, value); } }
        public bool SettingEnabled { get { return _settingEnabled; } set { Set(ref _settingEnabled, value); } }
        public bool MobileEnabled { get { return _mobileEnabled; } set { Set(ref _mobileEnabled, value); } }
        public bool MobileOn { get { return _mobileOn; } set { Set(ref _mobileOn, value); } }
        public bool NotificationPopupOpen { get { return _notificationPopupOpen; } set { Set(ref _notificationPopupOpen, value); } }
        public bool ExportPopupOpen { get { return _exportPopupOpen; } set { Set(ref _exportPopupOpen, value); } }
        public bool SavePopupOpen { get { return _savePopupOpen; } set { Set(ref _savePopupOpen, value); } }
        public BenchVueAutomationProperty StateAutomationPayload { get { return _stateAutomationPayload; } set { Set(ref _stateAutomationPayload, value); } }
        public BenchVueAutomationProperty DatalogAutomationPayload { get { return _datalogAutomationPayload; } set { Set(ref _datalogAutomationPayload, value); } }
        public BenchVueAutomationProperty ExportAutomationPayload { get { return _exportAutomationPayload; } set { Set(ref _exportAutomationPayload, value); } }

        public ObservableCollection<NotificationMessageModel> NotificationsList { get; private set; }

        public ICommand AboutBoxCommand
        {
            get { return _aboutBoxCommand ?? (_aboutBoxCommand = new RelayCommand(param => HandleAboutBoxCommand())); }
        }

        public ICommand PauseInstrumentCommunicationCommand
        {
            get { return _pauseInstrumentCommunicationCommand ?? (_pauseInstrumentCommunicationCommand = new RelayCommand(param => PauseInstrumentCommunicationClicked())); }
        }

        public ICommand PlayPauseCommand
        {
            get { return _playPauseCommand ?? (_playPauseCommand = new RelayCommand(param => PlayPauseClicked())); }
        }

        public ICommand SaveStateCommand
        {
            get { return _saveStateCommand ?? (_saveStateCommand = new RelayCommand(param => SaveStateClicked())); }
        }

        public ICommand LoadStateCommand
        {
            get { return _loadStateCommand ?? (_loadStateCommand = new RelayCommand(param => LoadStateClicked())); }
        }

        public ICommand ExportOpenCommand
        {
            get { return _exportOpenCommand ?? (_exportOpenCommand = new RelayCommand(param => ExportOpenClicked())); }
        }

        public ICommand NotificationCommand
        {
            get { return _notificationCommand ?? (_notificationCommand = new RelayCommand(param => NotificationClicked())); }
        }

        public ICommand ClearNotificationsCommand
        {
            get { return _clearNotificationsCommand ?? (_clearNotificationsCommand = new RelayCommand(param => ClearNotificationsClicked())); }
        }

        public ICommand ToggleMobileCommand
        {
            get { return _toggleMobileCommand ?? (_toggleMobileCommand = new RelayCommand(param => ToggleMobileClicked())); }
        }

        public void AddNotification(NotificationMessageModel notification)
        {
            NotificationsList.Add(notification);
        }

        /// <summary>Re-reads the buttons' tool tips after a language change; the stand-in buttons have none.</summary>
        public void UpdateDefaultTooltips()
        {
        }

        public virtual void ToggleMobileClicked() { }
        public virtual void ClearNotificationsClicked() { }
        public virtual void HandleAboutBoxCommand() { }
        public virtual void NotificationClicked() { }
        public virtual void PauseInstrumentCommunicationClicked() { }
        public virtual void ExportOpenClicked() { }
        public virtual void PlayPauseClicked() { }
        public virtual void SaveStateClicked() { }
        public virtual void LoadStateClicked() { }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            OnPropertyChanged(propertyName);
        }
    }
}
