using Microsoft.Practices.Unity;
using Keysight.BenchVue.Common.ApplicationBase.Model.DataLog;
using Keysight.BenchVue.Common.ApplicationBase.Model.Screenshot;
using Keysight.BenchVue.Common.ApplicationBase.Model.Services;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.UI.Assets.Wsl;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Resources;

namespace Keysight.BenchVue.Common.ApplicationBase.Model
{
    /// <summary>
    /// Instrument management class.  This class performs instrument initialization, handles state changes, 
    /// performs advanced logging for advanced functionality such as DataLog and Screenshot, mobile commands
    /// Application can override all virtual methods to handle application specific
    /// commands.
    /// </summary>
    public partial class BaseInstrumentManager : BaseModel
    {
        protected static object syncRoot = new Object();
        protected BackgroundWorker connectBackgroundWorkerThread;

        public event EventHandler<RunControlArgs> RunControlEvent;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="baseAppService"></param>
        /// <param name="baseBlackoutManager"></param>
        /// <param name="baseScreenShotManager"></param>
        /// <param name="baseDataLogManager"></param>
        /// <param name="baseMobileManager"></param>
        public BaseInstrumentManager(BaseAppService baseAppService,
                                     BaseBlackoutManager baseBlackoutManager,
                                     BaseScreenshotManager baseScreenShotManager,
                                     BaseDataLogManager baseDataLogManager,
                                     BaseMobileManager baseMobileManager)
        {
            ConnectionState = InstrumentConnectionState.Disconnected;
            InstrumentLock = new object();

            BaseAppService = baseAppService;
            BaseBlackoutManager = baseBlackoutManager;
            BaseScreenshotManager = baseScreenShotManager;
            BaseDataLogManager = baseDataLogManager;
            BaseMobileManager = baseMobileManager;
        }

        public InstrumentResource InstrumentResource { get; set; }

        public InstrumentConnectionState ConnectionState { get; set; }

        /// <summary>
        /// Raised when the connection state changes.
        /// </summary>
        public event EventHandler<InstrumentConnectionStateChangedEventArgs> ConnectionStateChanged;

        /// <summary>
        /// Raised when the instrument connection is paused.
        /// </summary>
        public event EventHandler ConnectionPaused;

        /// <summary>
        /// Raised when the instrument connection is resumed.
        /// </summary>
        public event EventHandler ConnectionResumed;

        /// <summary>
        /// RaiseRunControlMode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void RaiseRunControlMode(object sender, RunControlArgs e)
        {
            if (RunControlEvent != null)
            {
                RunControlEvent(sender, e);
            }
        }

        /// <summary>
        /// Instrument is connected when connection state = connected.
        /// </summary>
        public bool IsConnected { get { return (ConnectionState == InstrumentConnectionState.Connected); } }

        /// <summary>
        /// Use as a command lock sync object.
        /// </summary>
        public object InstrumentLock { get; protected set; }

        /// <summary>
        /// Use as a command lock sync object.
        /// </summary>
        public object InstrumentSettingsLock { get; protected set; }

        public bool IsConnectionPaused { get; set; }

        public bool IsDeviceClearInProgress { get; set; }

        public bool IsRefreshInProgress { get; set; }

        public BaseAppService BaseAppService { get; private set; }

        public BaseAppManager BaseAppManager
        {
            get
            {
                lock (syncRoot)
                {
                    if (_BaseAppManager == null)
                    {
                        _BaseAppManager = BaseServiceLocator.BaseAppManager;
                    }
                    return _BaseAppManager;
                }
            }
            set
            {
                _BaseAppManager = value;
            }

        }

        public BaseNotificationManager BaseNotificationManager
        {
            get
            {
                if (_BaseNotificationManager == null)
                {
                    _BaseNotificationManager = BaseAppManager.BaseNotificationManager;
                }
                return _BaseNotificationManager;
            }
            set
            {
                _BaseNotificationManager = value;
            }
        }
        private BaseAppManager _BaseAppManager;
        private BaseNotificationManager _BaseNotificationManager;

        /// <summary>
        /// Singleton for BlackoutManager. Blackout manager unifies state messages and progress between all modules.
        /// </summary>
        public BaseBlackoutManager BaseBlackoutManager { get; private set; }

        /// <summary>
        /// Singleton for ScreenshotManager.  Do not send commands to instrument using this class (use InstrumentManager.InstrumentLock);
        /// </summary>
        public BaseScreenshotManager BaseScreenshotManager { get; set; }

        /// <summary>
        /// Singleton for DataLogManager.  Do not send commands to instrument using this class (use InstrumentManager.InstrumentLock);
        /// </summary>
        public BaseDataLogManager BaseDataLogManager { get; set; }

        /// <summary>
        /// Singleton for BaseMobileManager.
        /// </summary>
        public BaseMobileManager BaseMobileManager { get; private set; }

