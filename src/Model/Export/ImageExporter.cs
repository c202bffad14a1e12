/*
 * Exports screen images to email, file, clipboard or a Word document. File and Docx show a modal
 * export dialog and check that the chosen directory is valid. File then raises an image-creation
 * request, while Docx builds a Word template through BVExportTemplateFactory and hands it to the
 * data manager. Email captures a PNG into the application data folder and sends it with an HTML
 * body of instrument details through the notification proxy, whose completion event becomes a
 * ribbon notification. Pop-in is switched off while a dialog is open.
 */
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.UI.Controls;
using Keysight.BenchVue.Common.UI.ErrorManager;
using Keysight.BenchVue.DataManagerClientInterface;
using System.Drawing.Imaging;
using System.Windows;

namespace Keysight.BenchVue.Common.ApplicationBase.Model.Export
{
    using Keysight.BenchVue.Common.ApplicationBase.Model.DataLog;
    using Keysight.BenchVue.Common.ApplicationBase.Model.Export.BVExportTemplates;
    using Keysight.BenchVue.Common.ApplicationBase.Resources.Strings;
    using System.Text;

    public class ImageExporter : BaseExporter
    {
        private bool _emailProcessing = false;

        /// <summary>
        /// Subscribes to the proxy's send-completed event so that each SendEmail result reaches
        /// noteProxy_SendEmailCompleted; the base class receives the export, notification and app
        /// managers from the service locator.
        /// </summary>
        public ImageExporter(bool bGlobalExport, INotificationServiceProxy noteProxy)
            : base(bGlobalExport, noteProxy, Common.ApplicationBase.IoC.BaseServiceLocator.BaseExportManager,
                                                    Common.ApplicationBase.IoC.BaseServiceLocator.BaseNotificationManager,
                                                    Common.ApplicationBase.IoC.BaseServiceLocator.BaseAppManager)
        {
            _noteProxy.SendEmailCompleted += noteProxy_SendEmailCompleted;
        }

