/*
 * Backs the main window's title bar and its pop-in, help and settings buttons. The app manager
 * comes from the service locator on first use unless one was assigned. The constructor subscribes
 * to the manager's title changes, and an assigned manager takes that subscription over, so any
 * title it raises later replaces the default. When the
 * manager reports a data-viewer session, pop-in is hidden and the title is rebuilt from the
 * data-log manager's file name once a viewer load completes. Commands are built lazily and forward
 * to the app manager.
 */
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.Model.DataLog;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.TypeSystem.Interop.BenchInterop2;
using System;
using System.Windows.Input;

namespace Keysight.BenchVue.Common.ApplicationBase.ViewModel
{
    public class BaseMainWindowViewModel : ViewModelBase
    {


        private BaseAppManager _BaseAppManager;
        public BaseAppManager BaseAppManager
        {
            // The manager is resolved lazily: a null backing field is filled from the service
            // locator on each read. Assigning moves the title subscription to the new manager, and
            // assigning null fetches the located instance again.
            get
            {
                if (_BaseAppManager == null)
                    _BaseAppManager = BaseServiceLocator.BaseAppManager;
                return _BaseAppManager;
            }
            set
            {
                if (_BaseAppManager != null)
                    _BaseAppManager.TitleChanged -= ApplicationManager_TitleChanged;
                _BaseAppManager = value;
                BaseAppManager.TitleChanged += ApplicationManager_TitleChanged;
            }
        }

        public BaseMainWindowViewModel()
        {
            // Reading the property here resolves the manager, so the subscription is made before
            // the defaults are written; a title event raised later overrides the default below.
            BaseAppManager.TitleChanged += ApplicationManager_TitleChanged;

            Title = "BenchVue Application";
            SettingsVisible = false;

            PopInVisible = true;

            // Pop-in starts visible and is switched off only in data-viewer sessions; the data-log
            // manager is resolved only then, so it stays null otherwise.
            if (BaseAppManager.IsDataViewer)
            {
                PopInVisible = false ;
                
                // Data logging subscriptions
                BaseDataLogManager = BaseServiceLocator.BaseDataLogManager;
                BaseDataLogManager.DataViewerLoadCompleted += DataLogManager_ViewModeLoadComplete;
            }
        }

        #region Data logging event subscriptions
        protected virtual void DataLogManager_ViewModeLoadComplete(object sender, EventArgs e)
        {
            // This runs only after the data-viewer subscription above, so the manager is set; for
            // a file named run1.csv the title ends in " Viewer - run1.csv".
            Title = BaseConstants.ApplicationDisplayName + " Viewer - " + BaseDataLogManager.DatalogFilename.Filename;
        }
        #endregion Data logging event subscriptions

        protected void ApplicationManager_TitleChanged(object sender, TitleChangedEventArgs e)
        {
            Title = e.Title;
        }

        protected string _Title;
        public string Title
        {
            get { return _Title; }
            set
            {
                _Title = value;
                RaiseChanged(() => Title);
            }
        }

        protected bool _PopInVisible;
        public bool PopInVisible
        {
            get { return _PopInVisible; }
            set { _PopInVisible = value; RaiseChanged(() => PopInVisible); }
        }

        protected bool _IsDataViewer;
        public bool IsDataViewer
        {
            get { return _IsDataViewer; }
            set { _IsDataViewer = value; RaiseChanged(() => IsDataViewer); }
        }

        protected ICommand _PopInCommand;
        public ICommand PopInCommand
        {
            get
            {
                // The command is created once and reused, and its parameter is ignored.
                if (_PopInCommand == null)
                    _PopInCommand = new RelayCommand((param) => HandlePopInCommand());
                return _PopInCommand;
            }
        }                

        public void HandlePopInCommand()
        {
            BaseAppManager.PopIn();
        }

        protected bool _SettingsVisible;
        public bool SettingsVisible
        {
            get { return _SettingsVisible; }
            set { _SettingsVisible = value; RaiseChanged(() => SettingsVisible); }
        }

        protected ICommand _HelpCommand;
        public ICommand HelpCommand
        {
            get
            {
                if (_HelpCommand == null)
                    _HelpCommand = new RelayCommand((param) => HandleHelpCommand());
                return _HelpCommand;
            }
        }

        protected ICommand _SettingsCommand;
        public ICommand SettingsCommand
        {
            get
            {
                if (_SettingsCommand == null)
                    _SettingsCommand = new RelayCommand((param) => HandleSettingsCommand());
                return _SettingsCommand;
            }
        }

        public BaseDataLogManager BaseDataLogManager { get; private set; }

        public void HandleSettingsCommand()
        {
           
        }

        public void HandleHelpCommand()
        {
            BaseAppManager.ShowHelp(null);
        }
    }
}
