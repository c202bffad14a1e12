using System.Windows;
using System.Windows.Controls;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.Model.DataLog;
using Keysight.BenchVue.Common.ApplicationBase.Model.Export;
using Keysight.BenchVue.Common.ApplicationBase.Model.Licensing;
using Keysight.BenchVue.Common.ApplicationBase.Model.Screenshot;
using Keysight.BenchVue.Common.ApplicationBase.Model.Services;
using Keysight.BenchVue.Common.ApplicationBase.Resources;
using Keysight.BenchVue.Common.ApplicationBase.View;
using Keysight.BenchVue.Common.ApplicationBase.View.BottomRibbon;
using Keysight.BenchVue.Common.ApplicationBase.ViewModel;
using Keysight.BenchVue.Common.ApplicationBase.ViewModel.BottomRibbon;
using Microsoft.Practices.Unity;

namespace ExampleApp
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Every manager the service locator hands out is one shared instance.
            var container = new UnityContainer();
            container.RegisterType<BaseAppManager, ExampleAppManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseAppService, ExampleAppService>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseStateManager, ExampleStateManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseLicenseManager, ExampleLicenseManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseInstrumentManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseScreenshotManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseSettingsManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseDataLogManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseViewManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseExportManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseNotificationManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseBlackoutManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseMobileManager>(new ContainerControlledLifetimeManager());
            BaseServiceLocator.Init(new DependencyResolver(container));
            AppTemplateClassFactory.Instance = new AppTemplateClassFactory();

            // The suite skin and the application base's skin fragments, merged into the application resources.
            BvAppBase_WslUtility.Initialize();

            BaseConstants.ApplicationDisplayName = "Example Instrument App";
            BaseAppBootstrap.OpenLog(e);
            BaseAppBootstrap.ShowSplashScreen();
            BaseAppBootstrap.OnStartup(e);

            // The main window: the app's content above the bottom ribbon, in the main content with its blackout overlay.
            var mainContentViewModel = new BaseMainContentViewModel();
            mainContentViewModel.BaseBottomRibbonViewModel = new BaseBottomRibbonViewModel(BaseServiceLocator.BaseBlackoutManager);
            mainContentViewModel.Init();

            var contentGrid = new Grid();
            contentGrid.RowDefinitions.Add(new RowDefinition());
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var bottomRibbon = new BottomRibbonContainer
            {
                DataContext = mainContentViewModel.BaseBottomRibbonViewModel,
                RightContent = new BottomRibbonGearButton()
            };
            Grid.SetRow(bottomRibbon, 1);
            contentGrid.Children.Add(bottomRibbon);

            var mainContent = new BaseMainContent { DataContext = mainContentViewModel, Content = contentGrid };
            var hostGrid = new Grid();
            var mainWindow = new BaseMainWindow { Content = hostGrid };
            mainWindow.Init(hostGrid, mainContent);
            MainWindow = mainWindow;
            mainWindow.Show();

            BaseAppBootstrap.HideSplashScreen();
            BaseServiceLocator.BaseAppManager.OnApplicationLoaded();
        }
    }
}
