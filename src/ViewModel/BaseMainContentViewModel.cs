/*
 * Drives the main content area: it holds the bottom ribbon and blackout view models, keeps the
 * large-mode and small-mode tab selections in step, and exposes cached relay commands that forward
 * to managers fetched from the service locator. The constructor subscribes to the blackout
 * manager's show, hide and update events. ShowHideBlackout builds a fresh blackout view model for
 * each event from the blackout's Type string, switches ribbon buttons on or off, and routes the
 * result by TargetView. UpdateBlackout then pushes progress into the blackout view models that are
 * already in place. BaseBottomRibbonViewModel must be assigned before Init runs or any blackout
 * event arrives, because both use it directly.
 */
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.Model.Export;
using Keysight.BenchVue.Common.ApplicationBase.ViewModel.BottomRibbon;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.UI.Controls;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Keysight.BenchVue.Common.ApplicationBase.ViewModel
{
	public class BaseMainContentViewModel : ViewModelBase
	{
		/// <summary>
		/// Backing field for the ribbon. Nothing in this class creates a ribbon, so it stays null
		/// until it is assigned through the property or by a subclass.
		/// </summary>
		protected BaseBottomRibbonViewModel _BaseBottomRibbonViewModel;
		public BaseBottomRibbonViewModel BaseBottomRibbonViewModel
		{
			get { return _BaseBottomRibbonViewModel; }
			set 
			{
				_BaseBottomRibbonViewModel = value;
				RaiseChanged(() => BaseBottomRibbonViewModel);
			}
		}

		BaseAppManager _BaseAppManager;
		/// <summary>
		/// Fetched from the service locator on the first get and cached after that. Assigning null
		/// makes the next get fetch it again. The setter raises no change notification.
		/// </summary>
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

		protected BaseBlackoutViewModel _BlackoutViewModel;
		/// <summary>
		/// Replaced as a whole object on each "Global" show or hide rather than changed in place,
		/// so RaiseChanged is what lets bindings see the new blackout.
		/// </summary>
		public BaseBlackoutViewModel BlackoutViewModel
		{
			get { return _BlackoutViewModel; }
			set
			{
				_BlackoutViewModel = value;
				RaiseChanged(() => BlackoutViewModel);
			}
		}

		#region Command : InstrumentConnectionLostReconnectCommand
		protected ICommand _InstrumentConnectionLostReconnectCommand;
		/// <summary>
		/// Created on the first get and cached, so every caller shares one instance and the command
		/// parameter is ignored. The connection-lost, unable-to-connect and unable-to-initialize
		/// blackouts all offer this same command as their action.
		/// </summary>
		public ICommand InstrumentConnectionLostReconnectCommand
		{
			get
			{
				if (_InstrumentConnectionLostReconnectCommand == null)
				{
					_InstrumentConnectionLostReconnectCommand = new RelayCommand(
						param => HandleInstrumentConnectionLostReconnectCommand()
						);
				}
				return _InstrumentConnectionLostReconnectCommand;
			}
		}

		/// <summary>
		/// Virtual, so a subclass can replace what the reconnect action does without changing the
		/// blackout setup that offers it.
		/// </summary>
		public virtual void HandleInstrumentConnectionLostReconnectCommand()
		{
			BaseServiceLocator.BaseInstrumentManager.Reconnect();
		}
		#endregion

		#region Command : InstrumentConnectionPausedResumeCommand
		protected ICommand _InstrumentConnectionPausedResumeCommand;
		/// <summary>
		/// Offered as the single action on the connection-paused blackout. It is cached on the
		/// first get like the other commands.
		/// </summary>
		public ICommand InstrumentConnectionPausedResumeCommand
		{
			get
			{
				if (_InstrumentConnectionPausedResumeCommand == null)
				{
					_InstrumentConnectionPausedResumeCommand = new RelayCommand(
						param => HandleInstrumentConnectionPausedResumeCommand()
						);
				}
				return _InstrumentConnectionPausedResumeCommand;
			}
		}

		/// <summary>
		/// Asks the instrument manager to resume a paused connection. Hiding the blackout is left
		/// to whatever events the managers raise afterwards.
		/// </summary>
		public virtual void HandleInstrumentConnectionPausedResumeCommand()
		{
			BaseServiceLocator.BaseInstrumentManager.ResumeInstrumentConnection();
		}
		#endregion

		#region Command : InstrumentKeyPressedResumeCommand

		protected ICommand _InstrumentKeyPressedResumeCommand;
		/// <summary>
		/// Offered as the action on the instrument key-pressed blackout, which appears when a
		/// front-panel key interrupts the session.
		/// </summary>
		public ICommand InstrumentKeyPressedResumeCommand
		{
			get
			{
				if (_InstrumentKeyPressedResumeCommand == null)
				{
					_InstrumentKeyPressedResumeCommand = new RelayCommand(
						param => HandleInstrumentKeyPressedResumeCommand()
						);
				}
				return _InstrumentKeyPressedResumeCommand;
			}
		}

		/// <summary>
		/// Resumes after the front-panel key press. The blackout itself is removed only by a later
		/// hide event.
		/// </summary>
		public virtual void HandleInstrumentKeyPressedResumeCommand()
		{
			BaseServiceLocator.BaseInstrumentManager.ResumeAfterFrontPanelKeyPress();
		}
		#endregion

		#region Command : InstrumentFirmwareUnsupportedWebpageCommand
		protected ICommand _InstrumentFirmwareUnsupportedWebpageCommand;
		/// <summary>
		/// Offered as the action on the firmware-unsupported blackout.
		/// </summary>
		public ICommand InstrumentFirmwareUnsupportedWebpageCommand
		{
			get
			{
				if (_InstrumentFirmwareUnsupportedWebpageCommand == null)
				{
					_InstrumentFirmwareUnsupportedWebpageCommand = new RelayCommand(
						param => HandleInstrumentFirmwareUnsupportedWebpageCommand()
						);
				}
				return _InstrumentFirmwareUnsupportedWebpageCommand;
			}
		}

		/// <summary>
		/// Goes through the BaseAppManager property, so on first use this lazily fetches the app
		/// manager from the service locator.
		/// </summary>
		public virtual void HandleInstrumentFirmwareUnsupportedWebpageCommand()
		{
			BaseAppManager.OpenInstrumentFirmwareUnsupportedHelp();
		}
		#endregion

		protected int _LargeModeTabControlSelectedIndex;
		/// <summary>
		/// Setting this index also sets the small-mode index to the same value, so both tab
		/// controls always show the same tab.
		/// </summary>
		public int LargeModeTabControlSelectedIndex
		{
			get { return _LargeModeTabControlSelectedIndex; }
			set { SetLargeModeTabControlSelectedIndex(value); }
		}

		/// <summary>
		/// Writes both backing fields directly instead of going through the other property, which
		/// avoids the two setters calling each other without end. For example, setting index 2 here
		/// leaves both fields at 2 and raises both change notifications.
		/// </summary>
		protected virtual void SetLargeModeTabControlSelectedIndex(int index)
		{
			_LargeModeTabControlSelectedIndex = index;
			RaiseChanged(() => LargeModeTabControlSelectedIndex);

			_SmallModeTabControlSelectedIndex = index;
			RaiseChanged(() => SmallModeTabControlSelectedIndex);
		}

		protected int _SmallModeTabControlSelectedIndex;
		/// <summary>
		/// Mirrors the large-mode index. Setting either one updates both.
		/// </summary>
		public int SmallModeTabControlSelectedIndex
		{
			get { return _SmallModeTabControlSelectedIndex; }
			set { SetSmallModeTabControlSelectedIndex(value); }
		}

		/// <summary>
		/// Same pairing as the large-mode setter, in reverse order: small first, then large, each
		/// followed by its notification.
		/// </summary>
		protected virtual void SetSmallModeTabControlSelectedIndex(int index)
		{
			_SmallModeTabControlSelectedIndex = index;
			RaiseChanged(() => SmallModeTabControlSelectedIndex);
			_LargeModeTabControlSelectedIndex = index;
			RaiseChanged(() => LargeModeTabControlSelectedIndex);
		}

		protected TabItem _LargeModeTabControlSelectedItem;
		/// <summary>
		/// Unlike the indices, the selected tab items are tracked separately. Setting this does not
		/// change the small-mode item.
		/// </summary>
		public TabItem LargeModeTabControlSelectedItem
		{
			get { return _LargeModeTabControlSelectedItem; }
			set
			{
				_LargeModeTabControlSelectedItem = value;
				RaiseChanged(() => LargeModeTabControlSelectedItem);
			}
		}

        /// <summary>
        /// Sets the same field and raises the same notification as the property setter, as a
        /// virtual hook that subclasses can override.
        /// </summary>
        protected virtual void SetLargeModeTabControlSelectedItemToViewModel(TabItem item)
        {
            _LargeModeTabControlSelectedItem = item;
            RaiseChanged(() => LargeModeTabControlSelectedItem);
        }

        protected TabItem _SmallModeTabControlSelectedItem;
		/// <summary>
		/// Routed through a virtual method so subclasses can intercept selection of the small-mode
		/// item.
		/// </summary>
		public TabItem SmallModeTabControlSelectedItem
		{
			get { return _SmallModeTabControlSelectedItem; }
			set { SetSmallModeTabControlSelectedItemToViewModel(value); }
		}

        protected virtual void SetSmallModeTabControlSelectedItemToViewModel(TabItem item)
        {
            _SmallModeTabControlSelectedItem = item;
            RaiseChanged(() => SmallModeTabControlSelectedItem);
        }

        protected bool _IsDataViewer;
		/// <summary>
		/// Plain notifying flag. Init decides data-viewer mode from the app manager's flag, not
		/// from this property.
		/// </summary>
		public bool IsDataViewer
		{
			get { return _IsDataViewer; }
			set 
			{
				_IsDataViewer = value;
				RaiseChanged(() =>  IsDataViewer);
			}
		}

		/// <summary>
		/// Resolved once in the constructor. ShowHideBlackout and UpdateBlackout use its Views map
		/// to route blackouts to individual views.
		/// </summary>
		private BaseViewManager _BaseViewManager;
		private BaseExportManager _BaseExportManager;

		/// <summary>
		/// Resolves the managers once, then creates the initial blackout view model through the
		/// factory so BlackoutViewModel is not null before the first event. The blackout manager
		/// must be resolved before its events are subscribed. The handlers are virtual, so subclass
		/// overrides take effect even though the subscription happens in the base constructor.
		/// </summary>
		public BaseMainContentViewModel()
		{
			_BaseViewManager = BaseServiceLocator.BaseViewManager;
			_BaseExportManager = BaseServiceLocator.BaseExportManager;
            _BaseBlackoutManager = BaseServiceLocator.Resolve<BaseBlackoutManager>();

            BlackoutViewModel = AppTemplateClassFactory.Instance.CreateTranslatedInstance<BaseBlackoutViewModel>();
			_BaseBlackoutManager.ShowBlackoutEvent		+= new EventHandler<ShowBlackoutEventArgs>(BlackoutManager_ShowBlackout);
			_BaseBlackoutManager.HideBlackoutEvent		+= new EventHandler<HideBlackoutEventArgs>(BlackoutManager_HideBlackout);
			_BaseBlackoutManager.UpdateBlackoutEvent	+= new EventHandler<UpdateBlackoutEventArgs>(BlackoutManager_UpdateBlackout);
		}

		/// <summary>
		/// Call this only after BaseBottomRibbonViewModel has been assigned, because data-viewer
		/// mode changes ribbon properties directly.
		/// </summary>
		public virtual void Init()
		{
            if (BaseServiceLocator.BaseAppManager.IsDataViewer)
            {
                SetDataViewerMode();
            }
        }

        /// <summary>
        /// Data-viewer mode hides play, gear, save, load, mobile and notifications on the ribbon.
        /// It leaves export alone, which the export and data-log blackouts still toggle.
        /// </summary>
        public virtual void SetDataViewerMode()
        {
            BaseBottomRibbonViewModel.PlayVisibility = System.Windows.Visibility.Collapsed;
			BaseBottomRibbonViewModel.GearVisibility = System.Windows.Visibility.Collapsed;
			BaseBottomRibbonViewModel.SaveVisibility = System.Windows.Visibility.Collapsed;
			BaseBottomRibbonViewModel.LoadVisibility = System.Windows.Visibility.Collapsed;
			BaseBottomRibbonViewModel.MobileVisibility = System.Windows.Visibility.Collapsed;
			BaseBottomRibbonViewModel.NotificationsVisibility = System.Windows.Visibility.Collapsed;
        }

		/// <summary>
		/// Passes the blackout info through unchanged with visibility set to true.
		/// </summary>
		protected virtual void BlackoutManager_ShowBlackout(object sender, ShowBlackoutEventArgs e)
		{
			ShowHideBlackout(true, e.BlackoutInfo);
		}

		/// <summary>
		/// Hiding uses the same routine as showing, so a hide for a given Type undoes the ribbon
		/// changes its show made.
		/// </summary>
		protected virtual void BlackoutManager_HideBlackout(object sender, HideBlackoutEventArgs e)
		{
			ShowHideBlackout(false, e.BlackoutInfo);
		}

		/// <summary>
		/// Progress updates do not rebuild the blackout. They change the view model that an earlier
		/// show put in place.
		/// </summary>
		protected virtual void BlackoutManager_UpdateBlackout(object sender, UpdateBlackoutEventArgs e)
		{
			UpdateBlackout(e.BlackoutInfo);
		}

		/// <summary>
		/// Every call builds a new view model and sets only its visibility up front. On a hide, the
		/// title, icon and actions keep their factory defaults, so what gets published is an empty
		/// blackout marked not visible. The switch on Type decides the content and which ribbon
		/// buttons are enabled. Routing by TargetView happens after the switch, so an unknown Type
		/// throws before anything is assigned.
		/// </summary>
		protected virtual void ShowHideBlackout(bool isVisible, BaseBlackout info)
        {
			BaseBlackoutViewModel vm = AppTemplateClassFactory.Instance.CreateTranslatedInstance<BaseBlackoutViewModel>();
            vm.IsBlackoutVisible = isVisible;

            switch (info.Type)
            {
                // While connecting, settings and mobile are disabled. The matching hide sets both
                // back to enabled.
                case "InstrumentConnecting":
                {
                    if (isVisible)
                    {
                        vm.BlackoutTitle = Common.Resources.Resources.CommonStrings.CommonUIBlackoutConnectingMainMessage;
                        vm.BlackoutIconOptions = AppBlackoutIconOptions.InProgress;
                    }
                    BaseBottomRibbonViewModel.SettingEnabled = !isVisible;
					BaseBottomRibbonViewModel.MobileEnabled = !isVisible;
                    break;
                }

                case "InstrumentInitializing":
                {
                    if (isVisible)
                    {
                        vm.BlackoutTitle = Resources.Strings.BaseStrings.Instrument_Initializing;
                        vm.BlackoutIconOptions = AppBlackoutIconOptions.InProgress;
                    }
                    BaseBottomRibbonViewModel.SettingEnabled = !isVisible;
					BaseBottomRibbonViewModel.MobileEnabled = !isVisible;
                    break;
                }
                // Offers a single Resume action. The ribbon is not touched, so settings stay as
                // they were while the connection is paused.
                case "InstrumentConnectionPaused":
                {
                    if (isVisible)
                    {
                        vm.BlackoutTitle = Common.Resources.Resources.CommonStrings.CommonUIBlackoutMessageInstrumentConnectionPausedMainMessage;
                        vm.BlackoutIconOptions = AppBlackoutIconOptions.InstrumentConnectionPaused;
                        vm.BlackoutActionOptions = new System.Collections.ObjectModel.ObservableCollection<object>();
                        vm.BlackoutActionOptions.Add(
                        new BlackoutMenuOptionViewModel(Common.Resources.Resources.CommonStrings.CommonUIBlackoutInstrumentPausedResumeString,
                            Common.Resources.Resources.CommonStrings.CommonUIBlackoutInstrumentPausedResumeTooltip,
                            InstrumentConnectionPausedResumeCommand)
                        );
                    }
                    break;
                }

                // The cast below requires the info to be an InstrumentConnectionLostBlackout,
                // otherwise it throws InvalidCastException. A non-empty error message is added to
                // the fixed subtitle on a new line, for example the subtitle, then "\n", then
                // "timeout". On hide, the ribbon is updated before settings and mobile are enabled
                // again.
                case "InstrumentConnectionLost":
                {
                    if (isVisible)
                    {
                        vm.BlackoutTitle = Common.Resources.Resources.CommonStrings.CommonUIBlackoutConnectionLostMainMessage;
                        vm.BlackoutSubTitle = Common.Resources.Resources.CommonStrings.CommonUIBlackoutConnectionLostExportDataSubMessage;
                        vm.BlackoutIconOptions = AppBlackoutIconOptions.Error;
                        InstrumentConnectionLostBlackout connectionLostInfo = (InstrumentConnectionLostBlackout)info;
                        if (!string.IsNullOrEmpty(connectionLostInfo.ErrorMessage))
                        {
                            vm.BlackoutSubTitle = vm.BlackoutSubTitle + "\n" + connectionLostInfo.ErrorMessage;
                        }
                        vm.BlackoutActionOptions = new System.Collections.ObjectModel.ObservableCollection<object>();
                        vm.BlackoutActionOptions.Add(
                        new BlackoutMenuOptionViewModel(Common.Resources.Resources.CommonStrings.CommonUIBlackoutConnectionLostReconnectString,
                            Common.Resources.Resources.CommonStrings.CommonUIBlackoutConnectionLostReconnectTooltip,
                            InstrumentConnectionLostReconnectCommand)
                        );
                    }
                    else
                    {
                        BaseBottomRibbonViewModel.Update();
                    }
                    BaseBottomRibbonViewModel.SettingEnabled = !isVisible;
					BaseBottomRibbonViewModel.MobileEnabled = !isVisible;
                    break;
                }

                // Reuses the reconnect strings and command from the connection-lost case. The
                // subtitle is reset to null and shows only the error message, and only when that
                // message is non-empty.
                case "InstrumentUnableToConnect":
                {
                    if (isVisible)
                    {
                        vm.BlackoutTitle = Resources.Strings.BaseStrings.Instrument_UnableToConnect;
                        vm.BlackoutSubTitle = null;
                        vm.BlackoutIconOptions = AppBlackoutIconOptions.Error;
                        InstrumentUnableToConnectBlackout connectionFailedInfo = (InstrumentUnableToConnectBlackout)info;
                        if (!string.IsNullOrEmpty(connectionFailedInfo.ErrorMessage))
                        {
                            vm.BlackoutSubTitle = connectionFailedInfo.ErrorMessage;
                        }
                        vm.BlackoutActionOptions = new System.Collections.ObjectModel.ObservableCollection<object>();
                        vm.BlackoutActionOptions.Add(
                        new BlackoutMenuOptionViewModel(Common.Resources.Resources.CommonStrings.CommonUIBlackoutConnectionLostReconnectString,
                            Common.Resources.Resources.CommonStrings.CommonUIBlackoutConnectionLostReconnectTooltip,
                            InstrumentConnectionLostReconnectCommand)
                        );
                    }
                    else
                    {
                        BaseBottomRibbonViewModel.Update();
                    }
                    BaseBottomRibbonViewModel.SettingEnabled = !isVisible;
					BaseBottomRibbonViewModel.MobileEnabled = !isVisible;
                    break;
                }

                // Same layout as unable-to-connect but with the initialize title. The cast
                // requires an InstrumentUnableToInitializeBlackout.
                case "InstrumentUnableToInitialize":
                {
                    if (isVisible)
                    {
                        vm.BlackoutTitle = Resources.Strings.BaseStrings.Instrument_UnableToInitialize;
                        vm.BlackoutSubTitle = null;
                        vm.BlackoutIconOptions = AppBlackoutIconOptions.Error;
                        InstrumentUnableToInitializeBlackout connectionFailedInfo = (InstrumentUnableToInitializeBlackout)info;
                        if (!string.IsNullOrEmpty(connectionFailedInfo.ErrorMessage))
                        {
                            vm.BlackoutSubTitle = connectionFailedInfo.ErrorMessage;
                        }
                        vm.BlackoutActionOptions = new System.Collections.ObjectModel.ObservableCollection<object>();
                        vm.BlackoutActionOptions.Add(
                        new BlackoutMenuOptionViewModel(Common.Resources.Resources.CommonStrings.CommonUIBlackoutConnectionLostReconnectString,
                            Common.Resources.Resources.CommonStrings.CommonUIBlackoutConnectionLostReconnectTooltip,
                            InstrumentConnectionLostReconnectCommand)
                        );
                    }
                    else
                    {
                        BaseBottomRibbonViewModel.Update();
                    }
                    BaseBottomRibbonViewModel.SettingEnabled = !isVisible;
					BaseBottomRibbonViewModel.MobileEnabled = !isVisible;
                    break;
                }

				// Only mobile is disabled here. Settings stay enabled while automation runs.
				case "AutomationInProgress":
                {
                    if (isVisible)
                    {
                        vm.BlackoutTitle = Common.Resources.Resources.CommonStrings.AutomationInProgress;
                        vm.BlackoutIconOptions = AppBlackoutIconOptions.InProgress;
                    }
                    BaseBottomRibbonViewModel.MobileEnabled = !isVisible;
                    break;
                }
                
				// Mobile starting and stopping both lock just the mobile button until the matching
				// hide.
				case "MobileStarting":
				{
					if (isVisible)
					{
						vm.BlackoutTitle = Common.Resources.Resources.CommonStrings.CommonUIBlackoutMessageMobileStartingMainMessage;
						vm.BlackoutIconOptions = AppBlackoutIconOptions.InProgress;
					}
					BaseBottomRibbonViewModel.MobileEnabled = !isVisible;
					break;
				}

				case "MobileStopping":
				{
					if (isVisible)
					{
						vm.BlackoutTitle = Common.Resources.Resources.CommonStrings.CommonUIBlackoutMessageMobileStoppingMainMessage;
						vm.BlackoutIconOptions = AppBlackoutIconOptions.InProgress;
					}
					BaseBottomRibbonViewModel.MobileEnabled = !isVisible;
					break;
				}

				// Offers the front-panel key resume action. The ribbon is unchanged.
				case "InstrumentKeyPressed":
                {
                    if (isVisible)
                    {
                        vm.BlackoutTitle = Common.Resources.Resources.CommonStrings.CommonUIBlackoutInstrumentKeyPressedMainMessage;
                        vm.BlackoutIconOptions = AppBlackoutIconOptions.InstrumentKeyLock;
                        vm.BlackoutActionOptions = new System.Collections.ObjectModel.ObservableCollection<object>();
                        vm.BlackoutActionOptions.Add(
                        new BlackoutMenuOptionViewModel(Common.Resources.Resources.CommonStrings.CommonUIBlackoutInstrumentKeyPressedResumeString,
                            Common.Resources.Resources.CommonStrings.CommonUIBlackoutInstrumentKeyPressedResumeTooltip,
                            InstrumentKeyPressedResumeCommand)
                        );
                    }
                    break;
                }

                case "InstrumentFirmwareUnsupported":
                {
                    if (isVisible)
                    {
						string messageFormat = Common.Resources.Resources.CommonStrings.CommonUIBlackoutInstrumentFirmwareUnsupportedMainMessage;
						InstrumentFirmwareUnsupportedBlackout firmwareUnsupportedInfo = (InstrumentFirmwareUnsupportedBlackout)info;
						// The format string receives the instrument's firmware revision as
						// argument 0 and the minimum revision as argument 1, so the resource text
						// must use its placeholders in that order.
						vm.BlackoutTitle = string.Format(messageFormat, firmwareUnsupportedInfo.InstrumentFirmwareRevision, firmwareUnsupportedInfo.MinimumFirmwareRevision);
                        vm.BlackoutIconOptions = AppBlackoutIconOptions.FirmwareUnsupported;
                        vm.BlackoutActionOptions = new System.Collections.ObjectModel.ObservableCollection<object>();
                        vm.BlackoutActionOptions.Add(
                        new BlackoutMenuOptionViewModel(Common.Resources.Resources.CommonStrings.CommonUIBlackoutInstrumentFirmwareUnsupportedWebpageString,
                            Common.Resources.Resources.CommonStrings.CommonUIBlackoutInstrumentFirmwareUnsupportedWebpageTooltip,
                            InstrumentFirmwareUnsupportedWebpageCommand)
                        );
                    }
                    break;
                }

				// A cancel action is added only when the blackout info asks for it. Without one,
				// BlackoutActionOptions keeps its default. Export stays disabled on the ribbon
				// until the matching hide.
				case "ExportInProgress":
				{
					if (isVisible)
					{
						vm.BlackoutTitle = Common.Resources.Resources.CommonStrings.CommonUIExportInProgress;
						vm.BlackoutIconOptions = AppBlackoutIconOptions.Export;
						var exportInfo = (ExportInProgressBlackout)info;
						if (exportInfo.IsCancelVisible)
                        {
                            System.Collections.ObjectModel.ObservableCollection<object> ap = new System.Collections.ObjectModel.ObservableCollection<object>();
                            // The cancel option goes through CancelExportCommand, which always
                            // passes false for a global cancel.
                            ap.Add(new BlackoutMenuOptionViewModel(Common.Resources.Resources.CommonStrings.LBL_Cancel, CancelExportCommand, true));
                            vm.BlackoutActionOptions = ap;
                        }

                    }
					BaseBottomRibbonViewModel.ExportEnabled = !isVisible;
					break;
				}

				// Loading a data-log file disables the export button just as an export does, and
				// it offers its own cancel command when requested.
				case "LoadingDataLogFile":
				{
					if (isVisible)
					{
						vm.BlackoutTitle = Common.Resources.Resources.CommonStrings.CommonUIRestoreDatasetInProgress;
						vm.BlackoutIconOptions = AppBlackoutIconOptions.Export;
						var loadInfo = (LoadingDataLogFileBlackout)info;
						if (loadInfo.IsCancelVisible)
                        {
                            System.Collections.ObjectModel.ObservableCollection<object> ap = new System.Collections.ObjectModel.ObservableCollection<object>();
                            ap.Add(new BlackoutMenuOptionViewModel(Common.Resources.Resources.CommonStrings.LBL_Cancel, CancelLoadDataLogFileCommand, true));
                            vm.BlackoutActionOptions = ap;
                        }

                    }
					BaseBottomRibbonViewModel.ExportEnabled = !isVisible;
					break;
				}

				// The subtitle is the exception's message. This requires an ExceptionBlackout with
				// a non-null Exception.
				case "DatalogDataViewerUnrecoverable":
				{
					if (isVisible)
					{
						vm.BlackoutTitle = Resources.Strings.BaseStrings.DataLog_DataViewerUnrecoverable;
						vm.BlackoutIconOptions = AppBlackoutIconOptions.Warning;
						var exceptionInfo = (ExceptionBlackout)info;
						vm.BlackoutSubTitle = exceptionInfo.Exception.Message;
                    }
                    BaseBottomRibbonViewModel.ExportEnabled = !isVisible;
					break;
				}

				// Refresh, device clear and screen-capture waits only show a progress blackout.
				// They change no ribbon state.
				case "InstrumentRefresh":
				{
					if (isVisible)
					{
						vm.BlackoutTitle = Resources.Strings.BaseStrings.Blackout_MessageInstrumentRefreshInProgress;
						vm.BlackoutIconOptions = AppBlackoutIconOptions.InProgress;
					}
					break;
				}

				case "DeviceClear":
				{
					if (isVisible)
					{
						vm.BlackoutTitle = Resources.Strings.BaseStrings.Blackout_MessageInstrumentDeviceClearInProgress;
						vm.BlackoutIconOptions = AppBlackoutIconOptions.InProgress;
					}
					break;
				}

				case "WaitingForScreenCapture":
				{
					if (isVisible)
					{
						vm.BlackoutTitle = Resources.Strings.BaseStrings.WaitingForAcquisition;
						vm.BlackoutIconOptions = AppBlackoutIconOptions.InProgress;
					}
					break;
				}

				// Any Type not listed above throws, carrying the type string, and nothing has been
				// assigned at this point.
				default:
					throw new System.NotSupportedException(info.Type);
			}

			// A TargetView of "Global" replaces this view model's own blackout. "AllModes" gives
			// the same view model instance to every registered view. Any other value matches a
			// single view key. If no key matches, the new view model is dropped silently.
			if (info.TargetView == "Global")
			{
				BlackoutViewModel = vm;
			}
			else
			{
				foreach (var pair in _BaseViewManager.Views)
				{
					if (info.TargetView == "AllModes" || pair.Key == info.TargetView)
					{
						pair.Value.ViewModel.BlackoutViewModel = vm;
					}
				}
			}
        }

		/// <summary>
		/// Only export and data-log loading report progress. Any other Type throws
		/// NotSupportedException. Routing matches ShowHideBlackout, and the progress is written
		/// into whichever blackout view model is there at that moment. For "Global" before any
		/// show, that is the one created in the constructor.
		/// </summary>
		protected virtual void UpdateBlackout(BaseBlackout info)
		{
			switch (info.Type)
			{
				case "ExportInProgress":
					if (info.TargetView == "Global")
					{
						BlackoutViewModel.BlackoutProgressValue = info.Progress;
					}
					else
					{
						// With "AllModes", all views share one view model from ShowHideBlackout,
						// so the same progress value is written to that object once per view.
						foreach (var pair in _BaseViewManager.Views)
						{
							if (info.TargetView == "AllModes" || pair.Key == info.TargetView)
							{
								pair.Value.ViewModel.BlackoutViewModel.BlackoutProgressValue = info.Progress;
							}
						}
					}
					break;

				case "LoadingDataLogFile":
					if (info.TargetView == "Global")
					{
						BlackoutViewModel.BlackoutProgressValue = info.Progress;
					}
					else
					{
						foreach (var pair in _BaseViewManager.Views)
						{
							if (info.TargetView == "AllModes" || pair.Key == info.TargetView)
							{
								pair.Value.ViewModel.BlackoutViewModel.BlackoutProgressValue = info.Progress;
							}
						}
					}
					break;


				default:
					throw new System.NotSupportedException(info.Type);
			}
		}

		#region Command - CancelExportCommand

		/// <summary>
		/// Assigned in the constructor. Its events drive all the blackout handling in this class.
		/// </summary>
		private BaseBlackoutManager _BaseBlackoutManager;
		protected ICommand _CancelExportCommand;
		/// <summary>
		/// Cached on the first get, and it is the command behind the export blackout's cancel
		/// option.
		/// </summary>
		public ICommand CancelExportCommand
		{
			get
			{
				if (_CancelExportCommand == null)
				{
					_CancelExportCommand = new RelayCommand(
						param => HandleCancelExportCommand(false)
						);
				}
				return _CancelExportCommand;
			}
		}

        /// <summary>
        /// The default of false matches what the cached command passes. Only a direct caller can
        /// request a global cancel.
        /// </summary>
        public virtual void HandleCancelExportCommand(bool bGlobalCancelled = false)
        {
            _BaseExportManager.CancelExport(bGlobalCancelled);
        }

        #endregion

		#region Command - CancelLoadDataLogFileCommand

		protected ICommand _CancelLoadDataLogFileCommand;
		/// <summary>
		/// Cached on the first get, and it is the command behind the data-log loading blackout's
		/// cancel option.
		/// </summary>
		public ICommand CancelLoadDataLogFileCommand
		{
			get
			{
				if (_CancelLoadDataLogFileCommand == null)
				{
					_CancelLoadDataLogFileCommand = new RelayCommand(
						param => HandleCancelLoadDataLogFileCommand()
						);
				}
				return _CancelLoadDataLogFileCommand;
			}
		}

		/// <summary>
		/// Cancels the dataset load on the data-log manager fetched from the service locator.
		/// Removing the blackout is left to the hide event.
		/// </summary>
		public virtual void HandleCancelLoadDataLogFileCommand()
		{
			BaseServiceLocator.BaseDataLogManager.CancelLoadDataset();
		}

		#endregion
    }
}