        #region Public Initialization Methods

        /// <summary>
        /// Must be called right after the constructor.  This allows BaseMobileManager to call back to this instance before
        /// it is initialized.
        /// </summary>
        public virtual void Init()
        {
            
            InstrumentLock = new object();
            InstrumentSettingsLock = new object();
        }

        public virtual void AddReferenceToParentInstrumentManager()
        {
            BaseScreenshotManager.AddCallBackReference(this);
            BaseDataLogManager.AddCallBackReference(this);
            BaseScreenshotManager.RunControlEvent += RaiseRunControlMode;
            BaseDataLogManager.RunControlEvent += RaiseRunControlMode;
        }

        /// <summary>
        /// Must be called after the InstrumentManager constructor.
        /// </summary>
        internal void ReferenceManagers()
        {
            BaseScreenshotManager.Init();
        }

        #endregion

        #region Application Closing

        public override void OnApplicationClosing()
        {
            BaseScreenshotManager.OnApplicationClosing();
            Disconnect();
        }

        public override void WaitForApplicationClosingTasksToComplete()
        {
            
        }

        #endregion

        /// <summary>
        /// Gets instrument resource from ResourceDescriptor by querying BenchVue
        /// </summary>
        /// <param name="resourceDescriptor">The resources to be converted</param>
        /// <returns>BenchVue instrument resource</returns>
        public InstrumentResource GetInstrumentResource(string resourceDescriptor, IInstrumentServiceProxy proxy)
        {
            try
            {
                InstrumentResource tempRes = proxy.GetResource(resourceDescriptor);
                return proxy.GetResourceIcons(new List<InstrumentResource>() { tempRes }, 0, 0)[0];
            }
            catch (Exception)
            {
                BaseServiceLocator.BaseAppManager.BackendServicesAvailable = false;
            }

            return null;
        }

        #region Virtual Methods (Common)

        /// <summary>
        /// Pauses connection to instrument.  Subsequent commands hang until the connectino is resumed.  If a command is in progress
        /// when this method is called, it will not hang until the next command is called;
        /// </summary>
        public virtual void PauseInstrumentCommunication()
        {
            if (!IsConnectionPaused)
            {
                IsConnectionPaused = true;
                SetConnectionState(InstrumentConnectionState.Disconnected);
                if (ConnectionPaused != null)
                    ConnectionPaused(this, EventArgs.Empty);
                BaseBlackoutManager.ShowBlackout(BaseBlackoutType.InstrumentConnectionPaused, new BaseBlackout(BaseBlackoutType.InstrumentConnectionPaused));
            }
        }

        /// <summary>
        /// Resumes connection to instrument.  Any commands issued during connection pause will resume processing.
        /// </summary>
        public virtual void ResumeInstrumentConnection()
        {
            if (IsConnectionPaused)
            {
                IsConnectionPaused = false;
                BaseBlackoutManager.HideBlackout(BaseBlackoutType.InstrumentConnectionPaused);
                if (ConnectionResumed != null)
                    ConnectionResumed(this, EventArgs.Empty);
                Connect();
            }
        }

        /// <summary>
        /// Called by derived class to send device clear command.
        /// </summary>
        /// <param name="instrumentResource">The instrument to send device clear command to.</param>
        protected virtual void DeviceClearUsingInstrumentService(InstrumentResource instrumentResource)
        {
            IInstrumentServiceProxy proxy = BenchVueServiceProxyClassFactory.CreateInstance<IInstrumentServiceProxy>();
            List<InstrumentResource> instrumentList = new List<InstrumentResource>();
            instrumentList.Add(instrumentResource);
            proxy.DeviceClear(instrumentList);
        }

        /// <summary>
        /// Called by derived class to send refresh command.
        /// </summary>
        /// <param name="instrumentResource">The instrument to send refresh command to.</param>
        protected virtual void RefreshUsingInstrumentService(InstrumentResource instrumentResource)
        {
            IInstrumentServiceProxy proxy = BenchVueServiceProxyClassFactory.CreateInstance<IInstrumentServiceProxy>();
            List<InstrumentResource> instrumentList = new List<InstrumentResource>();
            instrumentList.Add(instrumentResource);
            proxy.GetIDNInformation(instrumentList);
        }

        /// <summary>
        /// Resets the instrument resource.
        /// </summary>
        /// <param name="resource">The new resource.</param>
        public virtual void ResetInstrumentResource(InstrumentResource resource)
        {
            InstrumentResource = resource;
            InstrumentResource.Instrument.Address = resource.Instrument.SelectedConnection.VISAAddress;
        }

