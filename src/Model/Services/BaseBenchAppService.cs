using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Keysight.BenchVue.Common.TypeSystem.Interop.BenchInterop2;
using Keysight.BenchVue.Common.UI.ErrorManager;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.Resources;
using Keysight.BenchVue.Common.ApplicationBase.Model.DataLog;
using Keysight.BenchVue.Common.ApplicationBase.Model.Screenshot;
using Keysight.BenchVue.Common.ApplicationBase.Model.Export;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.UI.Controls;
using Keysight.BenchVue.Common.UI;


namespace Keysight.BenchVue.Common.ApplicationBase.Model.Services
{
    public class BaseBenchAppService : BenchAppService
    {
        #region Local Variables

        private BaseInstrumentManager _BaseInstrumentManager;
        private BaseScreenshotManager _BaseScreenshotManager;
        private BaseDataLogManager _BaseDataLogManager;
        private BaseExportManager _BaseExportManager;
        private BaseAppManager _BaseAppManager;

        #endregion


        #region Events

        /// <summary>
        /// Event is fired when we receive an external EXIT request
        /// This is similar to the WindowActivated, WindowMoved, AppVisible
        /// But do not have any viewmodel associated with it. 
        /// </summary>
        public event EventHandler ExternalKillRequest;

        #endregion

        #region Event Handlers

        /// <summary>
        /// Indicates the tile index has changed.
        /// </summary>
        public event EventHandler<BenchIndexChangedEventArgs> BenchIndexChanged;

        /// <summary>
        /// Indicates the tile title has changed.
        /// </summary>
        public event EventHandler<TitleChangedEventArgs> TitleChanged;

        #endregion


        #region Properties

        /// <summary>
        /// Gets a value indicating whether this instance is popped in.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is popped in; otherwise, <c>false</c>.
        /// </value>
        public bool IsPoppedIn
        {
            get
            {
                return (State == BenchPopInClientStates.Tabbed);
            }
        }

        /// <summary>
        /// Determines if this application is available ("Pop-In-able") in the bench.          
        /// </summary>
        public bool IsAppAvailableForBench { get; set; }

        /// <summary>
        /// The most recent visibility message sent to the app.
        /// </summary>
        public bool LastVisibleMessage { get; set; }

        /// <summary>
        /// Creates an instance of the BenchAppService class.
        /// </summary>
        /// <param name="displayName">Name of the app display.</param>
        /// <param name="viewerMode">Indicates whether we're running in bench viewer mode.</param>
        public BaseBenchAppService(string displayName, bool viewerMode)
            : base(displayName, viewerMode)
        {
            IsAppAvailableForBench = false;
            LastVisibleMessage = false;
        }
        /// <summary>
        /// Gets or sets the base instrument manager.
        /// </summary>
        /// <value>
        /// The base instrument manager.
        /// </value>
        public BaseInstrumentManager BaseInstrumentManager
        {
            get
            {
                if (_BaseInstrumentManager == null)
                {
                    _BaseInstrumentManager = BaseServiceLocator.BaseInstrumentManager;
                }

                return _BaseInstrumentManager;
            }
            set
            {
                _BaseInstrumentManager = value;
            }
        }

        /// <summary>
        /// Gets or sets the base screenshot manager.
        /// </summary>
        /// <value>
        /// The base screenshot manager.
        /// </value>
        public BaseScreenshotManager BaseScreenshotManager
        {
            get
            {
                if (_BaseScreenshotManager == null)
                {
                    _BaseScreenshotManager = BaseServiceLocator.BaseScreenshotManager;
                }

                return _BaseScreenshotManager;
            }
            set
            {
                _BaseScreenshotManager = value;
            }
        }

        /// <summary>
        /// Gets or sets the base data log manager.
        /// </summary>
        /// <value>
        /// The base data log manager.
        /// </value>
        public BaseDataLogManager BaseDataLogManager
        {
            get
            {
                if (_BaseDataLogManager == null)
                {
                    _BaseDataLogManager = BaseServiceLocator.BaseDataLogManager;
                }

                return _BaseDataLogManager;
            }
            set
            {
                _BaseDataLogManager = value;
            }
        }

        /// <summary>
        /// Gets or sets the base export manager.
        /// </summary>
        /// <value>
        /// The base export manager.
        /// </value>
        public BaseExportManager BaseExportManager
        {
            get
            {
                if (_BaseExportManager == null)
                {
                    _BaseExportManager = BaseServiceLocator.BaseExportManager;
                }

                return _BaseExportManager;
            }
            set
            {
                _BaseExportManager = value;
            }
        }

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

        #endregion

        /// <summary>
        /// Called from the bench when the app is maximized.
        /// </summary>
        public override void WindowActivated()
        {
            Utility.BeginInvokeSafe(() =>
                {
                    if (IsPoppedIn)
                    {
                        CommonUIErrorManager.Instance.HostWindowActivated(StartupType.Bench);
                    }
                });
        }

