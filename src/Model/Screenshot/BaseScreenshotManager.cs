/*
 * Captures screen images from a connected instrument on a background task and hands each one to
 * the UI through events. StartScreenCapture raises "Initialize", turns automation off and runs
 * ScreenCaptureAsync on the thread pool. ScreenCaptureAsync makes a fresh cancellation source and
 * wait handles, then calls ScreenCapture with a Progress whose handler is
 * ReportScreenCaptureProgress. ScreenCapture takes one image, or loops in continuous mode until
 * cancelled, pausing after each progress report until the handler signals the AutoResetEvent. When
 * capture ends, automation is turned back on and GetScreenCompleted is raised, unless the
 * application is closing; CloseCleanly and WaitForClosingToComplete cancel the loop and wait for
 * it during shutdown.
 */
namespace Keysight.BenchVue.Common.ApplicationBase.Model.Screenshot
{
    using Keysight.BenchVue.Common.ApplicationBase.IoC;
    using Keysight.BenchVue.Common.ApplicationBase.Model.Export;
    using Keysight.BenchVue.Common.TypeSystem;
    using Keysight.BenchVue.Common.UI.Controls.DrawingTools;
    using Keysight.BenchVue.Common.UI.ErrorManager;
    using System;
    using System.ComponentModel;
    using System.Drawing.Imaging;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Media.Imaging;

    public partial class BaseScreenshotManager : BaseModeModel
    {
        #region Private member variables
        protected INotificationServiceProxy notificationServiceProxy = null;

        protected BitmapImage _screenImage = null;
        protected bool _continuousUpdate = false;
        /// <summary>
        /// Interval between continuous captures, read in seconds by ScreenCapture, so the default
        /// 30 means one capture every 30 seconds.
        /// </summary>
        protected int _continuousUpdateInterval = 30;
        /// <summary>
        /// Reset to 0 at the start of every StartScreenCapture call.
        /// </summary>
        protected int _simulatedScreenIndex = 0;

        protected static object SyncRoot = new object();

        protected BackgroundWorker waitForAcquisitionWorker;
        protected ManualResetEvent waitForAcquisitionWorkerCompletedResetEvent;
        /// <summary>
        /// Signalled by the progress handlers after each report, so the capture loop waits until
        /// the UI side has handled one report before going on to the next step.
        /// </summary>
        protected AutoResetEvent _screenCaptureProgressUpdateResetEvent = null;
        /// <summary>
        /// Set in ScreenCapture's finally block, so WaitForClosingToComplete is released whether
        /// capture ends normally, by cancellation or by an exception.
        /// </summary>
        protected ManualResetEvent _screenCaptureWorkerCompletedResetEvent = null;
        /// <summary>
        /// Created anew by each ScreenCaptureAsync call; CancelScreenCapture and CloseCleanly
        /// cancel the current one.
        /// </summary>
        private CancellationTokenSource _screenCaptureCancelTokenSource;
        
        /// <summary>
        /// Allow other classes outside the control to get access to the DrawingCanvas
        /// to add annotation shapes after the image is captured, but before the export.
        /// </summary>
        public DrawingCanvas DrawingCanvas = null;

        protected bool _invertColors = false;
        protected bool _blackWhiteImage = false;
        protected bool _setupTextExpanded = false;
        protected double _InstrumentSetupExpanderWidth = double.NaN;
        protected double _InstrumentSetupExpanderLastWidth = 0;

        protected ImageFormat userImageType = ImageFormat.Png;
        #endregion

        #region Properties
        public BaseInstrumentManager BaseIntrumentManager { get; private set; }
        public BaseSettingsManager BaseSettingsManager { get; private set; }
        public BaseViewManager BaseViewManager { get; private set; }

        public BaseExportManager BaseExportManager { get; private set; }
        #endregion

