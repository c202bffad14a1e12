/*
 * Coordinates an export from the moment it starts until it ends, and tracks whether one is
 * running. Export records whether the request is a global export, runs two prerequisite checks,
 * then builds a fresh context or reuses the one passed in. It attaches progress and exception
 * handlers to that context and passes it to the overridable ExportData hook. Status notifications
 * arrive from the bench service once InitManagersAfterBenchVueServicesConnected has subscribed,
 * and also through the context's progress handler. They drive the "ExportInProgress" blackout and
 * the ExportInProgressEvent; the event, benchExportContext and ExportDocumentLayout are changed
 * together under lock(this).
 */
namespace Keysight.BenchVue.Common.ApplicationBase.Model.Export
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Windows;

    using Keysight.BenchVue.Common.ApplicationBase.IoC;
    using Keysight.BenchVue.Common.ApplicationBase.Model.DataLog;
    using Keysight.BenchVue.Common.ApplicationBase.Model.Export.BVExportTemplates;
    using Keysight.BenchVue.Common.ApplicationBase.Model.Services;
    using Keysight.BenchVue.Common.Resources;
    using Keysight.BenchVue.Common.Resources.Resources;
    using Keysight.BenchVue.Common.TypeSystem;
    using Keysight.BenchVue.Common.UI.Controls;
    using Keysight.BenchVue.Common.UI.ErrorManager;
    using Keysight.BenchVue.DataManagerClientInterface;
    using Keysight.BenchVue.DataManagerShared;

    public class BaseExportManager : BaseModel
    {
        protected AppExportContext benchExportContext = null;
        protected bool isGlobalExport = false;
        /// <summary>
        /// The event is created signalled, meaning no export is running. ExportStarted resets it.
        /// Completion, cancellation and error set it again, which releases
        /// WaitForDataExportCompletion and clears IsExportInProgress.
        /// </summary>
        protected ManualResetEvent ExportInProgressEvent = new ManualResetEvent(true);
        protected String _ExportDirectory = null;
        /// <summary>
        /// A value of 0 means the row limit has not been computed yet; GetExcelRowLimit fills it in
        /// on first use.
        /// </summary>
        protected int _ExcelRowLimit;
        private BaseAppManager _BaseAppManager = null;

        protected string _ShellUniqueId;

        public BaseExportManager(BaseAppService baseAppService, BaseNotificationManager baseNotificationManager, BaseBlackoutManager baseBlackoutManager)
        {
            // GetExportDirectory is virtual, and here it is called from the base constructor. An
            // override therefore runs before the subclass constructor body and before the three
            // managers below are assigned, so it must not depend on them.
            this.ExportDirectory = GetExportDirectory();
            this.BaseAppService = baseAppService;
            this.BaseNotificationManager = baseNotificationManager;
            this.BaseBlackoutManager = baseBlackoutManager;
        }

        public virtual void InitManagersAfterBenchVueServicesConnected()
        {
            // Until this subscription is made, no ExportStarted, progress, completion or error
            // status reaches the handler. IsExportInProgress and the wait in
            // WaitForDataExportCompletion then depend only on the context's own progress handler.
            this.BaseAppService.BaseBenchAppService.ExportStatusNotification += this.Bench_ExportStatusNotificationHandler;
        }

        /// <summary>
        /// dataManager layout document that is in the progress of exporting.
        /// In certain use case, we need to find out what document is being exported about and this template object is technically not accessible directly .
        /// If all applications can use this template object property, we can do it properly.
        /// </summary>
        public BVDocument ExportDocumentLayout { get; set; }

        public BaseAppManager BaseAppManager
        {
            get
            {
                // The manager is resolved lazily from the service locator on first read. Assigning
                // null makes the next read resolve it again.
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

        /// <summary>
        /// IoC BaseAppService instance
        /// </summary>
        public BaseAppService BaseAppService { get; private set; }

        public BaseNotificationManager BaseNotificationManager { get; private set; }

        public BaseBlackoutManager BaseBlackoutManager { get; private set; }

        public event EventHandler<CreateImageForExportRequestEventArgs> CreateImageForExportRequest;

        public string ShellUniqueId
        {
            set { _ShellUniqueId = value; }
        }

        public virtual void RequestCancelExport()
        {
            this.CancelExport();
        }

        public override void OnApplicationClosing()
        {
            this.RequestCancelExport();
        }

        public override void WaitForApplicationClosingTasksToComplete()
        {
        }

        /// <summary>
        /// Interface to initiate Bench Export to BvApps
        /// </summary>
        /// <param name="context">BenchveuExportContext for this Export</param>
        public virtual void InitiateBenchExport(AppExportContext context)
        {
            try
            {
                // The full output path is the export directory from the context's preferences,
                // combined with a file name built from the connected tile index and the instrument
                // resource. It is written into the context before Export reads it.
                context.ExportPreferences.FileNameWithPath = Path.Combine(context.ExportPreferences.ExportDirectoryPath, Utility.GetFileName4GlobalExport(BaseServiceLocator.BaseAppService.BaseBenchAppService.ConnectedTile.TileIndex, BaseServiceLocator.BaseInstrumentManager.InstrumentResource));
                // Export uses the option and target stored in the context itself. Any exception
                // from building the path or from Export is reported through the notification
                // manager instead of being thrown to the caller.
                this.Export(context.ExportPreferences.ExportOption, context.ExportPreferences.ExportTarget, context);
            }
            catch (Exception e)
            {
                this.BaseNotificationManager.HandleException(e);
            }
        }

        public virtual void Export(BenchInteropExportOptions exportType, BenchInteropExportTargets exportDestination, AppExportContext exportContext = null)
        {
            // These fields are set before the prerequisite checks, so
            // CheckDestinationApplicationPrerequisites can report failure through the global
            // context's progress handler.
            this.isGlobalExport = (exportContext != null && exportContext.IsBenchExport);
            this.benchExportContext = exportContext;

            if (!this.CheckDestinationApplicationPrerequisites(exportType, exportDestination))
            {
                return;
            }

            if (!this.CheckExportPrerequisites(exportType, exportDestination))
            {
                return;
            }

            AppExportContext context = null;
            // A local export gets a new context whose preferences come from the current
            // ExportDirectory and the requested target and option. A global context keeps its
            // preferences unchanged, and both kinds get ProgressUpdateHandler attached.
            if (!this.isGlobalExport)
            {
                // Create a new context to hold all data .
                context = new AppExportContext();
                ExportDataPreference1 preferences = new ExportDataPreference1();
                preferences.ExportDirectoryPath = this.ExportDirectory;
                preferences.ExportTarget = exportDestination;
                preferences.ExportOption = exportType;
                context.ExportPreferences = preferences;

                //Let app handle progress update
                context.ExportProgressHandler += new ExportStatusNotificationHandler(this.ProgressUpdateHandler);
            }
            else
            {
                context = this.benchExportContext;
                //this context is being passed through IPC , we should not change its export preferences
                //Let app handle progress update
                context.ExportProgressHandler += new ExportStatusNotificationHandler(this.ProgressUpdateHandler);
            }

            //Exception report handler.
            //All exceptions that need to be handled by client need to be notified here
            context.ExceptionReportHandler += new delegateThreadedExceptionReported(this.ExportExceptionHandler);
            context.InstrumentResource = BaseServiceLocator.BaseInstrumentManager.InstrumentResource;
            // The base ExportData does nothing; subclasses supply the actual export work.
            this.ExportData(exportType, exportDestination, context, this.isGlobalExport);

            // A local export keeps no context after ExportData returns. A global export keeps
            // benchExportContext until a completion, cancellation or error status clears it.
            if (!this.isGlobalExport)
            {
                this.benchExportContext = null;
            }
        }

        protected virtual void ExportData(BenchInteropExportOptions exportType, BenchInteropExportTargets exportDestination, AppExportContext context, bool isGlobalExport)
        {
        }

        public virtual bool VerifyExportPrerequisitesForGlobalExport(BenchInteropExportOptions options, BenchInteropExportTargets target)
        {
            return true;
        }

        public FilenameModel ExportTracesFilename
        {
            get
            {
                // Each read returns a new FilenameModel, so a caller can change it without
                // affecting other callers.
                return new FilenameModel { IncludeDate = false, IncludeTime = false, IncludeTestNumber = true, TestName = "Trace" };
            }
        }

        public FilenameModel ExportScreenFilename
        {
            get
            {
                return new FilenameModel { IncludeDate = false, IncludeTime = false, IncludeTestNumber = true, TestName = "Screen" };
            }
        }

        public string ExportDirectory
        {
            get
            {
                return this._ExportDirectory;
            }

            set
            {
                this._ExportDirectory = value;
            }
        }

        public virtual void CancelExport(bool bGlobalCancelled = false)
        {
            // During a global export, the cancel is forwarded to the global side and nothing else
            // happens here. Passing bGlobalCancelled as true skips that forwarding, so the local
            // cancel steps run even during a global export.
            if (this.isGlobalExport && this.benchExportContext != null && !bGlobalCancelled)
            {
                BaseServiceLocator.BaseAppService.SendGlobalExportCancel();
                return;
            }

            if (this.ExportDocumentLayout != null)
            {
                //cancel the document export
                DataManagerClientProxy.CancelExport(this.ExportDocumentLayout);
            }
            // CancelModeExport runs whether or not a document export was cancelled just before it.
            this.CancelModeExport();
        }

        protected virtual void CancelModeExport()
        {
            // subclasses should override this method.
        }

        protected void ExportDataManagerData(BenchInteropExportTargets exportTarget, ExportDataPreference1 oPreference)
        {
            // The template is chosen by target, preference and the current global flag, so the
            // flag must already have been set by Export.
            DataManagerClientProxy.Export(BVExportTemplateFactory.GetBVExportTemplate(exportTarget, oPreference, this.isGlobalExport));
        }

        public bool IsExportInProgress
        {
            get
            {
                bool retValue = false;
                lock (this)
                {
                    // WaitOne(0) only tests the event and does not block. The property reports
                    // true while a global context is held or while the event is reset, for example
                    // after ExportStarted and before completion.
                    if (this.benchExportContext != null || !this.ExportInProgressEvent.WaitOne(0))
                    {
                        retValue = true;
                    }
                }
                return retValue;
            }
        }

        protected void Bench_ExportStatusNotificationHandler(BVExportStatusNotification status)
        {
            //Notify the context back about export messages sent by BV
            if (this.isGlobalExport && this.benchExportContext != null)
            {
                this.benchExportContext.ExportProgressHandler(status);
            }

            switch (status.Status)
            {
                case ExportActionEnum.ExportStarted:
                    {
                        BenchVueLogger.Instance.Log("[BaseExportManager.Bench_ExportStatusNotificationHandler] Recieved Export Started notification");

                        //Put up a blocking blackout
                        if (!this.isGlobalExport)
                        {
                            this.BaseBlackoutManager.ShowBlackout("ExportInProgress", new ExportInProgressBlackout(true));
                        }
                        lock (this)
                        {
                            this.ExportInProgressEvent.Reset();
                        }
                        break;
                    }

                case ExportActionEnum.ExportCancelled:
                case ExportActionEnum.ExportCompleted:
                    {
                        BenchVueLogger.Instance.Log("[BaseExportManager.Bench_ExportStatusNotificationHandler] Recieved either export completed or Cancelled notification");

                        //Clear blackout if any
                        this.ClearExportBlackout();

                        lock (this)
                        {
                            this.benchExportContext = null;
                            this.ExportDocumentLayout = null;
                            this.ExportInProgressEvent.Set();
                        }
                    }
                    break;
                case ExportActionEnum.ExportInProgress:
                    {
                        BenchVueLogger.Instance.Log("[BaseExportManager.Bench_ExportStatusNotificationHandler] Recieved Export in progress notification : [%] done :" + status.PercentageComplete.ToString());

                        //Display EXport progress information.
                        // if message is available ... just display the message , else display the percentage completion.
                        if (String.IsNullOrEmpty(status.Message))
                        {
                            UpdateExportBlackoutProgressBar(status.PercentageComplete);
                        }
                        else
                        {
                            UpdateExportBlackoutMessage(status.Message);
                        }

                        break;
                    }
                case ExportActionEnum.ExportError:
                    {
                        BenchVueLogger.Instance.Log("[BaseExportManager.Bench_ExportStatusNotificationHandler] Error occured while exporting :" + status.ExceptionInfo.ToString());

                        this.ClearExportBlackout();
                        // This runs before the shared state is reset. Every error status is shown
                        // to the user here, whether the export was global or local.
                        this.BaseNotificationManager.RaiseNotification(status.ExceptionInfo.Message, CommonErrorSeverity.Error, CommonErrorAnchorTags.BottomRibbonExportErrorAnchor);
                        lock (this)
                        {
                            this.benchExportContext = null;
                            this.ExportDocumentLayout = null;
                            this.ExportInProgressEvent.Set();
                        }
                        break;
                    }
            }
        }

        public void WaitForDataExportCompletion()
        {
            //Wait until notification handler sets the event
            this.ExportInProgressEvent.WaitOne();
        }

        protected virtual void UpdateExportBlackoutProgressBar(int value)
        {
            // The "ExportInProgress" blackout must already be registered. The result of the cast
            // is used directly, and only ClearExportBlackout checks whether the blackout exists.
            var blackout = (ExportInProgressBlackout)this.BaseBlackoutManager.GetBlackout("ExportInProgress");
            blackout.Progress = value;
            this.BaseBlackoutManager.UpdateBlackout("ExportInProgress");
        }

        protected virtual void UpdateExportBlackoutMessage(string message)
        {
            var blackout = (ExportInProgressBlackout)this.BaseBlackoutManager.GetBlackout("ExportInProgress");
            blackout.MessageFromBenchExport = message;
            this.BaseBlackoutManager.UpdateBlackout("ExportInProgress");
        }

        protected void ClearExportBlackout()
        {
            if (this.BaseBlackoutManager.GetBlackout("ExportInProgress") != null)
            {
                this.BaseBlackoutManager.HideBlackout("ExportInProgress");
            }
        }

        //Handle Progress updates
        protected void ProgressUpdateHandler(BVExportStatusNotification oExportStatus)
        {
            // Completion and cancellation reset the same shared state that the bench handler
            // resets, so whichever path sees the status first releases any waiter.
            if (oExportStatus.Status == ExportActionEnum.ExportCompleted || oExportStatus.Status == ExportActionEnum.ExportCancelled)
            {
                this.ClearExportBlackout();
                lock (this)
                {
                    this.benchExportContext = null;
                    this.ExportDocumentLayout = null;
                    this.ExportInProgressEvent.Set();
                }
            }
            else if (oExportStatus.Status == ExportActionEnum.ExportInProgress)
            {
                //Display EXport progress information.
                // if message is available ... just display the message , else display the percentage completion.
                if (String.IsNullOrEmpty(oExportStatus.Message))
                {
                    this.UpdateExportBlackoutProgressBar(oExportStatus.PercentageComplete);
                }
                else
                {
                    this.UpdateExportBlackoutMessage(oExportStatus.Message);
                }
            }
            else if (oExportStatus.Status == ExportActionEnum.ExportError && !this.isGlobalExport)
            {
                this.BaseNotificationManager.RaiseNotification(oExportStatus.ExceptionInfo);
            }
        }

        //Handle Exceptions : call notification API
        protected void ExportExceptionHandler(Exception oExp)
        {
            this.BaseNotificationManager.RaiseNotification(oExp);
        }

        public virtual string GetExportDirectory()
        {
            // Overridable default; the base class builds the directory from the documents folder.
            return Constant.ExportDirectoryForApp(BaseConstants.DocumentsDirectory);
        }

        public virtual bool CheckExportPrerequisites(BenchInteropExportOptions exportType, BenchInteropExportTargets exportDestination)
        {
            // The subclasses override this method to implement their specific reqiurements
            return true;
        }

        public virtual void PrepareExportContext(AppExportContext context)
        {
            //The subclasses override this method to implement their specific content
        }

        public virtual void PrepareExportDialog(BenchInteropExportTargets exportDestination, AppExportContext context, GenericExportDialogSettings dialogSettings)
        {
            //The subclasses override this method to implement their specific content
        }

        public virtual FilenameModel GetExportFilename(BenchInteropExportOptions exportType, BenchInteropExportTargets exportDestination)
        {
            //The subclasses override this method to implement their specific content
            return null;
        }

        public virtual bool CheckExcelRowLimitReached()
        {
            //The subclasses override this method to implement their specific content
            return false;
        }

        public virtual void BeginExport(BenchInteropExportOptions exportType, BenchInteropExportTargets exportDestination, AppExportContext context)
        {
            //The subclasses override this method to implement their specific content
        }

        protected virtual bool CheckDestinationApplicationPrerequisites(BenchInteropExportOptions exportType, BenchInteropExportTargets exportDestination)
        {
            // Only data exports to the ExcelSpreadsheet or WordDocument target require the
            // matching office application; every other option and target pairing passes this
            // check.
            if (exportType == BenchInteropExportOptions.Data && exportDestination == BenchInteropExportTargets.ExcelSpreadsheet)
            {
                if (!Utility.IsMSOfficeExcelInstalled())
                {
                    if (this.isGlobalExport)
                    {
                        //notify
                        var message = new BVExportStatusNotification(ExportActionEnum.ExportCompleted, false, String.Empty);
                        this.benchExportContext.ExportProgressHandler(message);
                    }
                    return false;
                }
            }
            else if (exportType == BenchInteropExportOptions.Data && exportDestination == BenchInteropExportTargets.WordDocument)
            {
                if (!Utility.IsMSOfficeWordInstalled())
                {
                    if (this.isGlobalExport)
                    {
                        //notify
                        var message = new BVExportStatusNotification(ExportActionEnum.ExportCompleted, false, String.Empty);
                        this.benchExportContext.ExportProgressHandler(message);
                    }
                    return false;
                }
            }

            return true;
        }

        // Screenshot Export
        public event EventHandler<CreateImageForExportRequestEventArgs> ScreenshotExportRequest;

        public virtual void RaiseScreenshotExportRequest(CreateImageForExportRequestEventArgs args)
        {
            if (this.ScreenshotExportRequest != null)
            {
                this.ScreenshotExportRequest(this, args);
            }
        }

        public int GetExcelRowLimit()
        {
            // The limit is computed once and cached. A version of 12.0 or higher gives 1048576
            // rows, and a version of 11.0 gives 65536 rows; later calls return the cached value
            // without checking the version again.
            if (this._ExcelRowLimit == 0)
            {
                if (Utility.GetExcelVersion() >= 12.0)
                {
                    this._ExcelRowLimit = 1048576;
                }
                else
                {
                    this._ExcelRowLimit = 65536;
                }
            }

            return this._ExcelRowLimit;
        }

        public void RaiseCreateImageForExportRequest(CreateImageForExportRequestEventArgs createImageForExportRequestEventArgs)
        {
            // If no handler is subscribed, the request is dropped without error.
            if (this.CreateImageForExportRequest != null)
            {
                this.CreateImageForExportRequest(this, createImageForExportRequestEventArgs);
            }
        }

    }
}