        /// <summary>
        /// Stops connection then starts connection.  This will update connection state, blackout.  Can be called on UI or background thread.
        /// </summary>
        public virtual void Reconnect()
        {
            if (BaseBlackoutManager.GetBlackout(BaseBlackoutType.InstrumentConnectionLost) != null)
            {
                BaseBlackoutManager.HideBlackout(BaseBlackoutType.InstrumentConnectionLost);
            }
            Connect();
        }

        #endregion

        #region Non-Virtual Methods (Common)

        /// <summary>
        /// Starts connection.  This will update connection state, blackout.  Can be called on UI or background thread.
        /// </summary>
        public virtual void Connect()
        {
            IsConnectionPaused = false;
            StartConnectAsync();
        }

        public virtual void ResumeAfterFrontPanelKeyPress() { }

        public virtual string[] GetAllErrors()
        {
            return null;
        }

        protected virtual void StartConnectAsync()
        {
            if (connectBackgroundWorkerThread == null)
            {
                connectBackgroundWorkerThread = new BackgroundWorker();
                connectBackgroundWorkerThread.DoWork += new DoWorkEventHandler(connectBackgroundWorkerThread_DoWork);
                connectBackgroundWorkerThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(connectBackgroundWorkerThread_RunWorkerCompleted);
                connectBackgroundWorkerThread.RunWorkerAsync();
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Start connecting. (Virtual Methods Application Specific)
        /// </summary>
        protected virtual void connectBackgroundWorkerThread_DoWork(object sender, DoWorkEventArgs e)
        {
            // Blackout and Set Connection State to Connecting
            BaseBlackoutManager.ShowBlackout(BaseBlackoutType.InstrumentConnecting, new BaseBlackout(BaseBlackoutType.InstrumentConnecting));
            SetConnectionState(InstrumentConnectionState.Connecting);

            bool isEstablished = EstablishConnection();

            BaseBlackoutManager.HideBlackout(BaseBlackoutType.InstrumentConnecting);

            // Blackout and Set Connection State to Connected
            if (isEstablished)
            {
                // Blackout and Set Connection State to Initialized
                BaseBlackoutManager.ShowBlackout(BaseBlackoutType.InstrumentInitializing, new BaseBlackout(BaseBlackoutType.InstrumentInitializing));
                isEstablished = InitializeAfterConnection();
                BaseBlackoutManager.HideBlackout(BaseBlackoutType.InstrumentInitializing);
            }

            if (isEstablished)
            {
                SetConnectionState(InstrumentConnectionState.Connected);
            }
            else
            {
                SetConnectionState(InstrumentConnectionState.Disconnected);
            }

            BaseMobileManager.ClearConnectionMessage();
        }

        /// <summary>
        /// Finished connecting. (Virtual Methods Application Specific)
        /// </summary>
        protected virtual void connectBackgroundWorkerThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            connectBackgroundWorkerThread = null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Closes the instrument driver connection and cancels running thread.
        /// </summary>
        public virtual void Disconnect()
        {
            BaseMobileManager.RaiseConnectionMessage();
            SetConnectionState(InstrumentConnectionState.Disconnected);
        }

        #endregion

        #region Private/Protected Methods

        /// <summary>
        /// Set connection state.
        /// </summary>
        /// <param name="connectionState"></param>
        protected virtual void SetConnectionState(InstrumentConnectionState connectionState)
        {
            ConnectionState = connectionState;
            OnSetConnectionState(connectionState);
            if (ConnectionStateChanged != null)
            {
                ConnectionStateChanged(this, new InstrumentConnectionStateChangedEventArgs(ConnectionState));
            }
        }

        /// <summary>
        /// Called whenever the connection state is set.
        /// </summary>
        protected virtual void OnSetConnectionState(InstrumentConnectionState connectionState) { }

        #endregion

        #region Public Methods For Fail Safe Mechanism

        /// <summary>
        /// Called by Application Base when a Fail Safe knows we have a Resource Busy or Connection Lost situation
        /// This call can come on any thread.
        /// </summary>
        public virtual void ConnectionLost(string message = null)
        {
            SetConnectionState(InstrumentConnectionState.ConnectionLost);
            BaseBlackoutManager.ShowBlackout(BaseBlackoutType.InstrumentConnectionLost, new InstrumentConnectionLostBlackout(message));
        }

        #endregion

        #region SCPI DEBUG SUPPORT

        public virtual string SendSCPI(string cmd, bool isQuery)
        {
            return null;
        }

        public virtual string GetInstrumentExeption(Exception ex)
        {
            return string.Empty;
        }

        #endregion
    }

    /// <summary>
    /// <see cref="InstrumentConnectionState">Instrument internal state class</see>
    /// </summary>
    public class InstrumentConnectionStateChangedEventArgs : EventArgs
    {

        public InstrumentConnectionState State { get; set; }

        public InstrumentConnectionStateChangedEventArgs(InstrumentConnectionState state)
            : base()
        {
            State = state;
        }
    }
}