        public BaseScreenshotManager(BaseSettingsManager baseSettingsManager, BaseViewManager baseViewManager, BaseExportManager baseExportManager)
        {
            ClosingCleanly = false;
            this.BaseSettingsManager = baseSettingsManager;
            this.BaseViewManager = baseViewManager;
            this.BaseExportManager = baseExportManager;
            // Passes OnSaveSettings and OnLoadSettings, both empty here and open to override, to
            // SubscribeToSettings under the name "BaseScreenshotManager".
            SubscribeToSettings(baseSettingsManager, "BaseScreenshotManager", OnSaveSettings, OnLoadSettings);
        }

        /// <summary>
        /// Leaves the managers unset; AddCallBackReference must supply the instrument manager
        /// before ContinuousUpdate can be read.
        /// </summary>
        public BaseScreenshotManager()
        {
            ClosingCleanly = false;
        }

        public virtual void Init()
        {
            BenchVueLogger.Instance.Log("[BaseScreenShotManager] Init");
            UserImageType = ImageFormat.Png;
            ScreenHardwareAccess = false;
            // Subscription only happens when an instrument manager is present, and each extra call
            // to Init adds one more handler to ConnectionStateChanged.
            if (BaseIntrumentManager != null)
            {
                BaseIntrumentManager.ConnectionStateChanged += this.InstrumentManager_ConnectionStateChanged;
            }
        }

        /// <summary>
        /// Stores the instrument manager first and then calls Init, so Init finds it non-null and
        /// hooks the connection-state event.
        /// </summary>
        public virtual void AddCallBackReference(BaseInstrumentManager baseInstrumentManager)
        {
            this.BaseIntrumentManager = baseInstrumentManager;
            this.Init();
        }


        public bool ClosingCleanly { get; set; }
        public bool IsRunning { get; set; }

        #region Events
        public event EventHandler<RunControlArgs> RunControlEvent;
        public event EventHandler BeginWaitForAcquisition;
        public event EventHandler EndWaitForAcquisition;
        public event EventHandler GetScreenCompleted;
        public event EventHandler<NewImageEventArgs> NewScreenImageReady;
        public event EventHandler<InstrumentConnectionStateChangedEventArgs> InstrumentConnectionStateChanged;
        public event EventHandler<CreateImageForExportRequestEventArgs> CreateImageForExportRequest;
        public event EventHandler<CreateImageForExportRequestEventArgs> ScreenshotExportRequest;
        public event EventHandler UpdateViewRequested;
        #endregion

        #region public properties
        public DateTime DateOfAcquisition { get; set; }
        public bool ContinuousUpdate
        {
            get
            {
                // Reads the connection state under the instrument's lock. While connected,
                // continuous mode also needs AutoRefreshFeatureAvailable: with _continuousUpdate
                // true, connected and the feature unavailable, this returns false and
                // ScreenCapture takes a single image. While disconnected, the stored flag is
                // returned unchanged.
                lock (BaseIntrumentManager.InstrumentLock)
                {
                    if (BaseIntrumentManager.IsConnected)
                        return _continuousUpdate && AutoRefreshFeatureAvailable;
                    else
                        return _continuousUpdate;
                }
            }
            set { _continuousUpdate = value; }
        }

        public bool AutoRefreshFeatureAvailable { get; set; }

        public int ContinuousUpdateInterval
        {
            get { return this._continuousUpdateInterval; }
            set { _continuousUpdateInterval = value; }
        }

        public bool InvertColors
        {
            get
            {
                return this._invertColors;
            }

            set
            {
                this._invertColors = value;
            }
        }

        public bool BlackWhiteImage
        {
            get
            {
                return this._blackWhiteImage;
            }

            set
            {
                this._blackWhiteImage = value;
            }
        }

        /// <summary>
        /// True once any image has been stored in _screenImage; it never turns false again in this
        /// code.
        /// </summary>
        public bool ImageAvailable { get { return _screenImage == null ? false : true; } }

        public string RunControlMode { get; set; }

