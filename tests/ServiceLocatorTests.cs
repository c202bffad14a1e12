/*
 * Checks the class factory's type translations and that the service locator and the managers share
 * the single instances the container registers.
 */
using System;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.Model.Services;
using Xunit;

namespace Keysight.BenchVue.Common.ApplicationBase.Tests
{
    public class ServiceLocatorTests
    {
        /// <summary>
        /// An empty subclass, registered below as the translation of the base setup info, so the
        /// factory builds it in place of the base type.
        /// </summary>
        private class AppSetupInfo : BaseInstrumentSetupInfo
        {
        }

        [Fact]
        public void TranslatedTypesAreBuiltAndTheLocatorHandsOutOneSharedManager()
        {
            var app = new TestApp();
            AppTemplateClassFactory.Instance.AddClassTranslation(typeof(AppSetupInfo), typeof(BaseInstrumentSetupInfo));

            Assert.IsType<AppSetupInfo>(AppTemplateClassFactory.Instance.CreateTranslatedInstance<BaseInstrumentSetupInfo>());
            // A type with no translation is expected to be built as itself.
            Assert.IsType<BaseBlackoutManager>(AppTemplateClassFactory.Instance.CreateTranslatedInstance(typeof(BaseBlackoutManager)));
            // The arguments go to the constructor, and true is expected to set ViewerMode.
            Assert.True(AppTemplateClassFactory.Instance.CreateTranslatedInstance<BaseBenchAppService>("App", true).ViewerMode);
            // Both checks rely on the container-controlled registrations handing one object to the
            // locator and to the managers that take it.
            Assert.Same(BaseServiceLocator.BaseBlackoutManager, BaseServiceLocator.BaseInstrumentManager.BaseBlackoutManager);
            Assert.Same(BaseServiceLocator.BaseAppService, BaseServiceLocator.BaseExportManager.BaseAppService);
        }

        [Fact]
        public void TheClassFactoryMustBeCreatedFirst()
        {
            // Clearing the instance and reading it back must throw, so the factory has to exist
            // before anything uses it; TestApp's constructor creates it first.
            AppTemplateClassFactory.Instance = null;
            Assert.Throws<Exception>(() => AppTemplateClassFactory.Instance);
        }
    }
}
