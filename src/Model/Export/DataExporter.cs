/*
 * Runs a data export in one of two ways. For a global export it starts the export right away
 * through BaseExportManager.BeginExport and shows a blackout. For a local export it first
 * configures and shows a modal export dialog. Only when the user confirms and the chosen directory
 * is valid does it save that directory and call BeginExport with the context from the dialog.
 */
namespace Keysight.BenchVue.Common.ApplicationBase.Model.Export
{
    using System.Windows;

    using Keysight.BenchVue;
    using Keysight.BenchVue.Common.ApplicationBase.IoC;
    using Keysight.BenchVue.Common.Resources;
    using Keysight.BenchVue.Common.Resources.Resources;
    using Keysight.BenchVue.Common.TypeSystem;
    using Keysight.BenchVue.Common.UI.Controls;
    using Keysight.BenchVue.Common.UI.ErrorManager;

    public class DataExporter : BaseExporter
    {
        /// <summary>
        /// This constructor takes its managers from the service locator, which must already be set
        /// up.
        /// </summary>
        public DataExporter(bool bGlobalExport, INotificationServiceProxy noteProxy)
            : this(bGlobalExport, noteProxy, BaseServiceLocator.BaseExportManager, BaseServiceLocator.BaseNotificationManager, BaseServiceLocator.BaseAppManager)
        { }

        public DataExporter(bool bGlobalExport, INotificationServiceProxy noteProxy,
            BaseExportManager baseExportManager,
            BaseNotificationManager baseNotificationManager,
            BaseAppManager baseAppManager)
            : base(bGlobalExport, noteProxy, baseExportManager, baseNotificationManager, baseAppManager)
        {
        }

        public override void ExportData(BenchInteropExportOptions exportType, BenchInteropExportTargets exportDestination, AppExportContext context)
        {
            bool isExcelRowLimitReached = false;
            // The row-limit check runs only for the ExcelSpreadsheet target and before either
            // path, so both paths can report it: the global path as a warning, the local path as a
            // line in the dialog summary.
            if (exportDestination == BenchInteropExportTargets.ExcelSpreadsheet)
            {
                isExcelRowLimitReached = this.BaseExportManager.CheckExcelRowLimitReached();
            }

            if (this._bGlobalExport)
            {
                //Initiate export
                this.BaseExportManager.BeginExport(exportType, exportDestination, context);

                //Show blackout indefinitely
                if (this.BaseAppManager.IsPoppedIn)
                {
                    this.ShowExportBlackout(false); //hide cancel button when export from pop in an export setup UI
                }
                else
                {
                    this.ShowExportBlackout(true);
                }

                // Reaching the row limit does not stop the export; it only adds a warning after
                // the export has been started.
                if (isExcelRowLimitReached)
                {
                    this.BaseNotificationManager.RaiseNotification(CommonStrings.Msg_ExcelRowLimitReached, CommonErrorSeverity.Warning, CommonErrorAnchorTags.BottomRibbonExportErrorAnchor);
                }

                return;
            }

            // Prepare export dialog
            var exportDialogSettings = new GenericExportDialogSettings();

            // The setup check box are not applicable for this particular application(34xx).
            if (exportDestination == BenchInteropExportTargets.ScreenShotJpeg ||
                    exportDestination == BenchInteropExportTargets.ScreenShotPng)
            {
                exportDialogSettings.IsExportOptionsVisible = false;
            }
            else if (!exportDialogSettings.IsIncludeSetupChkBxVisible)
            {
                if (exportDestination == BenchInteropExportTargets.ExcelSpreadsheet ||
                    exportDestination == BenchInteropExportTargets.WordDocument)
                {
                    exportDialogSettings.IsExportOptionsVisible = false;
                }
            }
            else
            {
                exportDialogSettings.IsExportOptionsVisible = true;
            }

            // The trace summary content is not applicable for word doc export from 34xx.
            if (exportDestination == BenchInteropExportTargets.WordDocument)
            {
                exportDialogSettings.IsTraceSummaryVisible = false;
            }
            else
            {
                exportDialogSettings.IsTraceSummaryVisible = true;
            }

            // The screenshot manager can adjust the settings after the defaults above are applied.
            // The row-limit line is added after that call.
            BaseServiceLocator.BaseScreenshotManager.PrepareExportDialog(exportDialogSettings);
            if (exportDestination == BenchInteropExportTargets.ExcelSpreadsheet && isExcelRowLimitReached)
            {
                exportDialogSettings.TraceSummeryKeyValuePair.Add(CommonStrings.LBL_ExcelRowLimitReached, string.Empty);
            }

            var tcTestExportContextDlg = new GenericDataExportDlgView(context, exportDialogSettings);
            var exportDialogViewModel = tcTestExportContextDlg.ViewModel;
            // The suggested file name is a copy of the manager's model for this option and target;
            // the base manager returns null for it.
            exportDialogViewModel.SetFilenameModel(new FilenameModel(this.BaseExportManager.GetExportFilename(exportType, exportDestination)));

            Window owner = null;
            // The dialog is owned by the main window only when the application is not popped in;
            // otherwise it has no owner.
            if (!this.BaseAppManager.IsPoppedIn)
            {
                owner = System.Windows.Application.Current.MainWindow;
            }
            // Pop-in is blocked while the modal dialog is open and allowed again after it closes.
            this.BaseAppManager.IsAbleToPopIn = false;
            bool? ok = tcTestExportContextDlg.ShowDialogModal(owner);
            this.BaseAppManager.IsAbleToPopIn = true;

            // A dialog result of null or false counts as a cancel, and nothing is exported.
            if (ok == true)
            {
                //retrieve our export context obj , this has all the information needed to for export operation
                context = exportDialogViewModel.ExportContextObj;

                // make sure the directory is valid
                if (!Utility.IsValidDirectoryPath(context.ExportPreferences.ExportDirectoryPath))
                {
                    //Notify
                    var errorProvider = new ErrorMessageProvider();
                    // The message text is looked up by this code through the error message
                    // provider.
                    var errorMessage = errorProvider.GetString((-7001).ToString());
                    this.BaseNotificationManager.RaiseNotification(errorMessage, CommonErrorSeverity.Error, CommonErrorAnchorTags.BottomRibbonExportErrorAnchor);
                    return;
                }

                //Save the last export directory.
                this.BaseExportManager.ExportDirectory = context.ExportPreferences.ExportDirectoryPath;

                //In process export
                this.BaseExportManager.BeginExport(exportType, exportDestination, context);
            }
        }
    }
}
