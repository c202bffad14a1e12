/*
 * Runs a data-logging session and reopens saved logs for viewing. StartDatalog checks the settings
 * and, at once or at a set time, starts a background worker. Each pass the worker collects
 * measurements, stamps them into a record, queues it, checks limits and end conditions, then
 * sleeps to hold the sample rate. A second worker drains the queue into the data manager dataset
 * and saves it about once a minute, and CleanUpAfterDatalog writes the final data when the run
 * ends. Init and OnServiceConnected must run before logging; the dataManagerAccess lock and the
 * handle dictionaries are shared by logging, reads and export.
 */
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model.Export;
using Keysight.BenchVue.Common.ApplicationBase.Model.Services;
using Keysight.BenchVue.Common.ApplicationBase.Resources.Strings;
using Keysight.BenchVue.Common.Licensing;
using Keysight.BenchVue.Common.Resources;
using Keysight.BenchVue.Common.Resources.Resources;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.UI.Controls;
using Keysight.BenchVue.Common.UI.ErrorManager;
using Keysight.BenchVue.DataManager;
using Keysight.BenchVue.DataManagerClientInterface;
using Keysight.BenchVue.DataManagerShared;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;

namespace Keysight.BenchVue.Common.ApplicationBase.Model.DataLog
{
	/// <summary>
	/// Subclasses supply the instrument side by overriding CollectData, which must fill
	/// newTraceData each poll, and GetInstrumentSetupInformation. The base CollectData leaves the
	/// list empty, so without an override every logged key reads as NaN and is treated as a missing
	/// measurement.
	/// </summary>
	public class BaseDataLogManager : BaseModeModel
	{
		#region Private fields
		/// <summary>
		/// Backing field for BaseAppManager; it is filled from the service locator on the first get
		/// unless a value was set first.
		/// </summary>
		private BaseAppManager _BaseAppManager;
		/// <summary>
		/// Guards the batch file to one run per log. RunBatchFile sets it and InitializeDatalog
		/// clears it.
		/// </summary>
		protected bool didRunBatchFile = false;
		/// <summary>
		/// Starts true so no limit email can go out before the first InitializeDatalog clears it.
		/// After that it allows one email per log.
		/// </summary>
		protected bool didSendEmailNotification = true;
		/// <summary>
		/// Set by StopDatalog, by CleanUpAfterDatalog and by the worker's finally block, and reset
		/// by StartDatalog before a delayed start. The delayed-start wait ends early when it is
		/// set.
		/// </summary>
		protected ManualResetEvent cancelStartEvent = new ManualResetEvent(false);

		/// <summary>
		/// Serialises data manager appends and saves with range reads, stop metadata and dataset
		/// deletion, so that reads never interleave with a batch append.
		/// </summary>
		protected object dataManagerAccess = new object();
		/// <summary>
		/// Reset when the logging loop begins and set in its finally block. CleanUpAfterDatalog
		/// waits on it only when datalogStoppingInCloseCleanly is true.
		/// </summary>
		protected ManualResetEvent datalogControllerThreadEvent = new ManualResetEvent(false);

		protected INotificationServiceProxy notificationServiceProxy = null;

		/// <summary>
		/// The logging worker produces into this queue, one record per poll, and the record writer
		/// consumes it. Each record maps a trace key to its timestamped point.
		/// </summary>
		protected ConcurrentQueue<Dictionary<string, TracePoint<long, double>>> recordQueue = new ConcurrentQueue<Dictionary<string, TracePoint<long, double>>>();
		/// <summary>
		/// Starts signalled, so CleanUpAfterDatalog does not block when no writer ever ran.
		/// WriteNextRecord resets it when it starts a writer, and RecordWriter_RunWorkerCompleted
		/// sets it again.
		/// </summary>
		protected ManualResetEvent recordWriterCompleteEvent = new ManualResetEvent(true);
		/// <summary>
		/// Largest value seen per trace key during the current log; InitializeDatalog creates a new
		/// one each run.
		/// </summary>
		protected Dictionary<string, double> maxValueOfTrace;
		public const string DatalogSampleRateKey = "DatalogSampleRate";

		protected bool _fileName_IncludeDate = false;
		protected bool _fileName_IncludeTime = false;
		protected bool _fileName_IncludeTestNumber = true;
		protected string _filename_defaultName;
		protected FilenameModel _DatalogFilename;
		protected bool _CreatedDatalogFilenameBasedOnInstrument = false;
		/// <summary>
		/// Consecutive NaN readings per trace key. A valid reading resets the count to zero, and
		/// StartDatalog replaces the dictionary each run.
		/// </summary>
		protected Dictionary<string, int> noLatestMeasurementCount = null;
		protected bool AlreadyStoppedFromMissingMeasurements = false;
		/// <summary>
		/// Serves two limits. Five consecutive missing readings of one key stop the log, and more
		/// than five skipped polls inside the degradation window count as a timing fault.
		/// </summary>
		protected const int NO_MEASUREMENT_COUNT_MAX = 5;
		/// <summary>
		/// Created per run in InitializeDatalog. StopDatalog and cleanup set it to cut the loop's
		/// sleep short.
		/// </summary>
		protected ManualResetEvent datalogThreadSleepInterrupt;
		protected BackgroundWorker datalogWorker;

		protected DatasetHandle datasetHandle;
		protected List<DataHandle> traceDataHandles;
		protected List<VarHandle> traceDataVariables;
		protected Dictionary<string, VarHandle> allVariableDictionary;
		protected DataHandle timeDataHandle;
		protected Dictionary<string, DataHandle> allHandleDictionary;

		protected const string DataSetTimeName = "Time";
		protected const string DataSetIndexName = "Index";
		public const string MetaDataDatalogSampleRateKey = "DatalogSampleRate";

		/// <summary>
		/// Age in milliseconds after which a skipped poll drops out of the timing-fault count.
		/// </summary>
		protected int degradationTimer = 5000;
		/// <summary>
		/// Minimum gap between incremental saves of the dataset while logging.
		/// </summary>
		protected TimeSpan dataSaveInterval = new TimeSpan(0, 1, 0);
		/// <summary>
		/// Tick zero makes the first batch written in a run trigger a save at once;
		/// InitializeDatalog resets it for each run.
		/// </summary>
		protected DateTime dataSaveLastTime = new DateTime(0);
		/// <summary>
		/// When true, the loop exits, the completion handler skips cleanup, and cleanup waits for
		/// the loop's controller event before it continues.
		/// </summary>
		protected bool datalogStoppingInCloseCleanly = false;
		protected static object SyncRoot = new object();

		/// <summary>
		/// Replaced with a new list on each CollectData call. The loop hands the current list to
		/// ProcessNewData and CheckForLimitCondition.
		/// </summary>
		protected List<BaseDataLogTraceMeasurementData> newTraceData = null;

		protected BackgroundWorker recordWriter = null;

		/// <summary>
		/// Record being built for the current poll. ProcessNewData creates it when null, and
		/// WriteNextRecord queues it and clears it.
		/// </summary>
		protected Dictionary<string, TracePoint<long, double>> nextRecord;

		/// <summary>
		/// Set from the datalog directory when logging starts, or from the opened file's folder in
		/// the viewer. DiskSpaceUpdateHandler ignores notices while it is empty.
		/// </summary>
		protected string datasetPath = null;
		protected string datasetName = null;
		/// <summary>
		/// True once this instance has started restoring a dataset it opened. In the viewer it
		/// decides whether DeleteDataManagerObjects and DeleteDataset may delete it in the data
		/// manager.
		/// </summary>
		protected bool doesOwnDatasetHandle = false;
		/// <summary>
		/// True while the open-tracking worker polls restore progress. CancelLoadDataset clears it,
		/// and the tracker then aborts the restore.
		/// </summary>
		protected bool restorationInProgress;
		#endregion

		#region Constructor
		/// <summary>
		/// Only stores the collaborating managers and sets defaults: warn on timing failure, do not
		/// stop on it, and no advanced viewer logging.
		/// </summary>
		public BaseDataLogManager(BaseExportManager baseExportManager, BaseAppService baseAppService,
			BaseNotificationManager baseNotificationManager, BaseViewManager baseViewManager, BaseBlackoutManager baseBlackout)
		{
			BaseViewManager = baseViewManager;
			BaseExportManager = baseExportManager;
			BaseAppService = baseAppService;
			BaseNotificationManager = baseNotificationManager;
			BaseBlackoutManager = baseBlackout;

			WarnOnTimingFailure = true;
			StopOnTimingFailure = false;
			IsDataViewerAdvancedDatalogAvailable = false;
		}

		/// <summary>
		/// Must run before logging. It sets the 30 s default duration, applies the license limits,
		/// subscribes to license and connection changes, and registers settings save and load under
		/// the "BaseDataLogManager" key.
		/// </summary>
		public virtual void Init(BaseInstrumentManager baseInstrumentManager)
		{
			BenchVueLogger.Instance.Log("[MeasDatalogManager] Init");

			IsDatalogInProgress = false;

			DatalogDuration = TimeSpan.FromSeconds(30);
			MinimumMeasSampleRate = 0.1;
			// Runs before the settings subscription, so a later OnLoadSettings can still override
			// the duration but license rules are applied again there.
			UpdateOnLicenseChanged();

			BaseServiceLocator.BaseLicenseManager.LicensesChanged += LicenseManager_LicensesChanged;
			if (!BaseAppManager.IsDataViewer)
			{
				// In the viewer these lists are created by OpenExistingDatalog and LoadTraceInfo
				// instead.
				Traces = new List<BaseDatalogTrace>();
				DataloggedTraceKeys = new List<string>();
			}

			BaseInstrumentManager = baseInstrumentManager;
			BaseInstrumentManager.ConnectionStateChanged += InstrumentManager_InstrumentConnectionStateChanged;
			// OnSaveSettings and OnLoadSettings are wired here; they read and write the same keys,
			// so a rename must be made in both.
			SubscribeToSettings(BaseServiceLocator.BaseSettingsManager, "BaseDataLogManager", OnSaveSettings, OnLoadSettings);
		}

		/// <summary>
		/// Must run before logging or opening a dataset, because every DataManagerClientProxy call
		/// below depends on Init having been given the data manager.
		/// </summary>
		public virtual void OnServiceConnected()
		{
			// Connect to notification service
			if (!BaseAppManager.IsStandaloneApplication)
			{
				// Created only outside standalone mode; otherwise notificationServiceProxy stays
				// null.
				notificationServiceProxy = BenchVueServiceProxyClassFactory.CreateInstance<INotificationServiceProxy>();
				notificationServiceProxy.SendEmailCompleted += NotificationServiceProxy_SendEmailCompleted;
			}

			// Connect to the Data Manager
			DataManager.DataManager dataManager = null;

			// With a local data manager enabled, an in-process instance is created; otherwise Init
			// receives null.
			if (DataManagerClientProxy.IsLocalDataManagerEnabled)
			{
				dataManager = new DataManager.DataManager(false);
			}

			DataManagerClientProxy.Init(dataManager);
			// DiskSpaceUpdateHandler is called with a drive and its free bytes from here on.
			DataManagerClientProxy.AddDiskSpaceUpdateCallback(DiskSpaceUpdateHandler);
		}
		#endregion

		#region Model Properties
		/// <summary>
		/// Resolved lazily under the static SyncRoot lock, so the first reader on any thread
		/// fetches it from the service locator exactly once.
		/// </summary>
		public BaseAppManager BaseAppManager
		{
			get
			{
				lock (SyncRoot)
				{
					if (_BaseAppManager == null)
						_BaseAppManager = BaseServiceLocator.BaseAppManager;

					return _BaseAppManager;
				}
			}
			set
			{
				_BaseAppManager = value;
			}
		}

		public BaseInstrumentManager BaseInstrumentManager { get; set; }

		public BaseViewManager BaseViewManager { get; private set; }
		public BaseExportManager BaseExportManager { get; private set; }
		public BaseAppService BaseAppService { get; private set; }
		public BaseNotificationManager BaseNotificationManager { get; private set; }
		public BaseBlackoutManager BaseBlackoutManager { get; private set; }
		#endregion

		#region Controller Properties
		public DatalogStartConditions DatalogStartCondition { get; set; }
		public DateTime StartTime { get; set; }
		public DatalogEndConditions DatalogEndCondition { get; set; }
		#endregion

		/// <summary>
		/// method to deal with adding your call back reference
		/// </summary>
		/// <param name="baseInstrumentManager"></param>
		internal void AddCallBackReference(BaseInstrumentManager baseInstrumentManager)
		{
			BaseInstrumentManager = baseInstrumentManager;
		}

		#region Controller Properties
		public TimeSpan DatalogDuration { get; set; }
		public TimeSpan MaximumDuration { get; set; }

		public double DatalogSampleRate { get; set; }
		public bool IsCustomSampleRateEnabled { get; set; }
		public double MinimumMeasSampleRate { get; set; }

		#region Create Image on Export Request Event
		/// <summary>
		/// Event to request the creation of an image for a save or email.
		/// </summary>
		public event EventHandler<CreateImageForExportRequestEventArgs> CreateImageForExportRequest;
		/// <summary>
		/// Raised with a null sender; handlers get everything they need from the args.
		/// </summary>
		public virtual void RaiseCreateImageForExportRequest(CreateImageForExportRequestEventArgs createImageForExportRequestEventArgs)
		{
			if (CreateImageForExportRequest != null)
			{
				CreateImageForExportRequest(null, createImageForExportRequestEventArgs);
			}
		}
		#endregion

		#endregion

		#region Limits
		public bool IsLimitEnabled { get; set; }
		public string SelectedLimitTraceKey { get; set; }
		public double UpperLimit { get; set; }
		public bool UpperLimitOverload { get; set; }
		public double LowerLimit { get; set; }
		public bool LowerLimitOverload { get; set; }
		public bool IsSystemBeep { get; set; }
		public bool IsEmailNotification { get; set; }
		public bool IsBatchFile { get; set; }
		public string BatchFilePath { get; set; }
		#endregion

		#region Properties and Events
		public bool IsDatalogInProgress { get; set; }
		public TimeSpan DatalogTimeLeft { get; set; }
		public double LastSampleRate { get; set; }
		public bool IsAdvancedDataloggingAvailable { get; set; }
		public bool IsDataViewerAdvancedDatalogAvailable { get; set; }

		public event EventHandler DataWritten;
		public event EventHandler DatalogStarted;
		public event EventHandler DatalogStopped;
		public event EventHandler DatalogFailed;

		public string RunControlMode { get; set; }

		public event EventHandler<RunControlArgs> RunControlEvent;
		public virtual void RaiseRunControlEvent(RunControlArgs args)
		{
			if (RunControlEvent != null)
			{
				RunControlEvent(this, args);
			}
		}

		/// <summary>
		/// Stores the mode and raises RunControlEvent, so listeners see the new mode in both the
		/// property and the args.
		/// </summary>
		protected virtual void SetRunControlMode(string mode)
		{
			RunControlMode = mode;
			RaiseRunControlEvent(new RunControlArgs(RunControlMode));
		}

		public bool WarnOnTimingFailure { get; set; }
		public bool StopOnTimingFailure { get; set; }
		public TracePoint<long, double> LastPoint { get; set; }
		public Dictionary<string, double> LastData { get; set; }
		/// <summary>
		/// True from InitializeDatalog or OpenDatalog until DeleteDataManagerObjects, DeleteDataset
		/// or the restore tracker clears the handle.
		/// </summary>
		public bool HasData
		{
			get
			{
				if (datasetHandle != null)
					return true;
				else
					return false;
			}
		}
		public DateTime DatalogStartStamp { get; set; }
		public bool IsDatalogDurationExpired { get; set; }
		public DateTime StartTimeStamp
		{
			get { return DatalogStartStamp; }
		}

		/// <summary>
		/// LastPoint's XData holds a file time written by ProcessNewData or read back from the
		/// dataset, so it converts straight back to local time. With no point yet, the current time
		/// stands in.
		/// </summary>
		public DateTime LastTimeStamp
		{
			get
			{
				if (LastPoint != null)
					return DateTime.FromFileTime(LastPoint.XData);
				else
					return DateTime.Now;
			}
		}