        public bool GetScreenInProgress
        {
            get;
            set;
        }

        public bool ScreenHardwareAccess
        {
            get;
            set;
        }


        /// <summary>
        /// Instrument Setup Collapsed/Expanded
        /// </summary>
        public bool InstrumentSetupExpanded
        {
            get { return _setupTextExpanded; }
            set { _setupTextExpanded = value; }
        }

        /// <summary>
        /// Instrument Setup Expander Width
        /// </summary>
        public double InstrumentSetupExpanderWidth
        {
            get
            {
                return this._InstrumentSetupExpanderWidth;
            }
            set
            {
                this._InstrumentSetupExpanderWidth = value;
            }
        }

        public double InstrumentSetupExpanderLastWidth
        {
            get
            {
                return this._InstrumentSetupExpanderLastWidth;
            }
            set
            {
                this._InstrumentSetupExpanderLastWidth = value;
            }
        }

        public ImageFormat UserImageType
        {
            get
            {
                return this.userImageType;
            }
            set
            {
                this.userImageType = value;
            }
        }
    #endregion

    private BaseAppManager _BaseAppmanager;
        public BaseAppManager BaseAppManager
        {
            get
            {
                // Falls back to the service locator on first read when nothing has been assigned;
                // a value given to the setter takes its place.
                if (_BaseAppmanager == null)
                {
                    _BaseAppmanager = BaseServiceLocator.BaseAppManager;
                }
                return _BaseAppmanager;
            }
            set
            {
                _BaseAppmanager = value;
            }
        }

        private BaseNotificationManager _BaseNotificationManager;
        public BaseNotificationManager BaseNotificationManager
        {
            get
            {
                // Same lazy fallback to the service locator as BaseAppManager.
                if (this._BaseNotificationManager == null)
                {
                    this._BaseNotificationManager = BaseServiceLocator.BaseNotificationManager;
                }
                return this._BaseNotificationManager;
            }
            set
            {
                this._BaseNotificationManager = value;
            }
        }
        #region events

        protected virtual void RaiseRunControlEvent(RunControlArgs args)
        {
            if (RunControlEvent != null)
                RunControlEvent(this, args);
        }

        protected virtual void RaiseBeginWaitForAcquisitionEvent(EventArgs e)
        {
            if (BeginWaitForAcquisition != null)
                BeginWaitForAcquisition(this, e);
        }

        protected virtual void RaiseEndWaitForAcquisitionEvent(EventArgs e)
        {
            if (EndWaitForAcquisition != null)
                EndWaitForAcquisition(this, e);
        }
        #endregion

        #region public methods
 
        /// <summary>
        /// Stores the mode before raising the event, so handlers that read RunControlMode see the
        /// new value.
        /// </summary>
        protected virtual void SetRunControlMode(string mode)
        {
            RunControlMode = mode;
            RaiseRunControlEvent(new RunControlArgs(RunControlMode));
        }

