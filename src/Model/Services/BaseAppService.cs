using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model.Automation;
using Keysight.BenchVue.Common.Automation;
using Keysight.BenchVue.Common.TypeSystem;
using System;

namespace Keysight.BenchVue.Common.ApplicationBase.Model.Services
{
    /// <summary>
    /// This class contains all of the code that is common to all applications that use
    /// the BenchVue platform. All template specific and business logic code will be
    /// overridden in derived classes.
    /// </summary>
    public abstract class BaseAppService : BenchVueAppServiceBase
    {
        #region Constructor
        // This is required to override the base singleton
        protected static volatile BaseAppService _BaseInstance;
        protected static object syncRoot = new object();

        protected BaseBenchAppService _BaseBenchAppService;
        /// <summary>
        /// This object contains the implementation of the BenchApp service that
        /// is used to initialize and finalize the application.
        /// </summary>
        public BaseBenchAppService BaseBenchAppService
        {
            get { return _BaseBenchAppService; }
        }

        protected BaseMobileAppService _BaseMobileAppService;
        /// <summary>
        /// This object contains the implementation of the BenchApp service that
        /// is used to do mobile specific things.
        /// </summary>
        public BaseMobileAppService BaseMobileAppService
        {
            get { return _BaseMobileAppService; }
        }

        protected BaseAutomationAppService _BaseAutomationAppService;
        /// <summary>
        /// This object contains the implementation of the BenchApp service that
        /// is used to do automation specific things.
        /// </summary>
        public BaseAutomationAppService BaseAutomationAppService
        {
            get { return _BaseAutomationAppService; }
        }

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
            set { _BaseAppManager = value; }
        }

        protected BaseAppService(string displayName) : base(displayName)
        {
        }
        #endregion

        // Connect location and table to communications fabric
        public void Init()
        {
            BenchVueLogger.Instance.Log("[BaseAppInteropLayer] CommUniqueId: " + _CommUniqueId);

            BenchVueLogger.Instance.Log("[BaseAppInteropLayer] Creating BenchAppService");
            _BaseBenchAppService = AppTemplateClassFactory.Instance.CreateTranslatedInstance<BaseBenchAppService>(_CommUniqueId, BaseAppManager.IsDataViewer);

            BenchVueLogger.Instance.Log("[BaseAppInteropLayer] Creating MobileAppService");
            _BaseMobileAppService = AppTemplateClassFactory.Instance.CreateTranslatedInstance<BaseMobileAppService>(_CommUniqueId);

            BenchVueLogger.Instance.Log("[BaseAppInteropLayer] Creating AutomationAppService");
            _BaseAutomationAppService = AppTemplateClassFactory.Instance.CreateTranslatedInstance<Model.Automation.BaseAutomationAppService>(_CommUniqueId);
            RegisterInteropsService(_BaseAutomationAppService, false);  

            BenchVueLogger.Instance.Log("[BaseAppInteropLayer] RegisterInteropsService BenchAppService");
            RegisterInteropsService(_BaseBenchAppService, true);

            if (!BaseAppManager.IsDataViewer)
            {
                BenchVueLogger.Instance.Log("[BaseAppInteropLayer] RegisterInteropsService MobileAppService");
                RegisterInteropsService(_BaseMobileAppService, true);
            }

            BenchVueLogger.Instance.Log("[BaseAppInteropLayer] CreateCustomServices");
            CreateCustomServices();

            BenchVueLogger.Instance.Log("[BaseAppInteropLayer] StartInterop");
            StartInterop();

            if (!BaseAppManager.IsDataViewer)
            {
                BenchVueLogger.Instance.Log("[BaseAppInteropLayer] ConnectToTile");
                BaseBenchAppService.ConnectToTile();
            }         

            if (!BaseAppManager.ShowInstrumentConnectionViewOnLoad)
            {
                BenchVueLogger.Instance.Log("[BaseAppInteropLayer] RegisterInstrumentWithCheck");
                RegisterInstrumentWithCheck(BaseAppManager.InstrumentAddress);
            }

            BaseServiceLocator.BaseLicenseManager.LicensesChanged += BaseLicenseManager_LicensesChanged;
        }

        protected virtual void BaseLicenseManager_LicensesChanged(object sender, EventArgs e)
        {
            if (BaseBenchAppService != null)
            {
                BaseBenchAppService.SetTitle();
            }
        }

        /// <summary>
        /// Build custom services like the table preso model.
        /// </summary>
        protected virtual void CreateCustomServices()
        {
        }

        protected virtual void DestroyCustomServices()
        {
        }

        public virtual void RegisterInstrumentWithCheck(string resourceDescriptor)
        {
            InstrumentResource instrumentResource = BaseServiceLocator.BaseInstrumentManager.GetInstrumentResource(resourceDescriptor, BenchVueServiceProxyClassFactory.CreateInstance<IInstrumentServiceProxy>());

            if (instrumentResource != null)
            {
                RegisterInstrument(instrumentResource.ResourceDescriptor);
            }
        }

        /// <summary>
        /// Closes everything
        /// </summary>
        public virtual void OnClose()
        {
            Destroy();
        }

        public virtual void Destroy()
        {
            try
            {
                _BaseBenchAppService?.Dispose();
                if (!BaseAppManager.IsDataViewer)
                {
                    DeregisterAllInstruments();
                }
                 
                DestroyCustomServices();

                Dispose();

            }
            catch
            {
            }
        }

        /// <summary>
        /// This function starts up the automation tasks, if required. 
        /// </summary>
        public void StartAutomationLayer()
        {
            _BaseAutomationAppService.PopulateAutomationProperties();
            AutomationAvailablity = true; // Turns Automation On
        }

        /// <summary>
        /// Function to proxy the Cancel to the the Export Initiator instead of other Exporters
        /// </summary>
        public void SendGlobalExportCancel()
        {
            using (ShellServiceProxy proxy = new ShellServiceProxy())
            {
                proxy.CancelGlobalExport();
            }
        }

        /// <summary>
        /// Returning the automation server so that it can
        /// be used by derived classes if needed
        /// </summary>
        public override AppAutomationServer GetAutomationServer()
        {
            return _BaseAutomationAppService;
        }
    }
}
