/*
 * Top-level window that hosts the application's main content and moves it between this window and
 * an external host as the app pops in and out. The constructor only sizes the window, sets its
 * bindings and loads the icon. Init must then be called with the host grid and the content: it
 * sets the view model as DataContext, subscribes to the pop-in, pop-out and kill messages, and
 * wires up the window events. Pop-in removes the content from the grid and hands it to the bench
 * app service; pop-out takes it back and shows the window again. The application-loaded
 * notification is raised at most once, from Loaded or from the first PopIn, depending on
 * BenchPopInOnStart.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.ViewModel;
using Keysight.BenchVue.Common.Resources.Resources;
using Keysight.BenchVue.Common.TypeSystem;
using BenchInterop2 = Keysight.BenchVue.Common.TypeSystem.Interop.BenchInterop2;
using Keysight.BenchVue.Common.UI.Controls;
using Keysight.BenchVue.Common.UI.ErrorManager;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using Microsoft.WindowsAPICodePack.Taskbar;
using SystemProperties = Microsoft.WindowsAPICodePack.Shell.PropertySystem.SystemProperties;

namespace Keysight.BenchVue.Common.ApplicationBase.View
{
    using System.Windows.Controls;
    using System.Threading;

    public class BaseMainWindow : BenchVueWindow
    {
        #region Protected Data Members

        /// <summary>
        /// Holds _MainContent while the content is in this window. PopIn and PopOut both
        /// dereference it, so Init has to run before either is called.
        /// </summary>
        protected Grid _MainContentHostGrid;
        protected UIElement _MainContent;

        /// <summary>
        /// True between PopIn and PopOut; while it is set, F1 help is suppressed.
        /// </summary>
        protected bool _isPoppedIn = false;

        /// <summary>
        /// Guards the one-time OnApplicationLoaded call shared by the Loaded handler and PopIn.
        /// </summary>
        protected bool _hasRaisedApplicationLoadedEvent = false;

        #endregion Protected Data Members

        #region Private Data Members

        private BaseAppManager _BaseAppManager;

        #endregion Private Data Members

        #region Public Properties

        public BaseAppManager BaseAppManager
        {
            get
            {
                // Resolved lazily from the service locator on first use, unless the setter has
                // already supplied an instance.
                if (_BaseAppManager == null)
                {
                    _BaseAppManager = BaseServiceLocator.BaseAppManager;
                }

                return _BaseAppManager;
            }
            set
            {
                _BaseAppManager = value;
            }
        }

        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public BaseMainWindow()
        {
            Height = 768;
            Width = 1024;

            #region Data Binding

            // These paths name properties on the view model that Init later assigns as
            // DataContext. Until then the bindings have no source and the properties keep their
            // defaults.
            SetBinding(TitleProperty, new Binding("Title"));
            SetBinding(PopInCommandProperty, new Binding("PopInCommand"));
            SetBinding(PopInVisibleProperty, new Binding("PopInVisible"));
            SetBinding(SettingsVisibleProperty, new Binding("SettingsVisible"));
            SetBinding(HelpCommandProperty, new Binding("HelpCommand"));
            SetBinding(SettingsCommandProperty, new Binding("SettingsCommand"));

            // The pack URI loads the icon as a resource from a referenced assembly.
            Icon = new BitmapImage(new Uri("pack://application:,,,/Keysight.BenchVue.Common;component/UI/Assets/Images/BenchVue.ico"));

            #endregion Data Binding
        }

        #endregion Constructor

        #region Protected Event Handlers

        public void Init(Grid contentHostGrid, UIElement mainContent)
        {
            BenchVueLogger.Instance.Log("[BaseMainWindow] Beginning BaseMainWindow Init");
            BenchVueLogger.Instance.Log("[BaseMainWindow] Content Host Grid: " + contentHostGrid.ToString());
            BenchVueLogger.Instance.Log("[BaseMainWindow] Main Content: " + mainContent.ToString());
            _MainContentHostGrid = contentHostGrid;
            _MainContent = mainContent;

            // Each handler queues its work on this window's Dispatcher, so pop-in, pop-out and
            // close run on the UI thread whichever thread publishes the message.
            MainMessageBus.Instance.Bus.Subscribe<ApplicationPopInMessage>(HandleApplicationPopIn);
            MainMessageBus.Instance.Bus.Subscribe<ApplicationPopOutMessage>(HandleApplicationPopOut);
            MainMessageBus.Instance.Bus.Subscribe<ApplicationKillMessage>(HandleApplicationKill);

            Closing += BenchVueAppMainWindow_Closing;
            Loaded += BenchVueAppMainWindow_Loaded;
            LocationChanged += BenchVueAppMainWindow_LocationChanged;
            PreviewKeyDown += BenchVueAppMainWindow_PreviewKeyDown;

            BenchVueLogger.Instance.Log("[BaseMainWindow] Creating MainWindowViewModel");
            BaseMainWindowViewModel viewModel = BaseServiceLocator.Resolve<BaseMainWindowViewModel>();
            // The F1 handler casts DataContext to this view model type, so it relies on this
            // assignment.
            DataContext = viewModel;

            BenchVueLogger.Instance.Log("[BaseMainWindow] Adding Main Content to Host Grid");
            if (_MainContentHostGrid != null)
            {
                // Clearing the grid first leaves the main content as its only child.
                _MainContentHostGrid.Children.Clear();
                _MainContentHostGrid.Children.Add(_MainContent);
            }

            if (BaseAppManager.BenchPopInOnStart)
            {
                BenchVueLogger.Instance.Log("[BaseMainWindow] Popping in");
                // The window is minimized and hidden so it never appears when the app starts
                // popped in.
                WindowState = WindowState.Minimized;
                Hide();
                if (Utility.DoesShellExist())
                {
                    BaseAppManager.PopIn();
                }
                else
                {
                    BenchVueLogger.Instance.Log("[BaseMainWindow] Could not find Shell.  Calling Process.Kill");
                    BenchVueLogger.Instance.FlushLog();
                    BenchVueLogger.Instance.CloseLog();
                    // With no shell there is nowhere to pop into, so the log is flushed and closed
                    // and the process is ended at once, skipping normal shutdown.
                    Process.GetCurrentProcess().Kill();
                    
                }
            }

            if (BaseAppManager.IsDataViewer)
            {
                // Data viewer windows are kept above other windows.
                Topmost = true;
            }

            BaseAppManager.LanguageChanged += AppManager_LanguageChanged;

            BenchVueLogger.Instance.Log("[BaseMainWindow] Finished Init");
        }

        protected virtual void AppManager_LanguageChanged(object sender, LanguageChangedEventArgs e)
        {
            // Language changes re-run the overridable UpdateStrings so the displayed text is
            // refreshed.
            UpdateStrings();
        }

        protected virtual void BenchVueAppMainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F1 opens help through the view model only while the content is shown in this window.
            if (e.Key == Key.F1 && !_isPoppedIn)
            {
                ((BaseMainWindowViewModel)DataContext).HandleHelpCommand();
            }
        }

        protected virtual void BenchVueAppMainWindow_LocationChanged(object sender, EventArgs e)
        {
            // Moving the window re-aligns the error popups so they follow it.
            CommonUIErrorManager.Instance.RealignPopups();
        }

        protected virtual void BenchVueAppMainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            BenchVueLogger.Instance.Log("[BaseMainWindow] Loaded");

            if (BaseAppManager.IsDataViewer)
            {
                // Data viewer windows are forced to the foreground and made topmost. A background
                // worker then waits 50 ms and queues Topmost = false back to the UI thread, so the
                // window comes to the front once without staying above other windows.
                Utility.BringWindowToTop(new WindowInteropHelper(this).Handle);
                Utility.SetForegroundWindow(new WindowInteropHelper(this).Handle);
                Topmost = true;
                var bwSetWindowDefault = new BackgroundWorker();
                bwSetWindowDefault.DoWork += (db, s) =>
                {
                    Thread.Sleep(50);
                    Utility.BeginInvokeSafe(new Action(() => { Topmost = false; }));
                };
                bwSetWindowDefault.RunWorkerAsync();
            }

            #region TaskBar ApplicationId

            try
            {
                if (Environment.OSVersion.Version.Major > 5) // Vista and Higher
                {
                    // The same application id is set on the application's main window and on the
                    // taskbar manager, so they group under one taskbar entry.
                    TaskbarManager.Instance.SetApplicationIdForSpecificWindow(new WindowInteropHelper(Application.Current.MainWindow).Handle, "Bench Utility");
                    TaskbarManager.Instance.ApplicationId = "Bench Utility";
                }

                try
                {
                    // A failure here is logged on its own; errors from either taskbar step are
                    // logged and never escape the Loaded handler.
                    WindowProperties.SetWindowProperty(this, SystemProperties.System.AppUserModel.PreventPinning, "1");
                }
                catch (Exception x)
                {
                    BenchVueLogger.Instance.LogError(x.ToString());
                }
            }
            catch (Exception x)
            {
                BenchVueLogger.Instance.LogError(x.ToString());
            }

            #endregion TaskBar ApplicationId

            // When we launch in small mode, we don't pop out or show the app
            // then notify the parent that we are loaded.
            if (!BaseAppManager.BenchPopInOnStart && !_hasRaisedApplicationLoadedEvent)
            {
                // The flag is set before the call, so later Loaded events or a PopIn never raise
                // the notification a second time.
                _hasRaisedApplicationLoadedEvent = true;
                BaseAppManager.OnApplicationLoaded();
            }
        }

        protected virtual void BenchVueAppMainWindow_Closing(object sender, CancelEventArgs e)
        {
            // While a kill is in progress this handler does nothing and the window closes
            // normally.
            if (BaseAppManager.IsAppKillInProgress == false)
            {
                BenchVueLogger.Instance.Log("[BaseMainWindow] Closing");
                // Pop-in is disabled while the confirmation dialog is open and re-enabled once the
                // dialog returns.
                BaseAppManager.IsAbleToPopIn = false;
                if (BaseAppManager.IsDataViewer == false)
                {
                    // When the app reports it is not safe to act on all inputs, its message is
                    // appended to the dialog text after a blank line.
                    BenchInterop2.IsAppSafeMessage isAppSafeMessage = BaseServiceLocator.BaseAppService.BaseBenchAppService
                        .IsAppSafeToPerformOperation(BenchInterop2.BenchOperation.AllInputs);
                    bool result = BenchVueDialogWindow.ShowDialog(CommonStrings.CommonBenchTileCloseTileDialogTitle,
                        CommonStrings.CommonBenchTileCloseTileDialogMessage +
                        (isAppSafeMessage.Safe ? "" : "\n\n" + isAppSafeMessage.Message),
                        BenchVueDialogButtonOptions.YesNo, BaseServiceLocator.BaseAppService.BaseBenchAppService.IsPoppedIn);
                    BaseAppManager.IsAbleToPopIn = true;

                    if (!result)
                    {
                        e.Cancel = true;
                        return;
                    }
                }

                // Even after confirmation the native close is cancelled, and closing is left to
                // BaseAppManager.CloseApplication.
                e.Cancel = true;
                BaseAppManager.CloseApplication();
            }
        }

        #endregion Protected Event Handlers

        #region Protected Event Handlers to Event Messages

        protected virtual void HandleApplicationPopIn(ApplicationPopInMessage message)
        {
            // BeginInvoke only queues the call, so whoever publishes the message does not wait for
            // the content to move.
            Dispatcher.BeginInvoke((Action) (() => { PopIn(); }));
        }

        protected virtual void HandleApplicationPopOut(ApplicationPopOutMessage message)
        {
            Dispatcher.BeginInvoke((Action) (() => { PopOut(false); }));
        }

        protected virtual void HandleApplicationKill(ApplicationKillMessage message)
        {
            Dispatcher.BeginInvoke((Action) (() => { BaseAppManager.CloseApplication(); }));
        }

        #endregion Protected Event Handlers to Event Messages

        #region Public Methods

        public virtual void PopIn()
        {
            _isPoppedIn = true;
            // The content is detached from the grid before the service takes it, since an element
            // can have only one parent.
            _MainContentHostGrid.Children.Remove(_MainContent);
            BaseServiceLocator.BaseAppService.BaseBenchAppService.PopIn(_MainContent);
            Hide();
            // When the app starts popped in, Loaded skips the notification, so the first PopIn
            // raises it instead.
            if (BaseAppManager.BenchPopInOnStart && !_hasRaisedApplicationLoadedEvent)
            {
                _hasRaisedApplicationLoadedEvent = true;
                BaseAppManager.OnApplicationLoaded();
            }
        }

        public virtual void PopOut(bool notify)
        {
            _isPoppedIn = false;
            // The element the service returns replaces _MainContent and goes back into the host
            // grid.
            _MainContent = BaseServiceLocator.BaseAppService.BaseBenchAppService.PopOut();
            _MainContentHostGrid.Children.Add(_MainContent);
            var helper = new WindowInteropHelper(this);
            // Setting the owner handle to zero detaches the window from any owner before it is
            // shown again.
            helper.Owner = IntPtr.Zero;
            WindowState = WindowState.Normal;
            Show();
            Utility.SetWindowRestoredAndActive(this, false);
            Utility.SetFocus(new WindowInteropHelper(this).Handle);
            Focus();
            // Topmost is set now and cleared in a queued call, which lifts the window above others
            // once without leaving it topmost.
            Topmost = true;
            Utility.BeginInvokeSafe(new Action(() => Topmost = false));
        }

        #endregion Public Methods
    }
}