        public virtual void StartScreenCapture()
        {
            // The catch below covers only these setup steps; errors raised inside the capture
            // itself are handled in ScreenCaptureAsync.
            _simulatedScreenIndex = 0;

            try
            {
                if (RunControlEvent != null)
                {
                    RunControlEvent(this, new RunControlArgs("Initialize"));
                }

                //Disable Automation during screen capture to refresh the require GUI needed.
                BaseServiceLocator.BaseAppService.AutomationAvailablity = false;

                // These handles are replaced again at the start of ScreenCaptureAsync.
                _screenCaptureWorkerCompletedResetEvent = new ManualResetEvent(false);
                _screenCaptureProgressUpdateResetEvent = new AutoResetEvent(false);

                // Fire-and-forget: StartScreenCapture returns at once while capture continues on
                // the thread pool.
                Task.Run(async () => await this.ScreenCaptureAsync());
            }

            catch (Exception ex)
            {
                BaseServiceLocator.BaseNotificationManager.RaiseNotification(ex.Message, CommonErrorSeverity.Error);
            }

        }
        /// <summary>
        /// Handler in BackgroundWorker form that does the same completion work as the end of
        /// ScreenCaptureAsync: clear the in-progress flag, re-enable automation and raise
        /// GetScreenCompleted. It is skipped while the application is closing.
        /// </summary>
        protected virtual void ScreenCaptureWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!this.BaseAppManager.ClosingAppInProgress)
            {
                this.GetScreenInProgress = false;
                BaseServiceLocator.BaseAppService.AutomationAvailablity = true;
                if (GetScreenCompleted != null)
                    GetScreenCompleted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// BackgroundWorker-style progress handler: 0 raises "Started", 100 publishes the image
        /// carried in UserState, which must be a BitmapImage. Any other percentage only signals the
        /// wait handle.
        /// </summary>
        protected virtual void ScreenCaptureWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 0)  //Start
            {
                if (RunControlEvent != null)
                {
                    RunControlEvent(this, new RunControlArgs("Started"));
                }
            }
            else if (e.ProgressPercentage == 100)   //Screen capture complete and sucessfully
            {
                if (NewScreenImageReady != null)
                {
                    NewScreenImageReady(this, new NewImageEventArgs((BitmapImage)e.UserState));
                }
            }
            // Must run for every report, or the capture loop stays blocked on WaitOne.
            _screenCaptureProgressUpdateResetEvent.Set();
        }

        /// <summary>
        /// Target of the Progress created in ScreenCaptureAsync. Progress posts it to the
        /// synchronization context current when the Progress was built, or to the thread pool if
        /// there is none. A 100% report may carry a null image when the capture produced none.
        /// </summary>
        protected virtual void ReportScreenCaptureProgress(ImageProgress imageProgress)
        {
            if (imageProgress.percent == 0)  //Start
            {
                if (RunControlEvent != null)
                {
                    RunControlEvent(this, new RunControlArgs("Started"));
                }
            }
            else if (imageProgress.percent == 100)   //Screen capture complete and sucessfully
            {
                if (NewScreenImageReady != null)
                {
                    NewScreenImageReady(this, new NewImageEventArgs(imageProgress.image));
                }
            }
            // Releases ScreenCapture, which waits on this handle after each report.
            _screenCaptureProgressUpdateResetEvent.Set();
        }
        /// <summary>
        /// Drives one capture session. Cancellation counts as normal completion. Any other
        /// exception stops the run, raises "Stopped" and shows a notification, and is not rethrown.
        /// Returns true on all these paths.
        /// </summary>
        public async Task<bool> ScreenCaptureAsync()
        {
            Boolean result = false;
            try
            {
                this._screenCaptureCancelTokenSource = new CancellationTokenSource();
                _screenCaptureWorkerCompletedResetEvent = new ManualResetEvent(false);
                _screenCaptureProgressUpdateResetEvent = new AutoResetEvent(false);
                this.GetScreenInProgress = true;
                CancellationToken cancelToken = this._screenCaptureCancelTokenSource.Token;

                //Progress for the ScreenCapture task
                Progress<ImageProgress> progress = new Progress<ImageProgress>(ReportScreenCaptureProgress);

                try
                {
                    // ScreenCapture does its work synchronously and returns an already completed
                    // task, so this await ends only after the whole capture, including any
                    // continuous loop, has finished.
                    result = await this.ScreenCapture(progress, cancelToken);
                }
                catch (Exception ex)
                {
                    if (ex is OperationCanceledException)
                    {
                        result = true;
                    }
                    else
                    {
                        IsRunning = false;
                        RaiseRunControlEvent(new RunControlArgs("Stopped"));
                        BaseServiceLocator.BaseNotificationManager.RaiseNotification(ex.Message, CommonErrorSeverity.Error);
                        result = true;
                    }
                }
                // Every path that reaches this point has set result to true, so the completion
                // steps run after success, cancellation and error alike.
                if (result)  //done = completed, cancel or error.
                {
                    if (!this.BaseAppManager.ClosingAppInProgress)
                    {
                        this.GetScreenInProgress = false;
                        BaseServiceLocator.BaseAppService.AutomationAvailablity = true;
                        if (GetScreenCompleted != null)
                            GetScreenCompleted(this, EventArgs.Empty);
                    }
                }

            }
            catch (Exception ex)
            {
                throw;
            }

            return result;
        }
        /// <summary>
        /// Returns true or throws. Continuous mode marks IsRunning and repeats a capture cycle
        /// until the token is cancelled. Single mode reports start, captures once and reports the
        /// result. Both raise "Stopped" when they finish normally.
        /// </summary>
        public Task<bool> ScreenCapture(IProgress<ImageProgress> progress, CancellationToken token)
        {
            try
            {
                if (ContinuousUpdate)
                {
                    IsRunning = true;
                    // Each cycle is: report 0, wait, capture, gather setup text when an image
                    // exists, report 100, wait, then sleep for the interval.
                    while (!token.IsCancellationRequested)
                    {   // Report 0% (starting update).
                        progress.Report(new ImageProgress { percent = 0, image = null });
                        // Blocks until ReportScreenCaptureProgress has raised "Started", so
                        // capture does not begin before the UI has seen the start.
                        _screenCaptureProgressUpdateResetEvent.WaitOne();
                        GetScreenBitmapFromInstrument();

                        // Setup information is gathered only when an image was obtained.
                        if (_screenImage != null)
                            GetInstrumentSetupInformation();
                        progress.Report(new ImageProgress { percent = 100, image = _screenImage });
                        _screenCaptureProgressUpdateResetEvent.WaitOne();  //Wait for got update
                        // Checked again after the image is handed over, so a cancel during capture
                        // ends the loop without sleeping through the interval.
                        if (token.IsCancellationRequested)
                            break;
                        //instead of rendering the new image right here, let the main thread have the responsibility of rendering.
                        //https://docs.microsoft.com/en-us/dotnet/desktop/wpf/graphics-multimedia/imaging-overview

                        try
                        {
                            // Wait(token) throws OperationCanceledException as soon as the token
                            // is cancelled, which cuts the sleep short; the while condition then
                            // ends the loop.
                            Task.Delay(TimeSpan.FromSeconds(ContinuousUpdateInterval)).Wait(token);
                        }
                        catch (OperationCanceledException ex)
                        {   //Drop any messages, Task was cancelled.
                        }
                    }
                }
                else
                {
                    progress.Report(new ImageProgress { percent = 0, image = null });
                    try
                    {
                        GetScreenBitmapFromInstrument();
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }

                    // Same order as one continuous cycle, but without waiting on the progress
                    // handle, so the 0 and 100 reports can be handled after this method has
                    // returned.
                    if (_screenImage != null)
                        GetInstrumentSetupInformation();
                    progress.Report(new ImageProgress { percent = 100, image = _screenImage });
                }
                // Reached only when no exception escapes; on errors, ScreenCaptureAsync resets
                // IsRunning and raises "Stopped" itself.
                IsRunning = false;
                if (RunControlEvent != null)
                {
                    RunControlEvent(this, new RunControlArgs("Stopped"));
                }
            }
            finally
            {
                _screenCaptureWorkerCompletedResetEvent.Set();
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Hook for derived classes, called after each successful image capture on the capture
        /// thread; empty here.
        /// </summary>
        protected virtual void GetInstrumentSetupInformation()
        {
        }

        public virtual void StopWaitForAcquisitionAndGetScreen()
        {
            // Does nothing in demo mode or when no acquisition worker exists; CancelAsync only
            // requests cancellation and does not wait.
            if (!BaseAppManager.DemoMode && waitForAcquisitionWorker != null)
            {
                waitForAcquisitionWorker.CancelAsync();
            }
        }

        public virtual void CancelScreenCapture()
        {
            if (_screenCaptureCancelTokenSource != null)
            {
                _screenCaptureCancelTokenSource.Cancel();
            }
        }

        //This is called from the CloseAppAction on the _app.OnClose translation 
        //thread so can't be modal or we will never close.
        public virtual void CloseCleanly()
        {
            BenchVueLogger.Instance.Log("[GetScreenManager] Close Clean");
            // Set before the cancels below, so code that checks ClosingCleanly sees the shutdown
            // state first.
            this.ClosingCleanly = true;
            if (!BaseAppManager.DemoMode && waitForAcquisitionWorker != null)
            {
                waitForAcquisitionWorker.CancelAsync();
            }
            // IsRunning is set only by the continuous loop, so a single capture in progress is not
            // cancelled here. Handlers get "Aborting" before the token is cancelled.
            if (!BaseAppManager.DemoMode && IsRunning)
            {
                if (RunControlEvent != null)
                    RunControlEvent(this, new RunControlArgs("Aborting"));

                _screenCaptureCancelTokenSource.Cancel();
            }
        }
        /// <summary>
        /// Each handle is awaited for at most ClosingTimeout, one after the other, so the total
        /// wait can reach twice that timeout. A handle that was never created is skipped.
        /// </summary>
        public virtual void WaitForClosingToComplete()
        {
            if (waitForAcquisitionWorkerCompletedResetEvent != null)
            {
                waitForAcquisitionWorkerCompletedResetEvent.WaitOne(BaseAppManager.ClosingTimeout);
            }
            if (_screenCaptureWorkerCompletedResetEvent != null)
            {
                _screenCaptureWorkerCompletedResetEvent.WaitOne(BaseAppManager.ClosingTimeout);
            }
        }

        protected virtual void OnSaveSettings(Keysight.CommunicationsFabric.Protocol.ArgMap settings)
        {
        }

        protected virtual void OnLoadSettings(Keysight.CommunicationsFabric.Protocol.ArgMap settings)
        {
        }

        /// <summary>
        /// The event is raised with a null sender, so handlers must get everything they need from
        /// the event args.
        /// </summary>
        public virtual void RaiseCreateImageForExportRequest(CreateImageForExportRequestEventArgs createImageForExportRequestEventArgs)
        {
            if (CreateImageForExportRequest != null)
            {
                CreateImageForExportRequest(null, createImageForExportRequestEventArgs);
            }
        }

        /// <summary>
        /// Runs the derived-class hook before forwarding the event with the instrument manager as
        /// sender, so subscribers see state that the hook has already updated.
        /// </summary>
        protected virtual void InstrumentManager_ConnectionStateChanged(object sender, InstrumentConnectionStateChangedEventArgs e)
        {
            OnInstrumentManager_ConnectionStateChanged(e);
            if (this.InstrumentConnectionStateChanged != null)
            {
                this.InstrumentConnectionStateChanged(sender, e);
            }
        }

        /// <summary>
        /// This is the first method that gets called when the instrument connection state changes.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnInstrumentManager_ConnectionStateChanged(InstrumentConnectionStateChangedEventArgs e)
        {
        }

        /// <summary>
        /// Only raises UpdateViewRequested; what gets redrawn is up to the subscribers.
        /// </summary>
        public virtual void UpdateView()
        {
            if (UpdateViewRequested != null)
                UpdateViewRequested(this, EventArgs.Empty);
        }
        #endregion

        public override void OnApplicationClosing()
        {
        }

        #region OnApplicationClosingGracefully
        public override void WaitForApplicationClosingTasksToComplete()
        {
        }
        #endregion
    }

    /// <summary>
    /// One progress report from ScreenCapture: percent 0 marks the start with a null image, and 100
    /// marks the end with the captured image, which may be null.
    /// </summary>
    public class ImageProgress
    {
        public int percent;
        public BitmapImage image;
    }
}
