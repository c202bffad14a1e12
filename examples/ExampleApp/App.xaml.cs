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
using Keysight.BenchVue.Common.ApplicationBase.Resources.Strings;
using Keysight.BenchVue.Common.ApplicationBase.View;
using Keysight.BenchVue.Common.ApplicationBase.View.BottomRibbon;
using Keysight.BenchVue.Common.ApplicationBase.View.Converters;
using Keysight.BenchVue.Common.ApplicationBase.View.DataLog;
using Keysight.BenchVue.Common.ApplicationBase.View.Layout;
using Keysight.BenchVue.Common.ApplicationBase.View.Screenshot;
using Keysight.BenchVue.Common.ApplicationBase.ViewModel;
using Keysight.BenchVue.Common.ApplicationBase.ViewModel.DataLog;
using Keysight.BenchVue.Common.ApplicationBase.ViewModel.Screenshot;
using Keysight.BenchVue.Common.ChartControl.View.Composite;
using Keysight.BenchVue.Common.UI.Controls;
using Microsoft.Practices.Unity;

namespace ExampleApp
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Every manager the service locator hands out is one shared instance, the app's own where it has one.
            var container = new UnityContainer();
            container.RegisterType<BaseAppManager, ExampleAppManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseAppService, ExampleAppService>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseStateManager, ExampleStateManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseLicenseManager, ExampleLicenseManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseInstrumentManager, ExampleInstrumentManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseScreenshotManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseSettingsManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseDataLogManager, ExampleDataLogManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseViewManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseExportManager, ExampleExportManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseNotificationManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseBlackoutManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<BaseMobileManager>(new ContainerControlledLifetimeManager());
            BaseServiceLocator.Init(new DependencyResolver(container));
            AppTemplateClassFactory.Instance = new AppTemplateClassFactory();

            BaseConstants.ApplicationDisplayName = "Example Instrument App";
            BaseConstants.InstrumentConnectionViewFilter = "DMM";
            BaseAppBootstrap.OpenLog(e);
            // The suite skin and the application base's skin fragments, merged into the application resources.
            BvAppBase_WslUtility.Initialize();
            BaseAppBootstrap.ShowSplashScreen();
            BaseAppBootstrap.OnStartup(e);

            BaseAppManager appManager = BaseServiceLocator.BaseAppManager;
            BaseViewManager viewManager = BaseServiceLocator.BaseViewManager;

            // The base's two modes: the data log with its settings and chart, the screenshot with its capture and image.
            var dataLogViewModel = new BaseDataLogViewModel(BaseServiceLocator.BaseDataLogManager, appManager)
            {
                ApplicationMode = BaseApplicationMode.DataLog,
                HeaderText = BaseStrings.DataLog_HeaderText
            };
            dataLogViewModel.ChartControl = new DatalogChartCommon { DataContext = dataLogViewModel.DatalogChartCommonViewModel };
            RegisterMode(viewManager, BaseServiceLocator.BaseDataLogManager, dataLogViewModel, new BaseDataLogSettingsView(), dataLogViewModel.ChartControl);
            var screenshotViewModel = new BaseScreenshotViewModel { HeaderText = BaseStrings.Screenshot_HeaderText };
            RegisterMode(viewManager, BaseServiceLocator.BaseScreenshotManager, screenshotViewModel, new BaseScreenshotStartControls(), new BaseScreenshotLargeImageControl());
            // The example's instrument gives a new screen at each capture, so its screen can be captured repeatedly.
            BaseServiceLocator.BaseScreenshotManager.AutoRefreshFeatureAvailable = true;

            // A tab per mode: choosing a tab sets the app's mode, and the tab follows the app's mode.
            var modeTabs = new BaseLargeModeTabControl();
            foreach (BaseViewInfo view in viewManager.Views.Values)
            {
                modeTabs.Items.Add(new BaseLargeModeTabItem
                {
                    DataContext = view.ViewModel,
                    Mode = view.ViewModel.ApplicationMode,
                    Header = new BaseLargeModeTabItemHeader { HeaderText = view.ViewModel.HeaderText },
                    Content = view.LargeViews[0]
                });
            }
            var modeToIndex = new ApplicationModeToIndexConverter();
            modeTabs.SelectionChanged += (sender, args) =>
            {
                if (args.OriginalSource == modeTabs)
                {
                    appManager.SetApplicationMode((string)modeToIndex.ConvertBack(modeTabs.SelectedIndex, typeof(string), modeTabs, null));
                }
            };
            appManager.ApplicationModeChanged += (sender, args) =>
            {
                if (args.Mode != null)
                {
                    modeTabs.SelectedIndex = (int)modeToIndex.Convert(args.Mode, typeof(int), modeTabs, null);
                }
            };

            // The main window: the mode tabs above the bottom ribbon, in the main content with its blackout overlay.
            var ribbonViewModel = new ExampleBottomRibbonViewModel(BaseServiceLocator.BaseBlackoutManager);
            var mainContentViewModel = new BaseMainContentViewModel { BaseBottomRibbonViewModel = ribbonViewModel };
            mainContentViewModel.Init();

            var contentGrid = new Grid();
            contentGrid.RowDefinitions.Add(new RowDefinition());
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.Children.Add(modeTabs);
            var bottomRibbon = new BottomRibbonContainer
            {
                DataContext = ribbonViewModel,
                LeftContent = Row(new BottomRibbonPlayStopButton(), new BottomRibbonStateFileAutomation()),
                RightContent = Row(new BottomRibbonSaveButton(), new BottomRibbonLoadButton(),
                    new BottomRibbonExportButton { ExportOptions = new BottomRibbonExportOptions { ScreenShot = true, ScreenShot_File = true, Data = true, CSV = true, CSVEnabled = true } },
                    new BottomRibbonNotificationsButton(), new BottomRibbonMobileButton(), new BottomRibbonGearButton())
            };
            Grid.SetRow(bottomRibbon, 1);
            contentGrid.Children.Add(bottomRibbon);

            var mainContent = new BaseMainContent { DataContext = mainContentViewModel, Content = contentGrid };
            var hostGrid = new Grid();
            var mainWindow = new BaseMainWindow { Content = hostGrid };
            mainWindow.Init(hostGrid, mainContent);
            viewManager.MainWindowView = mainWindow;
            viewManager.MainWindowContentView = mainContent;
            viewManager.MainWindowContentViewModel = mainContentViewModel;
            viewManager.BottomRibbonView = bottomRibbon;
            viewManager.BottomRibbonViewModel = ribbonViewModel;

            // Once loaded (the main window's Loaded calls OnApplicationLoaded), a standalone start shows the
            // instrument connection view; its Connect connects the instrument and hides it.
            appManager.ApplicationLoaded += (sender, args) =>
            {
                if (!appManager.IsDataViewer && appManager.ShowInstrumentConnectionViewOnLoad)
                {
                    ShowInstrumentConnectionView(contentGrid, appManager.DemoMode);
                }
            };

            MainWindow = mainWindow;
            mainWindow.Show();
            BaseAppBootstrap.HideSplashScreen();
        }

        /// <summary>Registers a mode: its model, its view model, and a large view holding its views side by side.</summary>
        private static void RegisterMode(BaseViewManager viewManager, BaseModeModel model, BaseModeViewModel viewModel, Control sideView, Control mainView)
        {
            DockPanel.SetDock(sideView, Dock.Left);
            var views = new DockPanel();
            views.Children.Add(sideView);
            views.Children.Add(mainView);
            var viewInfo = new BaseViewInfo { Model = model, ViewModel = viewModel };
            viewInfo.LargeViews.Add(new BaseModeLargeView { DataContext = viewModel, ApplicationMode = viewModel.ApplicationMode, Content = views });
            viewManager.Views[viewModel.ApplicationMode] = viewInfo;
        }

        private static void ShowInstrumentConnectionView(Grid contentGrid, bool demoMode)
        {
            var connection = new BaseInstrumentConnectionHelperViewModel(BaseConstants.InstrumentConnectionViewFilter, demoMode);
            var connectionView = new InstrumentConnectionView { DataContext = connection };
            contentGrid.Children.Add(connectionView);
            connection.HideView += (sender, args) => contentGrid.Children.Remove(connectionView);
            connection.SetShowing(true);
        }

        private static StackPanel Row(params UIElement[] elements)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (UIElement element in elements)
            {
                row.Children.Add(element);
            }
            return row;
        }
    }
}
