/*
 * Holds an app's host-facing state and drives its lifecycle, and defines the small event-argument
 * classes it raises. The constructor takes the service and manager objects. InitForStartup
 * forwards instrument run-control events and applies default flags, and
 * ProcessCommandLineArguments can then override those flags. Init subscribes to host, settings,
 * instrument and skin events, and OnApplicationLoaded loads settings, checks licensing and may
 * connect to the instrument or load a data file. Mode, size, skin and title changes store the new
 * value before raising their event, and closing runs on a background worker that saves settings,
 * notifies services and then shuts down through the UI dispatcher.
 */
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model.Services;
using Keysight.BenchVue.Common.Resources;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.TypeSystem.Interop.BenchInterop2;
using Keysight.BenchVue.Common.UI;
using Keysight.BenchVue.Common.UI.Assets.Wsl;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using Keysight.Ccl.Wsl.UI.Managers;
using Keysight.CommunicationsFabric.Protocol;
using Keysight.BenchVue.Common.ApplicationBase.Model.Export;

namespace Keysight.BenchVue.Common.ApplicationBase.Model
{

    /// <summary>
    /// Derived managers must implement OnServiceConnected and may override the virtual lifecycle
    /// hooks, while this base keeps the shared flags and raises the public events.
    /// </summary>
    public abstract class BaseAppManager : BaseModel
    {
        #region Abstract Methods
        /// <summary>
        /// Abstract hook that every derived manager must implement; no member of this class calls
        /// it.
        /// </summary>
        public abstract void OnServiceConnected();
        #endregion

        /// <summary>
        /// Object used to lock for multi-thread synchronization of instrument locking
        /// </summary>
        protected static object SyncRoot = new object();
        protected static volatile BaseAppManager _BaseInstance;

        /// <summary>
        /// The mode that the user can interact with the Play/Stop button in.
        /// </summary>
        protected string LastModeToInteractWithPlayStopButton;

        /// <summary>
        /// The field initializer runs before the constructor body, so the constructor can subscribe
        /// to this provider's language event; ChangeLanguage routes through it.
        /// </summary>
        protected IStringProvider _AppStringProvider = new StringProvider();

        /// <summary>
        /// Backing field for BaseViewManager; it stays null until the first read or an explicit
        /// set.
        /// </summary>
        private BaseViewManager _BaseViewManager;

        #region Constructor(s)
        public BaseAppManager(BaseAppService baseAppService, BaseInstrumentManager baseInstrumentManager,
            BaseSettingsManager baseSettingsManager, BaseBlackoutManager baseBlackoutManager, BaseNotificationManager baseNotificationManager, BaseMobileManager baseMobileManager)
        {
            _AppStringProvider.LanguageChangeEvent += AppStringProvider_LanguageChangeEvent;
            // Defaults to ten seconds; it is a public settable property, so callers may change it
            // after construction.
            ClosingTimeout = TimeSpan.FromSeconds(10);

            // References are stored as given, with no null checks; a null manager fails only when
            // first used, for example BaseInstrumentManager inside InitForStartup.
            BaseAppService = baseAppService;
            BaseInstrumentManager = baseInstrumentManager;
            // SubscribeToEvents later replaces this with the service locator's settings manager,
            // so Save and Load use that instance from then on.
            BaseSettingsManager = baseSettingsManager;
            BaseBlackoutManager = baseBlackoutManager;
            BaseNotificationManager = baseNotificationManager;
            BaseMobileManager = baseMobileManager;
        }

        public TimeSpan ClosingTimeout { get; set; }
        #endregion

        #region Events
        /// <summary>
        /// Updated only from the host's title notification, and set before TitleChanged is raised.
        /// </summary>
        public string Title { get; protected set; }
        public event EventHandler<TitleChangedEventArgs> TitleChanged;
        /// <summary>
        /// Re-raised from the instrument manager's run-control event once InitForStartup has
        /// attached RaiseRunControlMode.
        /// </summary>
        public event EventHandler<RunControlArgs> RunControlEvent;