		public List<string> DataloggedTraceKeys { get; set; }

		/// <summary>
		/// The first get after an instrument resource exists rebuilds the name once, with the test
		/// name from the saved default or from the model number (model "X" gives "X Data Log"). It
		/// then compiles with the test number and bumps it until no file or dataset has that name.
		/// Before an instrument exists, a plain name with the saved include options is returned.
		/// </summary>
		public virtual FilenameModel DatalogFilename
		{
			get
			{
				if (!_CreatedDatalogFilenameBasedOnInstrument
					&& BaseInstrumentManager.InstrumentResource != null)
				{
					_DatalogFilename = NewDatalogFilename();
					if (_filename_defaultName == null)
					{
						_DatalogFilename.TestName = BaseInstrumentManager.InstrumentResource.Instrument.ModelNumber + " Data Log";
					}
					else
					{
						_DatalogFilename.TestName = _filename_defaultName;
					}

					_DatalogFilename.CompileFilename(true);
					EnsureUniqueFilename();

					_CreatedDatalogFilenameBasedOnInstrument = true;
				}
				else if (_DatalogFilename == null)
				{
					// Built without an instrument, so later instrument connection still triggers
					// the instrument-based rebuild above.
					_DatalogFilename = NewDatalogFilename();
				}
				return _DatalogFilename;
			}
		}

		/// <summary>A new log file name with the include-date, include-time and test-number choices.</summary>
		private FilenameModel NewDatalogFilename()
		{
			FilenameModel filename = new FilenameModel();
			filename.IncludeDate = _fileName_IncludeDate;
			filename.IncludeTime = _fileName_IncludeTime;
			filename.IncludeTestNumber = _fileName_IncludeTestNumber;
			return filename;
		}

		public event EventHandler DataViewerLoadCompleted;

		protected bool IsDataViewer
		{
			get
			{
				return BaseAppManager.IsDataViewer;
			}
		}
		public event EventHandler LicensesChanged;

		/// <summary>
		/// Keys written here are read back by OnLoadSettings; duration is stored as total seconds
		/// and enums as their int values.
		/// </summary>
		protected virtual void OnSaveSettings(Keysight.CommunicationsFabric.Protocol.ArgMap settings)
		{
			settings["Filename"] = DatalogFilename.SaveStateToJSON();
			settings["DatalogStartCondition"] = (int)DatalogStartCondition;
			settings["IsCustomSampleRateEnabled"] = IsCustomSampleRateEnabled;
			settings["DatalogSampleRate"] = DatalogSampleRate;
			settings["DatalogEndCondition"] = (int)DatalogEndCondition;
			settings["DatalogDuration"] = DatalogDuration.TotalSeconds;
			settings["WarnOnTimingFailure"] = WarnOnTimingFailure;
			settings["StopOnTimingFailure"] = StopOnTimingFailure;
			settings["IsLimitTestingEnabled"] = IsLimitEnabled;
			settings["LimitTestMeasurement"] = SelectedLimitTraceKey;
			settings["LowerLimit"] = LowerLimit;
			settings["LowerLimitOverload"] = LowerLimitOverload;
			settings["UpperLimit"] = UpperLimit;
			settings["UpperLimitOverload"] = UpperLimitOverload;
			settings["SystemBeep"] = IsSystemBeep;
			settings["SendEmail"] = IsEmailNotification;
			settings["RunBatchFile"] = IsBatchFile;
			settings["BatchFilePath"] = BatchFilePath;
		}

		/// <summary>
		/// Copies the loaded filename options into the private fields so a later instrument-based
		/// rebuild in DatalogFilename keeps them. If that rebuild already happened, the loaded
		/// model is used as is.
		/// </summary>
		protected virtual void OnLoadSettings(Keysight.CommunicationsFabric.Protocol.ArgMap settings)
		{
			_DatalogFilename = FilenameModel.LoadStateFromJSON((System.Collections.IDictionary)settings["Filename"]);
			_fileName_IncludeDate = _DatalogFilename.IncludeDate;
			_fileName_IncludeTime = _DatalogFilename.IncludeTime;
			_fileName_IncludeTestNumber = _DatalogFilename.IncludeTestNumber;
			_filename_defaultName = _DatalogFilename.TestName;
			DatalogStartCondition = (DatalogStartConditions)settings.GetInt("DatalogStartCondition");
			IsCustomSampleRateEnabled = settings.GetBool("IsCustomSampleRateEnabled");
			DatalogSampleRate = settings.GetFloat64("DatalogSampleRate");
			DatalogEndCondition = (DatalogEndConditions)settings.GetInt("DatalogEndCondition");
			// A missing duration key falls back to 30 seconds.
			DatalogDuration = TimeSpan.FromSeconds(settings.GetLong("DatalogDuration", 30 /*sec*/));
			WarnOnTimingFailure = settings.GetBool("WarnOnTimingFailure");
			StopOnTimingFailure = settings.GetBool("StopOnTimingFailure");
			IsLimitEnabled = settings.GetBool("IsLimitTestingEnabled");
			SelectedLimitTraceKey = settings.GetString("LimitTestMeasurement");
			LowerLimit = settings.GetFloat64("LowerLimit");
			LowerLimitOverload = settings.GetBool("LowerLimitOverload");
			UpperLimit = settings.GetFloat64("UpperLimit");
			UpperLimitOverload = settings.GetBool("UpperLimitOverload");
			IsSystemBeep = settings.GetBool("SystemBeep");
			IsEmailNotification = settings.GetBool("SendEmail");
			IsBatchFile = settings.GetBool("RunBatchFile");
			BatchFilePath = settings.GetString("BatchFilePath");

			// Limit testing is switched off after loading when the pro license is absent, whatever
			// the saved value was.
			if (!BaseServiceLocator.BaseLicenseManager.IsProVersionLicensed)
			{
				IsLimitEnabled = false;
			}

		}

		/// <summary>
		/// Raises TraceListChanged so views build their trace lists once the application has
		/// loaded.
		/// </summary>
		public virtual void OnApplicationLoaded()
		{
			OnTracesListUpdated();
		}

		#region Event Handlers
		/// <summary>
		/// Handle the Low disk space notification from the DataManager
		/// </summary>
		/// <param name="drive"></param>
		/// <param name="freebytes"></param>
		protected virtual void DiskSpaceUpdateHandler(string drive, long freebytes)
		{
			// Make sure we are doing an active data log
			if (IsDatalogInProgress == false)
				return;

			// Ignore the notification until we start the data log
			if (String.IsNullOrEmpty(datasetPath))
				return;

			// Run this as a task in order to give the app a chance to catch up
			Task.Factory.StartNew(() =>
			{
				try
				{
					// Acts only when the reported drive matches the root of the dataset path,
					// compared without case, and fewer than 50,000,000 bytes are free. The stop
					// goes through the bench app service, and the message is posted back to the UI
					// thread.
					if ((String.Compare(Path.GetPathRoot(datasetPath), drive, true) == 0) && (freebytes < 50000000L))
					{
						// Stop the data log
						BaseAppService.BaseBenchAppService.Stop();

						// Notify with a message in a dialog box
						Utility.BeginInvokeSafe(() =>
						{
							// The message text is looked up by its numeric error id in the app
							// error string provider.
							string errorText = CommonStringProvider.Instance.AppErrorMsgProvider.GetString((-7007).ToString());
							BaseNotificationManager.RaiseNotification(errorText, CommonErrorSeverity.Error, CommonErrorAnchorTags.BottomRibbonExportErrorAnchor);
						});
					}
				}
				catch (Exception e)
				{
					BenchVueLogger.Instance.LogError("[Generic Scope] MeasDatalogManager::DiskSpaceUpdateHandler Task encountered a problem: " + e.Message, e);
				}
			});

		}

		/// <summary>
		/// A new connection is what makes an instrument resource available, so the filename is
		/// rebuilt and views refresh their trace lists.
		/// </summary>
		protected virtual void InstrumentManager_InstrumentConnectionStateChanged(object sender, InstrumentConnectionStateChangedEventArgs e)
		{
			if (e.State == InstrumentConnectionState.Connected)
			{
				// Reading the property is enough to trigger the one-time instrument-based filename
				// build; the value itself is not needed.
				var unused = DatalogFilename;
				OnTracesListUpdated();
			}
		}