        /// <summary>
        /// Dispatches on the destination; targets without a case, and the clipboard for any option
        /// other than GUI, do nothing.
        /// </summary>
        public override void ExportData(BenchInteropExportOptions exportType, BenchInteropExportTargets exportDestination, AppExportContext context)
        {
            switch (exportDestination)
            {
                case BenchInteropExportTargets.Email:
                    {
                        EmailImage(exportDestination);   // send email
                        return;
                    }
                case BenchInteropExportTargets.File:
                    {
                        GenericExportDialogSettings dialogSettings = new GenericExportDialogSettings();
                        // Unlike Docx, the file dialog hides the include-setup checkbox instead of
                        // letting the screenshot manager prepare the settings.
                        dialogSettings.IsIncludeSetupChkBxVisible = false;

                        var screenShotDlgView = new GenericScreenExportDlgView(context, dialogSettings);
                        screenShotDlgView.SetOwner(Common.ApplicationBase.IoC.BaseServiceLocator.BaseAppManager.IsPoppedIn);
                        var screenShotDlgViewModel = screenShotDlgView.ViewModel;
                        // Place in a filename (and also the exportContext)
                        screenShotDlgViewModel.SetFilenameModel(ExportScreenFilename);

                        // When the app is not popped in, the main window owns the dialog;
                        // otherwise the dialog is shown without an owner.
                        Window owner = null;
                        if(!Common.ApplicationBase.IoC.BaseServiceLocator.BaseAppManager.IsPoppedIn)
                        {
                            owner = Application.Current.MainWindow;
                        }

                        // Pop-in stays disabled while the dialog is up; both exits below, the
                        // invalid-directory return and the normal end, set it back to true.
                        Common.ApplicationBase.IoC.BaseServiceLocator.BaseAppManager.IsAbleToPopIn = false;

                        if (screenShotDlgView.ShowDialogModal(owner).Value)
                        {
                            {
                                // An invalid export directory raises the error message stored
                                // under "-7001" at the export anchor and stops before any image is
                                // requested.
                                if (!Utility.IsValidDirectoryPath(context.ExportPreferences.ExportDirectoryPath))
                                {
                                    var provider = new Common.Resources.ErrorMessageProvider();
                                    string message = provider.GetString((-7001).ToString());
                                    Common.ApplicationBase.IoC.BaseServiceLocator.BaseNotificationManager.RaiseNotification(message, CommonErrorSeverity.Error, CommonErrorAnchorTags.BottomRibbonExportErrorAnchor, true);
                                    Common.ApplicationBase.IoC.BaseServiceLocator.BaseAppManager.IsAbleToPopIn = true;
                                    return;
                                }

                                var selectedImageFileType = screenShotDlgViewModel.SelectedImageFileType;
                                var fullFile = screenShotDlgViewModel.FullFileName;

                                // openExplorer is left at its default of true.
                                var args = new CreateImageForExportRequestEventArgs(screenShotDlgViewModel.FullFileName, selectedImageFileType, exportDestination);

                                // In DataLog mode the export manager handles the image request; in
                                // every other mode the screenshot manager does.
                                if (BaseAppManager.SelectedApplicationMode == BaseApplicationMode.DataLog)
                                {
                                    Common.ApplicationBase.IoC.BaseServiceLocator.BaseExportManager.RaiseCreateImageForExportRequest(args);
                                }
                                else
                                {
                                    Common.ApplicationBase.IoC.BaseServiceLocator.BaseScreenshotManager.RaiseCreateImageForExportRequest(args);
                                }
                            }
                        }
                        Common.ApplicationBase.IoC.BaseServiceLocator.BaseAppManager.IsAbleToPopIn = true;
                        context = null;
                        return;
                    }
                case BenchInteropExportTargets.Clipboard:
                    // Only the GUI option copies to the clipboard, through a request with no path
                    // or image format.
                    if (exportType == BenchInteropExportOptions.GUI)
                    {
                        Common.ApplicationBase.IoC.BaseServiceLocator.BaseScreenshotManager.RaiseCreateImageForExportRequest(new CreateImageForExportRequestEventArgs(null, null, exportDestination));
                    }
                    context = null;
                    break;
                case BenchInteropExportTargets.Docx:
                    {
                        GenericExportDialogSettings dialogSettings = new GenericExportDialogSettings();
                        // The screenshot manager fills in the dialog settings for a Word export.
                        Common.ApplicationBase.IoC.BaseServiceLocator.BaseScreenshotManager.PrepareExportDialog(dialogSettings);

                        var exportDlgView = new GenericScreenExportDlgView(context, dialogSettings);
                        var exportDlgViewModel = exportDlgView.ViewModel;
                        exportDlgViewModel.SetFilenameModel(ExportScreenFilename);

                        Window owner = null;
                        if (!Common.ApplicationBase.IoC.BaseServiceLocator.BaseAppManager.IsPoppedIn)
                        {
                            owner = Application.Current.MainWindow;
                        }

                        // Pop-in is re-enabled right after the dialog closes, so the early return
                        // below leaves it on.
                        Common.ApplicationBase.IoC.BaseServiceLocator.BaseAppManager.IsAbleToPopIn = false;
                        bool accepted = exportDlgView.ShowDialogModal(owner).Value;
                        Common.ApplicationBase.IoC.BaseServiceLocator.BaseAppManager.IsAbleToPopIn = true;

                        if (accepted)
                        {
                            // The dialog's own export context replaces the one passed in, so the
                            // directory check and the template use the preferences chosen in the
                            // dialog.
                            context = exportDlgViewModel.ExportContextObj;
                            if (!Utility.IsValidDirectoryPath(context.ExportPreferences.ExportDirectoryPath))
                            {
                                var provider = new Common.Resources.ErrorMessageProvider();
                                string message = provider.GetString((-7001).ToString());
                                Common.ApplicationBase.IoC.BaseServiceLocator.BaseNotificationManager.RaiseNotification(message, CommonErrorSeverity.Error, CommonErrorAnchorTags.BottomRibbonExportErrorAnchor, true);
                                return;
                            }

                            // The Word template is built with _bGlobalExport and passed to the
                            // data manager, which writes the file.
                            DataManagerClientProxy.Export(BVExportTemplateFactory.GetBVExportTemplate(BenchInteropExportTargets.Docx, context.ExportPreferences, _bGlobalExport));
                        }
                        return;
                    }
            }
        }

        /// <summary>
        /// Shows a message at the export anchor with the given severity, which defaults to none;
        /// the last flag is false here, whereas the directory errors pass true.
        /// </summary>
        protected void ExportMessage(string str, CommonErrorSeverity severity = CommonErrorSeverity.None)
        {
            Common.ApplicationBase.IoC.BaseServiceLocator.BaseNotificationManager.RaiseNotification(str, severity, CommonErrorAnchorTags.BottomRibbonExportErrorAnchor, false);
        }

