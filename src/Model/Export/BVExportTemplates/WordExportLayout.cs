/*
 * Builds the Word report document for an export. The document holds a summary table of the date
 * and instrument identity, an empty text block, an optional preview image, another empty block
 * and, when the preference asks for it, the instrument's formatted setup text. To get the preview
 * image, the code asks the screenshot or export manager, on the WPF dispatcher, to write a bitmap
 * to a per-tile file; the layout only stores that file's path. Instrument and app details come
 * from the service locator, which must be initialized before GetExportTemplate runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.Resources;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.DataManagerShared;
using CommonStrings = Keysight.BenchVue.Common.Resources.Resources.CommonStrings;

namespace Keysight.BenchVue.Common.ApplicationBase.Model.Export.BVExportTemplates
{
    public class WordExportLayout : BaseExportLayout, IBVExortLayout
    {
        public BVDocument GetExportTemplate(BenchInteropExportTargets exportTarget, ExportDataPreference1 oPreference, bool globalExport)
        {
            // The target path and overwrite behaviour are taken from the preference as given.
            var oBVWordDocument = new BVDocument(BaseServiceLocator.BaseAppService.UniqueID, oPreference.FileNameWithPath, FileExportTypeEnum.WordDocument, oPreference.IsOverwriteFile);

            oBVWordDocument.FooterMessage = CommonStrings.LBL_WordReoprtBenchVueFooter;

            //Note ItemForamtor for header text .. Not used for the main document
            LayoutElementFormator formator = new LayoutElementFormator();
            formator.ItemFont = new System.Drawing.Font("Times New Roman", 12.0f, System.Drawing.FontStyle.Regular);
            oBVWordDocument.Formator = formator;

            oBVWordDocument.Orientation = LayoutOrientationEnum.vertical;

            KeyValueTableLayout oKStable = new KeyValueTableLayout(CommonStrings.LBL_Summary, null);            
            oKStable.KeyValuesEntries = GetSetupInformationForWordReport();                 
            oKStable.Orientation = LayoutOrientationEnum.vertical;

            oBVWordDocument.Add(oKStable);
       
            // Empty title and text give a blank block between the summary table and the image.
            TextLayout oTextLayout = new TextLayout("", "", null);
            oTextLayout.Orientation = LayoutOrientationEnum.vertical;
            oBVWordDocument.Add(oTextLayout);

            //The CreateImageForExportRequestEventArgs event only work on the main thread
            ImageLayout oImageLayout = GetPreviewPicture();
            // This is null when no WPF Application exists or the image could not be created; the
            // document then simply has no picture.
            if (oImageLayout != null)
            {
                oBVWordDocument.Add(oImageLayout);
            }

            oTextLayout = new TextLayout("", "", null);
            oTextLayout.Orientation = LayoutOrientationEnum.vertical;
            oBVWordDocument.Add(oTextLayout);
            if (oPreference.IsIncludeSetupInfo)
            {
                // The instrument manager formats this text; the section title is the literal
                // "Setup Info", not a resource string.
                var setupDataString = BaseServiceLocator.BaseInstrumentManager.GetFormattedSetupDataString();

                oTextLayout = new TextLayout("Setup Info", setupDataString, null);
                oTextLayout.Orientation = LayoutOrientationEnum.vertical;
                oBVWordDocument.Add(oTextLayout);
            }

            // A global export does not open the file afterward; a single export does.
            oBVWordDocument.OpenDocAfterExporting = !globalExport;

            return oBVWordDocument;
        }

        protected virtual ImageLayout GetPreviewPicture()
        {
            ImageLayout oImage = null;

            // One file per tile: for example, tile index 2 gives ExportImage2.bmp in the app's
            // local data folder.
            String savePath = Path.Combine(Constant.LocalApplicationDataForApp(BaseConstants.ApplicationDirectory), "ExportImage" + BaseServiceLocator.BaseAppService.BaseBenchAppService.ConnectedTile.TileIndex + ".bmp");

            if (Application.Current != null)
            {
                // Invoke runs the block synchronously on the UI thread, so oImage is set before
                // the return below reads it.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        CreateImageForExportRequestEventArgs args = new CreateImageForExportRequestEventArgs(savePath, null,
                        BenchInteropExportTargets.Png, true);

                        args.OpenExplorer = false;

                        // Screenshot mode sends the request through the screenshot manager, and
                        // every other mode uses the export manager; both ask for a Bmp at
                        // savePath.
                        if (BaseServiceLocator.BaseAppManager.SelectedApplicationMode == BaseApplicationMode.Screenshot)
                        {
                            BaseServiceLocator.BaseScreenshotManager.RaiseCreateImageForExportRequest(new CreateImageForExportRequestEventArgs(savePath, System.Drawing.Imaging.ImageFormat.Bmp, BenchInteropExportTargets.Bmp, false));
                        }
                        else
                        {
                            BaseServiceLocator.BaseExportManager.RaiseCreateImageForExportRequest(new CreateImageForExportRequestEventArgs(savePath, System.Drawing.Imaging.ImageFormat.Bmp, BenchInteropExportTargets.Bmp, false));
                        }

                        // Because the file is checked right after the raise, the handler must
                        // write it before returning; otherwise the catch runs and no image is
                        // added.
                        if (!File.Exists(savePath))
                        {
                            throw new Exception("Image for export not saved. " + savePath);
                        }

                        oImage = new ImageLayout(CommonStrings.CommonUIBottomRibbonScreenShots + ":", null);
                        // The picture is shown at a fixed 500 by 200 in the report.
                        oImage.Height = 200;               
                        oImage.Width = 500;
                        oImage.ImagePath = savePath;
                    }
                    catch (Exception)
                    {
                        // Removes any file left at the path. The exception is not reported, and
                        // the method returns null.
                        if (!String.IsNullOrEmpty(savePath) && File.Exists(savePath))
                        {
                            File.Delete(savePath);
                        }
                    }
                });
            }
            return oImage;
        }

        protected KeyValueTableLayoutEntity[] GetSetupInformationForWordReport()
        {
            var keysList = new List<KeyValueTableLayoutEntity>();
            // The date uses DateTime.Now in the current culture's default format.
            var keys = new KeyValueTableLayoutEntity(CommonStrings.LBL_Date + ": ", DateTime.Now.ToString());
            keys.IsBoldKey = true;
            keysList.Add(keys);

            // Null-conditional access yields null when no instrument is attached;
            // InstrumentResource itself is dereferenced directly and must be non-null.
            var model = BaseServiceLocator.BaseInstrumentManager.InstrumentResource.Instrument?.ModelNumber;
            keys = new KeyValueTableLayoutEntity(CommonStrings.LBL_Model + ": ", model);
            keys.IsBoldKey = true;
            keysList.Add(keys);

            var serial = BaseServiceLocator.BaseInstrumentManager.InstrumentResource.Instrument?.SerialNumber;
            keys = new KeyValueTableLayoutEntity(CommonStrings.LBL_SerialNumber + ": ", serial);
            keys.IsBoldKey = true;
            keysList.Add(keys);

            var instrumentAlias = "";
            if (BaseServiceLocator.BaseInstrumentManager.InstrumentResource.Instrument != null)
                instrumentAlias = BaseServiceLocator.BaseInstrumentManager.InstrumentResource.Instrument.DisplayName;

            // The address row shows the display name and falls back to the raw address when that
            // name is empty; with no instrument the row stays empty.
            if (string.IsNullOrEmpty(instrumentAlias) && BaseServiceLocator.BaseInstrumentManager.InstrumentResource.Instrument != null)
                instrumentAlias = BaseServiceLocator.BaseInstrumentManager.InstrumentResource.Instrument.Address;

            keys = new KeyValueTableLayoutEntity(CommonStrings.LBL_Address + ": " , instrumentAlias);
            keys.IsBoldKey = true;
            keysList.Add(keys);            

            return keysList.ToArray();
        }
    }
}
