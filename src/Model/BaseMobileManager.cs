/*
 * Runs the application's mobile-access plugin through a mobile service proxy. Init reports support
 * and visibility to the service. Start checks that the mobile shell is running, asking the user or
 * showing instructions when it is not, then starts a background worker under a 'MobileStarting'
 * blackout. Stop starts a second worker that marks the app stopped. Both workers pause one second
 * before changing IsRunning, and subscribers hear of each attempt through
 * IsMobileEnabledInProgress and of its outcome through IsMobileEnabledChanged. Init must run
 * first, because it creates the proxy the other methods call, and it does so only when the
 * application is not standalone.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model.Services;
using Keysight.BenchVue.Common.Resources.Resources;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.TypeSystem.Interop.BenchInterop2;
using Keysight.BenchVue.Common.UI.Controls;
using Keysight.BenchVue.Common.UI.ErrorManager;

namespace Keysight.BenchVue.Common.ApplicationBase.Model
{
    public class BaseMobileManager : BaseModel
    {
        protected static volatile BaseMobileManager _BaseInstance;

        /// <summary>
        /// Both flags default to true; Init sends their values to the service, so a subclass that
        /// changes them must do so before Init.
        /// </summary>
        public BaseMobileManager(BaseAppService baseAppService)
        {
            BaseAppService = baseAppService;
            IsMobileAccessSupported = true;
            IsMobileIsVisible = true;
        }

        public bool IsMobileAccessSupported { get; set; }
        public bool IsMobileIsVisible { get; set; }
        public bool IsRunning { get; set; }
        public event EventHandler<MobileEnabledEventArgs> IsMobileEnabledChanged;
        public event EventHandler<MobileEnabledEventArgs> IsMobileEnabledInProgress;
        public string MobilePluginName { get; set; }
        public string MobilePluginSvcPath { get; set; }
        public BaseAppService BaseAppService { get; private set; }

        /// <summary>
        /// Non-null only while a start is under way; DoStart uses it to refuse a second start, and
        /// the completion handler clears it.
        /// </summary>
        protected BackgroundWorker startWorker;
        protected IMobileServiceProxy mobileServiceProxy;
        public bool HasRunOnStartup { get; set; }

        public virtual void Init()
        {
            // The handler is attached before the standalone check, so it is attached for
            // standalone applications too; the base handler does nothing.
            BaseServiceLocator.BaseAppManager.TitleChanged += ApplicationManager_TitleChanged;

            if (!BaseServiceLocator.BaseAppManager.IsStandaloneApplication)
            {
                mobileServiceProxy = BenchVueServiceProxyClassFactory.CreateInstance<IMobileServiceProxy>();
                // A failure to report the flags is only logged; Init still logs success
                // afterwards.
                try
                {
                    mobileServiceProxy.SetMobileAccessSupported(BaseServiceLocator.BaseAppService.UniqueID,
                        IsMobileAccessSupported);
                    mobileServiceProxy.SetMobileIsVisible(BaseServiceLocator.BaseAppService.UniqueID,
                        IsMobileIsVisible);
                }
                catch (Exception ex)
                {
                    BenchVueLogger.Instance.Log("[MobileManager.Init] Failure initializing mobile manager {0}",
                        ex.Message);
                }
            }
            BenchVueLogger.Instance.Log("[Mobile] Init successful");
        }

        protected virtual void ApplicationManager_TitleChanged(object sender, TitleChangedEventArgs e)
        {
        }

        public virtual void ToggleMobileRunning()
        {
            BenchVueLogger.Instance.Log("[Mobile] ToggleMobileRunning. IsRunning = " + IsRunning);
            if (!IsRunning) Start();
            else Stop();
        }

        public virtual void Start()
        {
            BenchVueLogger.Instance.Log("[Mobile] Start Instance");
            try
            {
                // This early return skips both events, so subscribers hear nothing when mobile is
                // already running.
                if (IsRunning) return;
                if (IsMobileEnabledInProgress != null) IsMobileEnabledInProgress(this, new MobileEnabledEventArgs(true));
                // When the shell is already running, IsMobileEnabledChanged is not raised here;
                // startWorker_RunWorkerCompleted raises it when the worker ends.
                if (mobileServiceProxy.IsMobileShellRunning())
                {
                    DoStart();
                }
                else
                {
                    // When popped in, the user is always asked; when popped out, the user is asked
                    // only if a shell password is set, and otherwise an instruction notification
                    // is raised and nothing starts.
                    if (BaseServiceLocator.BaseAppManager.IsPoppedIn)
                    {
                        // Show messages
                        var title = CommonStrings.CommonUIMobileMobileAccessTitle;
                        var message = CommonStrings.CommonUIMobileShellNotRunning;
                        var buttonOptions = BenchVueDialogButtonOptions.YesNo;
                        var res = BenchVueDialogWindow.ShowDialog(title, message, buttonOptions,
                            BaseServiceLocator.BaseAppManager.IsPoppedIn);
                        // if yes
                        if (res)
                        {
                            // DoStart checks IsMobileShellRunning again and starts nothing if the
                            // shell is not yet reported running right after this request.
                            mobileServiceProxy.RequestMobileShellStart();
                            DoStart();
                        }
                    }
                    else
                    {
                        if (mobileServiceProxy.IsMobileShellPasswordSet())
                        {
                            // Show messages
                            var title = CommonStrings.CommonUIMobileMobileAccessTitle;
                            var message = CommonStrings.CommonUIMobileShellNotRunning;
                            var buttonOptions = BenchVueDialogButtonOptions.YesNo;
                            var res = BenchVueDialogWindow.ShowDialog(title, message, buttonOptions,
                                BaseServiceLocator.BaseAppManager.IsPoppedIn);
                            // if yes
                            if (res)
                            {
                                mobileServiceProxy.RequestMobileShellStart();
                                DoStart();
                            }
                        }
                        else
                        {
                            var title = CommonStrings.CommonUIMobileMobileAccessTitle;
                            var message = CommonStrings.CommonUIMobileShellNotRunningInstructions;
                            BaseServiceLocator.BaseNotificationManager.RaiseNotification(message,
                                CommonErrorSeverity.Normal);
                        }
                    }

                    // Reports IsRunning as it stands now; the start worker sets it only after its
                    // one-second pause, so this normally reports false and the completion handler
                    // reports again.
                    if (IsMobileEnabledChanged != null)
                        IsMobileEnabledChanged(this, new MobileEnabledEventArgs(IsRunning));
                }
            }
            catch (Exception e)
            {
                // Any exception from the proxy, the dialog or DoStart is logged, and subscribers
                // still receive IsMobileEnabledChanged with the unchanged IsRunning, ending the
                // attempt announced by IsMobileEnabledInProgress.
                BenchVueLogger.Instance.Log(
                    "[MobileManager.StartInstance] Got an exception attempting to start instance: {0} {1}",
                    e.Message,
                    e.StackTrace);
                if (IsMobileEnabledChanged != null)
                    IsMobileEnabledChanged(this, new MobileEnabledEventArgs(IsRunning));
            }
        }
        protected virtual void DoStart()
        {
            if (mobileServiceProxy.IsMobileShellRunning())
            {
                // Guards against a second start: ShowBlackout below throws while the
                // 'MobileStarting' key is still active.
                if (startWorker != null) return;
                BaseServiceLocator.Resolve<BaseBlackoutManager>().ShowBlackout("MobileStarting", new BaseBlackout("MobileStarting"));
                startWorker = new BackgroundWorker();
                startWorker.DoWork += startWorker_DoWork;
                startWorker.RunWorkerCompleted += startWorker_RunWorkerCompleted;
                startWorker.RunWorkerAsync();
            }
        }

        protected virtual void startWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Pool threads are reused and a thread's Name can be set only once, so the name is set
            // only when absent.
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "Worker Thread (Mobile Start)";
            try
            {
                BenchVueLogger.Instance.Log("[Mobile] Starting mobile");
                Thread.Sleep(1000);
                // IsRunning becomes true before the plugin and service calls; if either throws,
                // the catch sets it back to false.
                IsRunning = true;
                // For example, a UniqueID of 42 gives the plugin name 42_mobile.
                MobilePluginName = $"{BaseServiceLocator.BaseAppService.UniqueID}_mobile";
                StartPlugin();
                // update app service
                mobileServiceProxy.SetAppIsRunning(BaseServiceLocator.BaseAppService.UniqueID, MobilePluginName, MobilePluginSvcPath);

                BenchVueLogger.Instance.Log("[Mobile] Starting mobile completed");
            }
            catch(Exception ex)
            {
                BenchVueLogger.Instance.Log("[Mobile] Starting mobile error " + ex.Message);
                IsRunning = false;
                // The exception is handled here rather than rethrown, so RunWorkerCompleted
                // receives no Error and reports IsRunning as false.
                BaseServiceLocator.BaseNotificationManager.RaiseNotification(ex.Message, CommonErrorSeverity.Critical);
            }
        }

        /// <summary>
        /// Empty hook run on the worker thread after MobilePluginName is set and before
        /// SetAppIsRunning reports it; anything it throws lands in the catch of startWorker_DoWork.
        /// </summary>
        protected virtual void StartPlugin()
        {
            
        }

        protected virtual void startWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The blackout is hidden before startWorker is cleared, so a new DoStart cannot show a
            // second 'MobileStarting' blackout while the first is still registered.
            BaseServiceLocator.Resolve<BaseBlackoutManager>().HideBlackout("MobileStarting");
            startWorker = null;
            if (IsMobileEnabledChanged != null) IsMobileEnabledChanged(this, new MobileEnabledEventArgs(IsRunning));

            // If the shell has stopped by now, Stop reverses the start; after a failed start
            // IsRunning is already false and Stop returns early.
            if (!mobileServiceProxy.IsMobileShellRunning())
            {
                // The Mobile Access firewall rule must have been removed or else windows would not allow this to startup.
                // Set the status back to not running
                Stop();
            }
        }

        public virtual void OnApplicationStartup()
        {
            // The flag is set before the try, so a check that throws is not retried on a later
            // call.
            if (!HasRunOnStartup)
            {
                HasRunOnStartup = true;
                try
                {
                    if(mobileServiceProxy.IsMobileShellRunning())
                    {
                        // An automatic start happens only when the shell is running and also
                        // reports that mobile should run on app startup.
                        if (mobileServiceProxy.IsMobileRunningOnAppStartup())
                        {
                            // Need to start up automatically.
                            Start();
                        }
                    }
                }
                catch (Exception ex)
                {
                    BenchVueLogger.Instance.Log("[MobileManager.OnApplicationStartup] Exception starting on connection change {0}", ex);
                }
            }
        }

        public virtual void Stop()
        {
            BenchVueLogger.Instance.Log("[Mobile] Stop Instance");
            // Raised before the IsRunning check, so subscribers get the in-progress notice even
            // when nothing is stopped, and no IsMobileEnabledChanged follows it in that case.
            if (IsMobileEnabledInProgress != null) IsMobileEnabledInProgress(this, new MobileEnabledEventArgs(false));
            if (IsRunning == false) return;
            var stopWorker = new BackgroundWorker();
            stopWorker.DoWork += stopWorker_DoWork;
            stopWorker.RunWorkerCompleted += stopWorker_RunWorkerCompleted;
            stopWorker.RunWorkerAsync();
        }

        protected virtual void stopWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "Worker Thread (Mobile Stop)";
            try
            {
                Thread.Sleep(1000);
                // IsRunning turns false before SetAppIsStopped, so it stays false even if the
                // service call throws.
                IsRunning = false;
                // set plugin service to stopped
                mobileServiceProxy.SetAppIsStopped(BaseServiceLocator.BaseAppService.UniqueID, MobilePluginName);
                BenchVueLogger.Instance.Log("[Mobile] Stop finished");
            }
            catch (Exception ex)
            {
                BenchVueLogger.Instance.Log("[Mobile] Stop error " + ex.Message);
                // Stop errors go to HandleException, whereas start errors are raised as critical
                // notifications carrying only the message.
                BaseServiceLocator.BaseNotificationManager.HandleException(ex);
            }
        }

        protected virtual void stopWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (IsMobileEnabledChanged != null) IsMobileEnabledChanged(this, new MobileEnabledEventArgs(IsRunning));
            
        }

        public virtual void RaiseMobileResumeRequest()
        {
            // Passes a mobile resume request straight to the instrument manager.
            BaseServiceLocator.BaseInstrumentManager.ResumeInstrumentConnection();

        }

        public virtual void RaiseConnectionMessage()
        {
        }

        public virtual void ClearConnectionMessage()
        {
        }

        protected static object SyncRoot = new object();

    }

    /// <summary>
    /// IsEnabled gives the direction of the attempt for IsMobileEnabledInProgress (true to start,
    /// false to stop) and the IsRunning value for IsMobileEnabledChanged.
    /// </summary>
    public class MobileEnabledEventArgs : EventArgs
    {
        public bool IsEnabled { get; set; }

        public MobileEnabledEventArgs(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }
    }
}