        // Need virtual for late bindings in a subtype of a subtype.
        protected virtual void RaiseRunControlMode(object sender, RunControlArgs e)
        {
            // The sender passed by the instrument manager's event is forwarded unchanged, so
            // subscribers see that sender rather than this manager.
            RunControlEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// Raised last in OnApplicationLoaded, after the skin, settings, licensing and the connect
        /// or data-file step.
        /// </summary>
        public event EventHandler ApplicationLoaded;

        /// <summary>
        /// The size of the app.
        /// Update the sizing here so its easy to convert extra-large to large or medium to small
        /// as the MainWindow changes size
        /// </summary>
        public ApplicationSize ApplicationSize { get; set; }
        /// <summary>
        /// Computed on every read from ApplicationSize, so it follows OnApplicationSizeChanged
        /// without needing its own event.
        /// </summary>
        public bool IsInSmallView { get { return ApplicationSize == ApplicationSize.Small; } }
        public event EventHandler<ApplicationSizeChangedEventArgs> ApplicationSizeChanged;

        /// <summary>
        /// Currently selected application mode
        /// </summary>
        public string SelectedApplicationMode { get; set; }
        /// <summary>
        /// Raised by SetApplicationMode only when the mode really changes, and only after all four
        /// view-model transition callbacks.
        /// </summary>
        public event EventHandler<ApplicationModeChangedEventArgs> ApplicationModeChanged;
        public event EventHandler<InstrumentConnectionViewVisibilityChangedEventArgs> InstrumentConnectionViewVisibilityChanged;
        public event EventHandler<BenchVueSkinChangedEventArgs> BenchVueSkinChanged;
        public event EventHandler<LoadDataFileEventArgs> LoadDataFileRequest;

        /// <summary>
        /// Lets outside code raise LoadDataFileRequest with this manager as the sender; the
        /// argument type carries no data.
        /// </summary>
        public void RaiseLoadDataFileReqeust(LoadDataFileEventArgs e)
        {
            LoadDataFileRequest?.Invoke(this, e);
        }
        #endregion

        #region Properties

        /// <summary>
        /// The settings manager
        /// </summary>
        public BaseSettingsManager BaseSettingsManager { get; private set; }

        /// <summary>
        /// The communication and IO manager
        /// </summary>
        public BaseInstrumentManager BaseInstrumentManager { get; private set; }

        public BaseViewManager BaseViewManager
        {
            get
            {
                // On the first read, the view manager is fetched from the service locator and
                // cached. A later set replaces it, and setting null makes the next read fetch from
                // the locator again.
                if (_BaseViewManager == null)
                    _BaseViewManager = BaseServiceLocator.BaseViewManager;

                return _BaseViewManager;
            }
            set
            {
                _BaseViewManager = value;
            }
        }

        /// <summary>
        /// Services available to this application.
        /// </summary>
        public BaseAppService BaseAppService { get; private set; }
        public IStringProvider AppStringProvider { get { return _AppStringProvider; } }
        /// <summary>
        /// ChangeLanguage assigns this before asking the string provider to switch, so the new
        /// value is already in place when the provider's change event arrives.
        /// </summary>
        public enumLanguages Language { get; set; }
        public event EventHandler<LanguageChangedEventArgs> LanguageChanged;

        /// <summary>
        /// The provider's language event drives the handler below, which raises LanguageChanged and
        /// then the OnLanguageChanged hook.
        /// </summary>
        public void ChangeLanguage(enumLanguages language)
        {
            Language = language;
            _AppStringProvider.ChangeLanguage(language);
        }

        /// <summary>
        /// The commandline input that the application was launched with
        /// </summary>
        public StartupEventArgs StartupEventArgs { get; set; }
        public CommandLineArgumentsHelper CommandLineArgumentsFlags { get; set; }

        /// <summary>
        /// Address passed by the command line
        /// </summary>
        public string InstrumentAddress { get; set; }

        /// <summary>
        ///  Should bench pop in as soon as its loaded
        /// </summary>
        public bool BenchPopInOnStart { get; set; }

        /// <summary>
        /// Starts the application in demonstration mode
        /// </summary>
        public bool DemoMode { get; set; }

        /// <summary>
        /// Should the app launch and show instrument connection view or launch another app
        /// </summary>
        public bool ShowInstrumentConnectionViewOnLoad { get; set; }

        /// <summary>
        /// The filename to load on start
        /// </summary>
        public string DataFileName { get; set; }

        /// <summary>
        /// Is the InstrumentConnectionView visible
        /// </summary>
        public bool IsInstrumentConnectionViewVisible { get; set; }

        /// <summary>
        /// Application is not connected to live hardware/intrument and playsback the data gathered and saved
        /// by a data logger application.
        /// </summary>
        public bool IsDataViewer { get; set; }

        public bool BackendServicesAvailable{ get; set; }

        /// <summary>
        /// Can this instance of an application bring up other applications
        /// </summary>
        public bool IsAbleToPopIn { get; set; }

        /// <summary>
        /// Application is running outside an instance of BenchVue
        /// </summary>
        public bool IsStandaloneApplication { get; set; }

        /// <summary>
        /// True only while BeginApplicationCloseAndWaitToCompleted runs; its finally block resets
        /// it even if saving or closing throws.
        /// </summary>
        public bool ClosingAppInProgress { get; set; }

        /// <summary>
        /// Set by ForceCloseApplication before the log is closed, and never cleared in this class.
        /// </summary>
        public bool IsAppKillInProgress { get; set; }
        /// <summary>
        /// Follows host pop-in and pop-out requests; ShowHelp reads the host service's own flag
        /// instead of this one.
        /// </summary>
        public bool IsPoppedIn { get; set; }

        public BenchVueSkinInfo BenchVueSkin { get; set; }

        public BaseBlackoutManager BaseBlackoutManager { get; private set; }
        public BaseNotificationManager BaseNotificationManager { get; private set; }
        public BaseMobileManager BaseMobileManager { get; private set; }
        #endregion

        #region Event Handling
        /// <summary>
        /// LanguageChanged subscribers run first, then the OnLanguageChanged hook, so derived
        /// handling comes after external handlers.
        /// </summary>
        protected virtual void AppStringProvider_LanguageChangeEvent(enumLanguages newLanguage)
        {
            LanguageChanged?.Invoke(this, new LanguageChangedEventArgs(newLanguage));
            OnLanguageChanged(newLanguage);
        }

        /// <summary>
        /// Empty hook for derived managers; it runs after LanguageChanged subscribers.
        /// </summary>
        protected virtual void OnLanguageChanged(enumLanguages newLanguage)
        {

        }
        #endregion

        #region Methods

        /// <summary>
        /// Initialization method called before startup of any Application.
        /// </summary>
        public virtual void InitForStartup()
        {
            // SetDefaultAppState runs last here, so calling ProcessCommandLineArguments before
            // InitForStartup would have its connection-view, pop-in and data-viewer flags
            // overwritten by the defaults.
            BaseInstrumentManager.AddReferenceToParentInstrumentManager();
            // Each call adds another subscription, so calling InitForStartup twice would raise
            // RunControlEvent twice for each instrument event.
            BaseInstrumentManager.RunControlEvent += RaiseRunControlMode;
            SetDefaultAppState();
        }

        /// <summary>
        /// sets the default flags and states for the app
        /// </summary>
        public virtual void SetDefaultAppState()
        {
            // The defaults describe a live instrument app: pop-in allowed, connection view shown,
            // not a data viewer. IsAbleToPopIn also makes ForceCloseApplication choose dispatcher
            // shutdown over killing the process.
            IsAbleToPopIn = true;
            ShowInstrumentConnectionViewOnLoad = true;
            BenchPopInOnStart = true;
            IsDataViewer = false;
        }

        /// <summary>
        /// Initialization method called after App startup.
        /// </summary>
        public virtual void Init()
        {
            // All subscriptions are made in SubscribeToEvents, so an override of Init that skips
            // the base call leaves host kill, pop-in, pop-out, title, settings and skin events
            // unhandled.
            SubscribeToEvents();
        }


        public virtual void InitManagersAfterBenchVueServicesConnected()
        {
            // The notification manager is initialised first, then the export manager resolved from
            // the service locator.
            BaseNotificationManager.InitManagersAfterBenchVueServicesConnected();
            BaseServiceLocator.Resolve<BaseExportManager>().InitManagersAfterBenchVueServicesConnected();
        }

        public virtual void SubscribeToEvents()
        {
            // An external kill request leads to CloseApplication; pop-in and pop-out set
            // IsPoppedIn and publish a bus message; a title change updates Title.
            BaseAppService.BaseBenchAppService.ExternalKillRequest += BenchInteropLayer_ExternalKillRequest;
            BaseAppService.BaseBenchAppService.HostPopOut += BenchInteropLayer_HostRequestedPopOutEvent;
            BaseAppService.BaseBenchAppService.HostPopIn += BenchInteropLayer_HostRequestedPopInEvent;
            BaseAppService.BaseBenchAppService.TitleChanged += BenchInteropLayer_TitleChanged;

            // The constructor's settings manager is swapped for the locator's instance before
            // subscribing, so the save and load events and the later Save and Load calls all use
            // the same object.
            BaseSettingsManager = BaseServiceLocator.BaseSettingsManager;
            BaseSettingsManager.SaveSettings += SettingsManager_SaveSettings;
            BaseSettingsManager.LoadSettings += SettingsMPanager_LoadSettings;

            BaseInstrumentManager.ConnectionStateChanged += BaseInstrumentManager_ConnectionStateChanged;

            // The global skin manager's event is translated before OnSkinChanged stores the new
            // skin.
            SkinManager.Instance.SkinChanged += SkinManager_SkinChanged;
        }

        protected virtual void SkinManager_SkinChanged(object sender, Ccl.Wsl.UI.Managers.SkinChangedEventArgs e)
        {
            // Converts the UI library's skin event into this layer's argument type before
            // OnSkinChanged stores it and raises the event.
            BenchVueSkinChangedEventArgs args = Bv_WslUtility.TranslateWslSkinChangedEventArgs(e);
            OnSkinChanged(args);
        }

        protected virtual void OnSkinChanged(BenchVueSkinChangedEventArgs e)
        {
            // Stored before the event fires, so handlers that read the skin property already see
            // the new skin.
            this.BenchVueSkin = e.NewSkin;
            this.BenchVueSkinChanged?.Invoke(this, e);
        }

        protected virtual void BaseInstrumentManager_ConnectionStateChanged(object sender, InstrumentConnectionStateChangedEventArgs e)
        {
            var state = e.State;
        }

        private void SettingsManager_SaveSettings(object sender, SettingsSaveObjectEventArgs e)
        {
            // The current mode goes under the key ApplicationMode in a map filed under
            // BaseAppManager; the load handler reads the same two keys, so both handlers must
            // change together.
            ArgMap settingsMap = new Keysight.CommunicationsFabric.Protocol.ArgMap();
            settingsMap["ApplicationMode"] = SelectedApplicationMode;
            e.SaveObject["BaseAppManager"] = settingsMap;
        }

        private void SettingsMPanager_LoadSettings(object sender, SettingsLoadObjectEventArgs e)
        {
            // Reads back what the save handler wrote and applies it through SetApplicationMode, so
            // a restored mode runs the full view transition, and a mode equal to the current one
            // does nothing.
            var settingsMap = (ArgMap)e.LoadObject["BaseAppManager"];
            string mode = settingsMap.GetString("ApplicationMode");
            SetApplicationMode(mode);
        }

        public virtual void LogApplicationInformation()
        {
            // Writes one log line for each identifying value and path, all with the same prefix.
            BenchVueLogger.Instance.Log($"[BaseAppManager] Application Name: {BaseConstants.ApplicationDisplayName}");
            BenchVueLogger.Instance.Log($"[BaseAppManager] Application Dcouments Folder: {BaseConstants.DocumentsDirectory}");
            BenchVueLogger.Instance.Log($"[BaseAppManager] Application Folder: {BaseConstants.ApplicationDirectory}");
            BenchVueLogger.Instance.Log($"[BaseAppManager] Application Id: {BaseConstants.ApplicationId}");
            BenchVueLogger.Instance.Log($"[BaseAppManager] Instrument Connection Filter: {BaseConstants.InstrumentConnectionViewFilter}");
        }

        /// <summary>
        /// Handles the command line arguments specific to each application
        /// </summary>
        /// <param name="startupEventArgs">The original command line input that the application was launched with</param>
        /// <param name="commandLineArgumentsFlags">Any flags on the command line that have a predefined definition</param>
        public virtual void ProcessCommandLineArguments(StartupEventArgs startupEventArgs, CommandLineArgumentsHelper commandLineArgumentsFlags)
        {
            // Both inputs are stored even when the flags object is null; in that case every
            // individual flag keeps its current value.
            StartupEventArgs = startupEventArgs;
            CommandLineArgumentsFlags = commandLineArgumentsFlags;

            if (commandLineArgumentsFlags != null)
            {
                DemoMode = commandLineArgumentsFlags.DemoMode;
                InstrumentAddress = commandLineArgumentsFlags.InstrumentAddress;
                // A data file on the command line turns on data-viewer mode. For example, a data
                // file argument sets IsDataViewer to true and DataFileName to that value, and
                // OnApplicationLoaded then calls OnLoadDataFile instead of connecting.
                IsDataViewer = (commandLineArgumentsFlags.DataFile != null);
                DataFileName = commandLineArgumentsFlags.DataFile;
                // only turn off for BenchPop command-line flag
                ShowInstrumentConnectionViewOnLoad = commandLineArgumentsFlags.AppConnectMode;
                BenchPopInOnStart = commandLineArgumentsFlags.BenchPopIn;
            }
        }

        protected virtual void BenchInteropLayer_TitleChanged(object sender, TitleChangedEventArgs e)
        {
            // The host's event args are forwarded as they are, after Title has been updated.
            Title = e.Title;
            TitleChanged?.Invoke(this, e);
        }

        public virtual string GetApplicationVersion()
        {
            return Utility.GetVersionForAboutBox();
        }

        /// <summary>
        /// Empty in the base; derived managers override it to open their own help.
        /// </summary>
        public virtual void OpenInstrumentFirmwareUnsupportedHelp()
        {
        }

        public virtual string GetExecutableDirectory()
        {
            // Uses the entry assembly, the launched executable, not the assembly that contains
            // this class.
            return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        }

        public override void OnApplicationClosing()
        {
            // The export manager is closed before the license manager.
            BaseServiceLocator.BaseExportManager.OnApplicationClosing();
            BaseServiceLocator.BaseLicenseManager.OnApplicationClosing();
        }

        public virtual void BeginApplicationCloseAndWaitToCompleted()
        {
            // Order: set the flag, save settings, run the closing hooks, then close services. A
            // throwing step skips the steps after it, the flag still resets, and the exception
            // passes to the caller.
            try
            {
                BenchVueLogger.Instance.Log("[BaseAppManager] Starting BeginApplicationCloseAndWaitToCompleted");
                ClosingAppInProgress = true;
                BaseSettingsManager.Save();
                // Virtual, so a derived override reaches the export and license managers only if
                // it calls the base.
                OnApplicationClosing();

                BaseAppService.OnClose();
            }
            finally
            {
                ClosingAppInProgress = false;
            }
            // Reached only when no step threw, because exceptions pass through the finally block.
            BenchVueLogger.Instance.Log("[BaseAppManager] Finished BeginApplicationCloseAndWaitToCompleted");
        }

        /// <summary>
        /// BenchVue called to perform whatever necessary to shut this down.
        /// </summary>
        protected virtual void BenchInteropLayer_ExternalKillRequest(object sender, EventArgs e)
        {
            // A host kill request takes the same background close path as any other close.
            CloseApplication();
        }

        public virtual void CloseApplication()
        {
            BenchVueLogger.Instance.Log("[BaseAppManager] CloseApplication");
            // Closing runs on a worker thread so the caller returns at once; the worker's finally
            // block ends every run with ForceCloseApplication.
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += delegate (object s, DoWorkEventArgs args)
            {
                // A thread's name can be set only once, so it is named only if it has no name yet.
                if (Thread.CurrentThread.Name == null)
                    Thread.CurrentThread.Name = "Worker Thread (Closing Application)";
                try
                {
                    this.BeginApplicationCloseAndWaitToCompleted();
                }
                finally
                {
                    BenchVueLogger.Instance.Log("[BaseAppManager] Finally");
                    // Runs whether the graceful close succeeded or threw, so shutdown is requested
                    // either way; no RunWorkerCompleted handler is attached, so the worker's
                    // exception is not observed here.
                    this.ForceCloseApplication();
                }
            };
            backgroundWorker.RunWorkerAsync();
        }

        protected virtual void BenchInteropLayer_HostRequestedPopInEvent(object sender, EventArgs e)
        {
            IsPoppedIn = true;
            // The flag is set before publishing, so bus receivers already see IsPoppedIn as true.
            MainMessageBus.Instance.Bus.Publish<ApplicationPopInMessage>(new ApplicationPopInMessage());
        }

        protected virtual void BenchInteropLayer_HostRequestedPopOutEvent(object sender, EventArgs e)
        {
            // The flag is cleared before the pop-out message is published.
            IsPoppedIn = false;
            MainMessageBus.Instance.Bus.Publish<ApplicationPopOutMessage>(new ApplicationPopOutMessage());
        }

        public virtual void ShowHelp(string topic = null)
        {
            // With no topic, the welcome page opens; the host service's pop-in state is passed,
            // not this object's IsPoppedIn.
            HelpFileExtractor.ShowHelpFile(topic == null ? "/Welcome.htm" : topic, BaseAppService.BaseBenchAppService.IsPoppedIn, "");
        }

        public virtual void PopIn()
        {
            // Asks the host service to simulate a pop-in; if that raises HostPopIn, the subscribed
            // handler sets IsPoppedIn and publishes the pop-in message.
            BaseAppService.BaseBenchAppService.SimulateHostPopIn();
        }
        public virtual void PlayPressed()
        {
        }

        public virtual void StopPressed()
        {
        }

        public virtual void ForceCloseApplication()
        {
            try
            {
                // The flag and log closing are wrapped so that a logging failure cannot stop the
                // shutdown that follows; any exception here is discarded.
                IsAppKillInProgress = true;
                BenchVueLogger.Instance.Log("[BaseAppManager] KillApplication");
                BenchVueLogger.Instance.CloseLog();
            }
            catch (Exception)
            {
            }
            // BeginInvoke queues the shutdown on the application's dispatcher, so this returns at
            // once even on the worker thread, and the shutdown runs on the thread that owns the
            // application.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Apps that can pop in get a normal application shutdown; all others have
                    // their process killed.
                    if (IsAbleToPopIn) // Shutdown frameworks with dispatchers
                    {
                        Application.Current.Shutdown();
                    }
                    else
                    {
                        Process.GetCurrentProcess().Kill(); // Must force shutdown on frameworks w/o a dispatcher
                    }
                }
                catch (Exception e)
                {
                    // Only an InvalidOperationException falls back to killing the process; other
                    // exception types are caught and ignored.
                    if (e is System.InvalidOperationException)
                    {
                        Process.GetCurrentProcess().Kill(); // Must force shutdown on frameworks w/o a dispatcher
                    }
                }
            }));
        }

        public virtual void SetApplicationMode(string mode)
        {
            // Does nothing when the mode is unchanged, including null to null, so reloading the
            // same saved mode triggers no callbacks.
            if (mode != SelectedApplicationMode)
            {
                string previousMode = SelectedApplicationMode;
                // One args object, carrying the new and previous mode, is shared by all four
                // callbacks.
                ModeVisibilityChangedEventArgs args = new ModeVisibilityChangedEventArgs(mode, previousMode);
                // For example, switching from A to B calls A's will-disappear, then B's
                // will-appear, then selects B, then A's disappeared, then B's appeared, then
                // raises ApplicationModeChanged. A null on either side skips that side's
                // callbacks.
                if (SelectedApplicationMode != null)
                    this.BaseViewManager.Views[SelectedApplicationMode].Model.OnModeWillDisappear(args);
                if (mode != null)
                    this.BaseViewManager.Views[mode].Model.OnModeWillAppear(args);

                // Set between the will and did callbacks, so will-handlers still read the old mode
                // and did-handlers read the new one.
                SelectedApplicationMode = mode;

                if (previousMode != null)
                    this.BaseViewManager.Views[previousMode].Model.OnModeDisappeared(args);
                if (mode != null)
                    this.BaseViewManager.Views[mode].Model.OnModeAppeared(args);

                ApplicationModeChanged?.Invoke(this, new ApplicationModeChangedEventArgs(mode));
            }
        }

        public virtual void OnApplicationLoaded()
        {
            // Steps in order: apply the current skin, load settings (which can call
            // SetApplicationMode through the load handler once Init has subscribed it), check
            // licensing, connect or load the data file, then raise ApplicationLoaded.
            Bv_WslUtility.ChangeToCurrentBenchVueSkin();
            // Load into view models first.
            BaseSettingsManager.Load();

            // Trigger any licensing dialogs
            BaseServiceLocator.BaseLicenseManager.CheckLicensing();

            // A data viewer loads its file through OnLoadDataFile. A live app with the connection
            // view turned off connects at once. Otherwise nothing connects here, and
            // OnInstrumentConnectionViewCompleted connects later.
            if (!IsDataViewer)
            {
                if (!ShowInstrumentConnectionViewOnLoad)
                {
                    // Uses the service locator's instrument manager, not the BaseInstrumentManager
                    // property.
                    BaseServiceLocator.BaseInstrumentManager.Connect();
                }
            }
            else
            {
                OnLoadDataFile();
            }
            ApplicationLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Empty in the base; OnApplicationLoaded calls it only when IsDataViewer is true.
        /// </summary>
        protected virtual void OnLoadDataFile()
        {
        }

        public virtual void OnApplicationSizeChanged(ApplicationSize applicationSize)
        {
            // Raises only on a real change. For example, Small to Small does nothing, while Small
            // to Large updates the property, which also turns IsInSmallView false, and then raises
            // the event.
            if (this.ApplicationSize != applicationSize)
            {
                this.ApplicationSize = applicationSize;
                ApplicationSizeChanged?.Invoke(this, new ApplicationSizeChangedEventArgs(applicationSize));
            }
        }

        /// <summary>
        /// Start any transmission and receptions in the communication and IO manager
        /// </summary>
        public virtual void StartAllInstrumentActivity()
        {
        }

        /// <summary>
        /// Stop all current instrument activity that is being managed by the communications and IO manager
        /// </summary>
        public virtual void StopAllInstrumentActivity()
        {
        }

        public virtual void SetInstrumentConnectionViewVisible(bool isVisible)
        {
            // Always raises, even when visibility is unchanged, unlike the mode and size changes.
            IsInstrumentConnectionViewVisible = isVisible;
            InstrumentConnectionViewVisibilityChanged?.Invoke(this, new InstrumentConnectionViewVisibilityChangedEventArgs(isVisible));
        }

        public virtual void OnInstrumentConnectionViewCompleted()
        {
            // Connects through the locator's instrument manager, the same path OnApplicationLoaded
            // takes when the connection view is skipped.
            BaseServiceLocator.BaseInstrumentManager.Connect();
        }

        public virtual enumLanguages GetBenchVueLanguageSetting()
        {
            // The proxy is disposed after the call. Exceptions are not caught here, unlike in the
            // two getters below.
            using (var proxy = BenchVueServiceProxyClassFactory.CreateInstance<ILanguageServiceProxy>())
            {
                return proxy.GetLanguage();
            }
        }

        public virtual bool GetBenchVueDemoSettings()
        {
            // Any failure to create or call the proxy is logged and returns false, so a caller
            // sees the same result for "off" and "service unreachable".
            try
            {
                using (var proxy = BenchVueServiceProxyClassFactory.CreateInstance<IInstrumentServiceProxy>())
                {
                    return proxy.IsSimulationMode();
                }
            }
            catch (Exception e)
            {
                BenchVueLogger.Instance.LogError("[InsrumentRibbonMenuViewMOdel.GetBenchVueDemoSettings] Exception signaling InstrumentServiceProxy.\n" + e.ToString());
            }

            return false;
        }

        public virtual bool GetShowOnlyFavoritesSettings()
        {
            // Same pattern as the demo getter: errors are logged and the result is false.
            try
            {
                using (var proxy = BenchVueServiceProxyClassFactory.CreateInstance<IInstrumentServiceProxy>())
                {
                    return proxy.IsShowOnlyFavorites();
                }
            }
            catch (Exception e)
            {
                BenchVueLogger.Instance.LogError("[InsrumentRibbonMenuViewMOdel.GetShowOnlyFavoritesSettings] Exception signaling InstrumentServiceProxy.\n" + e.ToString());
            }

            return false;
        }
        #endregion
    }

    public class ApplicationModeChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Null when SetApplicationMode clears the selection.
        /// </summary>
        public string Mode { get; set; }

        public ApplicationModeChangedEventArgs(string mode)
        {
            Mode = mode;
        }
    }

    public class RunControlArgs : EventArgs
    {
        public string CurrentMode { get; set; }
        public RunControlArgs(string newMode)
        {
            CurrentMode = newMode;
        }
    }

    public class ExportRequestEventArgs : EventArgs
    {
        public AppExportContext ExportContext { get; set; }
        public bool IsCancelExportRequest { get; set; }

        /// <summary>
        /// IsCancelExportRequest defaults to false, so the same type marks either a start request
        /// or a cancel request.
        /// </summary>
        public ExportRequestEventArgs(AppExportContext oCxt, bool isCancelExport = false)
        {
            ExportContext = oCxt;
            IsCancelExportRequest = isCancelExport;
        }

    }

    public class ApplicationClosingEventArgs : EventArgs
    {
        public bool CancelClose { get; set; }

        public ApplicationClosingEventArgs() : base()
        {
        }
    }

    public class ApplicationSizeChangedEventArgs : EventArgs
    {
        public ApplicationSize ApplicationSize { get; set; }

        public ApplicationSizeChangedEventArgs(ApplicationSize applicationSize)
        {
            ApplicationSize = applicationSize;
        }
    }

    public class LanguageChangedEventArgs : EventArgs
    {
        public enumLanguages Language { get; set; }

        public LanguageChangedEventArgs(enumLanguages language)
        {
            Language = language;
        }
    }

    public class InstrumentConnectionViewVisibilityChangedEventArgs : EventArgs
    {
        public bool IsVisible { get; set; }

        public InstrumentConnectionViewVisibilityChangedEventArgs(bool isVisible)
        {
            IsVisible = isVisible;
        }
    }

    /// <summary>
    /// Carries no data; RaiseLoadDataFileReqeust passes it to subscribers unchanged.
    /// </summary>
    public class LoadDataFileEventArgs : EventArgs
    {

    }

}