        /// <summary>
        /// Called from the bench when the app visibility changes.
        /// </summary>
        /// <param name="isVisible">Whether the app is visible</param>
        public override void AppVisible(bool isVisible)
        {

            // Save the last visible message 
            LastVisibleMessage = isVisible;

            

            Utility.BeginInvokeSafe(() =>
                {
                    if (IsPoppedIn)
                    {
                        CommonUIErrorManager.Instance.SetHostAppVisible(isVisible, StartupType.Bench);
                    }
                });
        }

        /// <summary>
        /// Called from the bench when this application is moved or resized.
        /// </summary>
        public override void WindowMoved()
        {
            CommonUIErrorManager.Instance.RealignPopups();
            CommonUIMessageBus.Instance.PublishAlignPopupsMessage();
        }

        /// <summary>
        /// Pauses the error logging.
        /// </summary>
        public override void PauseErrorLogging()
        {
            // Ensure that the current file is closed
            BenchVueLogger.Instance.CloseLog();
        }

        /// <summary>
        /// Checks if it's safe to proceed with a given operation.
        /// </summary>
        /// <param name="eOperation">The operation to query.</param>
        /// <returns>returns an IsAppSafeMessage object.</returns>
        public override IsAppSafeMessage IsAppSafeToPerformOperation(BenchOperation eOperation)
        {
            return new IsAppSafeMessage(
                    true,
                    string.Empty,
                    0,
                    false);
        }

        /// <summary>
        /// Instructs this application to close itself.
        /// </summary>
        /// <param name="appCanCancel">CloseApplication</param>
        public override void CloseApplication(bool appCanCancel)
        {
            if (BaseAppManager.IsInstrumentConnectionViewVisible)
            {
                Utility.BeginInvokeSafe(() =>
                {
                    BenchVueLogger.Instance.Log("MAIN THREAD [BenchInteropLayer2] Sending the kill message around");
                    if (this.ExternalKillRequest != null)
                    {
                        ExternalKillRequest(this, null);
                    }
                    BenchVueLogger.Instance.Log("MAIN THREAD [BenchInteropLayer2] Done sending kill message");

                });
            }
            else
            {
                BenchVueLogger.Instance.Log("WORKER THREAD [BenchInteropLayer2] Sending the kill message around");
                if (this.ExternalKillRequest != null)
                {
                    ExternalKillRequest(this, null);
                }
                BenchVueLogger.Instance.Log("WORKER THREAD [BenchInteropLayer2] Done sending kill message");
            }
        }

        /// <summary>
        /// Indicates the host's language has changed
        /// </summary>
        /// <param name="eLanguage">The new language</param>
        public override void LanguageChange(enumLanguages eLanguage)
        {
            Utility.BeginInvokeSafe(() =>
                {
                    BaseAppManager.ChangeLanguage(eLanguage);
                });            
        }

        /// <summary>
        /// Checks if the application is available to be popped in.
        /// </summary>
        /// <returns>true if the application is available to be popped in</returns>
        public override bool BenchAvailability()
        {
            return IsAppAvailableForBench;
        }

        /// <summary>
        /// Clears the data associated with this application.
        /// </summary>
        public override void AppDataClear()
        {
        }

        /// <summary>
        /// Requests this app to perform the defined export operation.
        /// </summary>
        /// <param name="oCxt">Object containing the export task to perform.</param>
        public override void InitiateBenchExport(AppExportContext oCxt)
        {
            BaseExportManager.InitiateBenchExport(oCxt);
        }

        /// <summary>
        /// Instructs this app to cancel the export operation it's working on
        /// </summary>
        public override void CancelExport()
        {
            BaseExportManager.CancelExport(true);
        }

        /// <summary>
        /// Verifies that all prerequisites are met to be able to perform the requested export.
        /// </summary>
        /// <param name="options">Bitwise combined options requested for the export operation.</param>
        /// <param name="target">Bitwise combined targets requested for the export operation.</param>
        /// <returns>true if the export can be done; otherwise, false.</returns>
        public override bool VerifyExportPrerequisites(BenchInteropExportOptions options, BenchInteropExportTargets target)
        {
            return BaseExportManager.VerifyExportPrerequisitesForGlobalExport(options, target);
        }

        /// <summary>
        /// Handles a request to save this app' state.
        /// </summary>
        /// <returns>A CFABC.ArgMap object containing the app's state.</returns>
        public override CommunicationsFabric.Protocol.ArgMap StateSave()
        {
            return BaseServiceLocator.BaseStateManager.SaveStateToBench();
        }

        /// <summary>
        /// Loads the state from bench.
        /// </summary>
        /// <param name="stateFileData">The state data to load.</param>
        /// <returns>int</returns>
        public override int StateLoad(byte[] stateFileData)
        {
            return BaseServiceLocator.BaseStateManager.LoadStateFromBench(stateFileData);
        }

