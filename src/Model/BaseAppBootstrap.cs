/*
 * Sets up a BenchVue application at launch and handles fatal errors. OpenLog names the application
 * log from the display name and any instrument address on the command line. OnStartup then hooks
 * unhandled UI exceptions, parses and logs the arguments, and initializes the app manager. Unless
 * the app is standalone, it polls up to about 30 seconds for the BenchVue shell or service, then
 * initializes the services. Any startup exception or unhandled dispatcher exception ends in the
 * defect reporter window followed by Shutdown, which ends the process with exit code -1. The
 * splash screen methods share one static window field.
 */
using Keysight.BenchVue.Common.ApplicationBase.Resources;
using Keysight.BenchVue.Common.ApplicationBase.Resources.Strings;
using Keysight.BenchVue.Common.ApplicationBase.View;
using Keysight.BenchVue.Common.DefectReporter;
using Keysight.BenchVue.Common.Locator;
using Keysight.BenchVue.Common.Resources;
using Keysight.BenchVue.Common.Resources.Resources;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.UI.Assets.Wsl;
using System;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Keysight.BenchVue.Common.ApplicationBase.Model
{
    /// <summary>
    /// Bootstrapper for BenchVue apps that are based on the ApplicationBase.
    /// </summary>
    public static class BaseAppBootstrap
    {
        /// <summary>
        /// Parse argument.  Generate the correct log file name
        /// </summary>
        /// <param name="startupEventArgs"></param>
        public static void OpenLog(StartupEventArgs startupEventArgs)  
        {
           // A parse failure is swallowed, so commandLineArgs stays null and the log name falls
           // back to the display name alone.
           CommandLineArgumentsHelper commandLineArgs = null;
            if (startupEventArgs.Args.Length > 0)
            {
                try
                {
                    commandLineArgs = new CommandLineArgumentsHelper(startupEventArgs.Args);
                }
                catch (Exception)
                {
                }
            }

            // The log name is built from the display name, so an empty name stops startup with an
            // exception instead of producing an unnamed log.
            if (string.IsNullOrEmpty(BaseConstants.ApplicationDisplayName))
            {
                throw new Exception("Unable to open log file.  BaseConstants.ApplicationDisplayName is null.");
            }

            if (commandLineArgs != null && !string.IsNullOrEmpty(commandLineArgs.InstrumentAddress))
            {
                // For example, display name "Meter" with instrument address "USB0" gives the log
                // name "Meter USB0".
                BenchVueLogger.ApplicationLogName = string.Format("{0} {1}", BaseConstants.ApplicationDisplayName, commandLineArgs.InstrumentAddress);

            }
            else
            {
                BenchVueLogger.ApplicationLogName = BaseConstants.ApplicationDisplayName;
            }
        }

        /// <summary>
        /// The instrument manager registered with the service locator.
        /// </summary>
        public static BaseInstrumentManager BaseInstrumentManager
        {
            get
            {
                // Resolved from the service locator on each read; nothing is cached here.
                return IoC.BaseServiceLocator.BaseInstrumentManager;
            }
        }

        /// <summary>
        /// Main application startup process.
        /// </summary>
        /// <param name="startupEventArgs"></param>
        public static void OnStartup(StartupEventArgs startupEventArgs)
        {
            try
            {
                BenchVueLogger.Instance.Log("[BaseAppBootstrap] OnStartup Begin"); 

                // With no WPF Application (for example, a non-WPF host), no handler is attached
                // and unhandled UI exceptions are not routed to the defect reporter.
                if (Application.Current != null)
                {
                    Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
                }

                // The helper stays null only when there are no arguments at all. A parse failure
                // replaces it with a default helper, so the later null check treats bad arguments
                // like good ones: the language comes from the arguments, not from BenchVue.
                CommandLineArgumentsHelper commandLineArgs = null;
                if (startupEventArgs.Args.Length > 0)
                {
                    BenchVueLogger.Instance.Log("[BaseAppBootstrap] Parsing commandline args"); 

                    try
                    {
                        commandLineArgs = new CommandLineArgumentsHelper(startupEventArgs.Args);
                    }
                    catch (Exception e)
                    {
                        BenchVueLogger.Instance.Log("[BaseAppBootstrap] Exception parsing commandline args: " + e.Message);
                        commandLineArgs = new CommandLineArgumentsHelper();
                    }
                }

                LogApplicationInformation();

                // Arguments are joined with a trailing space after each one, only for the log
                // line.
                if (startupEventArgs.Args != null && startupEventArgs.Args.Length > 0)
                {
                    string args = null;
                    foreach (string str in startupEventArgs.Args)
                    {
                        args = args + str + " ";
                    }

                    BenchVueLogger.Instance.Log("[BaseAppBootstrap] Commandline arguments " + args);
                }
                else
                {
                    BenchVueLogger.Instance.Log("[BaseAppBootstrap] No commandline arguments provided.");
                }

                // Init app service.
                BenchVueLogger.Instance.Log("[BaseAppBootstrap] BaseAppManager InitForStartup");
                // InitForStartup must run before the command line is processed. BenchPopInOnStart
                // is cleared here, before argument processing runs.
                IoC.BaseServiceLocator.BaseAppManager.InitForStartup();
                IoC.BaseServiceLocator.BaseAppManager.BenchPopInOnStart = false;

                // Handle command line for base application
                BenchVueLogger.Instance.Log("[BaseAppBootstrap] BaseAppManager ProcessCommandLineArguments");
                // commandLineArgs may be null here when the app was started without arguments.
                IoC.BaseServiceLocator.BaseAppManager.ProcessCommandLineArguments(startupEventArgs, commandLineArgs);

                IoC.BaseServiceLocator.BaseAppManager.LogApplicationInformation();

                // Registry entries are created only when the parsed arguments request register
                // mode.
                if (commandLineArgs != null && commandLineArgs.RegisterMode)
                {
                    BenchVueLogger.Instance.Log("[BaseAppBootstrap] BenchVueAppServiceBase CreateAppRegistyEntries");
                    BenchVueAppServiceBase.CreateAppRegistyEntries(commandLineArgs);
                }

                // Standalone apps skip all BenchVue waiting and service initialization.
                if (!IoC.BaseServiceLocator.BaseAppManager.IsStandaloneApplication)
                {
                    // Initialize all the services from BenchVue
                    if (BenchVueLocator.Instance.RequiresBenchVueRunning || BenchVueLocator.Instance.RequiresBenchVueServiceRunning)
                    {
                        // Polling loop. Each pass tries once, records the elapsed time, then
                        // sleeps one second. The loop exits on success or once the elapsed time
                        // measured before the sleep reaches 30 seconds. Passes 0 s, 1 s, … 29 s
                        // run, so the worst case is about 31 seconds plus call time. A timeout
                        // does not stop startup; it only leaves serviceReady false.
                        TimeSpan maxWaitTime = TimeSpan.FromSeconds(30);
                        TimeSpan sleepWaitTime = TimeSpan.FromSeconds(1);
                        TimeSpan waitTime = TimeSpan.FromSeconds(0);
                        DateTime start = DateTime.Now;

                        bool serviceReady = false;

                        try
                        {
                            do
                            {
                                if (BenchVueLocator.Instance.RequiresBenchVueRunning)
                                {
                                    BenchVueLogger.Instance.Log("[BaseAppBootstrap] Waiting for Service to be ready.");

                                    try
                                    {
                                        // check for Shell interops
                                        var benchVueInteropService = new ApplicationInteropServiceProxy();
                                        IInteropService benchVueShellInteropService = benchVueInteropService.GetInteropService(InteropsServiceType.ShellService, false);

                                        // Readiness is whatever the shell proxy reports. A new
                                        // proxy is created and disposed on each attempt, and any
                                        // exception leaves serviceReady false so the next pass
                                        // retries.
                                        using (ShellServiceProxy proxy = new ShellServiceProxy())
                                        {
                                            serviceReady = proxy.IsApplicationReady();
                                        }
                                        BenchVueLogger.Instance.Log("[BaseAppBootstrap] Shell ready.");
                                    }
                                    catch (Exception e)
                                    {
                                        BenchVueLogger.Instance.Log("[BaseAppBootstrap] Exception waiting for Shell: " + e.Message);
                                    }

                                    // We knew that BenchVue is supposed to be running so it's either one or the other,
                                    //  but we don't really want to spin forever so exit here
                                    if (serviceReady)
                                        break;
                                }
                                else if (!BenchVueLocator.Instance.RequiresBenchVueRunning && BenchVueLocator.Instance.RequiresBenchVueServiceRunning)
                                {
                                    BenchVueLogger.Instance.Log("[BaseAppBootstrap] Waiting for Service to be ready.");

                                    try
                                    {
                                        // check for Service interops
                                        var benchVueInteropService = new ApplicationInteropServiceProxy();
                                        benchVueInteropService.GetAllInteropsServices();

                                        serviceReady = true;
                                        BenchVueLogger.Instance.Log("[BaseAppBootstrap] Service ready.");
                                    }
                                    catch (Exception e)
                                    {
                                        BenchVueLogger.Instance.Log("[BaseAppBootstrap] Exception waiting for Service: " + e.Message);
                                    }

                                    // We knew that BenchVue is supposed to be running so it's either one or the other,
                                    //  but we don't really want to spin forever so exit here
                                    if (serviceReady)
                                        break;
                                }

                                // Elapsed time is taken from the fixed start, so slow proxy calls
                                // also count toward the 30-second limit.
                                waitTime = DateTime.Now - start;
                                Thread.Sleep(sleepWaitTime);
                            }
                            while (waitTime < maxWaitTime);
                        }
                        catch (Exception e)
                        {
                            // Catches anything thrown outside the per-attempt handlers, ending the
                            // wait early with whatever readiness was last recorded.
                            BenchVueLogger.Instance.Log("[BaseAppBootstrap] Exception waiting for shell interop " + e.Message);
                        }
                        BenchVueLogger.Instance.Log("[BaseAppBootstrap] Shell or Service ready " + serviceReady);

                        BenchVueLogger.Instance.Log("[BaseAppBootstrap] BaseInteropLayer Init");

                        // initialize base app service
                        IoC.BaseServiceLocator.BaseAppService.Init();

                        // alert the BaseAppManager that the service is connected
                        IoC.BaseServiceLocator.BaseAppManager.OnServiceConnected();
                        
                        IoC.BaseServiceLocator.BaseMobileManager.Init();

                        // Sets the IoC.BaseInstrumentManager.InstrumentResource field.  We don't want to
                        // call Connect because that will try to connect to instrument and take a long time.
                        // If Connect is called before InitManagersAfterBenchVueServicesConnected, this will allow
                        // for the instrument service to return the user interface as quickly as possible. When
                        // Connect is called, the instrument will be idn'ed again because of the overrides which
                        // causes a short delay.

                        if (!IoC.BaseServiceLocator.BaseAppManager.IsDataViewer &&
                            !IoC.BaseServiceLocator.BaseAppManager.ShowInstrumentConnectionViewOnLoad &&
                            !string.IsNullOrEmpty(IoC.BaseServiceLocator.BaseAppManager.InstrumentAddress))
                        {
                            // GetInstrumentResource returns null and marks backend services
                            // unavailable if the proxy call throws, so InstrumentResource can end
                            // up null here.
                            IoC.BaseServiceLocator.BaseInstrumentManager.InstrumentResource =
                                IoC.BaseServiceLocator.BaseInstrumentManager.GetInstrumentResource(commandLineArgs.InstrumentAddress,
                                BenchVueServiceProxyClassFactory.CreateInstance<IInstrumentServiceProxy>());
                        }
                    }

                }

                // Language and demo mode are read from BenchVue only when no arguments were given
                // and the app is not standalone; otherwise the language comes from the parsed
                // arguments.
                if (commandLineArgs == null)
                {
                    if (!IoC.BaseServiceLocator.BaseAppManager.IsStandaloneApplication)
                    {
                        // Get the current language setting from benchvue
                        BenchVueLogger.Instance.Log("[BaseAppBootstrap] Getting current language");
                        enumLanguages currentLanguage = IoC.BaseServiceLocator.BaseAppManager.GetBenchVueLanguageSetting();
                        IoC.BaseServiceLocator.BaseAppManager.ChangeLanguage(currentLanguage);

                        BenchVueLogger.Instance.Log("[BaseAppBootstrap] Getting demo mode");
                        IoC.BaseServiceLocator.BaseAppManager.DemoMode = IoC.BaseServiceLocator.BaseAppManager.GetBenchVueDemoSettings();
                    }
                }
                else
                {
                    // The argument's numeric language value is cast directly to the enum.
                    IoC.BaseServiceLocator.BaseAppManager.ChangeLanguage((enumLanguages)commandLineArgs.Language);
                }

                // handle futuristic wsl update
                IoC.BaseServiceLocator.BaseAppManager.BenchVueSkin = new Common.UI.Assets.Wsl.BenchVueSkinInfo();

                // InitManagers calls Connect which calls instrument Reset, TestAll, GetMandatoryCommands
                BenchVueLogger.Instance.Log("[BaseAppBootstrap] BaseAppManager InitManagers");
                IoC.BaseServiceLocator.BaseAppManager.InitManagersAfterBenchVueServicesConnected();

                BenchVueLogger.Instance.Log("[BaseAppBootstrap] OnStartup End");

            }
            catch (Exception ex)
            {
                // The log is closed before the defect reporter opens, and Shutdown then ends the
                // process, so no later startup step runs.
                BenchVueLogger.Instance.Log("[BaseAppBootstrap] Exception occured in OnStartup " + ex.ToString());
                BenchVueLogger.Instance.CloseLog();
                ShowExceptionWindow(ex);
                Shutdown();
            }
        }

        /// <summary>
        /// Shutdown BenchVue Application
        /// </summary>
        public static void Shutdown()
        {
            // Application.Shutdown is requested first, then Environment.Exit ends the process
            // immediately regardless of pending dispatcher work.
            if (Application.Current != null)
            {
                Application.Current.Shutdown(-1);
            }

            Environment.Exit(-1);
        }

        /// <summary>
        /// Log information about the application and system.
        /// </summary>
        public static void LogApplicationInformation()
        {
            // Runs in OnStartup right after argument parsing and before the arguments are logged.
            BenchVueLogger.Instance.Log("[BaseAppBootstrap] Executable: " + Assembly.GetEntryAssembly().ToString());
            BenchVueLogger.Instance.Log("[BaseAppBootstrap] Current Directory: " + Environment.CurrentDirectory);
        }

        /// <summary>
        /// Handle unhandled exceptions.
        /// </summary>
        private static void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Logging sits in try with the rest in finally, so the error window and Shutdown still
            // run if logging or closing the log throws. If the defect reporter itself fails, a
            // plain message box shows the exception, and Shutdown ends the process either way.
            try
            {
                BenchVueLogger.Instance.Log("[BaseAppBootstrap] An unhandled exception has occured: " + e.Exception.ToString());
                BenchVueLogger.Instance.CloseLog();
            }
            finally
            {
                try
                {
                    ShowExceptionWindow(e.Exception);
                }
                catch (Exception)
                {
                    MessageBox.Show(BaseStrings.ApplicationFatalError + BaseConstants.ApplicationDisplayName + "\n\n" + e.Exception.ToString());
                }

                Shutdown();
            }
        }

        /// <summary>
        /// The WSL utility must be initialized before the reporter UI is built. If that fails, a
        /// plain message box replaces the reporter and the method returns.
        /// </summary>
        private static void showDefectReporterWindow(Exception ex)
        {
            if (!BvAppBase_WslUtility.IsInitialized)
            {
                try
                {
                    BvAppBase_WslUtility.Initialize(false);
                }
                catch
                {
                    MessageBox.Show(BaseStrings.ApplicationFatalError + BaseConstants.ApplicationDisplayName + "\n\n" + ex.ToString());
                    return;
                }
            }

            // Configuration is read first so the setup values assigned below take effect over it.
            // The support address is looked up from app metadata by display name.
            DefectReporter.DefectReporter dr = new DefectReporter.DefectReporter();
            dr.ReadConfig();
            dr.Setup.TitleText = BaseConstants.ApplicationDisplayName;
            dr.Setup.AppName = BaseConstants.ApplicationDisplayName;
            dr.Setup.AppAssembly = Assembly.GetEntryAssembly();
            dr.Setup.EmailReportAddress = Constant.GetSupportEmailUsingAppMetaData(BaseConstants.ApplicationDisplayName);
            dr.Setup.TakeScreenshot = true;
            // The owner window is null when the bench app service is popped in; otherwise it is
            // the current main window, which may itself be null.
            dr.Show((IoC.BaseServiceLocator.BaseAppService.BaseBenchAppService != null && IoC.BaseServiceLocator.BaseAppService.BaseBenchAppService.IsPoppedIn) ? null : Application.Current?.MainWindow, CommonStrings.STR_DefectReportMessageApps, ex);
        }
        /// <summary>
        /// With an Application present, the report is marshalled synchronously onto its dispatcher
        /// thread so the window is created on the UI thread. Otherwise it runs on the calling
        /// thread.
        /// </summary>
        public static void ShowExceptionWindow(Exception ex)
        {
            if(Application.Current!= null)
                Application.Current.Dispatcher.Invoke(new Action(() => showDefectReporterWindow(ex)));
            else
                showDefectReporterWindow(ex);
        }
        /// <summary>
        /// Shared by ShowSplashScreen and HideSplashScreen.
        /// </summary>
        private static Window splashWindow;
        public static void ShowSplashScreen()
        {
            BenchVueLogger.Instance.Log("[BaseAppBootstrap] Show splash screen.");

            if (splashWindow == null)
            {
                splashWindow = new BaseSplashScreen()
                {
                    Line1 = BaseConstants.ApplicationDisplayName,
                    CopyrightString = "© Keysight Technologies " + System.DateTime.Now.Year
                };
            }

            // Show window and pull it into the foreground.
            splashWindow.Show();
            // Show alone may leave the splash behind other windows, so it is also forced to the
            // foreground and activated.
            Utility.SetForegroundWindow(splashWindow);
            Utility.SetActiveWindow(splashWindow);
        }

        public static void HideSplashScreen()
        {
            // Exceptions from closing are logged and swallowed, so hiding the splash never breaks
            // the caller.
            try
            {
                if (splashWindow != null)
                {
                    BenchVueLogger.Instance.Log("[BaseAppBootstrap] Hiding Splash Screen");
                    splashWindow.Close();
                }
            }
            catch (System.Exception ex)
            {
                BenchVueLogger.Instance.Log("[BaseAppBootstrap] Got exception hidiing splash: {0}", ex.ToString());
            }
        }
    }
}
