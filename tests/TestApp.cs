/*
 * Builds the fixture every test class creates: a new class factory, a Unity container with each
 * manager registered as one shared instance, and the static service locator pointed at that
 * container. It then records blackout show and hide events and new notifications into lists the
 * tests inspect. The subclasses play an app's part. AppService creates its sub-services through
 * the class factory, and InstrumentManager answers SCPI from settable properties and logs service
 * calls. ExportManager only shows the export blackout, SettingsManager exposes file reads and
 * writes, and StateManager returns a fixed state.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.Model.Automation;
using Keysight.BenchVue.Common.ApplicationBase.Model.DataLog;
using Keysight.BenchVue.Common.ApplicationBase.Model.Export;
using Keysight.BenchVue.Common.ApplicationBase.Model.Licensing;
using Keysight.BenchVue.Common.ApplicationBase.Model.Services;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.CommunicationsFabric.Protocol;
using Microsoft.Practices.Unity;
using Xunit;

// The service locator is static: the tests share it one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Keysight.BenchVue.Common.ApplicationBase.Tests
{
    /// <summary>
    /// The managers registered as the example app registers them, one shared instance each, with the app's
    /// own subclasses. Mono cannot load BaseAppManager, the screenshot manager or the view manager (see
    /// README.md): they are not registered, and the managers that take them get none.
    /// </summary>
    public class TestApp
    {
        public TestApp()
        {
            // Set before anything is resolved, because AppService's constructor reads
            // AppTemplateClassFactory.Instance.
            AppTemplateClassFactory.Instance = new AppTemplateClassFactory();
            Container = new UnityContainer();
            // ContainerControlledLifetimeManager makes each registration resolve to one instance
            // for the life of this container.
            Container.RegisterType<BaseAppService, AppService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<BaseStateManager, StateManager>(new ContainerControlledLifetimeManager());
            Container.RegisterType<BaseLicenseManager, LicenseManager>(new ContainerControlledLifetimeManager());
            Container.RegisterType<BaseInstrumentManager, InstrumentManager>(new ContainerControlledLifetimeManager());
            Container.RegisterType<BaseExportManager, ExportManager>(new ContainerControlledLifetimeManager());
            Container.RegisterType<BaseSettingsManager, SettingsManager>(new ContainerControlledLifetimeManager());
            Container.RegisterType<BaseNotificationManager>(new ContainerControlledLifetimeManager());
            Container.RegisterType<BaseBlackoutManager>(new ContainerControlledLifetimeManager());
            Container.RegisterType<BaseMobileManager>(new ContainerControlledLifetimeManager());
            // Built by hand so that its fourth constructor argument can be passed as null; the
            // other dependencies still come from this container as shared instances.
            Container.RegisterType<BaseDataLogManager>(new ContainerControlledLifetimeManager(), new InjectionFactory(c => new BaseDataLogManager(
                c.Resolve<BaseExportManager>(), c.Resolve<BaseAppService>(), c.Resolve<BaseNotificationManager>(), null, c.Resolve<BaseBlackoutManager>())));
            // Replaces the static locator, so managers resolved from here on belong to this
            // TestApp.
            BaseServiceLocator.Init(new DependencyResolver(Container));

            Blackouts = new List<string>();
            // Entries are "show " or "hide " followed by the blackout key, the exact format the
            // tests compare against.
            BaseServiceLocator.BaseBlackoutManager.ShowBlackoutEvent += (s, e) => Record("show " + e.BlackoutInfo.Key);
            BaseServiceLocator.BaseBlackoutManager.HideBlackoutEvent += (s, e) => Record("hide " + e.BlackoutInfo.Key);
            Notifications = new List<NotificationEventArgs>();
            // Added under a lock, as Record does, since tests poll the list while handlers may be
            // adding to it.
            BaseServiceLocator.BaseNotificationManager.NewNotification += (s, e) => { lock (Notifications) Notifications.Add(e); };
        }

        public UnityContainer Container { get; private set; }
        public List<string> Blackouts { get; private set; }
        public List<NotificationEventArgs> Notifications { get; private set; }

        public T Resolve<T>()
        {
            return Container.Resolve<T>();
        }

        private void Record(string entry)
        {
            lock (Blackouts)
            {
                Blackouts.Add(entry);
            }
        }

        /// <summary>
        /// Polls every 10 ms up to 500 times, about five seconds, then checks once more. A
        /// condition that never holds therefore fails the test instead of hanging it.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 500 && !condition(); i++)
            {
                Thread.Sleep(10);
            }
            Assert.True(condition());
        }
    }

    /// <summary>Creates the bench, mobile and automation services as BaseAppService.Init does.</summary>
    public class AppService : BaseAppService
    {
        public AppService()
            : base("TestApp")
        {
            // Each sub-service is given the id held in _CommUniqueId, and the bench service is
            // created with viewer mode false.
            _BaseBenchAppService = AppTemplateClassFactory.Instance.CreateTranslatedInstance<BaseBenchAppService>(_CommUniqueId, false);
            _BaseMobileAppService = AppTemplateClassFactory.Instance.CreateTranslatedInstance<BaseMobileAppService>(_CommUniqueId);
            _BaseAutomationAppService = AppTemplateClassFactory.Instance.CreateTranslatedInstance<BaseAutomationAppService>(_CommUniqueId);
        }
    }

    /// <summary>An app's instrument manager: the instrument answers SCPI with Reply and Errors.</summary>
    public class InstrumentManager : BaseInstrumentManager
    {
        public InstrumentManager(BaseAppService appService, BaseBlackoutManager blackoutManager, BaseMobileManager mobileManager)
            : base(appService, blackoutManager, null, null, mobileManager)
        {
            // Init runs before Serviced is assigned, so anything Init triggers must not touch
            // Serviced.
            Init();
            Serviced = new List<string>();
        }

        public string Reply { get; set; }
        public string[] Errors { get; set; }
        public List<string> Serviced { get; private set; }

        public override string SendSCPI(string cmd, bool isQuery)
        {
            // With no Reply set, every SCPI call throws, naming the command.
            if (Reply == null)
            {
                throw new InvalidOperationException("No reply to " + cmd);
            }
            return Reply;
        }

        public override string[] GetAllErrors()
        {
            // Returns whatever Errors holds, which is null until a test sets it.
            return Errors;
        }

        protected override void RefreshUsingInstrumentService(InstrumentResource instrumentResource)
        {
            // Records the descriptor before the base call, so a test can see each refresh and
            // clear the manager requested.
            Serviced.Add("refresh " + instrumentResource.ResourceDescriptor);
            base.RefreshUsingInstrumentService(instrumentResource);
        }

        protected override void DeviceClearUsingInstrumentService(InstrumentResource instrumentResource)
        {
            Serviced.Add("clear " + instrumentResource.ResourceDescriptor);
            base.DeviceClearUsingInstrumentService(instrumentResource);
        }
    }

    /// <summary>An app's export manager: its export shows the export blackout, as the app's exporters do.</summary>
    public class ExportManager : BaseExportManager
    {
        public ExportManager(BaseAppService appService, BaseNotificationManager notificationManager, BaseBlackoutManager blackoutManager)
            : base(appService, notificationManager, blackoutManager)
        {
        }

        protected override void ExportData(BenchInteropExportOptions exportType, BenchInteropExportTargets exportDestination, AppExportContext context, bool isGlobalExport)
        {
            // Shows the blackout and does nothing else; the negated global flag goes to the
            // blackout's constructor.
            BaseBlackoutManager.ShowBlackout("ExportInProgress", new ExportInProgressBlackout(!isGlobalExport));
        }
    }

    /// <summary>Reads and writes a settings file of its own name.</summary>
    public class SettingsManager : BaseSettingsManager
    {
        public void Write(string filename)
        {
            WriteSettingsToFile(filename);
        }

        public void Read(string filename)
        {
            ReadSettingsFromFile(filename);
        }
    }

    public class StateManager : BaseStateManager
    {
        /// <summary>
        /// Holds the last bytes passed to LoadStateFromBench.
        /// </summary>
        public byte[] Loaded { get; private set; }

        public override ArgMap SaveStateToBench()
        {
            // Returns a fixed one-entry state every time.
            return new ArgMap { { "Range", 10.0 } };
        }

        public override int LoadStateFromBench(byte[] stateFileData)
        {
            Loaded = stateFileData;
            // Stores the bytes and returns -1 on every call.
            return -1;
        }
    }

    public class LicenseManager : BaseLicenseManager
    {
    }
}