        /// <summary>
        /// Called from the bench SWP app that tells all execute/play buttons to be pressed
        /// </summary>
        /// <param name="startTime">The uniform start time to use for all measurements</param>
        public override void Play(DateTime startTime)
        {
            if (BaseAppManager.IsInstrumentConnectionViewVisible)
            {
                return;
            }
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)
                    (() =>
                      {
                          try
                          {
                              // Attempt to activate the main window, giving it focus
                              Application.Current.MainWindow.Activate();
                              Application.Current.MainWindow.Focus();

                              // Remove the focus from any potential text boxes
                              var focusedControl = System.Windows.Input.FocusManager.GetFocusedElement(BaseServiceLocator.BaseViewManager.MainWindowContentView);
                              TraversalRequest moveNextRequest = new TraversalRequest(FocusNavigationDirection.Next);

                              var element = focusedControl as UIElement;
                              if (element != null)
                              {
                                  if (element is TextBox)
                                  {
                                      element.MoveFocus(moveNextRequest);
                                  }
                              }
                              

                              // Perform the play action
                              BaseAppManager.PlayPressed();
                          }
                          catch (Exception ex)
                          {
                              BaseServiceLocator.BaseNotificationManager.HandleException(ex, false, "", false);
                          }
                      }));
            }
        }

        /// <summary>
        /// Called from the bench SWP app that tells all stop buttons to be pressed
        /// </summary>
        public override void Stop()
        {
            if (BaseAppManager.IsInstrumentConnectionViewVisible)
            {
                return;
            }
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)
                    (() =>
                      {
                          try
                          {
                              BaseAppManager.StopPressed();

                          }
                          catch (Exception ex)
                          {                              
                              BaseServiceLocator.BaseNotificationManager.HandleException(ex, false, "", false);
                          }
                      }));
            }
        }

        /// <summary>
        /// Called from the bench when a global device refresh is requested.
        /// </summary>
        public override void DeviceRefresh()
        {
            BaseServiceLocator.BaseInstrumentManager.RefreshRequestFromBench();
        }

        /// <summary>
        /// Called from the bench when a global device clear is requested.
        /// </summary>
        public override void DeviceClear()
        {
            BaseServiceLocator.BaseInstrumentManager.DeviceClearRequestFromBench();
        }

        /// <summary>
        /// Forces the bench to load its help content page
        /// </summary>
        public override void Help()
        {
            BaseAppManager.ShowHelp(null);
        }

        /// <summary>
        /// Changes the state of this app's licensed/purchased status.
        /// </summary>
        /// <param name="bEnableAllLicesesFeatures">Whether the app should be enabled.</param>
        public override void LicenseEnable(bool bEnableAllLicesesFeatures)
        {
            BaseServiceLocator.BaseLicenseManager.ShellLicenseMessage(bEnableAllLicesesFeatures);            
        }

        /// <summary>
        /// Called from the bench instead of windows message and provides meaningful contextual data.
        /// </summary>
        /// <param name="newTile">new Tile</param>
        public override void OnTileUpdated(TileModel newTile)
        {
            
            SetTitle(newTile);

            ConnectedTile = newTile;            

            if (BenchIndexChanged != null)
            {
                BenchIndexChanged(this, new BenchIndexChangedEventArgs(newTile.TileIndex));
            }
            if (TitleChanged != null)
            {
                TitleChanged(this, new TitleChangedEventArgs(ConnectedTile.TileTitle));
            }

            return;
        }

        /// <summary>
        /// Sets the title of this application.
        /// </summary>
        /// <param name="currentTile">The current tile</param>
        public virtual void SetTitle(TileModel currentTile = null)
        {
            if (currentTile == null)
            {
                currentTile = ConnectedTile;
            }
            if (currentTile == null) { return; }
           
            string fullCaption = "";
            string caption = "";
            string pluginName = "";

            string resourceSummary = "";

            if (currentTile.RelatedResources != null && currentTile.RelatedResources.Count > 0)
            {
                pluginName = currentTile.RelatedResources[0].InstrumentClass;   // PluginName, can be set in VMPlugin code.

                if (string.IsNullOrEmpty(pluginName))
                {
                    return;
                }

                if (BaseServiceLocator.BaseLicenseManager.IsProVersionLicensed)
                {
                    pluginName = pluginName ?? "";
                }

                caption = pluginName + @" // " + currentTile.RelatedResources[0].Instrument.ModelNumber + @" // " + currentTile.RelatedResources[0].UserFriendlyDescriptor;
                fullCaption = caption;

                resourceSummary = pluginName + "\n" + currentTile.RelatedResources[0].UserFriendlyDescriptor;
            }
            else
            {
                string appName = BaseConstants.ApplicationDisplayName;
                fullCaption = appName;
                caption = appName;
                resourceSummary = appName;
            }

            if (fullCaption.Equals(currentTile.TileTitle))
            {
                return;
            }

            currentTile.TileTitle = fullCaption;
            SetTileTitle(fullCaption, caption, resourceSummary);
        }

    }
}
