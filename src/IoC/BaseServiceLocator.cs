/*
 * Gives static, app-wide access to the application's manager and service objects by forwarding
 * each request to a DependencyResolver. Init must run first to store the resolver. After that,
 * every typed property and the generic Resolve<T> call the resolver on each access. Nothing is
 * cached here, so whether callers get the same object each time depends on how the container
 * registered the type. BaseInstance is a separate, lazily created instance of this class and plays
 * no part in resolution.
 */
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.Model.DataLog;
using Keysight.BenchVue.Common.ApplicationBase.Model.Export;
using Keysight.BenchVue.Common.ApplicationBase.Model.Licensing;
using Keysight.BenchVue.Common.ApplicationBase.Model.Screenshot;
using Keysight.BenchVue.Common.ApplicationBase.Model.Services;
using Microsoft.Practices.Unity;

namespace Keysight.BenchVue.Common.ApplicationBase.IoC
{
    /// <summary>
    /// This class will serve as a base service locator 
    /// </summary>
    public class BaseServiceLocator
    {
        /// <summary>
        /// Protected, so a derived locator can assign its own instance before BaseInstance is first
        /// read; the getter creates a plain BaseServiceLocator only while this is still null.
        /// </summary>
        protected static BaseServiceLocator baseinstance;

        /// <summary>
        /// Every static getter shares this field. It stays null until Init runs, so any getter
        /// called before then throws NullReferenceException.
        /// </summary>
        private static DependencyResolver _dependencyResolver;
        
        public BaseServiceLocator()
        {
        }

        public static BaseServiceLocator BaseInstance
        {
            get
            {
                if (baseinstance == null)
                {
                    baseinstance = new BaseServiceLocator();
                }
                return baseinstance;
            }
        }

        /// <summary>
        /// A later call replaces the resolver, and from then on every property read resolves from
        /// the new container.
        /// </summary>
        public static void Init(DependencyResolver dependencyResolver)
        {
            _dependencyResolver = dependencyResolver;
        }

        public static BaseInstrumentManager BaseInstrumentManager
        {
            get { return _dependencyResolver.Resolve<BaseInstrumentManager>(); }
        }

        public static BaseScreenshotManager BaseScreenshotManager
        {
            get { return _dependencyResolver.Resolve<BaseScreenshotManager>(); }
        }

        public static BaseSettingsManager BaseSettingsManager
        {
            get { return _dependencyResolver.Resolve<BaseSettingsManager>(); }
        }

        public static BaseStateManager BaseStateManager
        {
            get { return _dependencyResolver.Resolve<BaseStateManager>(); }
        }

        public static BaseDataLogManager BaseDataLogManager
        {
            get { return _dependencyResolver.Resolve<BaseDataLogManager>(); }
        }

        public static BaseViewManager BaseViewManager
        {
            get { return _dependencyResolver.Resolve<BaseViewManager>(); }
        }

        public static BaseExportManager BaseExportManager
        {
            get { return _dependencyResolver.Resolve<BaseExportManager>(); }
        }

        public static BaseAppService BaseAppService
        {
            get { return _dependencyResolver.Resolve<BaseAppService>(); }
        }

        public static BaseAppManager BaseAppManager
        {
            get { return _dependencyResolver.Resolve<BaseAppManager>(); }
        }

        public static BaseNotificationManager BaseNotificationManager
        {
            get { return _dependencyResolver.Resolve<BaseNotificationManager>(); }
        }

        public static BaseBlackoutManager BaseBlackoutManager
        {
            get { return _dependencyResolver.Resolve<BaseBlackoutManager>(); }
        }

        public static BaseMobileManager BaseMobileManager
        {
            get { return _dependencyResolver.Resolve<BaseMobileManager>(); }
        }

        public static BaseLicenseManager BaseLicenseManager
        {
            get { return _dependencyResolver.Resolve<BaseLicenseManager>(); }
        }
      
        /// <summary>
        /// Covers types that have no dedicated property; for example,
        /// Resolve&lt;BaseBlackoutManager&gt;() yields the same as the BaseBlackoutManager
        /// property.
        /// </summary>
        public static T Resolve<T>()
        {
            return _dependencyResolver.Resolve<T>();
        }
    }
}