        /// <summary>
        /// Requests a PNG capture to the ScopeImage path without opening the explorer and builds
        /// the subject and an HTML body. It then publishes a save-image message for the same path
        /// and format, and sends the email with the image file path.
        /// </summary>
        protected void EmailImage(BenchInteropExportTargets target)
        {
            // Base path for the captured image, used unchanged for the capture request and the
            // save message and extended with the format before sending.
            var folderPath = Constant.LocalApplicationDataForApp(BaseConstants.ApplicationDirectory) + "ScopeImage";
            var imageType = ImageFormat.Png;
            var encoding = Encoding.UTF8;
            Common.ApplicationBase.IoC.BaseServiceLocator.BaseScreenshotManager.RaiseCreateImageForExportRequest(new CreateImageForExportRequestEventArgs(folderPath, imageType, target, false));
            var subject = BaseStrings.Export_EmailImageSubject;
            // Body lines are joined with <br>: model, serial number, address and acquisition date.
            var body = BaseStrings.Export_EmailImageBody + Common.ApplicationBase.IoC.BaseServiceLocator.BaseInstrumentManager.InstrumentResource.Instrument.ModelNumber + "<br>";
            body += BaseStrings.ExportContent_SerialNumber + " " + Common.ApplicationBase.IoC.BaseServiceLocator.BaseInstrumentManager.InstrumentResource.Instrument.SerialNumber + "<br>";
            // A non-empty resource alias is shown as the address in place of the instrument
            // address.
            if (string.IsNullOrEmpty(Common.ApplicationBase.IoC.BaseServiceLocator.BaseInstrumentManager.InstrumentResource.Alias))
                body += BaseStrings.ExportContent_Address + " " + Common.ApplicationBase.IoC.BaseServiceLocator.BaseInstrumentManager.InstrumentResource.Instrument.Address + "<br>";
            else
                body += BaseStrings.ExportContent_Address + " " + Common.ApplicationBase.IoC.BaseServiceLocator.BaseInstrumentManager.InstrumentResource.Alias + "<br>";
            body += BaseStrings.ExportContent_Date + " " + Common.ApplicationBase.IoC.BaseServiceLocator.BaseScreenshotManager.DateOfAcquisition + "<br>";
            MainMessageBus.Instance.Bus.Publish(new SaveScreenImageMessage(BenchInteropExportTargets.File, folderPath, imageType, false));
            // ImageFormat.Png prints as "Png", so ".../ScopeImage" becomes ".../ScopeImage.Png",
            // the file passed to SendEmail.
            folderPath = folderPath + "." + imageType;
            _noteProxy.SendEmail(subject, body, encoding, folderPath, true);
        }

        /// <summary>
        /// Maps the send result to a message: 0 is success and -9001 reports missing email
        /// settings. -9005 fails with no message, and any other code reports the failure text with
        /// the proxy's error string appended.
        /// </summary>
        private void noteProxy_SendEmailCompleted(object sender, SendEmailCompleteArgs e)
        {
            var result = new TestEmailResultArgs(false, BaseStrings.Export_EmailImageEmailSendFailed);
            if (e.ResultCode == 0)
            {
                result = new TestEmailResultArgs(true, null);
            }
            else if (e.ResultCode == -9001)
            {
                result = new TestEmailResultArgs(false, BaseStrings.Export_EmailImageEmailNoSettings);
            }
            else if (e.ResultCode == -9005)
            {
                result = new TestEmailResultArgs(false, null);
            }
            else
            {
                result = new TestEmailResultArgs(false, BaseStrings.Export_EmailImageEmailSendFailed + " " + e.ErrorString);
            }

            // A notification is raised only for a failure or for a send that did not use Outlook.
            // A successful Outlook send shows nothing, and so does a failure with no message (the
            // -9005 case).
            if (e.ResultCode != 0 || e.UseOutlook == false)
            {
                if (result.Success)
                {
                    Common.ApplicationBase.IoC.BaseServiceLocator.BaseNotificationManager.RaiseNotification(BaseStrings.Export_EmailImageEmailCompleted, CommonErrorSeverity.None, CommonErrorAnchorTags.BottomRibbonExportErrorAnchor, false);
                }
                else if (result.ErrorMessage != null)
                {
                    Common.ApplicationBase.IoC.BaseServiceLocator.BaseNotificationManager.RaiseNotification(result.ErrorMessage, CommonErrorSeverity.Error, CommonErrorAnchorTags.BottomRibbonExportErrorAnchor, false);
                }
            }

            // The processing flag is cleared after every completion, whatever the result.
            _emailProcessing = false;
        }
    }
}