		/// <summary>
		/// Applies the new license state first, so LicensesChanged listeners read the updated
		/// MaximumDuration and limit flag.
		/// </summary>
		protected virtual void LicenseManager_LicensesChanged(object sender, EventArgs e)
		{
			UpdateOnLicenseChanged();
			if (LicensesChanged != null)
			{
				LicensesChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Maps the send result code to a TestEmailResultArgs: 0 is success, -9001 reports missing
		/// email settings, -9005 is silent, and anything else appends the service's error string.
		/// </summary>
		protected virtual void NotificationServiceProxy_SendEmailCompleted(object sender, SendEmailCompleteArgs e)
		{
			// The completion arrives off the UI thread, so the UI thread's culture is copied first
			// to get localised strings.
			Thread.CurrentThread.CurrentUICulture = Application.Current.Dispatcher.Thread.CurrentUICulture;
			TestEmailResultArgs args = new TestEmailResultArgs(false, BaseStrings.Export_EmailImageEmailSendFailed);

			if (e.ResultCode == 0)
			{
				args = new TestEmailResultArgs(true, null);
			}
			else if (e.ResultCode == -9001)
			{
				args = new TestEmailResultArgs(false, BaseStrings.Export_EmailImageEmailNoSettings);
			}
			else if (e.ResultCode == -9005)
			{
				// User cancelled...don't report error.
				args = new TestEmailResultArgs(false, null);
			}
			else
			{
				args = new TestEmailResultArgs(false, BaseStrings.Export_EmailImageEmailSendFailed + " " + e.ErrorString);
			}

			// A notification is raised only when the result code is non-zero or e's UseOutlook
			// flag is false. A success goes out as information, and a failure with a message as an
			// error.
			if (e.ResultCode != 0 || e.UseOutlook == false)
			{
				if (args.Success)
				{
					BaseNotificationManager.RaiseNotification(BaseStrings.Export_EmailImageEmailCompleted, CommonErrorSeverity.Information, CommonErrorAnchorTags.BottomRibbonExportErrorAnchor);
				}
				else if (args.ErrorMessage != null)
				{
					BaseNotificationManager.RaiseNotification(args.ErrorMessage, CommonErrorSeverity.Error, CommonErrorAnchorTags.BottomRibbonExportErrorAnchor);
				}
			}

		}
		#endregion

		/// <summary>
		/// Update the license state
		/// </summary>
		public virtual void UpdateOnLicenseChanged()
		{
			// The viewer never has a duration cap. While a log runs, the license state is not
			// changed, so a running log keeps the limits it started with.
			if (BaseAppManager.IsDataViewer)
			{
				MaximumDuration = TimeSpan.MaxValue;
				return;
			}

			if (IsDatalogInProgress)
				return;

			// Without the pro license, logs that end on Stop are capped at one hour and limit
			// testing is switched off.
			IsAdvancedDataloggingAvailable = BaseServiceLocator.BaseLicenseManager.IsProVersionLicensed;

			if (IsAdvancedDataloggingAvailable)
			{
				MaximumDuration = TimeSpan.MaxValue;
			}
			else
			{
				MaximumDuration = TimeSpan.FromHours(1);
				IsLimitEnabled = false;
			}
		}

		/// <summary>
		/// Make sure the filename you create doesn't overwrite anything that already exists
		/// </summary>
		public virtual bool EnsureUniqueFilename()
		{
			// With auto-increment parts, the test number is raised (1, 2, 3 ...) and the name
			// recompiled until no file or dataset uses it, so the result is true. Without them the
			// name cannot change, and the result only reports whether it is free.
			var retVal = false;
			if (_DatalogFilename.HasAutoIncrementProperties)
			{
				while (DoesFilenameExist(_DatalogFilename.Filename))
				{
					_DatalogFilename.IncrementTestNumber();
					_DatalogFilename.CompileFilename(true);
				}
				retVal = true;
			}
			else
			{
				retVal = !DoesFilenameExist(_DatalogFilename.Filename);
			}
			return retVal;
		}

		/// <summary>
		/// Determine if a file exists with this name
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public virtual bool DoesFilenameExist(string name)
		{
			bool retVal = false;
			// The file on disk is checked first as name plus ".hdf5" in the app's datalog
			// directory. If no file is found, the data manager is asked whether it holds a dataset
			// of that name there.
			var filePath = Constant.DatalogDirectoryForApp(BaseConstants.DocumentsDirectory) + "\\" + name + ".hdf5";
			if (!File.Exists(filePath))
			{
				retVal = DataManagerClientProxy.DatasetAlreadyExists(Constant.DatalogDirectoryForApp(BaseConstants.DocumentsDirectory), name);
			}
			else
			{
				retVal = true;
			}
			return retVal;
		}

		public event EventHandler TraceListChanged;
		public bool IsOverloadDetectedInData { get; set; }
		public List<BaseDatalogTrace> Traces { get; set; }

		/// <summary>
		/// Exposes the live handle, which is null between logs or after deletion.
		/// </summary>
		public DatasetHandle GetActiveDatasetHandle
		{
			get { return datasetHandle; }
		}

		/// <summary>
		/// Start the datalog
		/// </summary>
		public virtual void StartDatalog()
		{
			// Order matters: validation, license check, removal of the previous dataset and
			// handles, then the state flags and events. The worker starts at once or after the
			// start time.
			if (!VerifyDatalogStart())
				return;

			BaseServiceLocator.BaseLicenseManager.CheckLicensing();

			// Clear out all the old Data Manager datasets, variables, etc.
			DeleteDataManagerObjects();

			// Clears the previous run's key list; InitializeDatalog refills it from the checked
			// traces.
			ClearMeasurementStreamMeasurements();

			IsOverloadDetectedInData = false;
			AlreadyStoppedFromMissingMeasurements = false;
			// A new dictionary gives every key a fresh count of missing readings.
			noLatestMeasurementCount = new Dictionary<string, int>();

			// Make sure you're datalog filename is appropriately incremented
			DatalogFilename.CompileFilename(true);

			// Scripting automation is turned off for the run; StopDatalog and cleanup turn it back
			// on.
			IsDatalogInProgress = true;
			BaseAppService.AutomationAvailablity = false;
			SetRunControlMode("Started");
			if (DatalogStarted != null)
			{
				DatalogStarted(this, EventArgs.Empty);
			}

			// Any start condition other than StartClicked waits on a background worker for
			// StartTime.
			if (DatalogStartCondition == DatalogStartConditions.StartClicked)
			{
				StartDatalogThread();
			}
			else
			{
				// Reset so a stop left over from the previous run does not cancel this wait at
				// once.
				cancelStartEvent.Reset();

				BackgroundWorker start = new BackgroundWorker();
				start.DoWork += (object s, DoWorkEventArgs e2) =>
				{
					if (Thread.CurrentThread.Name == null)
						Thread.CurrentThread.Name = "Worker Thread (Start Meas Datalog)";

					// Wait for the proper start time
					TimeSpan t = StartTime - DateTime.Now;

					// WaitOne takes at most Int32.MaxValue ms, so the wait is split into full
					// chunks plus a remainder. A 3,000,000,000 ms wait becomes one chunk of
					// 2,147,483,647 ms and then 852,516,353 ms.
					if (t.TotalMilliseconds > 0)
					{
						var MAXSLEEP = Int32.MaxValue;
						long n = (long)t.TotalMilliseconds / MAXSLEEP;
						long r = (long)t.TotalMilliseconds % MAXSLEEP;

						for (var i = 0; i < n; i++)
						{
							// A stop during the wait runs cleanup here, because no logging worker
							// exists yet whose completion would do it.
							if (cancelStartEvent.WaitOne(MAXSLEEP))
							{
								CleanUpAfterDatalog();
								return;
							}
						}
						if (cancelStartEvent.WaitOne((int)r))
						{
							CleanUpAfterDatalog();
							return;
						}
					}

					// The logging worker is started from the UI thread, so its completion handler
					// is raised there as well.
					Utility.BeginInvokeSafe(() =>
					{
						StartDatalogThread();
					});
				};
				start.RunWorkerAsync();
			}
		}

		public virtual void OnTracesListUpdated()
		{
			if (TraceListChanged != null)
				TraceListChanged(this, EventArgs.Empty);
		}

		#region Application shutdown methods
		public override void OnApplicationClosing()
		{
		}

		public override void WaitForApplicationClosingTasksToComplete()
		{
		}
		#endregion

		/// <summary>
		/// Actual Thread to start the datalog, and setup connections
		/// </summary>
		protected virtual void StartDatalogThread()
		{
			// With a Duration end condition the countdown starts at DatalogDuration; otherwise it
			// starts at the license maximum.
			if (DatalogEndCondition == DatalogEndConditions.Duration)
				DatalogTimeLeft = DatalogDuration;
			else
				DatalogTimeLeft = MaximumDuration;

			// Cancellation support lets StopDatalog and the loop itself end the run through
			// CancelAsync.
			datalogWorker = new BackgroundWorker();
			datalogWorker.WorkerSupportsCancellation = true;
			datalogWorker.DoWork += DatalogWorker_DoWork;
			datalogWorker.RunWorkerCompleted += DatalogWorker_RunWorkerCompleted;
			datalogWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Verify that  you have what you need before starting the data log
		/// </summary>
		protected virtual bool VerifyDatalogStart()
		{
			// The checks run in order and the first failure raises a notification and returns
			// false. The culture helper gives the messages the UI thread's language.
			// EnsureUniqueFilename may change the filename as a side effect.
			using (new ChangeUICultureToMainThreadHelper())
			{
				// First make sure we actually have traces checked
				if (Traces.Count == 0)
				{
					// Notify with a message in a dialog box
					BaseNotificationManager.RaiseNotification(
						BaseStrings.DataLog_NoMeasurementsExist, CommonErrorSeverity.Information, CommonErrorAnchorTags.BottomRibbonInstrumentErrorAnchor);
					return false;
				}
				else
				{
					// At least one trace must be checked, since only checked traces become dataset
					// columns.
					bool atLeastOneChecked = false;
					foreach (BaseDatalogTrace trace in Traces)
					{
						if (trace.IsChecked)
						{
							atLeastOneChecked = true;
							break;
						}
					}

					if (!atLeastOneChecked)
					{
						// Notify with a message in a dialog box
						BaseNotificationManager.RaiseNotification(
							BaseStrings.DataLog_NoMeasurementsSelected, CommonErrorSeverity.Information, CommonErrorAnchorTags.BottomRibbonInstrumentErrorAnchor);
						return false;
					}
				}

				// Check that the file name is valid
				if (!Utility.IsValidFilename(DatalogFilename.Filename))
				{
					// Notify with a message in a dialog box
					BaseNotificationManager.RaiseNotification(
						String.Format(BaseStrings.DataLog_StartBadFileName, DatalogFilename.Filename),
						CommonErrorSeverity.Warning, CommonErrorAnchorTags.BottomRibbonInstrumentErrorAnchor);
					return false;
				}
				// Make sure the filename doesn't already exist
				if (!EnsureUniqueFilename())
				{
					// Reached only when the name has no auto-increment parts and the name is
					// already taken.
					BaseNotificationManager.RaiseNotification(
						BaseStrings.DataLog_NameInUse,
						CommonErrorSeverity.Information, CommonErrorAnchorTags.BottomRibbonInstrumentErrorAnchor);
					return false;
				}

				// Check the time if necessary
				if (DatalogStartCondition == DatalogStartConditions.AtTime && DateTime.Now > StartTime)
				{
					// A start time that has already passed is refused rather than starting at
					// once.
					BaseNotificationManager.RaiseNotification(
						String.Format(BaseStrings.DataLog_StartTimeInPastWarning, StartTime.ToString("yyyy-MM-dd HH:mm:ss")),
						CommonErrorSeverity.Warning, CommonErrorAnchorTags.BottomRibbonInstrumentErrorAnchor);
					return false;
				}

				// When the batch-file action is on, the file must exist before logging starts.
				if (IsBatchFile)
				{
					if (String.IsNullOrEmpty(BatchFilePath) || !File.Exists(BatchFilePath))
					{
						BaseNotificationManager.RaiseNotification(
							BaseStrings.DataLog_NoBatchFileConfigured,
							CommonErrorSeverity.Warning, CommonErrorAnchorTags.BottomRibbonInstrumentErrorAnchor);
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Check to see if datalog has finished
		/// </summary>
		protected virtual void CheckForEndCondition()
		{
			// Update the time left
			TimeSpan ts = DateTime.Now - DatalogStartStamp;

			// Elapsed time below zero means the clock moved back since the start stamp; the run is
			// ended as expired. The start stamp is always set by ProcessNewData before this check
			// runs.
			if (ts.TotalMilliseconds < 0)
			{
				// Timebase ISSUE!!!!
				BaseNotificationManager.RaiseNotification(BaseStrings.DataLog_TimebaseError, CommonErrorSeverity.Error);
				IsDatalogDurationExpired = true;
			}
			else if (DatalogEndCondition == DatalogEndConditions.Duration)
			{
				// For example, a 30 s duration after 31 s of elapsed time leaves -1 s, which marks
				// the run expired.
				DatalogTimeLeft = DatalogDuration - ts;
				if (DatalogTimeLeft.TotalMilliseconds <= 0)
				{
					BenchVueLogger.Instance.Log("[MeasDatalogManager] Detected Duration DatalogTimeLeft is done, setting Expired to true");
					IsDatalogDurationExpired = true;
				}
			}

			else
			{
				// End on Stop still ends at MaximumDuration: one hour without the pro license,
				// while TimeSpan.MaxValue never runs out in practice.
				DatalogTimeLeft = MaximumDuration - ts;
				if (DatalogTimeLeft.TotalMilliseconds <= 0)
				{
					BenchVueLogger.Instance.Log("[MeasDatalogManager] Detected OnStop DatalogTimeLeft is done, setting Expired to true");
					IsDatalogDurationExpired = true;
				}
			}
		}

		/// <summary>
		/// Queues the next record and makes sure the record writer is running
		/// </summary>
		public virtual void WriteNextRecord()
		{
			// Store the next point
			recordQueue.Enqueue(nextRecord);
			// Cleared so the next ProcessNewData starts a new dictionary and the queued record is
			// never changed again.
			nextRecord = null;

			// Start the record writing task if it's not already started
			if (recordWriter == null)
			{
				// At most one writer runs. It drains whatever is queued and then completes, and
				// the next WriteNextRecord after that starts a new one.
				recordWriterCompleteEvent.Reset();
				recordWriter = new BackgroundWorker();
				recordWriter.DoWork += RecordWriter_DoWork;
				recordWriter.RunWorkerCompleted += RecordWriter_RunWorkerCompleted;
				recordWriter.RunWorkerAsync();
			}
		}

		/// <summary>
		/// Signals that the record writer has finished
		/// </summary>
		protected virtual void RecordWriter_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Clearing the field lets the next WriteNextRecord start a new writer; the event
			// releases CleanUpAfterDatalog.
			recordWriter = null;
			recordWriterCompleteEvent.Set();
		}

		/// <summary>
		/// Drains the queue into one time array and one value array per trace key, then appends
		/// them all in one data manager call and may save.
		/// </summary>
		protected virtual void RecordWriter_DoWork(object sender, DoWorkEventArgs e)
		{
			// Rename Thread
			if (Thread.CurrentThread.Name == null)
				Thread.CurrentThread.Name = "Worker Thread (Meas Datalog - Data Manager Record Writer)";

			try
			{
				Dictionary<string, TracePoint<long, double>> rec;

				// New API
				ISpoolableDataArray<long> timeData = SpoolableArrayFactory<long>.CreateWithCapacity(recordQueue.Count);
				Dictionary<string, ISpoolableDataArray<double>> recordData = new Dictionary<string, ISpoolableDataArray<double>>();

				// The first record fixes the key set and array sizes. The arrays are sized from
				// the queue count at this moment, so records arriving meanwhile are still drained
				// by the loop below.
				if (recordQueue.Count > 0)
				{
					// Prime the data structure with the correct query sizes
					if (recordQueue.TryDequeue(out rec))
					{
						// Every point in a record carries the same poll timestamp, so the first
						// point's X value is the record's time.
						timeData[0] = rec.Values.ElementAt(0).XData;
						foreach (string key in rec.Keys)
						{
							// Sized one larger than what remains after the first dequeue: with 3
							// records queued, the arrays hold indices 0 to 2.
							ISpoolableDataArray<double> newRecordData = SpoolableArrayFactory<double>.CreateWithCapacity(recordQueue.Count + 1);
							// this just assigns the first element of the record, the rest will be added in the loop below
							newRecordData[0] = rec[key].YData;
							recordData.Add(key, newRecordData);
						}
					}

					// Starts at 0 and is raised before use, so the second record fills index 1.
					int i = 0;
					while (recordQueue.Count > 0)
					{
						i++;
						Dictionary<string, TracePoint<long, double>> nextRec;
						if (recordQueue.TryDequeue(out nextRec))
						{
							try
							{
								timeData[i] = nextRec.Values.ElementAt(0).XData;

								foreach (string key in nextRec.Keys)
								{
									// A record whose keys differ from the first record's ends up
									// in the catch and is only logged.
									recordData[key][i] = nextRec[key].YData;
								}
							}
							catch
							{
								BenchVueLogger.Instance.LogError("Error updating data..");
							}
						}
					}

					// Pairs the shared time handle and each key's data handle with its array so
					// the data manager appends every column in one call.
					Dictionary<DataHandle, BVDataItem> dict = new Dictionary<DataHandle, BVDataItem>();
					dict.Add(timeDataHandle, BVDataItem.CreateDataItem(timeData));

					// Uses the first record's keys; a key without a data handle raises an error
					// notification and is left out of the append.
					foreach (String recordKey in rec.Keys)
					{
						DataHandle recordHandle;
						if (allHandleDictionary.TryGetValue(recordKey, out recordHandle))
						{
							dict.Add(recordHandle, BVDataItem.CreateDataItem(recordData[recordKey]));
						}
						else
						{
							BaseNotificationManager.RaiseNotification("Failure finding dataHandle: " + recordKey,
								CommonErrorSeverity.Error, CommonErrorAnchorTags.BottomRibbonInstrumentErrorAnchor);
						}
					}
					// Appending and saving hold the data manager lock, so range reads never see a
					// batch half written.
					lock (dataManagerAccess)
					{
						// New DataManager API
						DataManagerClientProxy.AppendDataMultipleImmediate(dict);
						SaveDatalogIncrementally();
					}

					// Raised with null args after each batch, outside the lock.
					if (DataWritten != null)
					{
						DataWritten(this, null);
					}
				}
			}

			catch (Exception ex)
			{
				BaseNotificationManager.HandleException(ex, false, "Failure writing datalog record: ");
			}
		}

		/// <summary>
		/// Save the dataset to the hard drive incrementally, and then refresh the previews.
		/// </summary>
		protected virtual void SaveDatalogIncrementally()
		{
			// Save
			// Does not need to be saved again after a Stop/Run cycle, because in Run Control Mode, datalog is being stopped during this "stop"
			if ((DateTime.Now - dataSaveLastTime) > dataSaveInterval)
			{
				// Saves at most once per dataSaveInterval. With the tick-zero start, the first
				// batch of a run saves at once and later ones wait at least a minute.
				dataSaveLastTime = DateTime.Now;
				// Previews are regenerated before the save so the saved file carries current
				// previews.
				GeneratePreviewInDataManager();
				DataManagerClientProxy.AppendToSavedDataset(datasetHandle);
			}
		}

		/// <summary>
		/// Generate preview data to be used while overviewing the dataset. Triggered periodically during datalog and after datalog stops.
		/// </summary>
		public virtual void GeneratePreviewInDataManager()
		{
			// Only variables with more than 102,400 points get a preview. It is a
			// reduceDataToNPoints expression over the quoted variable name down to 500 points, for
			// example reduceDataToNPoints('V1',500).
			try
			{
				foreach (VarHandle varHandle in allVariableDictionary.Values)
				{
					// Preview needs to have more data than this to be worted the effort/space
					if (DataManagerClientProxy.TotalDataPoints(varHandle) > 102400L)
					{
						int nPoints = 500;
						string reduceProgram = "reduceDataToNPoints(" + "'" + varHandle.Name + "'" + "," + nPoints.ToString() + ")";
						DataManagerClientProxy.SetVariablePreview(varHandle, reduceProgram);
					}
				}
			}
			catch (Exception ex)
			{
				BaseNotificationManager.HandleException(ex, false, "[MeasDatalogManager] GeneratePreview");
			}
		}

		/// <summary>
		/// Clean up the data manager for next time
		/// </summary>
		protected virtual void DeleteDataManagerObjects()
		{
			// Data Viewer must not cleanup anything in the data manager
			// if it does not own the datsetHandle! This was getting called
			// during Data Viewer load before the dataset was created
			if (BaseAppManager.IsDataViewer && !doesOwnDatasetHandle)
				return;

			// The viewer returns early unless it owns the dataset. Otherwise the local lists are
			// dropped, the dictionaries emptied in place, and the dataset deleted in the data
			// manager last.
			if (traceDataVariables != null && traceDataVariables.Count > 0)
			{
				traceDataVariables.Clear();
				traceDataVariables = null;
			}

			if (allVariableDictionary != null)
			{
				allVariableDictionary.Clear();
			}

			timeDataHandle = null;

			if (traceDataHandles != null && traceDataHandles.Count > 0)
			{
				traceDataHandles.Clear();
				traceDataHandles = null;
			}

			if (allHandleDictionary != null)
			{
				allHandleDictionary.Clear();
			}

			// Nulling the handle makes HasData false from here on.
			if (datasetHandle != null)
			{
				DataManagerClientProxy.DeleteDataset(datasetHandle);
				datasetHandle = null;
			}
		}

		/// <summary>
		/// Only requests the stop. The delayed-start wait is cancelled, the loop is asked to cancel
		/// and woken from its sleep, and the completion handler then runs CleanUpAfterDatalog.
		/// </summary>
		public virtual void StopDatalog()
		{
			// Also cancels a start still waiting for its start time, whose worker then runs
			// cleanup itself.
			cancelStartEvent.Set();
			BaseAppService.AutomationAvailablity = true;

			if (datalogWorker != null)
			{
				datalogWorker.CancelAsync();
				if (datalogThreadSleepInterrupt != null)
					datalogThreadSleepInterrupt.Set();
			}

		}

		/// <summary>
		/// Do all the actual data collecting
		/// </summary>
		protected virtual void CollectData()
		{
			// Add the new time place holder
			newTraceData = new List<BaseDataLogTraceMeasurementData>();
		}

		/// <summary>
		/// Overwrites by key, so LastData always holds the newest value per trace. LastData comes
		/// from InitializeDatalog or OpenExistingDatalog.
		/// </summary>
		protected virtual void SetLastDataForTrace(string traceKey, double measData)
		{
			LastData[traceKey] = measData;
		}

		/// <summary>
		/// Do All the Datalog job
		/// </summary>
		protected virtual void DatalogWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// Rename Thread
			if (Thread.CurrentThread.Name == null)
				Thread.CurrentThread.Name = "Worker Thread (Meas Datalog - Instr Data Collection)";

			// Runs the whole session on the worker thread: setup, then one poll per sample period
			// until cancelled. COM and access-violation failures are reported as a lost
			// connection, and other errors go to the notification manager.
			try
			{
				// Without a connection the loop never runs, but the finally block still runs and
				// the completion handler cleans up.
				if (!BaseInstrumentManager.IsConnected)
					return;
				// Other instrument activity is stopped so logging has the instrument to itself;
				// cleanup starts it again.
				BaseAppManager.StopAllInstrumentActivity();

				// Store information about the instrument
				GetInstrumentSetupInformation();

				// Signalled again in the finally block, so a closing cleanup can wait for this
				// loop to leave.
				datalogControllerThreadEvent.Reset();

				// Creates the dataset, its handles and the per-run state before the first poll.
				InitializeDatalog();

				// sleepTime is the lag in ms behind the ideal schedule and nextTime is the ideal
				// elapsed time in ms. busy marks a lag of more than one full period, during which
				// collection is skipped.
				double sleepTime = 0.0;
				double nextTime = 0.0;
				double sleepTimeRaw;
				bool busy = false;
				DateTime startTime = DateTime.Now;
				DateTime curTime = startTime;
				List<DateTime> skippedPolls = new List<DateTime>{};
				Stopwatch sw = new Stopwatch();
				sw.Start();
				// Ends on a cancellation request from StopDatalog, from expiry or from a timing
				// fault.
				while ((!datalogStoppingInCloseCleanly) && (!datalogWorker.CancellationPending))
				{
					// Actual Sleep Time in MS
					sleepTimeRaw = DatalogSampleRate * 1000;

					DateTime startProcessTime = DateTime.Now;
					double loopSampleRate = DatalogSampleRate;

					// When busy, CollectData is skipped and newTraceData still holds the previous
					// poll's list, so those values are logged again with the new timestamp. The
					// skip is recorded for the fault check.
					if (!busy)
						CollectData();
					else
						skippedPolls.Add(DateTime.Now);

					// Captured once so the record and the limit check see the same list.
					List<BaseDataLogTraceMeasurementData> loopMeasData = newTraceData;

					// Fills nextRecord for this poll, and on the first poll sets the start stamp
					// that CheckForEndCondition needs.
					ProcessNewData(startProcessTime, loopMeasData);

					// Only queues the record; writing happens on the record-writer worker.
					WriteNextRecord();
					// Limits are checked per poll against this poll's values, not against the
					// stored record.
					CheckForLimitCondition(startProcessTime, loopMeasData);
					// Updates the time left and sets IsDatalogDurationExpired when it runs out.
					CheckForEndCondition();
					// Expiry only requests cancellation; the current pass still finishes, and the
					// loop condition ends it.
					if (IsDatalogDurationExpired)
					{
						datalogWorker.CancelAsync();
					}

					// 6. Figure out the sleep time
					// If it's canceling, don't use the sleep time.
					if (!datalogStoppingInCloseCleanly && !datalogWorker.CancellationPending)
					{
						// Whole milliseconds of lag are taken off this period's sleep and the
						// fraction is kept. With a 1 s rate and 12.4 ms of lag, the target becomes
						// 988 ms and the lag left is 0.4 ms.
						int msecBehind = (int)sleepTime;
						if (sleepTime > 1)
						{
							// if the accumulated lag is more than 1 msec, subtract that much from the sleep interval.
							// This might cause a negative sleep time, but at the moment, that behaviour is okay.
							sleepTimeRaw = loopSampleRate * 1000 - (int)sleepTime;
							sleepTime -= (int)sleepTime;
						}

						// The stopwatch has timed this pass's work since the last restart, and
						// that time also comes off the sleep: 988 ms minus 30 ms of work leaves a
						// 958 ms wait.
						sw.Stop();
						msecBehind += (int)sw.ElapsedMilliseconds;
						sleepTimeRaw -= sw.ElapsedMilliseconds;
						// A negative remainder means the pass overran the period, so there is no
						// sleep and, unless already busy, a fell-behind warning.
						if (sleepTimeRaw >= 0)
						{
							// Split into Int32-sized chunks as in the delayed start. Any wait ends
							// early when StopDatalog or cleanup sets the interrupt event.
							var MAXSLEEP = Int32.MaxValue;
							long n = (long)sleepTimeRaw / MAXSLEEP;
							long r = (long)sleepTimeRaw % MAXSLEEP;

							for (var i = 0; i < n; i++)
							{
								datalogThreadSleepInterrupt.WaitOne(TimeSpan.FromMilliseconds(MAXSLEEP));
							}
							datalogThreadSleepInterrupt.WaitOne((int)r);
						}
						else
						{
							// While busy, polls are being skipped instead, so no further warning
							// is raised.
							if (!busy)
							{
								if (WarnOnTimingFailure)
								{
									BaseNotificationManager.RaiseNotification(
										String.Format(BaseStrings.DataLog_FellBehindError, msecBehind, DatalogSampleRate * 1000, sleepTimeRaw * -1),
										CommonErrorSeverity.Warning, CommonErrorAnchorTags.BottomRibbonInstrumentErrorAnchor);
								}
							}
						}
						// Restarted after the sleep so the next pass measures only its own work.
						sw.Reset();
						sw.Start();
						curTime = DateTime.Now;

						// nextTime adds one period per pass. If the real elapsed time is beyond
						// it, the excess is added to the lag: at 0.5 s after four passes, nextTime
						// is 2000 ms, and 2030 ms actual adds 30 ms.
						nextTime += loopSampleRate * 1000;
						double elapsedMilliseconds = (curTime - startTime).TotalMilliseconds - nextTime;
						if (elapsedMilliseconds > 0)
						{
							sleepTime += elapsedMilliseconds;
						}
						busy = false;
						// Lag larger than one period skips the next collection to catch up.
						if (sleepTime > loopSampleRate * 1000) busy = true;

						// De-Age element out of skip Polls list with age 
						skippedPolls = DegradeSkippedList(skippedPolls);
						// Skips older than the degradation window are dropped first. More than
						// five left is a fault, which stops the run only when StopOnTimingFailure
						// is set.
						if (SkippedListFaultCheck(skippedPolls))
						{
							if (StopOnTimingFailure)
							{
								BaseNotificationManager.RaiseNotification(
									BaseStrings.DataLog_ExcessiveTimingFailure,
									CommonErrorSeverity.Error, CommonErrorAnchorTags.BottomRibbonInstrumentErrorAnchor, true);
								// Force the stop
								datalogWorker.CancelAsync();
							}
						}

						// Checked again after the sleep so an expiry found during this pass ends
						// the loop before another collection.
						if (IsDatalogDurationExpired)
						{
							// We can't trust the results obtained after an isOperationComplete query, and so there's no reason to enqueue them again. 
							// All subsequent calls to DoWork will return immediately.
							datalogWorker.CancelAsync();
						}
					}
				}

				// Normal exit; e.Result is set to true in the finally block.
				return;
			}
			catch (COMException comExcep)
			{
				// An instrument-level exception is taken as a lost connection and the run ends
				// with a false result.
				BaseInstrumentManager.ConnectionLost(comExcep.Message);
				BenchVueLogger.Instance.Log("[MeasDatalogManager] COMException Meas DoWork: {0}\n{1}", comExcep.Message, comExcep.StackTrace);
				e.Result = false;
			}
			catch (AccessViolationException avExcep)
			{
				BaseInstrumentManager.ConnectionLost(avExcep.Message);
				BenchVueLogger.Instance.Log("[MeasDatalogManager] AccessViolationException Meas DoWork: {0}\n{1}", avExcep.Message, avExcep.StackTrace);
				e.Result = false;
			}
			catch (Exception ex)
			{
				// Any other failure is reported and the run ends, still reaching cleanup through
				// the completion handler.
				BaseNotificationManager.HandleException(ex, false, "");
				e.Result = false;
			}
			finally
			{
				// Releases anything waiting on a delayed start or on the controller event,
				// whatever way the loop ended.
				cancelStartEvent.Set();
				datalogControllerThreadEvent.Set();
				// Only the catch blocks set false first, so any other exit reports true.
				e.Result = e.Result ?? true;
			}
		}

		/// <summary>
		/// Raised on the context that started the worker. Cleanup is skipped only on the closing
		/// path, yet DatalogStopped is raised either way.
		/// </summary>
		private void DatalogWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (datalogStoppingInCloseCleanly == false)
				CleanUpAfterDatalog();
			if (DatalogStopped != null)
				DatalogStopped(this, EventArgs.Empty);
		}

		/// <summary>
		/// Runs after the loop or after a cancelled delayed start. If the run produced data, it
		/// finishes and saves the dataset; otherwise it deletes it. The finally block restores idle
		/// state even if that fails.
		/// </summary>
		protected virtual void CleanUpAfterDatalog()
		{
			try
			{
				// Wakes any wait still pending so nothing sleeps on a run that has ended.
				cancelStartEvent.Set();
				if (datalogThreadSleepInterrupt != null)
					datalogThreadSleepInterrupt.Set();
				// On the closing path cleanup runs outside the completion handler, so it waits
				// here until the loop has left.
				if (datalogStoppingInCloseCleanly)
					datalogControllerThreadEvent.WaitOne();
				datalogWorker = null;
				datalogThreadSleepInterrupt = null;

				// Blocks until the record writer has drained the queue, so the final save includes
				// every queued record.
				recordWriterCompleteEvent.WaitOne();

				// Data exists only if a dataset was made and at least one point was stamped; a run
				// stopped before its first poll is deleted instead.
				if (datasetHandle != null && LastPoint != null)
				{
					lock (dataManagerAccess)
					{
						BenchVueLogger.Instance.Log("[MeasDatalogManager] Datalog Done at " + DateTime.Now);

						// Add the metadata to the file
						DataManagerClientProxy.AddMetadata(datasetHandle,
							StopTime.CreateInstance(LastTimeStamp)
							);

						// The stop-time metadata, previews and final save run under the data lock
						// so concurrent reads see a complete dataset.
						GeneratePreviewInDataManager();
						DataManagerClientProxy.AppendToSavedDataset(datasetHandle);
					}
				}
				else
				{
					// Removes an empty or never-filled dataset, for example from a start cancelled
					// while waiting.
					DeleteDataManagerObjects();
				}
			}
			catch (Exception ex)
			{
				BaseNotificationManager.HandleException(ex, false, "[MeasDatalogManager] Cleanup After Datalog: ");
			}
			finally
			{
				// Update the datalog state
				IsDatalogInProgress = false;
				// Always runs. Automation is turned back on, licensing is rechecked, instrument
				// activity restarts, and listeners get a "Stopped" run-control event.
				BaseAppService.AutomationAvailablity = true;
				BaseServiceLocator.BaseLicenseManager.CheckLicensing();
				BaseAppManager.StartAllInstrumentActivity();
				RaiseRunControlEvent(new RunControlArgs("Stopped"));
			}
		}

		/// <summary>
		/// Builds a new list of skips younger than degradationTimer. With a 5000 ms window, skips 1
		/// s and 4.9 s old stay and one 6 s old is dropped.
		/// </summary>
		protected virtual List<DateTime> DegradeSkippedList(List<DateTime> old)
		{
			List<DateTime> toLook = new List<DateTime> { };
			foreach (DateTime skip in old)
			{
				if ((DateTime.Now - skip).TotalMilliseconds < degradationTimer) toLook.Add(skip);
			}
			return toLook;
		}
		/// <summary>
		/// A count above the limit is needed, so six skips inside the window trip it and five do
		/// not.
		/// </summary>
		protected virtual bool SkippedListFaultCheck(List<DateTime> old)
		{
			// More than 5 skipped polls counts as a fault
			return (old.Count > NO_MEASUREMENT_COUNT_MAX);
		}
		/// <summary>
		/// Stamps every logged key with the same poll time as a file time into nextRecord. NaN
		/// readings are still logged but counted toward the missing-measurement stop.
		/// </summary>
		protected virtual void ProcessNewData(DateTime timestamp, List<BaseDataLogTraceMeasurementData> measData)
		{
			// MaxValue is the unset marker from InitializeDatalog, so only the first poll sets the
			// start stamp and writes the start-time metadata.
			if (DatalogStartStamp == DateTime.MaxValue)
			{
				BenchVueLogger.Instance.Log("[MeasDatalogManager] Datalog Started at " + timestamp);

				DatalogStartStamp = timestamp;

				// Add the metadata for the start of the datalog
				BVDataBundle startMetaData = new BVDataBundle();
				startMetaData.Add(DataManagerShared.StartTime.CreateInstance(DatalogStartStamp));
				DataManagerClientProxy.AddMetadata(datasetHandle, startMetaData);
			}
			// Normally null after WriteNextRecord; created here so each poll gets its own record.
			if (nextRecord == null)
			{
				nextRecord = new Dictionary<string, TracePoint<long, double>>();
			}

			// Keys come from the snapshot of checked traces taken at log start, so checking a
			// trace mid-run does not add a column.
			foreach (string key in DataloggedTraceKeys)
			{
				double measDataValue = GetValueForTraceKey(key, measData);
				// An error notification is raised on each missing reading until the run has been
				// stopped for them.
				if (Double.IsNaN(measDataValue))
				{
					// Something wrong..
					if (!AlreadyStoppedFromMissingMeasurements)
					{
						BaseNotificationManager.RaiseNotification(
							 String.Format(BaseStrings.DataLog_MissingMeasurementError, key),
							 CommonErrorSeverity.Error, CommonErrorAnchorTags.BottomRibbonInstrumentErrorAnchor);

					}
					// The count rises once per consecutive NaN poll for the key. The fifth in a
					// row stops the run through the bench app service, only once per run.
					if (noLatestMeasurementCount.ContainsKey(key))
					{
						noLatestMeasurementCount[key]++;
					}
					else
					{
						noLatestMeasurementCount[key] = 1;
					}

					if (noLatestMeasurementCount[key] >= NO_MEASUREMENT_COUNT_MAX)
					{
						if (!AlreadyStoppedFromMissingMeasurements)
						{
							AlreadyStoppedFromMissingMeasurements = true;
							BaseNotificationManager.RaiseNotification(
								BaseStrings.DataLog_StoppingDueToManyMissingMeasurements,
								CommonErrorSeverity.Error, CommonErrorAnchorTags.BottomRibbonInstrumentErrorAnchor);
							BaseAppService.BaseBenchAppService.Stop();
						}
					}
				}
				else
				{
					// A valid reading resets the streak, so scattered NaNs never reach the stop.
					noLatestMeasurementCount[key] = 0;
				}

				// The X value is the file time of the poll's start, the form LastTimeStamp and the
				// time column expect.
				TracePoint<long, double> tracePoint = new TracePoint<long, double>(timestamp.ToFileTime(), measDataValue);
				nextRecord.Add(key, tracePoint);

				// Ends as the last key's point; all keys share the timestamp, which is what
				// LastTimeStamp uses.
				LastPoint = tracePoint;

				// Runs for NaN readings too, and the last data keeps the NaN.
				UpdateMaxValuesForTraces(key, measDataValue);
				SetLastDataForTrace(key, measDataValue);
			}
		}

		/// <summary>
		/// Returns the first entry whose key matches exactly and case-sensitively. A null or empty
		/// list, or no match, gives NaN, which callers treat as missing.
		/// </summary>
		protected virtual double GetValueForTraceKey(string traceKey, List<BaseDataLogTraceMeasurementData> measData)
		{
			if (measData == null || measData.Count == 0)
				return double.NaN;

			foreach (BaseDataLogTraceMeasurementData mData in measData)
			{
				if (String.Compare(mData.Key, traceKey) == 0)
					return mData.CurrentValue;
			}
			return Double.NaN;
		}

		/// <summary>
		/// The first value for a key becomes its maximum even if NaN. Later comparisons against NaN
		/// are false, so a NaN maximum stays and a NaN reading never replaces a number.
		/// </summary>
		protected virtual void UpdateMaxValuesForTraces(String traceKey, double measData)
		{
			if (maxValueOfTrace.ContainsKey(traceKey))
			{
				double maxValue = maxValueOfTrace[traceKey];
				if (measData > maxValue)
				{
					maxValueOfTrace[traceKey] = measData;
				}
			}
			else
			{
				maxValueOfTrace[traceKey] = measData;
			}
		}

		/// <summary>
		/// Tests one selected trace per poll against the lower and upper rules separately. Any
		/// breach beeps each time, emails once per run and runs the batch file once per run.
		/// </summary>
		protected virtual void CheckForLimitCondition(DateTime timestamp, List<BaseDataLogTraceMeasurementData> measData)
		{
			// Check if we are enabled
			if (IsLimitEnabled && SelectedLimitTraceKey != null)
			{
				// Iterate through the measured data looking for the matching key for limit
				bool sendNotification = false;
				// When both limits break in the same poll, the upper message is assigned last and
				// is the one emailed.
				string notificationIdentifier = "";
				// A key missing from this poll gives NaN: it fails the normal comparisons and
				// counts only in upper overload mode.
				double measDataVal = GetValueForTraceKey(SelectedLimitTraceKey, measData);
				
				//Check over/underload on trace
				if (LowerLimitOverload)
				{
					// In lower overload mode the numeric lower limit is ignored; only values at or
					// below -9.9e+37 or negative infinity break it.
					if (measDataVal <= -9.9e+37 || Double.IsNegativeInfinity(measDataVal))
					{
						sendNotification = true;
						notificationIdentifier = String.Format(BaseStrings.LimitLowerNotificationSignalIdentifier, 
							SelectedLimitTraceKey + " : " + measDataVal, 
							BaseStrings.MinusOverload);
					}
				}
				else
				{
					// For example, with a lower limit of 1.0 a reading of 0.8 breaks the limit and
					// 1.0 does not.
					if (measDataVal < LowerLimit)
					{
						sendNotification = true;
						notificationIdentifier = String.Format(BaseStrings.LimitLowerNotificationSignalIdentifier,
							 SelectedLimitTraceKey + " : " + measDataVal, 
							 LowerLimit.ToString());
					}
				}

				//Check over/uunder limit
				if (UpperLimitOverload)
				{
					// In upper overload mode, values at or above 9.9e+37, positive infinity and
					// NaN break the limit, and the numeric upper limit is ignored.
					if (measDataVal >= 9.9e+37 || Double.IsPositiveInfinity(measDataVal) || Double.IsNaN(measDataVal))
					{
						sendNotification = true;
						notificationIdentifier = String.Format(BaseStrings.LimitUpperNotificationSignalIdentifier, 
							SelectedLimitTraceKey + " : " + measDataVal, 
							BaseStrings.PlusOverload);
					}
				}
				else
				{
					// A reading equal to the upper limit passes; only greater values break it.
					if (measDataVal > UpperLimit)
					{
						sendNotification = true;
						notificationIdentifier = String.Format(BaseStrings.LimitUpperNotificationSignalIdentifier,
							 SelectedLimitTraceKey + " : " + measDataVal, 
							 UpperLimit.ToString()); ;
					}
				}

				// The beep repeats on every breaching poll, unlike the email and batch file.
				if (sendNotification)
				{
					if (IsSystemBeep)
					{
						SystemSounds.Beep.Play();
					}

					// Send an email
					if (!didSendEmailNotification && IsEmailNotification)
					{
						// Build out an alert
						string subject = String.Format(BaseStrings.LimitNotificationEmailSubject, BaseAppManager.Title, SelectedLimitTraceKey, measDataVal);
						// The body template is filled with the app title, the breach text, the
						// poll time, the app name and the instrument address. Literal backslash-n
						// pairs in it are turned into HTML line breaks.
						string body = BaseStrings.LimitNotificationEmailBody;
						body = String.Format(body, BaseAppManager.Title, notificationIdentifier,
							timestamp.ToLongDateString() + " " + timestamp.ToLongTimeString(),
							BaseConstants.ApplicationDisplayName,
							BaseInstrumentManager.InstrumentResource.Instrument.Address);
						body = body.Replace(@"\n", "<br>");
						// Send notification
						Encoding enc = Encoding.UTF8;
						// Sent through the notification service as UTF-8 HTML-ready text; the
						// result comes back later in NotificationServiceProxy_SendEmailCompleted.
						notificationServiceProxy.SendEmail(subject, body, enc, null, false);
						didSendEmailNotification = true;
					}

					// Run a batch file
					if (IsBatchFile && !didRunBatchFile)
					{
						// RunBatchFile sets didRunBatchFile itself, so the file runs once per log.
						RunBatchFile();
					}
				}
			}
		}

		/// <summary>
		/// True only when stored settings enable custom or client mail and name a recipient.
		/// </summary>
		public virtual bool CheckEmailSettings()
		{
			EmailSettings settings = notificationServiceProxy.RecallEmailSettings();
			if (settings != null)
			{
				if (settings.UseCustom || settings.UseOutlook)
				{
					if (!String.IsNullOrEmpty(settings.Recipient))
						return true;
				}
			}

			// Is Data Viewer and therefore should have gotten popup error
			if (BaseAppManager.IsDataViewer == false && IsEmailNotification && IsLimitEnabled)
			{
				// Outside the viewer, the warning is shown only when email alerts and limit
				// testing are both on.
				BaseNotificationManager.RaiseNotification(
					BaseStrings.Export_EmailImageEmailNoSettings,
					CommonErrorSeverity.Warning);
			}

			return false;
		}

		/// <summary>
		/// method for running batch file
		/// </summary>
		protected virtual void RunBatchFile()
		{
			// The batch file runs on its own thread so the logging loop keeps its timing while the
			// script runs.
			try
			{
				if ((BatchFilePath != string.Empty) && File.Exists(BatchFilePath))
				{
					// The flag is set before the thread starts, so a breach on the next poll does
					// not start a second run.
					didRunBatchFile = true;
					var t = new Thread(RunBatch) { Name = BatchFilePath };
					t.Start();
				}
			}
			catch (Exception ex)
			{
				BaseNotificationManager.HandleException(ex, false, "");
			}
		}

		/// <summary>
		/// Actually run the batch file
		/// </summary>
		protected virtual void RunBatch()
		{
			try
			{
				if ((BatchFilePath != string.Empty) && File.Exists(BatchFilePath))
				{
					// For a path such as C:\a b\x.bat the arguments are /c ""C:\a b\x.bat"". cmd
					// strips the outer pair of quotes and leaves the path quoted, so spaces work.
					var info = new ProcessStartInfo("cmd.exe", "/c \"\"" + BatchFilePath + "\"\"")
					{
						CreateNoWindow = false,
						UseShellExecute = false
					};
					Process notification = Process.Start(info);
					// Waits for the script so the process handle is released afterwards; only this
					// helper thread blocks.
					notification.WaitForExit();
					notification.Close();
				}
			}
			catch (Exception ex)
			{
				BaseNotificationManager.HandleException(ex, false, "");
			}
		}

		/// <summary>
		/// For when you need to know info much later (e.g. after the instrument has been closed)
		/// </summary>
		protected virtual void SetupExportTraceInfo()
		{
			// Snapshots checked trace keys in Traces order. Logging, export and the viewer all use
			// this list later, even after traces change or the instrument closes.
			DataloggedTraceKeys = new List<string>();
			foreach (BaseDatalogTrace trace in Traces)
			{
				if (trace.IsChecked)
				{
					DataloggedTraceKeys.Add(trace.Key);
				}
			}
		}

		/// <summary>
		/// Initialize all the data for the datalog
		/// </summary>
		protected virtual void InitializeDatalog()
		{
			// Sets all per-run state, then creates the dataset named after the current filename.
			// It adds a shared Time column and, for each checked trace, a data column and a
			// variable linking it to Time.
			DatalogStartStamp = DateTime.MaxValue;
			IsDatalogDurationExpired = false;

			LastSampleRate = DatalogSampleRate;
			// A new event per run, so a set from an earlier stop does not cut the first sleep
			// short.
			datalogThreadSleepInterrupt = new ManualResetEvent(false);

			maxValueOfTrace = new Dictionary<string, double>();

			LastData = new Dictionary<string, double>();

			LastPoint = null;
			nextRecord = null;
			dataSaveLastTime = new DateTime(0);
			// Re-arms the once-per-run email and batch-file actions.
			didSendEmailNotification = false;
			didRunBatchFile = false;

			// Must come before the first poll, because ProcessNewData iterates
			// DataloggedTraceKeys.
			SetupExportTraceInfo();

			// Fills datasetPath, which also makes DiskSpaceUpdateHandler start acting.
			datasetPath = Constant.DatalogDirectoryForApp(BaseConstants.DocumentsDirectory);
			datasetName = DatalogFilename.Filename;
			// Created before the loop; if the run produces no data, cleanup deletes it.
			datasetHandle = DataManagerClientProxy.CreateDataset(datasetPath, DatalogFilename.Filename);

			traceDataHandles = new List<DataHandle>();
			traceDataVariables = new List<VarHandle>();
			allVariableDictionary = new Dictionary<string, VarHandle>();
			allHandleDictionary = new Dictionary<string, DataHandle>();

			// Add the common time axis
			timeDataHandle = DataManagerClientProxy.CreateData(datasetHandle, DataSetTimeName, false);
			// The time handle is stored under "Time" in the same dictionary as the traces; the
			// record writer adds it to every batch.
			allHandleDictionary.Add(DataSetTimeName, timeDataHandle);

			// Time axis labelled "Time" in seconds; LoadTraceInfo reads these back in the viewer.
			BVDataBundle timeMetaData = new BVDataBundle();
			timeMetaData.Add(AxisLabel.CreateInstance(DataSetTimeName));
			timeMetaData.Add(AxisUnit.CreateInstance(UnitEnum.VAL_UNIT_S));
			DataManagerClientProxy.AddMetadata(timeDataHandle, timeMetaData);

			// Trace keys become column and variable names, so two checked traces with the same key
			// make the dictionary Add throw.
			foreach (BaseDatalogTrace newTrace in Traces)
			{
				if (newTrace.IsChecked)
				{
					// Create the new handle
					DataHandle newDataHandle = DataManagerClientProxy.CreateData(datasetHandle, newTrace.Key, false);
					traceDataHandles.Add(newDataHandle);
					allHandleDictionary.Add(newTrace.Key, newDataHandle);

					// Create the new variable
					VarHandle newVarHandle = DataManagerClientProxy.CreateVariable(datasetHandle, newTrace.Key);
					// Each variable plots its own data column against the shared time column.
					traceDataVariables.Add(newVarHandle);
					allVariableDictionary.Add(newTrace.Key, newVarHandle);

					// Set the indendent and dependent data
					DataManagerClientProxy.AddIndependentData(newVarHandle, timeDataHandle);
					DataManagerClientProxy.AddDependentData(newVarHandle, newDataHandle);
					
					// Add the metadata
					BVDataBundle traceMetaData = new BVDataBundle();
					traceMetaData.Add(TraceID.CreateInstance(newTrace.Key));
					traceMetaData.Add(newTrace.Units);
					traceMetaData.Add(TraceType.CreateInstance(TraceType.TraceTypeEnum.Continuous));
					DataManagerClientProxy.AddMetadata(newVarHandle, traceMetaData);
				}
			}

			// Add some of the metaData
			BVDataBundle datasetMetaData = CreateDatasetMetaData();
			// Added last because the channel count and configuration depend on the handles and
			// settings set above.
			DataManagerClientProxy.AddMetadata(datasetHandle, datasetMetaData);

		}

		/// <summary>
		/// Any additional meta data that you would want to add will go here
		/// </summary>
		/// <returns></returns>
		protected virtual BVDataBundle CreateDatasetMetaData()
		{
			// Needs a non-null instrument resource. HWChannelCount is the number of trace columns,
			// and the configuration XML and sample rate are read back by LoadDatasetConfiguration
			// in the viewer.
			BVDataBundle datasetMetaData = new BVDataBundle {
				CustomStringMetadata.CreateCustomMetadata("Data logged by", "Keysight BenchVue"),
				ApplicationID.CreateInstance(BaseConstants.ApplicationId)
			};

			Instrument instrumentResource = BaseInstrumentManager.InstrumentResource.Instrument;
			datasetMetaData.Add(InstrumentAddress.CreateInstance(instrumentResource.Address));
			datasetMetaData.Add(InstrumentModel.CreateInstance(instrumentResource.ModelNumber));
			datasetMetaData.Add(InstrumentSerialNo.CreateInstance(instrumentResource.SerialNumber));
			datasetMetaData.Add(InstrumentFirmwareVersion.CreateInstance(instrumentResource.FirmwareVersion));

			// The version recorded is that of the assembly calling this method.
			string version = Assembly.GetCallingAssembly().GetName().Version.ToString();
			datasetMetaData.Add(CustomLongMetadata.CreateCustomMetadata("HWChannelCount", traceDataHandles.Count));
			datasetMetaData.Add(CustomStringMetadata.CreateCustomMetadata("Version", version));
			datasetMetaData.Add(CustomStringMetadata.CreateCustomMetadata("Configuration", GetApplicationConfiguration()));
			datasetMetaData.Add(CustomDoubleMetadata.CreateCustomMetadata(MetaDataDatalogSampleRateKey, DatalogSampleRate));
			return datasetMetaData;
		}

		/// <summary>
		/// Only empties the list when it exists.
		/// </summary>
		protected virtual void ClearMeasurementStreamMeasurements()
		{
			if (DataloggedTraceKeys != null)
			{
				DataloggedTraceKeys.Clear();
			}
		}
		#endregion

		#region DataViewer Methods
		/// <summary>
		/// When you want to open an existing data log
		/// </summary>
		public virtual void OpenExistingDatalog(string filename)
		{
			// Resets all collections, splits the file name (C:\logs\run1.hdf5 gives C:\logs and
			// run1) and starts the restore. Loading ends on the tracking worker.
			try
			{
				// Initialize for next time
				traceDataHandles = new List<DataHandle>();
				traceDataVariables = new List<VarHandle>();
				allVariableDictionary = new Dictionary<string, VarHandle>();
				allHandleDictionary = new Dictionary<string, DataHandle>();
				Traces = new List<BaseDatalogTrace>();
				LastData = new Dictionary<string, double>();

				// Open the file, need: file path, file name
				datasetPath = Path.GetDirectoryName(filename);
				datasetName = Path.GetFileNameWithoutExtension(filename);
				OpenDatalog();
			}
			catch (BenchVueException ex) when (ex.ErrorCode == -8006)
			{
				// Outside a WPF application this code is benign and the method simply returns.
				if (ex.ErrorCode == -8006)
				{
					// This is an acceptable error for when the File -> Open is encountered, after a file just recently loaded.
					// This is for BenchVue GUI , where a file that was loaded when Data View was started, gets loaded again from File->Open when Data View is already open
					if (Application.Current != null && Application.Current.Dispatcher != null)
					{
						BaseAppManager.CloseApplication();
					}
					// Otherwise, just let the method end... benign for other clients of this class.
				}
			}
			catch (Exception ex)
			{
				// A random number appended to the key gives each failure its own blackout entry.
				BaseBlackout blackout = new ExceptionBlackout("DatalogDataViewerUnrecoverable", ex);
				BaseBlackoutManager.ShowBlackout("DatalogDataViewerUnrecoverable" + new Random().Next(), blackout);
				BenchVueLogger.Instance.Log("[MeasDatalogManager] Open Existing Datalog: {0}\n{1}", ex.Message, ex.StackTrace);
			}
		}

		/// <summary>
		/// Common method for opening either an existing data log, or one that you just created
		/// </summary>
		protected virtual void OpenDatalog()
		{
			// Load the dataset
			lock (this)
			{
				// Check to see if this is already open
				datasetHandle = DataManagerClientProxy.GetInMemoryDataset(datasetPath, datasetName);
				// A dataset already in memory under this path and name raises -8006, which
				// OpenExistingDatalog handles.
				if (datasetHandle != null)
					throw new BenchVueException(-8006);

				// Now actually create the handle
				try
				{
					datasetHandle = DataManagerClientProxy.CreateDataset(datasetPath, datasetName);
				}
				catch (DataManagerException dme)
				{
					// A data manager file-open error becomes BenchVueException -7008; any other
					// error is wrapped with its message and stack trace.
					if (dme.ErrorNumber == DataManagerException.ErrorNumberEnum.FileOpen)
					{
						// File is already open in BenchVue
						throw new BenchVueException(-7008);
					}
					throw new BenchVueException(dme.Message, dme.StackTrace);
				}

				try
				{
					// The restore runs asynchronously; the tracker polls it and ownership is
					// claimed as soon as it starts.
					DataManagerClientProxy.RestoreDatasetAsync(datasetHandle);
					TrackOpenDatasetProgress();
					doesOwnDatasetHandle = true;
				}
				catch (Exception ex)
				{
					// A failure to start restoring or tracking aborts the restore and is reported
					// without rethrowing.
					DataManagerClientProxy.AbortDatasetRestore(datasetHandle);
					BaseNotificationManager.HandleException(ex, false, "[MeasDatalogManager] OpenDatalog: ");
				}
			}
		}

		/// <summary>
		/// Only clears the flag; the tracking worker notices it on its next poll, aborts and closes
		/// the viewer.
		/// </summary>
		public void CancelLoadDataset()
		{
			restorationInProgress = false;
		}

		/// <summary>
		/// Updates the progress bar inside of the Blackout
		/// </summary>
		/// <param name="value"> Value between 0 and 100</param>
		protected virtual void UpdateBlackoutProgressBar(int value)
		{
			// The blackout must already be shown under this key, which TrackOpenDatasetProgress
			// does before starting its worker.
			BaseBlackoutManager.GetBlackout("LoadingDataLogFile").Progress = value;
			BaseBlackoutManager.UpdateBlackout("LoadingDataLogFile");
		}

		/// <summary>
		/// During opening a dataset in the data manager, there is some processing that is done asynchronously.
		/// Need to check periodically to see what's going on, and when it's done, complete the mission.
		/// Also, check whether the user has requested cancellation, and abort the job in this case.
		/// 
		/// </summary>
		protected virtual void TrackOpenDatasetProgress()
		{
			// Polls restore progress on a worker every 500 ms until 100% or until cancelled. It
			// then checks and loads the dataset on the UI thread and hides the loading blackout
			// whatever the outcome.
			BackgroundWorker track = new BackgroundWorker();
			track.DoWork += (object s, DoWorkEventArgs e) =>
			{
				if (Thread.CurrentThread.Name == null)
					Thread.CurrentThread.Name = "Worker Thread (Track Open Datalog)";

				try
				{
					int percentComplete = DataManagerClientProxy.GetDatasetFileOperationPercentComplete(datasetHandle);

					// Set only once the worker runs; CancelLoadDataset clears it to stop the poll.
					restorationInProgress = true;

					if (percentComplete < 100)
					{
						UpdateBlackoutProgressBar(percentComplete);
						// Each poll updates the progress bar, so the bar ends at 100 when the
						// restore completes.
						while (percentComplete != 100 && restorationInProgress)
						{
							percentComplete = DataManagerClientProxy.GetDatasetFileOperationPercentComplete(datasetHandle);
							UpdateBlackoutProgressBar(percentComplete);
							Thread.Sleep(500);
						}
					}

					// Cancelled: the restore is aborted, the handle dropped and the viewer
					// instance closed, since nothing is loaded.
					if (restorationInProgress == false)
					{
						DataManagerClientProxy.AbortDatasetRestore(datasetHandle);
						datasetHandle = null;
						// Close this data viewer instance, since nothing is loaded
						MainMessageBus.Instance.Bus.Publish(new ApplicationKillMessage());
					}
					else
					{
						// Only do this if this operation was not requested to be cancelled
						Application.Current.Dispatcher.Invoke((System.Action)(() =>
						{
							// Dataset metadata is read on the UI thread along with the rest of the
							// load, since it fills UI-bound state.
							BVDataBundle metadata = DataManagerClientProxy.GetMetadata(datasetHandle);

							// Datasets not marked with this application's id are deleted and
							// reported as -8005.
							if (DataManagerClientInterface.DataManagerUtility.IsBenchVueDataset(metadata, BaseConstants.ApplicationId) == false)
							{
								DeleteDataset();

								BenchVueException error = new BenchVueException(-8005);
								BaseNotificationManager.RaiseNotification(error);
							}
							else
							{
								// Handles first, then configuration, which sets DatalogSampleRate
								// before LastSampleRate copies it below.
								LoadDataset(datasetHandle);
								LoadDatasetConfiguration();

								// Setup Instrument Resource
								var instrument = new Instrument();

								// Instrument details come only from metadata present; missing
								// entries stay at the Instrument defaults.
								if (metadata.ContainsMetadata<InstrumentAddress>())
								{
									instrument.Address = metadata.Get<InstrumentAddress>().Value;
								}
								if (metadata.ContainsMetadata<InstrumentModel>())
								{
									instrument.ModelNumber = metadata.Get<InstrumentModel>().Value;
								}
								if (metadata.ContainsMetadata<InstrumentSerialNo>())
								{
									instrument.SerialNumber = metadata.Get<InstrumentSerialNo>().Value;
								}
								if (metadata.ContainsMetadata<InstrumentFirmwareVersion>())
								{
									instrument.FirmwareVersion = metadata.Get<InstrumentFirmwareVersion>().Value;
								}

								// A fresh resource built from metadata lets export and filename
								// code work without a live connection.
								BaseInstrumentManager.InstrumentResource = new InstrumentResource();
								BaseInstrumentManager.InstrumentResource.Instrument = instrument;

								LastSampleRate = DatalogSampleRate;

								// Builds Traces from the loaded variables and refreshes
								// DataloggedTraceKeys.
								LoadTraceInfo();

								// The first variable gives the start stamp from index 0 and
								// LastPoint from its last index; with 1000 points that is index
								// 999. Each variable's last value goes into LastData.
								if (traceDataVariables != null && traceDataVariables.Count() > 0)
								{
									long timestamp = 0;
									double data = 0;
									DataManagerClientProxy.GetDataAtIndex(traceDataVariables[0], 0, out timestamp, out data);
									DatalogStartStamp = DateTime.FromFileTime(timestamp);

									long lastpoint = DataManagerClientProxy.TotalDataPoints(traceDataVariables[0]);
									DataManagerClientProxy.GetDataAtIndex(traceDataVariables[0], lastpoint - 1, out timestamp, out data);
									LastPoint = new TracePoint<long, double>(timestamp, data);

									foreach (VarHandle varHandle in traceDataVariables)
									{
										long numPoints = DataManagerClientProxy.TotalDataPoints(varHandle);
										DataManagerClientProxy.GetDataAtIndex(varHandle, numPoints - 1, out timestamp, out data);
										LastData.Add(varHandle.Name, data);
									}
								}

								// The extension is dropped from the dataset name so the name
								// matches what saving would compile.
								DatalogFilename.Filename = Path.GetFileNameWithoutExtension(datasetHandle.Name);

								if (DataViewerLoadCompleted != null)
									DataViewerLoadCompleted(this, null);
							}
						}));
					}
				}
				catch (Exception ex)
				{
					// Any load failure deletes the dataset when owned and reports the error.
					DeleteDataset();
					BaseNotificationManager.HandleException(ex, false, "[MeasDatalogManager] TrackOpenDataset: ");
				}
				finally
				{
					BaseBlackoutManager.HideBlackout("LoadingDataLogFile");
				}
			};
			// Shown before the worker starts so its first progress update finds the blackout.
			BaseBlackoutManager.ShowBlackout("LoadingDataLogFile", new LoadingDataLogFileBlackout(true));
			track.RunWorkerAsync();
		}

		/// <summary>
		/// Under the data lock, the dataset is deleted only if owned; the handle and ownership are
		/// always cleared, even when deletion fails.
		/// </summary>
		protected virtual void DeleteDataset()
		{
			lock (dataManagerAccess)
			{
				if (doesOwnDatasetHandle)
				{
					try
					{
						DataManagerClientProxy.DeleteDataset(datasetHandle);
					}
					catch (Exception ex)
					{
						BaseNotificationManager.HandleException(ex, false, "[MeasDatalogManager] DeleteDataset: ");
					}
				}
				datasetHandle = null;
				doesOwnDatasetHandle = false;
			}
		}

		/// <summary>
		/// Loads the initial Dataset, prior to loading the configuration
		/// </summary>
		/// <param name="oDatasetHandle"></param>
		protected virtual void LoadDataset(DatasetHandle oDatasetHandle)
		{
			// Load the meta information
			List<string> dataList = null;
			List<string> variableList = null;

			// Emptied in place; OpenExistingDatalog has already created fresh lists for these.
			traceDataHandles.Clear();
			traceDataVariables.Clear();
			allVariableDictionary.Clear();
			allHandleDictionary.Clear();

			// Sort out the Time data handle
			timeDataHandle = DataManagerClientProxy.GetDataByName(oDatasetHandle, DataSetTimeName);
			// A dataset without a Time column is not a log this code can read and is rejected with
			// -8005.
			if (timeDataHandle == null)
				throw new BenchVueException(-8005);
			allHandleDictionary.Add(DataSetTimeName, timeDataHandle);

			// Load data handles
			dataList = DataManagerClientProxy.GetDataList(oDatasetHandle);

			// Every column except Time is taken as a trace column and keyed by its name.
			foreach (string dataName in dataList)
			{
				DataHandle newDataHandle = DataManagerClientProxy.GetDataByName(oDatasetHandle, dataName);
				// Ignore the time data
				if (dataName != DataSetTimeName)
				{
					// Add the new handle
					traceDataHandles.Add(newDataHandle);
					allHandleDictionary.Add(dataName, newDataHandle);
				}
			}

			// Load variables
			variableList = DataManagerClientProxy.GetVariableList(oDatasetHandle);

			// Variables are keyed by name too. This dictionary is what every read and export
			// method looks up trace keys in.
			foreach (string varName in variableList)
			{
				VarHandle newVarHandle = DataManagerClientProxy.GetVariableByName(oDatasetHandle, varName);

				// Ignore the indendent data
				if (varName != DataSetTimeName)
				{
					// Add the new handle
					traceDataVariables.Add(newVarHandle);
					allVariableDictionary.Add(varName, newVarHandle);
				}
			}
		}

		protected virtual void LoadDatasetConfiguration()
		{
			// The sample rate is taken first when present. A missing bundle or Configuration
			// entry, or a loader result other than 0, raises -8005; parse errors from the loader
			// propagate.
			BVDataBundle metadata = DataManagerClientProxy.GetMetadata(datasetHandle);
			if (metadata != null && metadata.ContainsKey(MetaDataDatalogSampleRateKey))
			{
				DatalogSampleRate = ((CustomDoubleMetadata)metadata.GetValue(MetaDataDatalogSampleRateKey)).Value;
			}
			if (metadata == null)
				throw new BenchVueException(-8005);

			if (!metadata.ContainsKey("Configuration"))
				throw new BenchVueException(-8005);

			// The configuration is the XML string that GetApplicationConfiguration stored when
			// logging began.
			string configuration = ((CustomStringMetadata)metadata.GetValue("Configuration")).Value;

			// Do some setup
			byte[] encodedConfig = Encoding.Unicode.GetBytes(configuration);
			if (encodedConfig == null)
				throw new BenchVueException(-8005);

			// Try to parse the configuration metadata
			MemoryStream stream = new MemoryStream(encodedConfig, false);
			// The XML is re-encoded as UTF-16 to match the encoding used when it was written.
			XmlReader reader = XmlReader.Create(stream);
			int result = ConfigLoaderFunction(reader);
			stream.Close();

			if (result != 0)
				throw new BenchVueException(-8005);
		}

		/// <summary>
		/// Serialises the settings through ConfigSerializerFunction into UTF-16 XML in memory and
		/// returns it as a trimmed string for the Configuration metadata entry.
		/// </summary>
		protected virtual string GetApplicationConfiguration()
		{
			// Send serialized configuration via a stream.
			String serializedConfig = "";
			MemoryStream stream = new MemoryStream();
			var writerSettings = new XmlWriterSettings
			{
				OmitXmlDeclaration = true,
				Encoding = Encoding.Unicode
			};
			XmlWriter writer = XmlWriter.Create(stream, writerSettings);
			ConfigSerializerFunction(writer);
			writer.Close();

			// With Encoding.Unicode the writer emits a byte-order mark, and
			// Encoding.Unicode.GetString keeps it as the first character of the string.
			byte[] arrayOfBytes = stream.ToArray();
			serializedConfig = Encoding.Unicode.GetString(arrayOfBytes);
			// The string starts with an extra leading character, which causes the parsing of the configuration to choke,
			// so drop it.
			serializedConfig = serializedConfig.Substring(1, serializedConfig.Length - 1);
			serializedConfig = serializedConfig.Trim();
			arrayOfBytes = null;
			stream.Close();
			return serializedConfig;
		}

		/// <summary>
		/// Writes one Meta-Data element of text values in the invariant culture.
		/// ConfigLoaderFunction reads them back by element name, so the two must change together.
		/// It returns 0.
		/// </summary>
		public virtual int ConfigSerializerFunction(XmlWriter writer)
		{
			// We will do our serialization in the invariant culture so that the exchange happens in US formats
			// regardless of our regional settings so that it can be loaded back into a locale independent XML file
			CultureInfo currentCulture = Utility.SetThreadToCulture(CultureInfo.InvariantCulture);

			// Every value is written as text so the loader can parse each with the matching Parse
			// call.
			writer.WriteStartDocument();
			writer.WriteStartElement("Meta-Data");

			writer.WriteStartElement("StartTimeSetting");
			// The start time is stored as file-time ticks and restored with DateTime.FromFileTime.
			writer.WriteValue(StartTime.ToFileTime().ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("DatalogSampleRate");
			// The run's LastSampleRate is written under the DatalogSampleRate element name.
			writer.WriteValue(LastSampleRate.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("IsCustomSampleRateEnabled");
			writer.WriteValue(IsCustomSampleRateEnabled.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("StartCondition");
			writer.WriteValue(((int)DatalogStartCondition).ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("EndCondition");
			writer.WriteValue(((int)DatalogEndCondition).ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("Duration");
			writer.WriteValue(DatalogDuration.TotalSeconds.ToString());
			writer.WriteEndElement();

			// The filename model writes its own FilenameModel element, which the loader hands back
			// to FilenameModel.
			if (DatalogFilename != null)
			{
				DatalogFilename.SaveStateToXML(writer);
			}

			// Read back into IsDataViewerAdvancedDatalogAvailable, so the viewer keeps its own
			// license flag separate from the logged one.
			writer.WriteStartElement("IsAdvancedDatalogAvailable");
			writer.WriteValue(IsAdvancedDataloggingAvailable.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("IsLimitEnabled");
			writer.WriteValue(IsLimitEnabled.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("LimitMeasurement");
			writer.WriteValue(SelectedLimitTraceKey);
			writer.WriteEndElement();

			writer.WriteStartElement("UpperLimit");
			writer.WriteValue(UpperLimit.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("UpperLimitOverload");
			writer.WriteValue(UpperLimitOverload.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("LowerLimit");
			writer.WriteValue(LowerLimit.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("LowerLimitOverload");
			writer.WriteValue(LowerLimitOverload.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("BatchFilePath");
			writer.WriteValue(BatchFilePath);
			writer.WriteEndElement();

			writer.WriteStartElement("IsBatchFile");
			writer.WriteValue(IsBatchFile.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("IsSystemBeep");
			writer.WriteValue(IsSystemBeep.ToString());
			writer.WriteEndElement();

			writer.WriteStartElement("IsEmailNotification");
			writer.WriteValue(IsEmailNotification.ToString());
			writer.WriteEndElement();

			writer.WriteEndDocument();

			// The thread culture set at entry is restored before returning.
			Utility.ReturnThreadToCulture(currentCulture);

			return 0;
		}

		/// <summary>
		/// Walks every start element. For simple values it reads once more to reach the text node
		/// and parses it in the invariant culture. Unknown elements are skipped and the result is
		/// always 0.
		/// </summary>
		public virtual int ConfigLoaderFunction(XmlReader reader)
		{
			// We will do our deserialization in the invariant culture to ensure that we parse the XML in US locale
			// regardless of our current culture setting
			CultureInfo currentCulture = Utility.SetThreadToCulture(CultureInfo.InvariantCulture);

			while (reader.Read())
			{
				if (reader.IsStartElement())
				{
					string name = reader.Name;

					switch (name)
					{
						case "DatalogSampleRate":
							// The extra Read moves the reader from the element to its text, whose
							// Value holds the number.
							reader.Read();
							double newSampleRate = Double.Parse(reader.Value.Trim());
							DatalogSampleRate = newSampleRate;
							break;

						case "IsCustomSampleRateEnabled":
							reader.Read();
							bool enabled = Boolean.Parse(reader.Value.Trim());
							IsCustomSampleRateEnabled = enabled;
							break;

						case "StartTimeSetting":
							reader.Read();
							// Inverse of the file-time string written by ConfigSerializerFunction.
							DateTime startTime = DateTime.FromFileTime(long.Parse(reader.Value.Trim()));
							StartTime = startTime;
							break;

						case "StartCondition":
							reader.Read();
							DatalogStartConditions startCondition = (DatalogStartConditions)int.Parse(reader.Value.Trim());
							DatalogStartCondition = startCondition;
							break;

						case "EndCondition":
							reader.Read();
							DatalogEndConditions endCondition = (DatalogEndConditions)int.Parse(reader.Value.Trim());
							DatalogEndCondition = endCondition;
							break;

						case "Duration":
							reader.Read();
							double duration = double.Parse(reader.Value.Trim());
							DatalogDuration = TimeSpan.FromSeconds(duration);
							break;

						// The filename model reads its own element from the current reader
						// position.
						case "FilenameModel":
							// Can create easier if self is already available
							_DatalogFilename = FilenameModel.LoadStateFromXML(reader);
							break;

						case "IsAdvancedDatalogAvailable":
							reader.Read();
							bool isAdvancedDataloggingAvailable = Boolean.Parse(reader.Value.Trim());
							// Sets the viewer flag, not IsAdvancedDataloggingAvailable, so a
							// loaded file does not change this session's license state.
							IsDataViewerAdvancedDatalogAvailable = isAdvancedDataloggingAvailable;
							break;

						case "IsLimitEnabled":
							reader.Read();
							bool isOperatorEnabled = Boolean.Parse(reader.Value.Trim());
							IsLimitEnabled = isOperatorEnabled;
							break;

						case "LimitMeasurement":
							// An empty element has no text node, so the key is left unchanged
							// rather than reading past the element.
							if (reader.IsEmptyElement) break;
							reader.Read();
							string mkey = reader.Value.ToString();
							SelectedLimitTraceKey = mkey;
							break;

						case "UpperLimit":
							reader.Read();
							double upLimit = double.Parse(reader.Value.Trim());
							UpperLimit = upLimit;
							break;

						case "UpperLimitOverload":
							reader.Read();
							bool upLoverload = Boolean.Parse(reader.Value.Trim());
							UpperLimitOverload = upLoverload;
							break;

						case "LowerLimit":
							reader.Read();
							double lowerLimit = double.Parse(reader.Value.Trim());
							LowerLimit = lowerLimit;
							break;

						case "LowerLimitOverload":
							reader.Read();
							bool lowLoverload = Boolean.Parse(reader.Value.Trim());
							LowerLimitOverload = lowLoverload;
							break;

						case "IsSystemBeep":
							reader.Read();
							IsSystemBeep = Boolean.Parse(reader.Value.Trim());
							break;

						case "IsEmailNotification":
							reader.Read();
							IsEmailNotification = Boolean.Parse(reader.Value.Trim());
							break;

						case "IsBatchFile":
							reader.Read();
							IsBatchFile = Boolean.Parse(reader.Value.Trim());
							break;

						case "BatchFilePath":
							if (reader.IsEmptyElement) break;
							reader.Read();
							BatchFilePath = reader.Value.ToString();
							break;
					}
				}
			}

			Utility.ReturnThreadToCulture(currentCulture);

			return 0;
		}

		/// <summary>
		/// Builds one checked BaseDatalogTrace per loaded variable, with the unit from its
		/// metadata, then refreshes DataloggedTraceKeys so every loaded trace counts as logged.
		/// </summary>
		protected virtual void LoadTraceInfo()
		{
			List<TraceInfo> traceList = new List<TraceInfo>();
			// Switches to the UI thread's culture so unit strings format as the UI shows them; it
			// is set back at the end.
			CultureInfo uiculture = Utility.SetThreadUICultureToMainThreadCulture();

			BVDataBundle timeMetaData = DataManagerClientProxy.GetMetadata(timeDataHandle);
			var timelabel = "";
			var tunitlabel = "";
			// The AxisLabel value goes into tunitlabel and the AxisUnit name into timelabel, and
			// both are passed to the x-axis info in that order.
			if (timeMetaData.ContainsMetadata<AxisLabel>())
			{
				tunitlabel = timeMetaData.Get<AxisLabel>().Value;
			}
			if (timeMetaData.ContainsMetadata<AxisUnit>())
			{
				var unit = timeMetaData.Get<AxisUnit>().Unit;
				timelabel = unit.unit.ToString();
			}

			foreach (VarHandle varHandle in traceDataVariables)
			{
				DataHandle dataHandle = DataManagerClientProxy.GetDataByName(datasetHandle, varHandle.Name);
				var label = "";
				var unitlabel = "";
				var display = "";

				BVDataBundle traceMetaData = DataManagerClientProxy.GetMetadata(varHandle);
				if (traceMetaData.ContainsMetadata<TraceID>())
				{
					display = traceMetaData.Get<TraceID>().Value;
				}
				if (traceMetaData.ContainsMetadata<TraceType>())
				{
					var tracetype = traceMetaData.Get<TraceType>().Value;
				}

				// With no Units metadata, the trace falls back to an undefined unit with scale 1.0
				// and an empty label.
				Units unit = new Units.UnitsSingle(UnitEnum.VAL_UNIT_UNDEFINED, 1.0);

				if (traceMetaData.ContainsMetadata<Units>())
				{
					unit = traceMetaData.Get<Units.UnitsSingle>();
					label = unit.ToString();
				}

				// The x axis is shown as time in hours, minutes and seconds; the y axis uses the
				// trace's unit label.
				TraceAxisInfo xTraceAxisInfo = new TraceAxisInfo(TracePointType.Time, timelabel, tunitlabel, true, TraceTimeFormat.HMS);
				TraceAxisInfo yTraceAxisInfo = new TraceAxisInfo(TracePointType.Standard, label, unitlabel);
				TraceInfo traceInfo = new TraceInfo(varHandle.Name, MeasDataType.Real64, xTraceAxisInfo, yTraceAxisInfo);
				traceList.Add(traceInfo);

				BaseDatalogTrace newTrace = new BaseDatalogTrace();
				newTrace.Key = varHandle.Name;
				newTrace.Units = unit;
				newTrace.IsChecked = true;
				Traces.Add(newTrace);
			}

			// Runs after Traces is filled, so every loaded trace becomes a logged key.
			SetupExportTraceInfo();

			// Restores the culture saved at entry.
			Utility.SetThreadToCulture(uiculture);
		}
		#endregion

		#region Data Manager interaction methods
		/// <summary>
		/// Generate a timestamp for right now, in case you need to recall it later
		/// </summary>
		/// <returns></returns>
		protected string CreateTimestampNow()
		{
			// Produces strings like "[14:03:07.125]" from the local time.
			return DateTime.Now.ToString(@"[HH:mm:ss.fff]");
		}

		/// <summary>
		/// Returns -1 for a key with no variable, which callers that sum counts will add as -1.
		/// </summary>
		public long GetNumberOfSamples(string traceKey)
		{
			VarHandle varHandle;
			if (allVariableDictionary.TryGetValue(traceKey, out varHandle))
			{
				return DataManagerClientProxy.TotalDataPoints(varHandle);
			}
			return -1;
		}

		/// <summary>
		/// startIndex is 1-based. Starting at 1 with 100 points asks the data manager for indices 0
		/// to 100 and needs at least 100 stored points; fewer gives null.
		/// </summary>
		public TracePoint<long, double>[] ReadDataRangeByIndex(string traceKey, long startIndex, long pointsCount)
		{
			try
			{
				TracePoint<long, double>[] tps = null;
				VarHandle varHandle;

				if (allVariableDictionary.TryGetValue(traceKey, out varHandle))
				{
					long totalDataPoints = DataManagerClientProxy.TotalDataPoints(varHandle);
					// NDVS uses 1-based points, DataManager uses 0-based
					long numTotalPoints = (startIndex - 1) + pointsCount;
					// numTotalPoints is the 1-based index of the last wanted point.
					if (totalDataPoints < numTotalPoints)
					{
						return null;
					}
					// Sized for pointsCount points, the number copied into the result below.
					var timestamps = SpoolableArrayFactory<long>.CreateWithCapacity(pointsCount) as SpoolableDataArray<long>;
					var measurements = SpoolableArrayFactory<double>.CreateWithCapacity(pointsCount) as SpoolableDataArray<double>;


					// Note that the data manager doesn't like pointsCount==1, in this case the inputs should be 1 less apart than they are right here.
					// See calls to verifyIndependentVariableDataIndices in Data Manager, function getPointsByIndex(), if a case comes up where the
					// behavior is different.
					DataManagerClientProxy.GetDataByIndexRange(varHandle, startIndex - 1, numTotalPoints, out timestamps, out measurements);

					// Copies the first pointsCount returned points into TracePoint pairs of file
					// time and value.
					tps = new TracePoint<long, double>[pointsCount];
					for (long i = 0; i < pointsCount; ++i)
					{
						long newTimeStamp = ((SpoolableArrayBase<long>)timestamps)[i];
						double newMeas = ((SpoolableArrayBase<double>)measurements)[i];
						var tp = new TracePoint<long, double>(newTimeStamp, newMeas);
						tps[i] = tp;
					}
				}
				// An unknown key leaves tps null.
				return tps;
			}
			catch (Exception e)
			{
				BaseNotificationManager.HandleException(e, false, "Error in ReadDataRange");
			}

			return null;
		}

		// Returns [0, totalNumberOfTimePoints-1]
		public Dictionary<string, TracePoint<long, double>[]> ReadAllChannels(long timeStart, long timeEnd)
		{
			// For each variable, a dataInRange expression over the file-time window is evaluated,
			// with numbers in the invariant culture, all under the data lock. If any variable
			// returns no bundle, the whole result is null.
			try
			{
				Dictionary<string, TracePoint<long, double>[]> retDict = new Dictionary<string, TracePoint<long, double>[]>();
				lock (dataManagerAccess)
				{
					foreach (VarHandle varHandle in traceDataVariables)
					{
						// For example, dataInRange('V1',130000000000000000, 130000000100000000,
						// TRUE).
						var expression = "dataInRange(" + "'" + varHandle.Name + "'" + "," + timeStart.ToString(CultureInfo.InvariantCulture) + ", " + timeEnd.ToString(CultureInfo.InvariantCulture) + ", TRUE)";
						BVMultidimensionalDataReadOnly calcVals = DataManagerClientProxy.CalculateExpression(datasetHandle, expression);
						BVDataBundle timestamps = calcVals.IndependentData;
						BVDataBundle measurements = calcVals.DependentData;

						// Returning from inside the lock still releases it.
						if (timestamps == null || measurements == null)
						{
							return null;
						}

						BVDataItem tsArray = timestamps.GetData();
						BVDataItem mArray = measurements.GetData();
						var tps = new TracePoint<long, double>[tsArray.NumElements];
						for (int i = 0; i < tsArray.NumElements; ++i)
						{
							var newTimeStamp = tsArray.GetItemAsLong(i);
							var newMeas = mArray.GetItemAsDouble(i);
							var tp = new TracePoint<long, double>(newTimeStamp, newMeas);
							tps[i] = tp;
						}
						retDict.Add(varHandle.Name, tps);
					}
					return retDict;
				}
			}
			catch (Exception e)
			{
				BaseNotificationManager.HandleException(e, false, "Error in ReadAllChannels ");
			}
			return null;
		}

		/// <summary>
		/// Same as ReadAllChannels but each range passes through reduceDataByFactor.
		/// </summary>
		public Dictionary<string, TracePoint<long, double>[]> ReadReducedChannels(long timeStart, long timeEnd, double reductionFactor)
		{
			try
			{
				Dictionary<string, TracePoint<long, double>[]> retDict = new Dictionary<string, TracePoint<long, double>[]>();
				// The factor is rounded up to a whole number, so 2.3 becomes 3 and 1.0 stays 1.
				int factor = Convert.ToInt32(Math.Ceiling(reductionFactor));
				lock (dataManagerAccess)
				{
					foreach (VarHandle varHandle in traceDataVariables)
					{
						var expression = "reduceDataByFactor(dataInRange(" + "'" + varHandle.Name + "'" + "," + timeStart.ToString(CultureInfo.InvariantCulture) + ", " + timeEnd.ToString(CultureInfo.InvariantCulture) + ", TRUE)," + factor.ToString(CultureInfo.InvariantCulture) + ")";
						BVMultidimensionalDataReadOnly calcVals = DataManagerClientProxy.CalculateExpression(datasetHandle, expression);
						BVDataBundle timestamps = calcVals.IndependentData;
						BVDataBundle measurements = calcVals.DependentData;

						if (timestamps == null || measurements == null)
						{
							return null;
						}
						BVDataItem tsArray = timestamps.GetData();
						BVDataItem mArray = measurements.GetData();
						var tps = new TracePoint<long, double>[tsArray.NumElements];
						for (int i = 0; i < tsArray.NumElements; ++i)
						{
							var newTimeStamp = tsArray.GetItemAsLong(i);
							var newMeas = mArray.GetItemAsDouble(i);
							var tp = new TracePoint<long, double>(newTimeStamp, newMeas);
							tps[i] = tp;
						}
						retDict.Add(varHandle.Name, tps);
					}
					return retDict;
				}
			}
			catch (Exception e)
			{
				BaseNotificationManager.HandleException(e, false, "Error in ReadReducedChannels ");
			}

			return null;
		}

		/// <summary>
		/// Fetches a range for one trace under the data lock. Both out values stay null unless the
		/// fetch succeeds, and any failure raises a notification and DatalogFailed.
		/// </summary>
		public void ReadDataRange(string traceKey, long nStart, long lastPoint,
			out ISpoolableDataArray<long> TimeValues, out ISpoolableDataArray<double> MeasurementValues)
		{
			TimeValues = null;
			MeasurementValues = null;
			try
			{
				lock (dataManagerAccess)
				{
					SpoolableDataArray<long> timestamps;
					SpoolableDataArray<double> measurements;
					// An unknown key throws here and is handled by the catch below.
					VarHandle varHandle = allVariableDictionary[traceKey];

					if (varHandle == null)
					{
						return;
					}

					DataManagerClientProxy.GetData(varHandle, nStart, lastPoint, out timestamps, out measurements);

					TimeValues = timestamps;
					MeasurementValues = measurements;
				}
			}
			catch (Exception ex)
			{
				BaseNotificationManager.RaiseNotification("Error in ReadDataRange" + ex.Message, CommonErrorSeverity.Error);
				Fail();
			}
		}

		/// <summary>
		/// Asks the data manager for the index nearest the given file time. The trace name goes
		/// into the expression without quotes, and -1 means no answer.
		/// </summary>
		protected long GetIndexAtTime(string trace, long Time)
		{
			long retIdx = -1;
			string expression = "getIndexOfDataNearestTo(" + trace + "," + Time.ToString(CultureInfo.InvariantCulture) + ",TRUE,TRUE)";
			BVMultidimensionalDataReadOnly calcVals = DataManagerClientProxy.CalculateExpression(datasetHandle, expression);
			if (calcVals == null || calcVals.DependentData == null)
			{
				return retIdx;
			}
			BVDataItem indices = calcVals.DependentData.GetData();
			if (indices.NumElements < 1)
			{
				return retIdx;
			}
			retIdx = indices.GetItemAsLong(0);

			return retIdx;
		}

		/// <summary>
		/// Turns the time window into indices, then reduces that index slice to about pixels
		/// points. Either index being -1 leaves both outputs null.
		/// </summary>
		public void ReadReducedDataRange(string traceKey, long timeStart, long timeEnd, long pixels,
			out ISpoolableDataArray<long> TimeValues, out ISpoolableDataArray<double> MeasurementValues)
		{
			TimeValues = null;
			MeasurementValues = null;
			lock (dataManagerAccess)
			{
				try
				{
					SpoolableDataArray<long> timestamps;
					SpoolableDataArray<double> measurements;
					// Convert time to indices
					long idxStart = GetIndexAtTime(traceKey, timeStart);
					long idxEnd = GetIndexAtTime(traceKey, timeEnd);
					if (idxStart == -1 || idxEnd == -1)
					{
						// Something went wrong, return NULL.
						return;
					}
					// Indices 10 and 500 give the slice text "[10:500]" after the trace name.
					string subrange = "[" + idxStart.ToString(CultureInfo.InvariantCulture) + ":" + idxEnd.ToString(CultureInfo.InvariantCulture) + "]";
					string expression = "reduceDataToNPoints(" + traceKey + subrange + "," + pixels.ToString(CultureInfo.InvariantCulture) + ")";
					BVMultidimensionalDataReadOnly calcVals = DataManagerClientProxy.CalculateExpression(datasetHandle, expression);
					DataManagerClientProxy.GetDataArraysFromBundle(calcVals, out timestamps, out measurements);

					TimeValues = timestamps;
					MeasurementValues = measurements;
					return;
				}
				catch (Exception ex)
				{
					BaseNotificationManager.RaiseNotification("Error in ReadAllChannels" + ex.Message, CommonErrorSeverity.Error);
					Fail();
				}
			}

		}

		/// <summary>
		/// Reduces by a whole factor over a time window instead of to a point count; outputs stay
		/// null on failure.
		/// </summary>
		public void ReadReducedDataRange(string traceKey, long timeStart, long timeEnd, double reductionFactor,
			out ISpoolableDataArray<long> TimeValues, out ISpoolableDataArray<double> MeasurementValues)
		{
			TimeValues = null;
			MeasurementValues = null;
			lock (dataManagerAccess)
			{
				try
				{
					SpoolableDataArray<long> timestamps;
					SpoolableDataArray<double> measurements;

					// Rounded up as in ReadReducedChannels.
					int factor = Convert.ToInt32(Math.Ceiling(reductionFactor));

					var expression = "reduceDataByFactor(dataInRange('" + traceKey + "'," + timeStart + ", " + timeEnd + ", TRUE)," + factor.ToString(CultureInfo.InvariantCulture) + ")";
					BVMultidimensionalDataReadOnly calcVals = DataManagerClientProxy.CalculateExpression(datasetHandle, expression);
					DataManagerClientProxy.GetDataArraysFromBundle(calcVals, out timestamps, out measurements);

					TimeValues = timestamps;
					MeasurementValues = measurements;
					return;
				}
				catch (Exception ex)
				{
					BaseNotificationManager.RaiseNotification("Error in ReadAllChannels" + ex.Message, CommonErrorSeverity.Error);
					Fail();
				}
			}
		}

		#endregion

		/// <summary>
		/// Raise the datalog failed event
		/// </summary>
		protected void Fail()
		{
			// Raised with this as sender and null args.
			if (DatalogFailed != null)
			{
				DatalogFailed(this, null);
			}
		}

		#region Export methods

		/// <summary>
		/// Export needs a live dataset handle and at least one trace.
		/// </summary>
		public bool IsAbleToExport()
		{
			if (!HasData || Traces.Count == 0)
				return false;
			return true;
		}

		/// <summary>
		/// A blank first row, then the sample-rate row with the run's LastSampleRate in seconds.
		/// </summary>
		public List<HeaderRow> GetMeasurementsMetaDataHeader()
		{
			var MeasEts = new List<HeaderRow>();

			MeasEts.Add(new HeaderRow());
			MeasEts.Add(new HeaderRow(new HeaderElement(BaseStrings.DataLog_SampleRate + " (s)", true),
				LastSampleRate));
			return MeasEts;
		}

		/// <summary>
		/// Keeps logged keys whose trace is still checked, in DataloggedTraceKeys order. Two traces
		/// sharing a key would list it twice.
		/// </summary>
		public List<string> GetCurrentSelectedLoggedTraces()
		{
			List<string> measurementsToExport = new List<string>();
			foreach (string key in DataloggedTraceKeys)
			{
				foreach (BaseDatalogTrace trace in Traces)
				{
					if (String.Compare(key, trace.Key) == 0 && trace.IsChecked)
					{
						measurementsToExport.Add(key);
					}
				}
			}
			return measurementsToExport;
		}

		/// <summary>
		/// Fetch Total Number of Samples from selected loggged traces
		/// </summary>
		/// <returns>nummber of samples for selcted loggged traces</returns>
		public long GetTotalNumberOfSamples()
		{
			// Sums samples over the selected traces; a key with no variable adds -1.
			long retVal = 0;
			foreach (string trace in GetCurrentSelectedLoggedTraces())
			{
				retVal += GetNumberOfSamples(trace);
			}
			return retVal;
		}

		/// <summary>
		/// Only for that one export target, and only when some trace exceeds the row limit, is the
		/// limited count returned instead of the full sum.
		/// </summary>
		public long GetTotalSamplesForExport(BenchInteropExportTargets exportDestination)
		{
			long retVal = GetTotalNumberOfSamples();
			// The row limit comes from the export manager, and one header row is assumed.
			if (exportDestination == BenchInteropExportTargets.Excel)
			{
				int excelRowLimit = BaseExportManager.GetExcelRowLimit();
				bool limitExceeded;
				long limitedPoints = GetExcelLimitedNumberOfPoints(excelRowLimit, 1, out limitExceeded);
				if (limitExceeded)
				{
					return limitedPoints;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Variables for the selected keys, skipping keys with no variable.
		/// </summary>
		public List<VarHandle> GetExportableMeasurementDataVariables()
		{
			List<VarHandle> retList = new List<VarHandle>();
			var measurementsToExport = GetCurrentSelectedLoggedTraces();
			foreach (string trace in measurementsToExport)
			{
				VarHandle varHandle;
				if (allVariableDictionary.TryGetValue(trace, out varHandle))
				{
					if (varHandle != null)
					{
						retList.Add(varHandle);
					}
				}
			}
			return retList;
		}

		/// <summary>
		/// Only data exports are blocked when there is nothing to export; other export types always
		/// pass here.
		/// </summary>
		public virtual bool CheckExportPrerequisites(BenchInteropExportOptions exportType, BenchInteropExportTargets exportDestination)
		{
			if (exportType == BenchInteropExportOptions.Data && !IsAbleToExport())
			{
				BaseNotificationManager.RaiseNotification(
					BaseStrings.DataLog_NoDataForSaving, CommonErrorSeverity.Warning, CommonErrorAnchorTags.BottomRibbonExportErrorAnchor);
				return false;
			}

			return true;
		}

		/// <summary>
		/// The acquisition date is the log's start stamp.
		/// </summary>
		public virtual void PrepareExportContext(AppExportContext context)
		{
			context.HeaderMetaData = GetMeasurementsMetaDataHeader();
			context.AcquisitionDate = StartTimeStamp;
		}

		/// <summary>
		/// Shows the channel count and the sample total the chosen destination will get.
		/// </summary>
		public virtual void PrepareExportDialog(BenchInteropExportTargets exportDestination, GenericExportDialogSettings dialogSettings)
		{
			dialogSettings.TraceSummeryKeyValuePair.Add(CommonStrings.LBL_NumberOfChannels + ":",
				GetCurrentSelectedLoggedTraces().Count);

			long totalDataPoints = GetTotalSamplesForExport(exportDestination);
			dialogSettings.TraceSummeryKeyValuePair.Add(CommonStrings.LBL_TotalSamples + ":", totalDataPoints.ToString());
		}

		/// <summary>
		/// Exports reuse the datalog filename model.
		/// </summary>
		public virtual FilenameModel GetExportFilename(BenchInteropExportOptions exportType, BenchInteropExportTargets exportDestination)
		{
			return DatalogFilename;
		}

		/// <summary>
		/// Runs the same per-trace count as GetExcelLimitedNumberOfPoints with one header row and
		/// keeps only the flag.
		/// </summary>
		public virtual bool IsExcelLimitExceeded(int excelRowLimit)
		{
			bool limitExceeded;
			GetExcelLimitedNumberOfPoints(excelRowLimit, 1, out limitExceeded);
			return limitExceeded;
		}

		/// <summary>
		/// Fetch excel limited number of points
		/// </summary>
		/// <param name="excelRowLimit"> excel row limit</param>
		/// <param name="numberOfHeaderRows">number of header rows</param>
		/// <param name="excelLimitExceeded"> Check excel limit exceeds</param>
		/// <returns>returns the exported number of points</returns>
		protected virtual long GetExcelLimitedNumberOfPoints(int excelRowLimit, int numberOfHeaderRows, out bool excelLimitExceeded)
		{
			// Each trace is capped at the row limit minus the header rows. With a limit of 1000
			// and one header row, traces of 1500 and 200 points give 999 + 200 = 1199 and set the
			// flag.
			long retVal = 0;
			excelLimitExceeded = false;
			foreach (string trace in GetCurrentSelectedLoggedTraces())
			{
				long points = GetNumberOfSamples(trace);
				if (points + numberOfHeaderRows > excelRowLimit)
				{
					retVal += excelRowLimit - numberOfHeaderRows;
					excelLimitExceeded = true;
				}
				else
				{
					retVal += points;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Estimates samples per second for each logged key from its count over the whole log and
		/// scales it by the window. For example, 10,000 samples over 100 s is 100 per second; a 20
		/// s window then needs 2000 points, more than 800 pixels, so it is true.
		/// </summary>
		public bool IsReductionNecessary(DateTime startTime, DateTime endTime, int pixels)
		{
			bool retVal = false;
			if (DataloggedTraceKeys == null || DataloggedTraceKeys.Count == 0)
			{
				return false;
			}
			foreach (string key in DataloggedTraceKeys)
			{
				// How many samples were recorded?
				TimeSpan tsDuration = LastTimeStamp - StartTimeStamp;
				// All keys use the same log span from StartTimeStamp to LastTimeStamp.
				double NumberOfSamples = GetNumberOfSamples(key) / tsDuration.TotalSeconds;
				if ((endTime - startTime).TotalSeconds * NumberOfSamples > pixels)
				{
					retVal = true;
					break;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Returns up to pixels reduced values as floats for one logged trace, or null when there
		/// is no dataset, the key was not logged or the read produced nothing.
		/// </summary>
		public float[] GetAllMobileDataReduced(string traceKey, long timeStart, long timeEnd, long pixels)
		{
			Stopwatch keepTime = new Stopwatch();
			keepTime.Start();
			BenchVueLogger.Instance.Log("[PowerSupplyDatalogController.GetAllMobileDataReduced] entering mobile data reduced");
			if (datasetHandle == null)
			{
				return null;
			}

			if (!DataloggedTraceKeys.Contains(traceKey))
			{
				return null;
			}

			float[] retVal = null;

			lock (dataManagerAccess)
			{
				BenchVueLogger.Instance.Log("[PowerSupplyDatalogController.GetAllMobileDataReduced] Made it past the preliminaries @ {0}ms", keepTime.ElapsedMilliseconds);

				try
				{
					if (allVariableDictionary.ContainsKey(traceKey))
					{
						ISpoolableDataArray<long> timestamps = null;
						ISpoolableDataArray<double> measurements = null;
						// ReadReducedDataRange takes the same lock again; a Monitor lock is
						// re-entrant, so the same thread does not deadlock.
						ReadReducedDataRange(traceKey, timeStart, timeEnd, pixels, out timestamps, out measurements);
						if (timestamps == null || measurements == null || timestamps.Count() <= 0 || measurements.Count() <= 0)
						{
							return null;
						}

						// Values are narrowed from double to float.
						retVal = new float[measurements.Count()];
						for (int i = 0; i < measurements.Count(); i++)
						{
							retVal[i] = (float)measurements[i];
						}
					}
					BenchVueLogger.Instance.Log("[PowerSupplyDatalogController.GetAllMobileDataReduced] Done constructing retVal @ {0}ms", keepTime.ElapsedMilliseconds);
				}
				catch (Exception e)
				{
					BenchVueLogger.Instance.Log("[PowerSupplyDatalogController.GetAllMobileDataReduced] Error in GetAllMobileDataReduced @ {0}ms: " + e.Message, keepTime.ElapsedMilliseconds);
					BaseNotificationManager.RaiseNotification("Error in GetAllMobileDataReduced" + e.Message, CommonErrorSeverity.Error);
					Fail();
				}
			}
			return retVal;
		}
		/// <summary>
		/// Returns two rows: seconds since StartTimeStamp and the values. It gives null when
		/// nothing matches, and a pair of null rows after an exception.
		/// </summary>
		public float[][] GetMobileDataRange(string traceKey, DateTime startTimeStamp, DateTime endTimeStamp)
		{
			Stopwatch keepTime = new Stopwatch();
			keepTime.Start();

			float[][] retVal = new float[2][];
			try
			{
				if (datasetHandle == null)
				{
					return null;
				}

				if (!DataloggedTraceKeys.Contains(traceKey))
				{
					return null;
				}

				lock (dataManagerAccess)
				{
					if (allVariableDictionary.ContainsKey(traceKey))
					{
						ISpoolableDataArray<long> timestamps = null;
						ISpoolableDataArray<double> measurements = null;
						// The two times go to ReadDataRange as file times in the start and
						// last-point arguments.
						ReadDataRange(traceKey, startTimeStamp.ToFileTime(), endTimeStamp.ToFileTime(), out timestamps, out measurements);
						if (timestamps == null || measurements == null || timestamps.Count() <= 0 || measurements.Count() <= 0)
						{
							return null;
						}

						retVal[0] = new float[measurements.Count()];
						retVal[1] = new float[measurements.Count()];
						for (int i = 0; i < measurements.Count(); i++)
						{
							// Times become seconds from the log start, so 2.5 means 2.5 s after
							// the first sample.
							retVal[0][i] = (float)(DateTime.FromFileTime(timestamps[i]) - StartTimeStamp).TotalSeconds;
							retVal[1][i] = (float)measurements[i];
						}
					}
				}
			}
			catch (Exception e)
			{
				BenchVueLogger.Instance.Log("[PowerSupplyDatalogController.GetMobileDataRange] Error in GetMobileDataRange @ {0}ms: " + e.Message + "\n" + e.StackTrace, keepTime.ElapsedMilliseconds);
				BaseNotificationManager.RaiseNotification("Error in GetMobileDataRange" + e.Message, CommonErrorSeverity.Error);
				Fail();
			}
			return retVal;
		}


		#endregion

		#region Trace creation methods
		/// <summary>
		/// Returns the first trace whose key matches exactly, or null.
		/// </summary>
		public BaseDatalogTrace GetTraceByKey(string key)
		{
			foreach (BaseDatalogTrace tr in Traces)
			{
				if (tr.Key == key)
					return tr;
			}
			return null;
		}
		/// <summary>
		/// Sets only the checked state; returns false when no trace has the key. A change during a
		/// run does not alter which keys are logged.
		/// </summary>
		public bool ConfigureTrace(string traceKey, bool isOn)
		{
			BaseDatalogTrace tr = GetTraceByKey(traceKey);
			if (tr != null)
			{
				tr.IsChecked = isOn;
				return true;
			}
			return false;

		}
		#endregion

		#region Setup

		/// <summary>
		/// Process the instrument setup into some format that you can save along with the datalog
		/// </summary>
		public virtual void GetInstrumentSetupInformation()
		{
		}
		#endregion
	}
}
