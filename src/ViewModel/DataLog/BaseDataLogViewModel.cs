/*
 * Keeps the datalog screen's settings and chart in step with a BaseDataLogManager, both while
 * recording live instrument data and while showing a saved log in the data viewer. Property
 * setters store a value, raise change notifications and push the value into the manager through
 * protected virtual handlers, and UpdateFromModel copies the manager's state back into those
 * setters. Manager and instrument events arrive off the UI thread and are posted to the
 * dispatcher. Three BackgroundWorkers do the periodic work: one ticks a start countdown, one ticks
 * the elapsed-time status, and one drains queued chart refresh requests. A fourth worker reads
 * points for the visible time window and writes them into chart objects keyed by trace key. All
 * chart X values are seconds after Chart.RealTimeClockStartTime.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Keysight.Ccl.Wsl.UI.Media;
using Keysight.BenchVue.Common;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.Model.DataLog;
using Keysight.BenchVue.Common.ApplicationBase.Resources.Strings;
using Keysight.BenchVue.Common.ChartControl;
using Keysight.BenchVue.Common.ChartControl.View.Composite;
using Keysight.BenchVue.Common.ChartControl.ViewModel.Composite;
using Keysight.BenchVue.Common.Resources.Resources;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.UI;
using Keysight.BenchVue.Common.UI.Controls;
using Keysight.BenchVue.Common.UI.ErrorManager;
using Keysight.CommunicationsFabric.Protocol;
using Microsoft.Win32;

namespace Keysight.BenchVue.Common.ApplicationBase.ViewModel.DataLog
{
  /// <summary>
  /// Derived view models override the protected virtual Handle* methods and event handlers. Each
  /// public setter stores its field and then calls one of those methods, which writes the value
  /// into BaseDataLogManager, so an override that skips the base call stops the manager from seeing
  /// that setting.
  /// </summary>
  public class BaseDataLogViewModel: BaseModeViewModel
  {
    protected bool _IsSettingsExpanded;
    protected bool _IsBottomSettingsExpanded;
    /// <summary>
    /// Set by UpdateDataToChart's callers to ask for one Y-only autoscale after the next data read;
    /// UpdateDataToChart clears it on the UI thread once the autoscale has run.
    /// </summary>
    protected bool _wasLastUpdateDataRequestFromAutoScaleXY;
    /// <summary>
    /// Set by SetupDataViewerTraces so that the first data read after a saved log loads does a full
    /// X and Y autoscale; cleared after that autoscale runs.
    /// </summary>
    protected bool _wasLastUpdateDataRequestFromDataViewerLoad;
    protected bool _IsAutoScaleOnNewDataEnabled;
    /// <summary>
    /// Holds 30 seconds only until UpdateFromModel copies the manager's duration in through the
    /// DatalogDuration setter.
    /// </summary>
    protected TimeSpan _DatalogDuration = TimeSpan.FromSeconds(30);
    protected TimeSpan _MaximumSampleRate = TimeSpan.FromDays(1);
    protected string _BatchFilePath = "";
    /// <summary>
    /// DateTime.MaxValue means "chart clock origin not yet taken". The Started handler resets it to
    /// this value, and UpdateDatalogStartTime replaces it with the first data time stamp.
    /// </summary>
    protected DateTime _DatalogStartTime = DateTime.MaxValue;
    /// <summary>
    /// Dot phase for the unlimited-run status text; it cycles 1, 2, 3 in UpdateRunningStatus and
    /// goes back to 1 on each start.
    /// </summary>
    protected int _numDots = 1;
    protected ObservableCollection<BaseDataLogTraceViewModel> _Traces;
    protected ObservableCollection<BaseLimitDataLogTraceViewModel> _LimitTraces;
    protected bool _IsAdvancedDatalogAvailable;
    protected bool _IsDatalogInProgress;
    protected string _DatalogDurationErrorAnchor;
    protected string _DatalogSampleRateErrorAnchor;
    protected string _DatalogUpperLimitErrorAnchor;
    protected string _DatalogLowerLimitErrorAnchor;
    protected FilenameViewModel _FilenameViewModel;
    protected bool _IsDatalogStartTimeEnabled;
    protected DateTime _StartTime;
    protected bool _IsDurationEnabled;
    protected TimeSpan _MinimumDuration;
    protected TimeSpan _MaximumDuration;
    protected TimeSpan _MinimumSampleRate;
    protected bool _IsSampleRateEnabled;
    protected TimeSpan _DatalogSampleRate;
    protected bool _IsLimitOn;
    protected BaseLimitDataLogTraceViewModel _SelectedLimitTrace;
    
    private  BaseAppManager _BaseAppManager;
    private BaseNotificationManager _BaseNotificationManager;


    /// <summary>
    /// Order matters here: the chart view model must exist before DatalogStatus is assigned,
    /// because that setter writes the chart's progress bar text. The collections must also exist
    /// before UpdateFromModel runs its setters.
    /// </summary>
    public BaseDataLogViewModel(BaseDataLogManager baseDataLogManager, BaseAppManager baseAppManager)
    {
      BaseDataLogManager = baseDataLogManager;
      BaseAppManager = baseAppManager;
      IsDataViewer = BaseAppManager.IsDataViewer;
      IsSettingsExpanded = true;
      IsBottomSettingsExpanded = true;
      
      // Created before any status is set, because the DatalogStatus setter writes straight into
      // this object.
      DatalogChartCommonViewModel = new DatalogChartCommonViewModel();
      DatalogChartCommonViewModel.InitDefaultDatalog();

      // These manager events may be raised on non-UI threads; the handlers below post their work
      // to the dispatcher before they touch bindable state or the chart.
      BaseDataLogManager.TraceListChanged += DataLogManager_TracesListChanged;
      BaseDataLogManager.DataWritten += DataLogManager_DataWritten;
      BaseDataLogManager.RunControlEvent += DataLogManager_RunControlEvent;
      BaseDataLogManager.ModeAppeared += DataLogManager_ModeAppearedEvent;
      BaseDataLogManager.DataViewerLoadCompleted += DataLogManager_DataViewerLoadCompleted;
      BaseDataLogManager.SaveSettings += (sender, e) => OnSaveSettings(e.SaveObject);
      BaseDataLogManager.LoadSettings += (sender, e) => OnLoadSettings(e.LoadObject);

      BaseServiceLocator.BaseInstrumentManager.ConnectionStateChanged += InstrumentManager_InstrumentConnectionStateChanged;
      BaseDataLogManager.LicensesChanged += BaseDataLogManager_LicensesChanged;

      Traces = new ObservableCollection<BaseDataLogTraceViewModel>();
      LimitTraces = new ObservableCollection<BaseLimitDataLogTraceViewModel>();
  
      // Starts unsignalled; UpdateChart sets it at the end of every UI-thread chart pass, and
      // nothing in this class resets it.
      _UpdateCompleteEvent = new ManualResetEvent(false);
      DatalogStatus = DatalogChartStoppedStatus;
      IsDataAvailable = false;
      // A fresh Guid suffix gives each instance its own notification anchors, so warnings raised
      // by one datalog view land next to that view's own controls.
      DatalogDurationErrorAnchor = "DatalogDurationErrorAnchor" + Guid.NewGuid();
      DatalogSampleRateErrorAnchor = "DatalogSampleRateErrorAnchor" + Guid.NewGuid();
      DatalogUpperLimitErrorAnchor = "DatalogUpperLimitErrorAnchor" + Guid.NewGuid();
      DatalogLowerLimitErrorAnchor = "DatalogLowerLimitErrorAnchor" + Guid.NewGuid();

      // The data viewer and the live app read availability from different manager flags;
      // HandleLicenseChanged later overwrites this with the live flag.
      if (IsDataViewer)
      {
        IsAdvancedDatalogAvailable = BaseDataLogManager.IsDataViewerAdvancedDatalogAvailable;
      }
      else
      {
        IsAdvancedDatalogAvailable = BaseDataLogManager.IsAdvancedDataloggingAvailable;
      }

      // Runs last, because its setters call handlers that use the manager, the collections and the
      // chart view model created above.
      UpdateFromModel();
    }

    #region Presentation

    // User interface
    public bool IsSettingsExpanded
    {
      get { return _IsSettingsExpanded; }
      set
        {
        _IsSettingsExpanded = value;
        RaiseChanged(() => IsSettingsExpanded);
      }
    }

    public bool IsBottomSettingsExpanded
    {
      get { return _IsBottomSettingsExpanded; }
      set
        {
        _IsBottomSettingsExpanded = value;
        RaiseChanged(() => IsBottomSettingsExpanded);
      }
    }

    public bool IsAutoScaleOnNewDataEnabled
    {
        get { return _IsAutoScaleOnNewDataEnabled; }
        set
        {
            _IsAutoScaleOnNewDataEnabled = value;
            RaiseChanged(() => IsAutoScaleOnNewDataEnabled);
        }
    }

    public string DatalogNameString { get { return BaseStrings.DataLog_ChartDatalogName; } }
    public string DatalogStartString { get { return BaseStrings.DataLog_ChartStartCondition; } }
    public string DatalogSampleRateString { get { return BaseStrings.DataLog_SampleRate; } }
    public string DatalogStopString { get { return BaseStrings.DataLog_ChartDatalogStopConditions; } }

    public string DatalogStartConditionStartClicked { get { return BaseStrings.DataLog_StartConditionStartClicked; } }
    public string DatalogStartConditionAtTime { get { return BaseStrings.DataLog_StartConditionAtTime; } }
    public string DatalogSampleRateMinimum { get { return BaseStrings.DataLog_SampleRateMinimum; } }
    public string DatalogSampleRateCustomText { get { return BaseStrings.DataLog_SampleRateCustomText; } }

    public string DatalogSampleRateCustomToolTip { get { return BaseStrings.DataLog_SampleRateCustomToolTip; } }
    public string DatalogSampleRateMinimumToolTip { get { return BaseStrings.DataLog_SampleRateMinimumToolTip; } }
    public string DatalogStartConditionToolTip { get { return BaseStrings.DataLog_StartConditionToolTip; } }

    public string DatalogStopConditionToolTip { get { return BaseStrings.DataLog_StopConditionToolTip; } }
    public string DatalogEndConditionDuration { get { return BaseStrings.DataLog_EndConditionDuration; } }
    public string DatalogEndConditionStopClicked { get { return BaseStrings.DataLog_EndConditionStopClicked; } }

    public string MeasurementListHeaderString { get { return BaseStrings.DataLog_MeasurementListHeader; } }
    /// <summary>
    /// Twelve brushes; traces take colours by index modulo the array length, so the thirteenth
    /// trace reuses the first colour.
    /// </summary>
    protected static System.Windows.Media.Brush[] DatalogMeasurementColors = new System.Windows.Media.Brush[]
    {
      TraceColors.Trace1Brush, TraceColors.Trace2Brush, TraceColors.Trace3Brush, TraceColors.Trace4Brush,
      TraceColors.Trace5Brush, TraceColors.Trace6Brush, TraceColors.Trace7Brush, TraceColors.Trace8Brush,
      TraceColors.Trace9Brush, TraceColors.Trace10Brush, TraceColors.Trace11Brush, TraceColors.Trace12Brush
    };

    public string DatalogSettingsLockToolTip { get { return BaseStrings.DataLog_SettingsLockToolTip; } }

    public string DatalogChartRunningStatus { get { return BaseStrings.DataLog_ChartRunningStatus; } }
    public string DatalogChartStoppedStatus { get { return BaseStrings.DataLog_ChartStoppedStatus; } }
    public string DatalogChartWaitingForTimeStatus { get { return BaseStrings.DataLog_ChartWaitingForTimeStatus; } }
    public string DatalogChartAutoScroll { get { return BaseStrings.DataLog_ChartAutoScroll; } }

    public string DatalogTraceConfigurationString { get { return BaseStrings.DataLog_ChartTraceConfiguration; } }

    public string DatalogLimitsString { get { return BaseStrings.DataLog_LimitTesting; } }
    public string DatalogLimitsNotAvailableInstructions { get { return BaseStrings.DataLog_LimitsNotAvailableInstructions; } }
    public string DatalogLimitCheckboxString { get { return BaseStrings.DataLog_LimitCheckbox; } }
    public string DatalogUpperLimitString { get { return BaseStrings.DataLog_UpperLimit; } }
    public string DatalogLowerLimitString { get { return BaseStrings.DataLog_LowerLimit; } }
    public string PlusOverloadString { get { return BaseStrings.DataLog_PlusOverload; } }
    public string MinusOverloadString { get { return BaseStrings.DataLog_MinusOverload;} }

    public string DatalogActionsString { get { return BaseStrings.DataLog_Actions; } }
    public string DatalogSystemBeepString { get { return BaseStrings.DataLog_SystemBeep; } }
    public string DatalogEmailNotificationString { get { return BaseStrings.DataLog_EmailNotification; } }
    public string DatalogExecuteFileString { get { return BaseStrings.DataLog_ExecuteFile; } }
    public string DatalogChooseMeasurementString { get { return BaseStrings.DataLog_ChooseLimitMeasurement; } }

    public string SettingsHeader { get { return BaseStrings.Settings_Header; } }

    public string MeasurementsHeader { get { return BaseStrings.MeasurementsHeader; } }

    /// <summary>
    /// MeasurementHeight is derived from Traces.Count, so replacing the collection also raises that
    /// property.
    /// </summary>
    public ObservableCollection<BaseDataLogTraceViewModel> Traces
    {
      get { return _Traces; }
      set
        {
        _Traces = value;
        RaiseChanged(() => Traces);
        RaiseChanged(() => MeasurementHeight);
      }
    }

    public ObservableCollection<BaseLimitDataLogTraceViewModel> LimitTraces
    {
      get { return _LimitTraces; }
      set
      {
        _LimitTraces = value;
        RaiseChanged(() => LimitTraces);
      }
    }

    public bool IsAdvancedDatalogAvailable
    {
      get { return _IsAdvancedDatalogAvailable; }
      set
        {
        _IsAdvancedDatalogAvailable = value;
        RaiseChanged(() => IsAdvancedDatalogAvailable);
      }
    }

    /// <summary>
    /// The log file name is locked while a run is active and becomes editable again when the run
    /// stops.
    /// </summary>
    public bool IsDatalogInProgress
    {
      get { return _IsDatalogInProgress; }
      set
        {
        _IsDatalogInProgress = value;
        RaiseChanged(() => IsDatalogInProgress);

        if (FilenameViewModel != null)
        {
          FilenameViewModel.IsEditable = !IsDatalogInProgress;
        }
      }
    }

    public string DatalogDurationErrorAnchor
    {
      get { return _DatalogDurationErrorAnchor; }
      set
        {
        _DatalogDurationErrorAnchor = value;
        RaiseChanged(() => DatalogDurationErrorAnchor);
      }
    }

    public string DatalogSampleRateErrorAnchor
    {
      get { return _DatalogSampleRateErrorAnchor; }
      set
        {
        _DatalogSampleRateErrorAnchor = value;
        RaiseChanged(() => DatalogSampleRateErrorAnchor);
      }
    }

    public string DatalogUpperLimitErrorAnchor
    {
      get { return _DatalogUpperLimitErrorAnchor; }
      set
        {
        _DatalogUpperLimitErrorAnchor = value;
        RaiseChanged(() => DatalogUpperLimitErrorAnchor);
      }
    }

    public string DatalogLowerLimitErrorAnchor
    {
      get { return _DatalogLowerLimitErrorAnchor; }
      set
        {
        _DatalogLowerLimitErrorAnchor = value;
        RaiseChanged(() => DatalogLowerLimitErrorAnchor);
      }
    }

    public FilenameViewModel FilenameViewModel
    {
      get { return _FilenameViewModel; }
      set
        {
        _FilenameViewModel = value;
        RaiseChanged(() => FilenameViewModel);
      }
    }

    /// <summary>
    /// Every change runs HandleDatalogStartConditionChanged, which writes the start condition to
    /// the manager and may move StartTime forward.
    /// </summary>
    public bool IsDatalogStartTimeEnabled
    {
      get { return _IsDatalogStartTimeEnabled; }
      set
      {
        _IsDatalogStartTimeEnabled = value;
        RaiseChanged(() => IsDatalogStartTimeEnabled);

        HandleDatalogStartConditionChanged();
      }
    }

    public DateTime StartTime
    {
      get { return _StartTime; }
      set
      {
          _StartTime = value;
          HandleStartTimeChanged();
      }
    }

    /// <summary>
    /// A time in the past is replaced with now. That assignment goes back through the StartTime
    /// setter and runs this handler again before the outer call finishes. Any exception in the
    /// comparison also falls back to now. The result is then written to the manager.
    /// </summary>
    protected virtual void HandleStartTimeChanged()
    {
        try
        {
            if (StartTime < DateTime.Now)
            {
                StartTime = DateTime.Now;
            }
        }
        catch (Exception)
        {
            StartTime = DateTime.Now;
        }

        BaseDataLogManager.StartTime = StartTime;
        RaiseChanged(() => StartTime);
    }

    public bool IsDurationEnabled 
    {
      get { return _IsDurationEnabled; } 
      set
      {
        _IsDurationEnabled = value;
        RaiseChanged(() => IsDurationEnabled);

        HandleDatalogEndConditionChanged();
      }
    }

    /// <summary>
    /// When duration is the end condition, the sample interval may not exceed the duration;
    /// otherwise the manager's maximum duration is the cap.
    /// </summary>
    private void HandleDatalogEndConditionChanged()
    {
      if (IsDurationEnabled)
      {
        BaseDataLogManager.DatalogEndCondition = DatalogEndConditions.Duration;
        BaseDataLogManager.DatalogDuration = DatalogDuration;
        MaximumSampleRate = DatalogDuration;
      }
      else
      {
        BaseDataLogManager.DatalogEndCondition = DatalogEndConditions.StopClicked;
        MaximumSampleRate = BaseDataLogManager.MaximumDuration;
      }
    }

    /// <summary>
    /// Assigning only stores the field; HandleLicenseChanged then clamps it to the licensed maximum
    /// or the sample interval, writes it to the manager and raises the change.
    /// </summary>
    public TimeSpan DatalogDuration { 
      get { return _DatalogDuration; }
      set
      {
        _DatalogDuration = value;
        HandleLicenseChanged();
      }
    }

    public TimeSpan MinimumDuration 
    {
      get { return _MinimumDuration; } 
      set
      {
        _MinimumDuration = value;
        RaiseChanged(() => MinimumDuration);
      }
    }

    public TimeSpan MaximumDuration 
    {
      get { return _MaximumDuration; } 
      set
      {
        _MaximumDuration = value;
        RaiseChanged(() => MaximumDuration);
      }
    }

    /// <summary>
    /// The largest allowed sample interval, not a rate in samples per second; it is set to the run
    /// duration or to the manager's maximum duration.
    /// </summary>
    public TimeSpan MaximumSampleRate
    {
      get { return _MaximumSampleRate; }
      set
      {
        _MaximumSampleRate = value;
        RaiseChanged(() => MaximumSampleRate);
      }
    }

    public TimeSpan MinimumSampleRate 
    {
      get { return _MinimumSampleRate; } 
      set
      {
        _MinimumSampleRate = value;
        RaiseChanged(() => MinimumSampleRate);
      }
    }

    public bool IsSampleRateEnabled 
    {
      get { return _IsSampleRateEnabled; } 
      set
      {
        _IsSampleRateEnabled = value;
        HandleIsSampleRateEnabledChanged();
      }
    }

    /// <summary>
    /// The manager flag is written before CoerceSampleRate runs, and the change is raised only
    /// after coercion has settled the sample rate.
    /// </summary>
    protected virtual void HandleIsSampleRateEnabledChanged()
    {
      BaseDataLogManager.IsCustomSampleRateEnabled = _IsSampleRateEnabled;
      CoerceSampleRate();
      RaiseChanged(() => IsSampleRateEnabled);
    }

    /// <summary>
    /// With a timed start and a start time already in the past, the start is pushed to 30 seconds
    /// from now, so enabling the option never schedules a start that has already passed.
    /// </summary>
    protected void HandleDatalogStartConditionChanged()
    {
      if (IsDatalogStartTimeEnabled)
      {
        BaseDataLogManager.DatalogStartCondition = DatalogStartConditions.AtTime;
        if (StartTime < DateTime.Now)
        {
            StartTime = DateTime.Now + TimeSpan.FromSeconds(30.0);

        }
        BaseDataLogManager.StartTime = StartTime;
      }
      else
      {
        BaseDataLogManager.DatalogStartCondition = DatalogStartConditions.StartClicked;
      }
    }

    public TimeSpan DatalogSampleRate { 
      get { return _DatalogSampleRate; }
      set
      {
        _DatalogSampleRate = value;
        HandleDatalogSampleRateChanged();
      }
    }

    /// <summary>
    /// Sets the field and notifies without coercion; used to show a value already accepted by the
    /// manager.
    /// </summary>
    protected virtual void SetDatalogSampleRate(double newValue)
    {
        _DatalogSampleRate = TimeSpan.FromSeconds(newValue);

        RaiseChanged(() => DatalogSampleRate);
    }

    /// <summary>
    /// Every new sample interval goes through CoerceSampleRate, which may replace it and raise a
    /// warning.
    /// </summary>
    protected virtual void HandleDatalogSampleRateChanged()
    {
        CoerceSampleRate();
    }

    public bool IsLimitOn 
    {
      get { return _IsLimitOn; } 
      set
      {
        _IsLimitOn = value;
        RaiseChanged(() => IsLimitOn);

        HandleIsLimitOnChanged();
      }
    }

    /// <summary>
    /// Turning limits on asks the manager to check email settings, because an email action may fire
    /// once limits are active.
    /// </summary>
    protected virtual void HandleIsLimitOnChanged()
    {
        BaseDataLogManager.IsLimitEnabled = _IsLimitOn;
        if (_IsLimitOn)
        {
            BaseDataLogManager.CheckEmailSettings();
        }
    }
            
    public BaseLimitDataLogTraceViewModel SelectedLimitTrace
    {
      get { return _SelectedLimitTrace; }
      set
        {
        _SelectedLimitTrace = value;
        RaiseChanged(() => SelectedLimitTrace);

        HandleLimitSelectedMeasurementChanged();
      }
    }


    public BaseAppManager BaseAppManager
    {
      get { return _BaseAppManager; }
      set { _BaseAppManager = value; }
    }

    /// <summary>
    /// Falls back to the service locator's notification manager on first use and caches it.
    /// </summary>
    public BaseNotificationManager BaseNotificationManager
    {
      get { return _BaseNotificationManager ?? (_BaseNotificationManager = BaseServiceLocator.BaseNotificationManager); }
      set { _BaseNotificationManager = value; }
    }

    /// <summary>
    /// The selected limit trace is pushed to the manager only in the live app; in the data viewer
    /// the manager's stored key is the source.
    /// </summary>
    protected virtual void HandleLimitSelectedMeasurementChanged()
    {
        if ((SelectedLimitTrace != null) && (!BaseAppManager.IsDataViewer))
        {
            BaseDataLogManager.SelectedLimitTraceKey = _SelectedLimitTrace.Key;
        }
    }

    protected double _UpperLimit;
    protected bool _UpperLimitOverload;
    protected double _LowerLimit;
    protected bool _LowerLimitOverload;
    protected bool _IsSystemBeep;
    protected bool _IsEmailNotification;
    protected bool _IsBatchFile;
    protected ICommand browseCommand;


    public double UpperLimit
    {
        get { return _UpperLimit; }
        set
        {
            HandleUpperLimitChanged(value);
        }
    }

    /// <summary>
    /// A value below the current lower limit is refused with a warning: the field, the manager and
    /// the bound control keep the old value. For example, with a lower limit of 5, entering 3
    /// leaves the upper limit unchanged.
    /// </summary>
    protected virtual void HandleUpperLimitChanged(double value)
    {
        if (value < LowerLimit)
        {
            BaseNotificationManager.RaiseNotification(
                String.Format(BaseStrings.DataLog_UpperLimitWarning, value),
                CommonErrorSeverity.Warning, DatalogUpperLimitErrorAnchor);
        }
        else
        {
            _UpperLimit = value;

            BaseDataLogManager.UpperLimit = _UpperLimit;

            RaiseChanged(() => UpperLimit);
        }
    }

    public bool UpperLimitOverload 
    { 
      get { return _UpperLimitOverload; } 
      set
      {
        _UpperLimitOverload = value;
        RaiseChanged(() => UpperLimitOverload);

        HandleUpperLimitOverload();
      }
    }

    protected virtual void HandleUpperLimitOverload()
    {
      BaseDataLogManager.UpperLimitOverload = _UpperLimitOverload;
    }

    public double LowerLimit
    {
        get { return _LowerLimit; }
        set
        {
            HandleLowerLimitChanged(value);
        }
    }

    /// <summary>
    /// The mirror of the upper-limit check: a value above the current upper limit is refused with a
    /// warning and not stored.
    /// </summary>
    protected virtual void HandleLowerLimitChanged(double value)
    {
        if (value > UpperLimit)
        {
            BaseNotificationManager.RaiseNotification(
                String.Format(BaseStrings.DataLog_LowerLimitWarning, value),
                CommonErrorSeverity.Warning, DatalogLowerLimitErrorAnchor);
        }
        else
        {
            _LowerLimit = value;

            BaseDataLogManager.LowerLimit = _LowerLimit;

            RaiseChanged(() => LowerLimit);
        }
    }

    public bool LowerLimitOverload 
    { 
      get { return _LowerLimitOverload; } 
      set
      {
        _LowerLimitOverload = value;
        RaiseChanged(() => LowerLimitOverload);

        HandleLowerLimitOverload();
      }
    }

    protected virtual void HandleLowerLimitOverload()
    {
      BaseDataLogManager.LowerLimitOverload = _LowerLimitOverload;
    }

    public bool IsSystemBeep 
    { 
      get { return _IsSystemBeep; } 
      set
      {
        _IsSystemBeep = value;
        RaiseChanged(() => IsSystemBeep);

        HandleIsSystemBeep();
      }
    }

    public bool IsEmailNotification 
    { 
      get { return _IsEmailNotification; } 
      set
      {
        _IsEmailNotification = value;
        RaiseChanged(() => IsEmailNotification);

        HandleIsEmailNotification();
        // The email settings check runs only when the option is switched on, after the flag has
        // reached the manager.
        if (value)
        {
            BaseDataLogManager.CheckEmailSettings();
        }
      }
    }

    public bool IsBatchFile 
    { 
      get { return _IsBatchFile; } 
      set
      {
        _IsBatchFile = value;
        RaiseChanged(() => IsBatchFile);

        HandleIsBatchFile();
      }
    }

    public string BatchFilePath 
    { 
      get { return _BatchFilePath; } 
      set
      {
        _BatchFilePath = value;
        RaiseChanged(() => BatchFilePath);

        HandleBatchFilePath();
      }
    }

    protected virtual void HandleIsSystemBeep()
    {
      BaseDataLogManager.IsSystemBeep = _IsSystemBeep;
    }

    protected virtual void HandleIsEmailNotification()
    {
      BaseDataLogManager.IsEmailNotification = _IsEmailNotification;
    }

    protected virtual void HandleIsBatchFile()
    {
      BaseDataLogManager.IsBatchFile = _IsBatchFile;
    }

    protected virtual void HandleBatchFilePath()
    {
      BaseDataLogManager.BatchFilePath = _BatchFilePath;
    }

    public ICommand BrowseCommand
    {
      get { return browseCommand ?? (browseCommand = new RelayCommand(param => BrowseClick())); } 
    }

    /// <summary>
    /// Opens a file dialog for the batch file. The dialog starts in the folder of the current path
    /// when that file exists, and in the user's Personal folder otherwise. Choosing a file replaces
    /// BatchFilePath, which also pushes the path to the manager.
    /// </summary>
    protected virtual void BrowseClick()
    {
      OpenFileDialog ofd = new OpenFileDialog();
      if (BatchFilePath != null)
      {
        // Repeats until no doubled backslash remains after the first character, so "a\\\\b" shrinks
        // in two passes to "a\b" and a network share's leading "\\" stays. Each assignment goes
        // through the setter and updates the manager.
        while (BatchFilePath.LastIndexOf("\\\\") > 0)
          BatchFilePath = BatchFilePath[0] + BatchFilePath.Substring(1).Replace("\\\\", "\\");
      }

      string dir = BatchFilePath;
      try
      {
        if ((BatchFilePath != null) && (BatchFilePath != ""))
        {
          if (File.Exists(BatchFilePath))
          {
            // For an existing file such as C:\scripts\run.bat, the text before the last backslash
            // (C:\scripts) becomes the start folder. A backslash at index 0 or no backslash keeps
            // the whole path.
            int iPos = BatchFilePath.LastIndexOf("\\");
            if (iPos > 0)
            {
              dir = BatchFilePath.Remove(iPos);
            }
            else
            {
              dir = BatchFilePath;
            }
          }
          else
          {
            dir = null;
          }
        }
        else
        {
          dir = null;
        }
      }
      catch (Exception)
      {
        dir = null;
      }

      // A null directory comes from an empty path, a missing file or an exception while checking;
      // all of these use the Personal folder.
      if ((dir == null) || (dir == ""))
      {
        ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      }
      else
      {
        ofd.InitialDirectory = dir;
      }
      ofd.DefaultExt = ".bat";
      ofd.Filter = "bat(*.bat)|*.bat|All Files (*.*)|*.*";
      bool? result = ofd.ShowDialog();

      // A cancelled dialog or a blank name leaves the path as it was; the change is still raised
      // so the bound text box shows the current value.
      if ((result == true) && (ofd.FileName.Trim() != String.Empty))
      {
        BatchFilePath = ofd.FileName;
        BatchFilePath = BatchFilePath.Trim();
      }

      RaiseChanged(() => BatchFilePath);
    }

    protected int _measHeight;

    /// <summary>
    /// The getter always computes the height from the trace count and never reads the stored field.
    /// Traces sit two per row; with 0 traces the layout is sized as for 2.
    /// </summary>
    public int MeasurementHeight
    {
      get
        {
        int numTraces = Traces.Count;
        if (numTraces == 0)
          numTraces = 2;

        // Example: 3 traces give (3+1)/2 = 2 rows, so the height is 40 + 27 + 1*32 = 99; 1 or 2
        // traces give 67.
        int numRows = (numTraces + 1) / 2;

        return 40 + 27 + ((numRows - 1) * 32);
      }
      set
        {
        _measHeight = value;
        RaiseChanged(() => MeasurementHeight);
      }
    }

    /// <summary>
    /// Coerces the sample rate into the limits of the specific app and license
    /// </summary>
    public void CoerceSampleRate()
    {
      // The upper bound is the manager's maximum duration, or the set duration when the run ends
      // by duration.
      double newSampleRate = 0;
      TimeSpan newMaximumDuration = BaseDataLogManager.MaximumDuration;

      if (BaseDataLogManager.DatalogEndCondition == DatalogEndConditions.Duration)
      {
        newMaximumDuration = BaseDataLogManager.DatalogDuration;
      }
      
      // In the data viewer the saved log's rate is shown as it is, with no coercion against the
      // live limits.
      if (IsDataViewer)
      {
        SetDatalogSampleRate(BaseDataLogManager.DatalogSampleRate);

        return;
      }

      // The instrument's minimum sample interval is the value used when the custom rate is off,
      // and the floor when it is on.
      newSampleRate = BaseDataLogManager.MinimumMeasSampleRate;
      if (IsSampleRateEnabled)
      {
        double currentSampleRate = _DatalogSampleRate.TotalSeconds;
        // The tolerance keeps a floating-point difference from triggering a coercion warning when
        // the entered rate equals the minimum.
        double errorTolerance = 0.000001;

        // Example: with a minimum of 0.1 s, a custom interval of 0.05 s is raised to 0.1 s and a
        // warning is shown.
        if ((currentSampleRate < newSampleRate) && (Math.Abs(currentSampleRate - newSampleRate) > errorTolerance))
        {
          _DatalogSampleRate = TimeSpan.FromSeconds(newSampleRate);
          BaseNotificationManager.RaiseNotification(
            String.Format(BaseStrings.DataLog_SampleRateCoercedWarning, currentSampleRate, newSampleRate),
            CommonErrorSeverity.Warning, DatalogSampleRateErrorAnchor);
        }
        else if (currentSampleRate > newMaximumDuration.TotalSeconds)
        {
            // An interval longer than the maximum duration is refused: the field goes back to the
            // manager's current rate and the method returns before it updates the manager, the
            // minimums or the bound value.
            BaseNotificationManager.RaiseNotification(
              String.Format(BaseStrings.DataLog_SampleRateGreaterThanDuration, currentSampleRate, newSampleRate),
              CommonErrorSeverity.Warning, DatalogSampleRateErrorAnchor);
            _DatalogSampleRate = TimeSpan.FromSeconds(BaseDataLogManager.DatalogSampleRate);
            return;
        }
        
        // The accepted value goes to the manager first and is then read back, so the display shows
        // what the manager stored.
        BaseDataLogManager.DatalogSampleRate = _DatalogSampleRate.TotalSeconds;
        SetDatalogSampleRate(BaseDataLogManager.DatalogSampleRate);
        // The shortest allowed duration is the sample interval rounded up to whole seconds, so 2.5
        // s allows a duration of no less than 3 s.
        MinimumDuration = TimeSpan.FromSeconds(Math.Ceiling(DatalogSampleRate.TotalSeconds));
      }
      else
      {
        // With the custom rate off, the manager always gets the instrument minimum, whatever value
        // was entered before.
        BaseDataLogManager.DatalogSampleRate = newSampleRate;
        SetDatalogSampleRate(newSampleRate);
        MinimumDuration = TimeSpan.FromSeconds(Math.Ceiling(BaseDataLogManager.DatalogSampleRate));
      }

      MinimumSampleRate = TimeSpan.FromSeconds(BaseDataLogManager.MinimumMeasSampleRate);
    }

    #endregion

    #region Unlock

    protected ICommand settingsUnlockCommand;
    public ICommand SettingsUnlockCommand
    {
      get
        {
        if (settingsUnlockCommand == null)
          settingsUnlockCommand = new RelayCommand(param => OnSettingsUnlockCommand());
        return settingsUnlockCommand;
      }
    }

    /// <summary>
    /// Unlocking the settings stops the current run, because the settings stay locked while logging
    /// is in progress.
    /// </summary>
    protected virtual void OnSettingsUnlockCommand()
    {
      BaseDataLogManager.StopDatalog();
    }


    #endregion

    #region Licensing

    /// <summary>
    /// License changes can change the maximum duration and advanced-logging availability, so the
    /// duration checks run again.
    /// </summary>
    protected virtual void BaseDataLogManager_LicensesChanged(object sender, EventArgs e)
    {
      HandleLicenseChanged();
    }

    protected virtual void InstrumentManager_InstrumentConnectionStateChanged(object sender, InstrumentConnectionStateChangedEventArgs e)
    {
      // The connection event may arrive on any thread, so the update is posted to the UI
      // dispatcher.
      Utility.BeginInvokeSafe(() => UpdateOnConnectionStateChanged(e));
    }

    protected virtual void UpdateOnConnectionStateChanged(InstrumentConnectionStateChangedEventArgs e)
    {
      try
      {
        // On connect, the sample rate is coerced against the new instrument's minimum before the
        // file name, chart and trace list are rebuilt. Other connection states change nothing
        // here.
        if (e.State == InstrumentConnectionState.Connected)
        {
          CoerceSampleRate();
          FilenameViewModel = new FilenameViewModel(BaseDataLogManager.DatalogFilename);
          SetupChart();
          UpdateTracesList();
          SetMeasurementSpecialValues();
        }
      }
      catch (Exception ex)
      {
        // Any failure during the rebuild is passed to the notification manager, so the event
        // handler never throws.
        BaseNotificationManager.HandleException(ex);
      }
    }
    
    /// <summary>
    /// Hook for derived classes; it also runs after a connection and after a language change.
    /// </summary>
    protected virtual void SetMeasurementSpecialValues()
    {
      
    }

    /// <summary>
    /// Does nothing during a run, so a license event cannot change the duration of a log already
    /// being recorded.
    /// </summary>
    protected virtual void HandleLicenseChanged()
    {
      if (IsDatalogInProgress)
      {
        return;
      }

      // The maximum duration comes from the manager on every call, so a license change is picked
      // up here.
      MaximumDuration = BaseDataLogManager.MaximumDuration;
      if (DatalogDuration > MaximumDuration)
      {
        // The second format argument is "s" when the maximum is more than one hour, for the plural
        // in the message; the duration is then cut to the maximum.
        BaseNotificationManager.RaiseNotification(String.Format(BaseStrings.DataLog_DurationLimitReachedForUnLicensed, MaximumDuration.TotalHours, MaximumDuration.TotalHours > 1 ? "s" : ""),
              CommonErrorSeverity.Warning, DatalogDurationErrorAnchor);
        _DatalogDuration = MaximumDuration;
      }
      else if ((BaseDataLogManager.DatalogEndCondition == DatalogEndConditions.Duration) && (DatalogDuration < DatalogSampleRate))
      {
        // A timed run shorter than one sample interval is lengthened to the interval rounded up to
        // whole seconds, for example 2.5 s becomes 3 s.
        _DatalogDuration = TimeSpan.FromSeconds(Math.Ceiling(DatalogSampleRate.TotalSeconds));

        BaseNotificationManager.RaiseNotification(BaseStrings.DataLog_DurationLessThanSampleRate,
            CommonErrorSeverity.Warning, DatalogDurationErrorAnchor);
      }

      // The sample interval ceiling follows the same rule as in HandleDatalogEndConditionChanged.
      if (IsDurationEnabled)
      {
        MaximumSampleRate = DatalogDuration;
      }
      else
      {
        MaximumSampleRate = BaseDataLogManager.MaximumDuration;
      }

      BaseDataLogManager.DatalogDuration = DatalogDuration;
      
      RaiseChanged(() => DatalogDuration);

      // Refreshed from the live flag every time, even in the data viewer.
      IsAdvancedDatalogAvailable = BaseDataLogManager.IsAdvancedDataloggingAvailable;
    }

    #endregion

    # region Chart

    public bool IsDataViewer 
    { 
      get { return _IsDataViewer; } 
      set 
        {
        _IsDataViewer = value;
        RaiseChanged(() => IsDataViewer);
      }
    }
    
    public BaseDataLogManager BaseDataLogManager { get; private set; }

    public DatalogChartCommon ChartControl;
    protected DatalogChartCommonViewModel _DatalogChartCommonViewModel;
        
    public DatalogChartCommonViewModel DatalogChartCommonViewModel
    {
      get { return _DatalogChartCommonViewModel; }
      set
        {
        _DatalogChartCommonViewModel = value;
        RaiseChanged(() => DatalogChartCommonViewModel);
      }
    }

    public bool IsDataAvailable
    {
      get { return _IsDataAvailable; }
      set
        {
        _IsDataAvailable = value;
        RaiseChanged(() => IsDataAvailable);
      }
    }

    public bool NewDataAvailable
    {
      get { return _NewDataAvailable; }
      set
        {
        _NewDataAvailable = value;
        RaiseChanged(() => NewDataAvailable);
      }
    }

    public bool RanOnce
    {
      get { return _RanOnce; }
      set
        {
        _RanOnce = value;
        RaiseChanged(() => RanOnce);
      }
    }


    /// <summary>
    /// The status text is copied into the chart's progress bar, so every status change also appears
    /// on the chart.
    /// </summary>
    public string DatalogStatus
    {
      get { return _DatalogStatus; }
      set
        {
        _DatalogStatus = value;
        DatalogChartCommonViewModel.AcquisitionProgressBarText = _DatalogStatus;
        RaiseChanged(() => DatalogStatus);
      }
    }

    /// <summary>
    /// Read through to the chart view model each time. Many methods lock on this object to
    /// serialize chart-object and data-point access between the worker threads and the UI thread.
    /// </summary>
    protected BaseChartComponent Chart
    {
      get { return DatalogChartCommonViewModel.ChartReference; }
    }

    protected ManualResetEvent _UpdateCompleteEvent;
    protected bool _IsDataViewer;
    private bool _CancelCountdown;
    /// <summary>
    /// Non-null while the elapsed-time worker exists; RunWorkerCompleted sets it back to null so a
    /// later run can start a new one.
    /// </summary>
    protected BackgroundWorker _datalogDurationWorker;
    /// <summary>
    /// Volatile because the duration worker's loop reads it while UI-thread handlers write it.
    /// </summary>
    protected volatile bool _CancelDuration;
    protected bool _IsDataAvailable;
    protected bool _NewDataAvailable;
    protected bool _RanOnce;
    protected string _DatalogStatus;

    #region Events

    /// <summary>
    /// An empty property name tells bindings that every property changed, so all the localized
    /// string properties are read again.
    /// </summary>
    protected virtual void OnLanguageChanged()
    {
      OnPropertyChanged(string.Empty);
      if (FilenameViewModel != null)
      {
        FilenameViewModel.UpdateStrings();
      }
      SetMeasurementSpecialValues();

      UpdateRunningStatus();
    }

    /// <summary>
    /// When the mode is shown again, the chart reloads its data from the manager, if there is data
    /// to show.
    /// </summary>
    protected virtual void DataLogManager_ModeAppearedEvent(object sender, EventArgs e)
    {
      if (BaseDataLogManager.HasData)
      {
        Chart.UpdateTraceDataFromDataSource();
        Chart.Update();
      }
    }

    /// <summary>
    /// Posted to the UI thread. The chart and the settings are rebuilt from the loaded log, then a
    /// placeholder limit trace with the stored key is selected so the limit selector shows it
    /// before the real traces exist.
    /// </summary>
    protected virtual void DataLogManager_DataViewerLoadCompleted(object sender, EventArgs e)
    {
      Utility.BeginInvokeSafe(() =>
      {
        SetupChart();
        UpdateFromModel();

        // Use "invalid" selected trace for now; until the traces get set up.
        BaseLimitDataLogTraceViewModel selectedTrace = new BaseLimitDataLogTraceViewModel();
        // Only the key is set; assigning SelectedLimitTrace below does not write back to the
        // manager, because the data viewer skips that push.
        selectedTrace.Key = BaseDataLogManager.SelectedLimitTraceKey;
        
        if (LimitTraces != null)
        {
          LimitTraces.Clear();
        }
        else
        {
          LimitTraces = new ObservableCollection<BaseLimitDataLogTraceViewModel>();
        }

        LimitTraces.Add(selectedTrace);
        SelectedLimitTrace = selectedTrace;
      });
    }

    protected virtual void DataLogManager_RunControlEvent(object sender, RunControlArgs e)
    {
      // The mode is matched by its exact strings "Started" and "Stopped"; any other value is
      // ignored.
      if (e.CurrentMode == "Started")
      {
        // On start the trace list is refreshed, then every chart object is removed and rebuilt for
        // the traces that are on, so the previous run's points do not stay on screen.
        UpdateTracesList();

        // Remove all chart objects and recreate them all
        ClearChartObjects();
        AddChartObjects();

        IsDatalogInProgress = true;
        _numDots = 1;

        IsAutoScaleOnNewDataEnabled = true;
        DatalogChartCommonViewModel.SetIsAutoScrollAutoScaleYOnToView_ControlAndChart(true);

        DatalogChartCommonViewModel.SetIsAutoScrollToolOnToView_ControlAndChart(true);

        RanOnce = true;

        // Resetting the sentinel makes the next data update take the new run's first time stamp as
        // the chart clock origin.
        _DatalogStartTime = DateTime.MaxValue;

        // With a timed start, the status shows a countdown instead of elapsed time until the first
        // data arrives.
        if (IsDatalogStartTimeEnabled)
        {
          StartCountdown();

          // Need to update to hide the data, because it should only start in the future.
          Chart.Update();

          return;
        }
      }
      else if (e.CurrentMode == "Stopped")
      {
        // The run counts as over once the chart is reset, even if a countdown or timer worker is
        // still running.
        IsDatalogInProgress = false;
        RanOnce = true;
        DatalogStatus = DatalogChartStoppedStatus;

        DatalogChartCommonViewModel.AcquisitionProgressBarValue = 0;

        // Both worker loops check these flags about once a second and end at their next check.
        _CancelCountdown = true;
        _CancelDuration = true;
      }
    }

    /// <summary>
    /// The manager raises this off the UI thread, and UpdateTracesList changes bound collections,
    /// so it is posted to the dispatcher.
    /// </summary>
    protected virtual void DataLogManager_TracesListChanged(object sender, EventArgs e)
    {
      Application.Current.Dispatcher.BeginInvoke((Action)(() => { UpdateTracesList(); }));
    }

    /// <summary>
    /// Only the expander state is saved here; the log settings themselves live in the manager.
    /// </summary>
    protected virtual void OnSaveSettings(ArgMap settings)
    {
      settings["IsSettingsExpanded"] = IsSettingsExpanded;
    }

    protected virtual void OnLoadSettings(ArgMap settings)
    {
      IsSettingsExpanded = settings.GetBool("IsSettingsExpanded");

      // Deferred to the dispatcher so the model is read after the current load finishes. The start
      // condition handler runs again so a saved timed start that is now in the past moves forward.
      Utility.BeginInvokeSafe(() =>
                {
                  UpdateFromModel();

                  RaiseChanged(() => IsSettingsExpanded);
                  RaiseChanged(() => IsDatalogStartTimeEnabled);

                  HandleDatalogStartConditionChanged();
                });
    }

    protected virtual void DataLogManager_DataWritten(object sender, EventArgs e)
    {
     Utility.BeginInvokeSafe(() => DataLogManager_OnDataWritten(e));
    }

    /// <summary>
    /// Runs on the UI thread for every write. The first write ends the countdown and starts the
    /// elapsed-time worker; later calls find that worker already running. A chart refresh is then
    /// queued.
    /// </summary>
    protected virtual void DataLogManager_OnDataWritten(EventArgs e)
    {
      // Use this so the chart doesn't update if the data hasn't been updated (first time).
      NewDataAvailable = true;
      _CancelCountdown = true;

      StartDatalogDurationTimer();

      IsDataAvailable = BaseDataLogManager.HasData;
    
      EnqueueDataUpdate();
    }

    /// <summary>
    /// The countdown loop posts the remaining time to the UI once a second until _CancelCountdown
    /// is set by the first data write or by a stop. A negative remaining time is still formatted
    /// and shown.
    /// </summary>
    protected virtual void StartCountdown()
    {
      _CancelCountdown = false;
      BackgroundWorker countdownWorker = new BackgroundWorker();

      countdownWorker.DoWork += delegate 
      {
        if (Thread.CurrentThread.Name == null)
          Thread.CurrentThread.Name = "Worker Thread (Countdown - Meas Datalog View Model)";

        // The flag is reset just before the worker starts; setting it before the first check ends
        // the loop without any update.
        while (!_CancelCountdown)
         {
           Utility.BeginInvokeSafe(delegate
            {
             string statusString = MakeTimespanString(StartTime - DateTime.Now);
    
             DatalogStatus = string.Format(DatalogChartWaitingForTimeStatus, statusString);
            });
    
          Thread.Sleep(1000);
        }
      };

      countdownWorker.RunWorkerAsync();
    }

    /// <summary>
    /// Only one elapsed-time worker runs at a time; calling this again while it exists does
    /// nothing, which is why every data write can call it.
    /// </summary>
    protected virtual void StartDatalogDurationTimer()
    {
      if (_datalogDurationWorker == null)
      {
        _CancelDuration = false;
        _datalogDurationWorker = new BackgroundWorker();

        _datalogDurationWorker.RunWorkerCompleted += DatalogDurationWorker_RunWorkerCompleted;

        _datalogDurationWorker.DoWork += delegate 
        {
          if (Thread.CurrentThread.Name == null)
            Thread.CurrentThread.Name = "Worker Thread (Datalog Duration Timer - Meas Datalog View Model)";

          while (!_CancelDuration)
          {
            Utility.BeginInvokeSafe(delegate 
            {
              UpdateRunningStatus();
            });

            Thread.Sleep(1000); //1 second
          }
        };

        _datalogDurationWorker.RunWorkerAsync();
      }
    }

    /// <summary>
    /// Clearing the reference lets the next run's first data write start a new worker.
    /// </summary>
    protected virtual void DatalogDurationWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      _datalogDurationWorker = null;
    }

    /// <summary>
    /// Called once a second on the UI thread by the duration worker. It writes the status text and
    /// progress bar, and it stops the run itself when a timed run's time has passed.
    /// </summary>
    protected virtual void UpdateRunningStatus()
    {
      if (BaseDataLogManager.IsDatalogInProgress)
      {
          // An open-ended run with advanced logging has no end time, so only an animated "running"
          // text is shown and the bar stays at 0.
          if ((BaseDataLogManager.DatalogEndCondition == DatalogEndConditions.StopClicked) && IsAdvancedDatalogAvailable)
        {

          string waitingString = ". ";
          if (_numDots == 1)
          {
            waitingString += "    ";
          }
          else if (_numDots == 2)
          {
            waitingString += waitingString + "  ";
          }
          else if (_numDots == 3)
          {
            waitingString += waitingString + waitingString;
          }

          // Moves the phase 1 to 2 to 3 and back to 1.
          _numDots = (_numDots % 3) + 1;

          DatalogStatus = BaseStrings.DataLog_UnlimitedRunningStatus + waitingString;

          DatalogChartCommonViewModel.AcquisitionProgressBarValue = 0;

          return;
        }

        // The time left is measured from the manager's run start stamp, against either the set
        // duration or the manager's maximum duration.
        TimeSpan timeLeftSpan;
        TimeSpan timeElapseSpan = DateTime.Now - BaseDataLogManager.DatalogStartStamp;
        if (IsDurationEnabled)
        {
          timeLeftSpan = BaseDataLogManager.DatalogDuration - timeElapseSpan;
        }
        else
        {
          timeLeftSpan = BaseDataLogManager.MaximumDuration - timeElapseSpan; ;
        }

        string statusString = MakeTimespanString(timeLeftSpan);
    
        DatalogStatus = string.Format("{0} ", statusString).Trim() +  " " + BaseStrings.DataLog_Remaining;

        // Example: a 100 s run with 30 s elapsed leaves 70 s, so the numerator is 70 and the bar
        // shows 100 - 70 = 30.
        int numerator = 0;
        if (BaseDataLogManager.DatalogEndCondition == DatalogEndConditions.Duration)
        {
            numerator = (int)(100 * (double)(timeLeftSpan.TotalSeconds / DatalogDuration.TotalSeconds));
        }
        else
        {
            numerator = (int)(100 * (double)(timeLeftSpan.TotalSeconds / BaseDataLogManager.MaximumDuration.TotalSeconds));
        }
            
        // Clamped to the range 0 to 98, so the bar shows at most 98 while the run is active and
        // goes back to 0 when it stops.
        int progressValue = Math.Min(Math.Max(100 - numerator, 0), 98);
        DatalogChartCommonViewModel.AcquisitionProgressBarValue = progressValue;

        // Once the time is used up and the manager has not yet marked the duration expired, this
        // requests the stop; later ticks skip the request once the flag is set.
        if (timeLeftSpan.TotalMilliseconds <= 0)
        {
          BenchVueLogger.Instance.Log("[MeasDatalogViewModel] Detected timeLeftSpan is done: " + timeLeftSpan.TotalMilliseconds);
          if (!BaseDataLogManager.IsDatalogDurationExpired)
          {
            BenchVueLogger.Instance.Log("[MeasDatalogViewModel] Sending Stop");
            BaseDataLogManager.StopDatalog();
            return;
          }
        }
      }
      else
      {
        DatalogStatus = DatalogChartStoppedStatus;
        DatalogChartCommonViewModel.AcquisitionProgressBarValue = 0;
      }
    }

    #endregion

    #region Update Data;

    protected BackgroundWorker _UpdateDataWorker;
    /// <summary>
    /// Only whether a request is pending matters; the worker takes one request and clears the rest,
    /// so a burst of writes causes one chart refresh.
    /// </summary>
    protected ConcurrentStack<bool> _UpdateDataRequests = new ConcurrentStack<bool>();

    /// <summary>
    /// Pushes a request and makes sure a worker is running to drain the stack.
    /// </summary>
    protected virtual void EnqueueDataUpdate()
    {
      _UpdateDataRequests.Push(true);
      if (_UpdateDataRequests.Count > 0)
      {
        StartDataUpdateBackgroundThread();
      }
    }

    /// <summary>
    /// Creates a worker only when none exists. The worker loops until the stack is empty and then
    /// clears its own reference, so the next request starts a new one; a request pushed before the
    /// reference was cleared starts one there.
    /// </summary>
    protected virtual void StartDataUpdateBackgroundThread()
    {
      if (_UpdateDataWorker == null)
      {
        _UpdateDataWorker = new BackgroundWorker();
        _UpdateDataWorker.DoWork += delegate
        {
          if (Thread.CurrentThread.Name == null)
            Thread.CurrentThread.Name = "Worker Thread (Data Manager Update Worker - Meas Datalog View Model)";

          bool request;
          while (_UpdateDataRequests.Count > 0)
          {
            if (_UpdateDataRequests.TryPop(out request))
            {
              // Requests that arrived during the last refresh are dropped, because one refresh
              // reads the latest data anyway.
              _UpdateDataRequests.Clear();

              UpdateChartWindow();
            }
          }

          _UpdateDataWorker = null;
          if (_UpdateDataRequests.Count > 0)
            StartDataUpdateBackgroundThread();
        };
        _UpdateDataWorker.RunWorkerAsync();
      }
    }

    /// <summary>
    /// Runs on the update worker thread. It fits the visible window to the newest data and scrolls
    /// the chart to it, then asks for a redraw that reloads trace data.
    /// </summary>
    protected virtual void UpdateChartWindow()
    {
      try
      {
        lock (Chart)
        {
          if (!BaseDataLogManager.HasData)
          {
            return;
          }

          // The first refresh of a run fixes the chart clock origin, before any X value is
          // computed from it.
          UpdateDatalogStartTime();

          TracePoint<long, double> lastPoint = BaseDataLogManager.LastPoint;
          DateTime firstStamp = BaseDataLogManager.StartTimeStamp;
          // The window's right edge is the last point's time clipped to the data, and its left
          // edge is one chart span earlier clipped to the first stamp.
          DateTime endTime = ClipEndTime(DateTime.FromFileTime(lastPoint.XData));
          DateTime startTime = ClipStartTime(endTime - TimeSpan.FromSeconds(Chart.SpanX));

          // Auto-scroll without X autoscale scrolls the view on the UI thread: to 0 while less
          // than one span of data exists, and otherwise to the window start in seconds after the
          // clock origin.
          if (DatalogChartCommonViewModel.IsAutoScrollToolOn && !DatalogChartCommonViewModel.IsAutoScrollAutoScaleXOn)
          {
            Utility.BeginInvokeSafe(delegate
            {
              if ((endTime - firstStamp).TotalSeconds < Chart.SpanX)
              {
                Chart.SetStartX(0);
              }
              else
              {
                Chart.SetStartX((startTime - Chart.RealTimeClockStartTime).TotalSeconds);
              }
            });
          }

          // The data range always starts at the clock origin and ends at the last time stamp in
          // seconds.
          Chart.DataStartX = 0;
          Chart.DataEndX = (BaseDataLogManager.LastTimeStamp - Chart.RealTimeClockStartTime).TotalSeconds;

          UpdateChart(true);
        }
      }
      catch (Exception ex)
      {
        BaseNotificationManager.RaiseNotification(
            "Exception updating window from data: " + ex.Message,
            CommonErrorSeverity.Error, CommonErrorAnchorTags.BottomRibbonInstrumentErrorAnchor);
      }
    }

    /// <summary>
    /// Copies the manager's state into the setters. Most setters write back to the manager and run
    /// checks, so the order decides which value each check sees.
    /// </summary>
    public virtual void UpdateFromModel()
    {
      // The sample rate is shown first without coercion, so the coercion run by the
      // IsSampleRateEnabled setter sees the manager's value.
      SetDatalogSampleRate(BaseDataLogManager.DatalogSampleRate);
      StartTime = BaseDataLogManager.StartTime;
      IsSampleRateEnabled = BaseDataLogManager.IsCustomSampleRateEnabled;
      // This setter runs HandleLicenseChanged, which may clamp the stored duration and write it
      // back.
      DatalogDuration = BaseDataLogManager.DatalogDuration;
      if (BaseDataLogManager.DatalogEndCondition == DatalogEndConditions.Duration)
      {
        MaximumSampleRate = DatalogDuration;
      }
      else
      {
        MaximumSampleRate = BaseDataLogManager.MaximumDuration;
      }
      MinimumSampleRate = TimeSpan.FromSeconds(BaseDataLogManager.MinimumMeasSampleRate);
      IsDurationEnabled = (BaseDataLogManager.DatalogEndCondition == DatalogEndConditions.Duration);
      IsDatalogStartTimeEnabled = (BaseDataLogManager.DatalogStartCondition == DatalogStartConditions.AtTime);

      // The file name model is created only when the instrument connection view is not showing;
      // the live app also makes the manager's file name unique here.
      if (!BaseAppManager.IsInstrumentConnectionViewVisible)
      {
        FilenameViewModel = new FilenameViewModel(BaseDataLogManager.DatalogFilename);
        if (!IsDataViewer)
        {
          BaseDataLogManager.EnsureUniqueFilename();
        }
      }

      IsLimitOn = BaseDataLogManager.IsLimitEnabled;
      // Each limit setter checks against the other limit's current value and refuses a value on
      // the wrong side, so the upper limit is checked against the manager's lower limit, not the
      // one shown before, and only a stored pair with lower above upper is refused.
      _LowerLimit = BaseDataLogManager.LowerLimit;
      UpperLimit = BaseDataLogManager.UpperLimit;
      UpperLimitOverload = BaseDataLogManager.UpperLimitOverload;
      LowerLimit = BaseDataLogManager.LowerLimit;
      LowerLimitOverload = BaseDataLogManager.LowerLimitOverload;
      IsSystemBeep = BaseDataLogManager.IsSystemBeep;
      IsEmailNotification = BaseDataLogManager.IsEmailNotification;
      IsBatchFile = BaseDataLogManager.IsBatchFile;
      BatchFilePath = BaseDataLogManager.BatchFilePath;
    }

    /// <summary>
    /// Does anything only while the sentinel is still MaxValue, so the origin is taken once per run
    /// or load.
    /// </summary>
    protected virtual void UpdateDatalogStartTime()
    {
        if (_DatalogStartTime == DateTime.MaxValue)
        {
            _DatalogStartTime = BaseDataLogManager.StartTimeStamp;
            Chart.RealTimeClockStartTime = _DatalogStartTime;
        }
    }

    /// <summary>
    /// Runs on the UI thread and does nothing while the chart is not initialized and loaded.
    /// _UpdateCompleteEvent is signalled either way.
    /// </summary>
    protected virtual void UpdateChart(bool updateTraceData = false)
    {
      Utility.BeginInvokeSafe(delegate
      {
        if (Chart.IsInitialized && Chart.IsLoaded)
        {
          // With auto-scroll and either autoscale axis on, autoscaling takes the place of the
          // plain data reload.
          if (DatalogChartCommonViewModel.IsAutoScrollToolOn
            && (DatalogChartCommonViewModel.IsAutoScrollAutoScaleXOn || DatalogChartCommonViewModel.IsAutoScrollAutoScaleYOn))
          {
            Chart.AutoScale(DatalogChartCommonViewModel.IsAutoScrollAutoScaleXOn, DatalogChartCommonViewModel.IsAutoScrollAutoScaleYOn);
          }
          else 
          {
            if (updateTraceData)
            { 
              Chart.UpdateTraceDataFromDataSource();
              Chart.Update();
            }
            else
            {
              // Update the trace labels after the overload
              Chart.Update();
            }
          }
        }

        _UpdateCompleteEvent.Set();
      });
    }

    #region Chart Setup

    /// <summary>
    /// Sets up the shared chart, then wires its events to this view model and sets file and
    /// clipboard behaviour. It ends with loading the traces when in the data viewer.
    /// </summary>
    public virtual void SetupChart()
    {
      DatalogChartCommonViewModel.SetupChart();
      // The chart raises this event to ask for data for its visible window; the request is handled
      // on the chart update worker.
      Chart.UpdateTraceDataFromDataSourceCustom += Chart_UpdateTraceDataFromDataSourceCustom;
      Chart.VerticalOffsetChanged += ChartReference_VerticalOffsetChanged;
      Chart.VerticalScaleChanged += ChartReference_VerticalScaleChanged;
      // A manual scale or offset change does not make the chart re-measure, so the user's values
      // stay as set.
      Chart.VerticalScaleBehavior = ChartVerticalScaleChangeBehavior.DoNotRemeasureDuringManualChanges;
      Chart.IsMouseCursorTraceLabelVisible = true;
      
      Chart.FileSaveInitialDirectory = Constant.ExportDirectoryForApp(BaseConstants.DocumentsDirectory);
      Chart.ClipboardSaveEvent += ChartReference_ClipboardSaveEvent;

      SetupDataViewerTraces();
    }

    /// <summary>
    /// Only the data viewer builds its traces here, from the loaded log; in the live app traces
    /// come from UpdateTracesList.
    /// </summary>
    protected virtual void SetupDataViewerTraces()
    {
      if (IsDataViewer) // Initialize the traces
      {
        // Makes the first data read after loading run a full X and Y autoscale in
        // UpdateDataToChart.
        _wasLastUpdateDataRequestFromDataViewerLoad = true;
        AddTracesFromModel();
        OnUpdatedTraceList();
        // Every loaded trace gets a colour by position and is switched on both in the list and on
        // the chart.
        int measurementColorsLength = DatalogMeasurementColors.Length;
        int measNum = 0;
        foreach (BaseDataLogTraceViewModel mvm in _Traces)
        {
          mvm.Brush = DatalogMeasurementColors[measNum++ % measurementColorsLength];
          mvm.SetIsOnToView_ControlAndChart(true);
        }

        AddChartObjects();
        UpdateDatalogStartTime();

        // The data range ends at the last saved stamp, measured from the origin just set by
        // UpdateDatalogStartTime.
        Chart.DataEndX = (BaseDataLogManager.LastTimeStamp - Chart.RealTimeClockStartTime).TotalSeconds;

        // Update any overflows values.

        List<MeasurmentSpecialValueDouble> specialValues = Keysight.BenchVue.Common.TypeSystem.FormatUtilities.GenerateSpecialValues();
        // Five extra sentinel values, each paired with a display string, are added to the
        // generated list; the chart shows a value exactly equal to one of them as its string
        // instead of a number.
        specialValues.Add(new MeasurmentSpecialValueDouble
        {
          Value = 9.9999e+37,
          DisplayString = CommonStrings.MeasurementSpecialValueHole
        });
        specialValues.Add(new MeasurmentSpecialValueDouble
        {
          Value = 9.99999e+37,
          DisplayString = CommonStrings.MeasurementSpecialValuePositiveInfinity
        });
        specialValues.Add(new MeasurmentSpecialValueDouble
        {
          Value = -9.99999e+37,
          DisplayString = CommonStrings.MeasurementSpecialValueNegativeInfinity
        });
        specialValues.Add(new MeasurmentSpecialValueDouble
        {
          Value = 9.999899749185343e+31,
          DisplayString = CommonStrings.MeasurementSpecialValueClipHigh
        });
        specialValues.Add(new MeasurmentSpecialValueDouble
        {
          Value = 9.999900383629613e+34,
          DisplayString = CommonStrings.MeasurementSpecialValueClipLow
        });
        Chart.MeasurementSpecialValues = specialValues;
        
        // Autoscales at once so the loaded log is framed before the data reads finish.
        Chart.AutoScale();
      }
    }

    protected virtual void ChartReference_ClipboardSaveEvent(object sender, EventArgs e)
    {
      BaseNotificationManager.RaiseNotification(BaseStrings.DataLog_ImageSavedToClipboard,
              CommonErrorSeverity.None, CommonErrorAnchorTags.BottomRibbonExportErrorAnchor);
    }  


    /// <summary>
    /// Copies a scale change made on the chart to the matching trace's control; the first trace
    /// with that chart object wins.
    /// </summary>
    protected virtual void ChartReference_VerticalScaleChanged(object sender, VerticalScaleChangedEventArgs e)
    {
      foreach (BaseDataLogTraceViewModel mvm in _Traces)
      {
          if (e.ChartObject == mvm.ChartObject)
          {
              mvm.SetVerticalScaleToView_Control_CustomValue(e.Scale);
              break;
          }
      }
    }

    /// <summary>
    /// The same matching for offsets: the first trace whose chart object raised the change takes
    /// the new offset.
    /// </summary>
    protected virtual void ChartReference_VerticalOffsetChanged(object sender, VerticalOffsetChangedEventArgs e)
    {
      foreach (BaseDataLogTraceViewModel mvm in _Traces)
      {
        if (e.ChartObject == mvm.ChartObject)
        {
            mvm.SetVerticalOffsetToView_Control(e.Offset);
            break;
        }
      }
    }

    /// <summary>
    /// Each chart data request is stacked; the worker uses only the newest one and drops the rest,
    /// so fast scrolling loads only the last window.
    /// </summary>
    protected virtual void Chart_UpdateTraceDataFromDataSourceCustom(object sender, UpdateTraceDataFromDataSourceEventArgs e)
    {
      _UpdateChartRequests.Push(e);
      if (_UpdateChartRequests.Count > 0)
      {
        StartChartUpdateWorker();
      }
    }

    protected BackgroundWorker _UpdateChartWorker;
    protected ConcurrentStack<UpdateTraceDataFromDataSourceEventArgs> _UpdateChartRequests = new ConcurrentStack<UpdateTraceDataFromDataSourceEventArgs>();

    /// <summary>
    /// Creates a worker only if none is running; it loops until no request is left and then clears
    /// its own reference, starting a new worker for a request pushed before it was cleared.
    /// </summary>
    protected virtual void StartChartUpdateWorker()
    {
      if (_UpdateChartWorker == null)
      {
        _UpdateChartWorker = new BackgroundWorker();
        _UpdateChartWorker.DoWork += delegate 
        {
        if (Thread.CurrentThread.Name == null)
          Thread.CurrentThread.Name = "Worker Thread (Chart Update Worker - Meas Datalog View Model)";

          while (_UpdateChartRequests.Count > 0)
          {
            UpdateTraceDataFromDataSourceEventArgs args;
            if (_UpdateChartRequests.TryPop(out args))
            {
              _UpdateChartRequests.Clear();

              UpdateDataToChart(args.StartX, args.SpanX, args.SpanXPerPixel);
            }
          }

          _UpdateChartWorker = null;
          if (_UpdateChartRequests.Count > 0)
            StartChartUpdateWorker();
        };
        _UpdateChartWorker.RunWorkerAsync();
      }
    }

    #region Update Data

    /// <summary>
    /// A time after the last sample clips to the last stamp. Otherwise one sample interval is added
    /// so the window also reads the next point. Example: with a 2 s interval, 10:00:00 becomes
    /// 10:00:02.
    /// </summary>
    public virtual DateTime ClipEndTime(DateTime time)
    {
        if (!BaseDataLogManager.HasData)
        {
            return time;
        }

        if (BaseDataLogManager.LastTimeStamp < time)
        {
            return BaseDataLogManager.LastTimeStamp;
        }

        return time + TimeSpan.FromSeconds(BaseDataLogManager.LastSampleRate);
    }

    /// <summary>
    /// The mirror of ClipEndTime: a time before the first stamp clips to the first stamp; otherwise
    /// one sample interval is subtracted.
    /// </summary>
    public virtual DateTime ClipStartTime(DateTime time)
    {
        if (!BaseDataLogManager.HasData)
        {
            return time;
        }

        if (BaseDataLogManager.StartTimeStamp > time)
        {
            return BaseDataLogManager.StartTimeStamp;
        }

        return time - TimeSpan.FromSeconds(BaseDataLogManager.LastSampleRate);
    }

    /// <summary>
    /// Runs on the chart update worker. It reads the window the chart asked for, reduced to about
    /// one point per pixel when zoomed out, writes the points into chart objects, then updates each
    /// trace's last-value text.
    /// </summary>
    protected virtual void UpdateDataToChart(double startX, double spanX, double spanXPerPixel)
    {
      if (!BaseDataLogManager.HasData)
        return;

      Dictionary<string, TracePoint<long, double>[]> newPoints = null;
      DateTime startTime;
      DateTime endTime;

      // Example with a 1 s interval: a 10 s span reads startX to startX+10. A 1.5 s span is too
      // narrow and reads startX-2 to startX+4, so at least four samples are drawn.
      if (spanX > BaseDataLogManager.LastSampleRate * 2)
      {
          startTime = ClipStartTime(Chart.RealTimeClockStartTime + TimeSpan.FromSeconds(startX));
          endTime = ClipEndTime(Chart.RealTimeClockStartTime + TimeSpan.FromSeconds(startX + spanX));
      }
      else  // capture at least 4 data points
      {
          startTime = ClipStartTime(Chart.RealTimeClockStartTime + TimeSpan.FromSeconds(startX - (BaseDataLogManager.LastSampleRate * 2)));
          endTime = ClipEndTime(Chart.RealTimeClockStartTime + TimeSpan.FromSeconds(startX + (BaseDataLogManager.LastSampleRate * 4)));
      }

      // Seconds per pixel over seconds per sample: at 0.5 s per pixel and 0.1 s samples the factor
      // is 5, so the reduced read is used; at 1 or less every sample is read.
      double reductionFactor = spanXPerPixel / BaseDataLogManager.LastSampleRate;
      
      if (reductionFactor > 1.0)
      {
         newPoints = BaseDataLogManager.ReadReducedChannels(startTime.ToFileTime(), endTime.ToFileTime(), reductionFactor);
      }
      else
      {
        newPoints = BaseDataLogManager.ReadAllChannels(startTime.ToFileTime(), endTime.ToFileTime());
      }
      // A null read leaves the chart and the last-value labels as they were.
      if (newPoints == null)
        return;

      if (newPoints != null && newPoints.Count > 0)
      {
        UpdateChannels(newPoints);
        newPoints = null;
      }

      // Traces without a latest value get an empty label; the others are formatted with the chart
      // object's precision, the unit and the chart's special values.
      foreach (BaseDataLogTraceViewModel mvm in _Traces)
      {
        if (BaseDataLogManager.LastData.ContainsKey(mvm.Key))
        {
          double resultValue = BaseDataLogManager.LastData[mvm.Key];
          // Only these exact values become infinities, so the formatter can show them as overload
          // text.
          if (resultValue == 9.9e+37)
          {
            resultValue = double.PositiveInfinity;
          }

          if (resultValue == -9.9e+37)
          {
            resultValue = double.NegativeInfinity;
          }
          mvm.LastMeasurement = Keysight.BenchVue.Common.TypeSystem.FormatUtilities.FormatNumber(resultValue,
                                                              mvm.ChartObject.Precision, false,
                                                              mvm.Model.Units.GetAbbreviatedDisplayString(),
                                                              true, true, false, Chart.MeasurementSpecialValues);
        }
        else
        {
          mvm.LastMeasurement = "";
        }
      }

      // The one-time autoscale requests run on the UI thread, after the new points are in place.
      if (_wasLastUpdateDataRequestFromAutoScaleXY == true)
      {
        Utility.BeginInvokeSafe(delegate
        {
          Chart.AutoScale(false, true);
          _wasLastUpdateDataRequestFromAutoScaleXY = false;
        });
      }
      if (_wasLastUpdateDataRequestFromDataViewerLoad == true)
      {
        Utility.BeginInvokeSafe(delegate
        {
          Chart.AutoScale(true, true);
          _wasLastUpdateDataRequestFromDataViewerLoad = false;
        });
      }
    }

    /// <summary>
    /// Turns each trace's points into chart coordinates: X in seconds after the clock origin, Y as
    /// read. It replaces that trace's chart points, then redraws on the UI thread.
    /// </summary>
    protected virtual void UpdateChannels(Dictionary<string, TracePoint<Int64, double>[]> tracesData)
    {
      if (tracesData == null)
        return;

      lock (Chart)
      {
        foreach (string traceKey in tracesData.Keys)
        {
        try
        {
          if (tracesData[traceKey].Length == 0)
            continue;

          List<Point> dataPoints = new List<Point>();

          foreach (TracePoint<Int64, Double> valuePoint in tracesData[traceKey])
          {
            Point chartPoint = new Point();
            DateTime time = DateTime.FromFileTime(valuePoint.XData);
            chartPoint.X = (time - Chart.RealTimeClockStartTime).TotalSeconds;
            chartPoint.Y = valuePoint.YData;
            // These exact values are drawn as infinities and set the manager's overload flag.
            // Nothing here clears that flag, so it stays set once any trace has an overload.
            if (chartPoint.Y == 9.9e+37)
            {
              chartPoint.Y = double.PositiveInfinity;
              BaseDataLogManager.IsOverloadDetectedInData = true;
            }
            if (chartPoint.Y == -9.9e+37)
            {
              chartPoint.Y = double.NegativeInfinity;
              BaseDataLogManager.IsOverloadDetectedInData = true;
            }

            dataPoints.Add(chartPoint);
          }

          SetTraceDataPoints(dataPoints, traceKey);
        }
        catch (Exception ex) 
        {
          BaseNotificationManager.RaiseNotification(
              "Error updating datalog data: " + ex.Message,
              CommonErrorSeverity.Error, CommonErrorAnchorTags.BottomRibbonInstrumentErrorAnchor);
        }

        }
        // The overload message follows the manager's flag.
        Chart.IsOverloadMessageTextBlockVisible = BaseDataLogManager.IsOverloadDetectedInData;

        Utility.BeginInvokeSafe(() => { Chart.Update();  });

      }
    }

    /// <summary>
    /// Points for a key with no chart object are dropped, which covers traces that are switched
    /// off.
    /// </summary>
    protected virtual void SetTraceDataPoints(List<Point> dataPoints, string traceKey)
    {
      ChartObject chartObject = FindChartObject(traceKey);
      if (chartObject != null)
      {
        lock (Chart)
        {
          chartObject.Data.DataPoints = dataPoints;
        }
      }
    }

    #endregion

    #region Update Chart

    /// <summary>
    /// Finds by exact ordinal key match; returns null when the chart has no object list or no
    /// object with that key.
    /// </summary>
    protected virtual ChartObject FindChartObject(string traceKey)
    {
       lock (Chart)
       {
          if (Chart == null || Chart.ChartObjects == null)
          {
             return null;
         }
          foreach (ChartObject chartObject in Chart.ChartObjects)
          {
            if (string.Compare(chartObject.Key, traceKey) == 0)
            {
             return chartObject;
            }
          }
        }
      return null;
    }

    /// <summary>
    /// Builds a visible chart object from the trace's label, description, key, brush and unit, and
    /// tells the chart its object list changed.
    /// </summary>
    protected virtual ChartObject AddChartObject(BaseDataLogTraceViewModel traceVM)
    {
      ChartObject chartObject = new ChartObject();
      chartObject.IsVisible = true;
      chartObject.Label = traceVM.ChartObjectLabel;
      chartObject.Description = traceVM.ChartObjectDescription;
      chartObject.Key = traceVM.Key;
      chartObject.Brush = traceVM.Brush;
      chartObject.UnitSymbol = traceVM.UnitSymbol;
       Chart.ChartObjects.Add(chartObject);
      Chart.UpdateOnChartObjectsChanged();
      return chartObject;
    }

    /// <summary>
    /// Adds objects only for traces that are on and have none yet, so calling it again creates no
    /// duplicates. Every trace's value label is cleared first.
    /// </summary>
    protected virtual void AddChartObjects()
    {
      // Add all the chart objects. The data later gets blasted away
      // during recording or scrolling through the data
      foreach (BaseDataLogTraceViewModel vm in _Traces)
      {
        vm.ValueLabel = "";
        if (vm.IsOn)
        {
          string key = vm.Key;
          ChartObject reqdObject = FindChartObject(key);
          if (reqdObject == null)
          {
            reqdObject = AddChartObject(vm);
            vm.ChartObject = reqdObject;
          }
        }
      }
    }

    /// <summary>
    /// Brings _Traces in line with the manager's traces, rebuilds the limit list and its selection,
    /// then recolours the traces by position.
    /// </summary>
    protected virtual void UpdateTracesList()
    {
      // Without a connection every trace view model is unhooked and cleaned up, and the list is
      // emptied; the limit list and chart objects are left as they are.
      if (!BaseServiceLocator.BaseInstrumentManager.IsConnected)
      {
        foreach (BaseDataLogTraceViewModel traceVM in _Traces)
        {
          traceVM.IsOnChanged -= mvm_IsOnChanged;
          traceVM.ScaleChanged -= mvm_ScaleChanged;
          traceVM.Cleanup();
        }
        _Traces.Clear();
        return;
      }

      // Locked so the manager's list cannot change during the comparison; the loop walks backwards
      // so removals do not skip entries.
      lock (BaseDataLogManager.Traces)
      {
        // Remove the gone traces
        for (int i = (_Traces.Count - 1); i >= 0; i--)
        {
          BaseDataLogTraceViewModel traceVM = _Traces[i];
         
          // A trace gone from the manager loses its handlers, its chart object and its limit
          // entry.
          if (BaseDataLogManager.Traces.IndexOf(traceVM.Model) == -1)
          {
            traceVM.IsOnChanged -= mvm_IsOnChanged;
            traceVM.ScaleChanged -= mvm_ScaleChanged;
            traceVM.Cleanup();
            _Traces.Remove(traceVM);
            ClearChartObject(traceVM.Key);
            ClearLimitMeasurement(traceVM.Key);
          }
        }

        // Add the new traces
        AddTracesFromModel();

        // Update the limit traces
        string SelectedKey = null;
         // The selected key is saved before LimitTraces is replaced by a new collection holding
         // one entry per trace that is on.
         if (SelectedLimitTrace != null)
         {
            SelectedKey = SelectedLimitTrace.Key;
         }
         LimitTraces = new ObservableCollection<BaseLimitDataLogTraceViewModel>();
         foreach (BaseDataLogTraceViewModel mvm in _Traces)
         {
          if (mvm.IsOn)
            {
              BaseLimitDataLogTraceViewModel limitMVM = new BaseLimitDataLogTraceViewModel();
              limitMVM.Key = mvm.Key;
              LimitTraces.Add(limitMVM);
            }          
        }

        // Update the selected trace from the list
        _SelectedLimitTrace = new BaseLimitDataLogTraceViewModel();
        _SelectedLimitTrace.Key = SelectedKey;
        // With no limit entries the selection is null. A fresh entry carrying the saved key is
        // kept if the list contains it and otherwise takes the first entry's key; the field is set
        // directly, so no manager write happens until the change is raised.
        if (LimitTraces.Count == 0)
        {
          _SelectedLimitTrace = null;
        }
        else if (!LimitTraces.Contains(_SelectedLimitTrace))
        {
          _SelectedLimitTrace.Key = LimitTraces[0].Key;
        }

        RaiseChanged(() => SelectedLimitTrace);

        // Update the colors
        {
          // Colours are given again by list position, so after a removal the remaining traces can
          // change colour.
          int measurementColorsLength = DatalogMeasurementColors.Length;
          int measNum = 0;
          foreach (BaseDataLogTraceViewModel vm in _Traces)
          {
            vm.Brush = DatalogMeasurementColors[measNum++ % measurementColorsLength];
          }

          RaiseChanged(() => MeasurementHeight);
        }
      }

      OnUpdatedTraceList();

    }

    protected virtual void OnUpdatedTraceList()
    {
      
    }

    /// <summary>
    /// Builds a view model for each manager trace and adds the ones _Traces does not already
    /// contain. For a trace it already has, only the unit symbol is copied and the new view model
    /// is cleaned up.
    /// </summary>
    protected virtual void AddTracesFromModel()
    {
      foreach (BaseDatalogTrace traceModel in BaseDataLogManager.Traces)
      {
        {
          BaseDataLogTraceViewModel vm = new BaseDataLogTraceViewModel(BaseDataLogManager);
          vm.Model = traceModel;
          vm.Chart = Chart;
          vm.ChartObjectKey = traceModel.Key;
          vm.ChartObjectLabel = traceModel.Key;
          vm.ChartObjectDescription = null;
          vm.UnitSymbol = vm.Model.Units.GetAbbreviatedDisplayString();

          vm.Label = traceModel.Key;
          vm.LabelVisibility = Visibility.Visible;
          vm.SetIsOnToView_Control(false);
          
          // The default scale is the chart's scale with value 1.0. The minimum comes from the last
          // entry of the chart's scale list and the maximum from the first.
          List<ScaleViewModel> scales = CreateVerticalScales();
          ScaleViewModel scale = scales.Find(delegate(ScaleViewModel testScale)
                                               {
                                                 return testScale.Value == 1.0;
                                               });
          vm.VerticalScaleItems = new ObservableCollection<ScaleViewModel>(scales);
          vm.OriginalScaleItems = scales;
          vm.SetVerticalScaleToView_Control(scale);

          vm.VerticalScaleDefaultValue = 1.0;
          vm.VerticalScaleMinValue = scales.Last().Value;
          vm.VerticalScaleMaxValue = scales.First().Value;

          vm.ScaleChanged += mvm_ScaleChanged;

          // The match uses the trace view model's own equality, so the check depends on how that
          // type compares instances.
          int index = _Traces.IndexOf(vm);
          if (index == -1)
          {
              vm.IsOnChanged += mvm_IsOnChanged;
              _Traces.Add(vm);
              // Switching on after IsOnChanged is hooked runs mvm_IsOnChanged, which sets the
              // model's checked flag and, outside a run in the live app, adds a limit entry.
              vm.IsOn = true;
          }
          else
          {
            BaseDataLogTraceViewModel existingVm = _Traces[index];
            if (existingVm.UnitSymbol != vm.UnitSymbol)
            {
              existingVm.UnitSymbol = vm.UnitSymbol;
            }
            vm.Cleanup();
          }
        }
      }
    }

    #endregion

    #region Trace Handling
    
    /// <summary>
    /// Keeps the model flag, chart visibility and limit list in step when a trace is switched on or
    /// off.
    /// </summary>
    protected virtual void mvm_IsOnChanged(object sender, IsOnChangedEventArgs e)
    {
      BaseDataLogTraceViewModel measVM = (BaseDataLogTraceViewModel) sender;

      // During a run a trace with no chart object cannot be shown, so switching it on is undone on
      // the dispatcher.
      if (IsDatalogInProgress && FindChartObject(measVM.Key)==null && e.IsOn)
      {
          Application.Current.Dispatcher.BeginInvoke(new Action(() =>
          {
              measVM.SetIsOnToView_ControlAndChart(false);
          }));
      }

      // The model's checked flag changes before the run check, so it is updated even when the
      // limit list is not.
      measVM.Model.IsChecked = e.IsOn;

      lock (Chart)
      {
        ChartObject co = FindChartObject(measVM.Key);
        if (co != null)
        {
          co.IsVisible = e.IsOn;
          Chart.Update();
        }
      }
      
      // The limit list is frozen during a run and is not kept in the data viewer.
      if (IsDatalogInProgress)
      {
        return;
      }
      if (!IsDataViewer)
      {
        if (!e.IsOn)
        {
            ClearLimitMeasurement(measVM.Key);
        }
        else
        {
            BaseLimitDataLogTraceViewModel limitMVM = new BaseLimitDataLogTraceViewModel();
            limitMVM.Key = measVM.Key;
            _LimitTraces.Add(limitMVM);
        }

        // After an add or removal, an empty list clears the selection; a null selection, or one no
        // longer in the list, moves to the first entry.
        if (_LimitTraces.Count == 0)
        {
            SelectedLimitTrace = null;
        }
        else if (_SelectedLimitTrace == null)
        {
            SelectedLimitTrace = _LimitTraces[0];
        }
        else if (!_LimitTraces.Contains(_SelectedLimitTrace))
        {
            SelectedLimitTrace = _LimitTraces[0];
        }
    }
  }

    /// <summary>
    /// A manual scale change switches off Y autoscale so the next update does not override it.
    /// </summary>
    protected virtual void mvm_ScaleChanged(object sender, ScaleChangedEventArgs e)
    {
      DatalogChartCommonViewModel.SetIsAutoScrollAutoScaleYOnToView_ControlAndChart(false);
    }

    /// <summary>
    /// Wraps each of the chart's scale values, in the chart's order, for a trace's scale drop-down.
    /// </summary>
    protected List<ScaleViewModel> CreateVerticalScales()
    {
      List<double> scalesList = Chart.VerticalScales.ToList();
      List<ScaleViewModel> scaleViewModels = new List<ScaleViewModel>();
      foreach (double scaleValue in scalesList)
      {
        ScaleViewModel scvm = new ScaleViewModel(scaleValue);
        scaleViewModels.Add(scvm);
      }
      return scaleViewModels;
    }

    /// <summary>
    /// Does nothing if the key has no chart object; otherwise removes the object, updates the
    /// object list and redraws.
    /// </summary>
    protected virtual void ClearChartObject(string traceKey)
    {
      ChartObject chartObject = FindChartObject(traceKey);
      if (chartObject != null)
      {
        Chart.ChartObjects.Remove(chartObject);
        Chart.UpdateOnChartObjectsChanged();
        Chart.Update();
      }
    }

    /// <summary>
    /// Only empties the list; the Started handler calls AddChartObjects right after, which builds
    /// the objects again.
    /// </summary>
    protected virtual void ClearChartObjects()
    {
      Chart.ChartObjects.Clear();
    }

    
    /// <summary>
    /// Searches from the end and removes only the first match found, then stops.
    /// </summary>
    protected virtual void ClearLimitMeasurement(string traceKey)
    {
      for (int i = (_LimitTraces.Count -1 ); i >= 0; i--)
      {
        BaseLimitDataLogTraceViewModel limitMVM = _LimitTraces[i];
        if (String.Compare(limitMVM.Key ,traceKey) == 0)
        {
            _LimitTraces.Remove(limitMVM);
            return;
        }
      }
    }


    #endregion
    #endregion

    #endregion

    #endregion
   
    #region Utility

    /// <summary>
    /// Formats as hh:mm:ss, with a leading whole-day count when the span is more than one day: 1
    /// day 2 h 3 m 4 s gives "1:02:03:04".
    /// </summary>
    protected virtual string MakeTimespanString(TimeSpan span)
    {
      string result = "";

      if (span.TotalDays > 1)
      {
        result += (int) span.TotalDays + ":";
      }

      result += span.ToString(@"hh\:mm\:ss");

      return result;
    }

    #endregion
  }
}
