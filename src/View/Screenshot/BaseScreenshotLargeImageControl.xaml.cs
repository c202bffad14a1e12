/*
 * Shows the latest screen capture as the background of a drawing canvas the user can annotate, and
 * exports the result. The constructor takes the screenshot and app managers from the service
 * locator and subscribes to their events. A new capture clears the annotations and replaces the
 * image. An export request goes either to the clipboard or to SaveImageToFile, and a language
 * change is passed on to the canvas. Size changes of the image recompute the canvas scale from the
 * image and its surrounding viewbox.
 */
using System;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using Keysight.BenchVue.Common.Resources.Resources;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.Model.Export;
using Keysight.BenchVue.Common.ApplicationBase.Model.Screenshot;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.ViewModel.Screenshot;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.UI.Controls.DrawingTools;
using SystemColors = System.Windows.SystemColors;
using Keysight.BenchVue.Common.ApplicationBase.Resources.Strings;
using Keysight.BenchVue.Common.UI.ErrorManager;

namespace Keysight.BenchVue.Common.ApplicationBase.View.Screenshot
{
	/// <summary>
	/// Interaction logic for BaseScreenshotLargeImageControl.xaml
	/// </summary>
	public partial class BaseScreenshotLargeImageControl : UserControl
	{
	    public BaseScreenshotManager BaseScreenshotManager { get; private set; }

        public BaseAppManager BaseAppManager { get; private set; }

		public BaseScreenshotLargeImageControl()
		{
			// In the designer nothing is loaded or subscribed, so the control is empty and both
			// manager properties stay null.
			if (Constant.IsInDesignMode)
			{
				return;
			}
            InitializeComponent();

            BaseScreenshotManager = BaseServiceLocator.BaseScreenshotManager;
		    BaseAppManager = BaseServiceLocator.BaseAppManager;
		    BaseScreenshotManager.NewScreenImageReady += ScreenshotManager_NewScreenImageReady;
            DrawingCanvas.ClipboardSaveEvent += DrawingCanvas_ClipboardSaveEvent;
            DrawingToolBar.DrawingCanvasElement = DrawingCanvas;

            // events registrations
            BaseScreenshotManager.CreateImageForExportRequest += BaseScreenshotManager_CreateImageForExportRequest;
            BaseAppManager.LanguageChanged += BaseAppManager_LanguageChanged;
		}

		protected virtual void BaseAppManager_LanguageChanged(object sender, LanguageChangedEventArgs e)
        {
            DrawingCanvas.LanguageChange(e.Language);
        }

		protected virtual void BaseScreenshotManager_CreateImageForExportRequest(object sender, CreateImageForExportRequestEventArgs e)
        {
            // Clipboard exports copy the canvas as PNG and report success or failure through a
            // notification; every other target is written to a file.
            if (e.Target == BenchInteropExportTargets.Clipboard)
            {

                if (DrawingCanvas.SaveTo(EnumSaveTo.ToClipBoard, e.FilePath, ImageFileFormat.Png))
                {
                    BaseServiceLocator.BaseNotificationManager.RaiseNotification(BaseStrings.Screenshot_ImageSavedToClipboard, CommonErrorSeverity.Success, CommonErrorAnchorTags.BottomRibbonExportErrorAnchor);
                }
                else
                {
                    BaseServiceLocator.BaseNotificationManager.RaiseNotification(CommonStrings.NOTIFICATION_MESSAGE_Copy_Failed, CommonErrorSeverity.Error);
                }
            }
            else
            {
                SaveImageToFile(e.FilePath, e.FileType, e.OpenExplorer);
            }
        }

        /// <summary>
        /// A null event argument counts as a failure, since e?.Status is then null rather than
        /// true.
        /// </summary>
        protected virtual void DrawingCanvas_ClipboardSaveEvent(object sender, ClipboardSaveArgs e)
        {
            if (e?.Status == true)
            {
                BaseServiceLocator.BaseNotificationManager.RaiseNotification(BaseStrings.Screenshot_ImageSavedToClipboard, CommonErrorSeverity.Success, CommonErrorAnchorTags.BottomRibbonExportErrorAnchor);
            }
            else
            {
                BaseServiceLocator.BaseNotificationManager.RaiseNotification(CommonStrings.NOTIFICATION_MESSAGE_Copy_Failed, CommonErrorSeverity.Error);
            }
        }

        /// <summary>
        /// Saves current image
        /// </summary>
        /// <param name="fullPath"></param>
        /// <param name="imageFormat"></param>
        /// <param name="showInExplorer"></param>
        public void SaveImageToFile(string fullPath, ImageFormat imageFormat, bool showInExplorer)
        {
            // Nothing is saved, and no notification is raised, while the image element is absent.
            if (imageBackground == null)
            {
                return;
            }
            ImageFileFormat format;
            // Only PNG, BMP and JPEG map to a canvas file format; any other ImageFormat throws
            // NotSupportedException before anything is written.
            if (imageFormat == ImageFormat.Png)
            {
                format = ImageFileFormat.Png;
            }
            else if (imageFormat == ImageFormat.Bmp)
            {
                format = ImageFileFormat.Bmp;
            }
            else if (imageFormat == ImageFormat.Jpeg)
            {
                format = ImageFileFormat.Jpg;
            }
            else
            {
                throw new NotSupportedException();
            }
            // On a failed save a critical notification is shown and Explorer is not opened.
            if (!DrawingCanvas.SaveTo(EnumSaveTo.ToFile, fullPath, format))
            {
                BaseServiceLocator.BaseNotificationManager.RaiseNotification(BaseStrings.Screenshot_FailedExportScreenToFile, CommonErrorSeverity.Critical, CommonErrorAnchorTags.BottomRibbonExportErrorAnchor);
                return;
            }
            if (showInExplorer)
            {
                // The /select switch opens the containing folder with the saved file highlighted;
                // the path is quoted so spaces in it stay part of one argument.
                System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + fullPath + "\"");
            }
        }

		protected virtual void ScreenshotManager_NewScreenImageReady(object sender, NewImageEventArgs e)
		{
            // The update is queued through Utility.BeginInvokeSafe rather than done inline.
            // Annotations are cleared before the source changes, so marks made on the previous
            // capture don't remain over the new one.
            Utility.BeginInvokeSafe(() => { this.DrawingCanvas.DeleteAll(); this.imageBackground.Source = e.NewScreen; });
		}

        protected virtual void imageBackground_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //Availabilityof instance variable imageBackground not guaranteed. Using more secure way to get the cotrol from UI tree
            object control = this.FindName("imageBackground");
            // When the image element can't be found, the canvas only refreshes its clip and no
            // scale is computed.
            if (control == null)
            {
                //It is possible here that the uiELement is not attahced.
                DrawingCanvas.RefreshClip();
                    
                return;
            }
            Image imageControl = control as Image;
            if (imageControl == null)
                return;

            control = this.FindName("viewBoxContainer");
            if (control == null)
            {
                return;
            }
            Viewbox viewBox = control as Viewbox;
            if (viewBox == null)
                return;

            var widthViewBox = viewBox.ActualWidth;
            var heightViewBox = viewBox.ActualHeight;

            double displayScale;
            // Without an image source there is no size to scale against, so the canvas keeps its
            // last scale.
            if(imageControl.Source == null)
            {
                return;
            }
            var widthImage = imageControl.Source.Width;
            var heightImage = imageControl.Source.Height;
            // The canvas scale is the larger of the two ratios of viewbox size to image size. For
            // an 800x600 viewbox and a 1600x900 image the ratios are 0.5 and about 0.667, so the
            // scale is about 0.667.
            double widthRatio = (widthViewBox/widthImage);
            double heightRatio = (heightViewBox/heightImage);
            if (widthRatio > heightRatio)
            {
                displayScale = widthRatio;
            }
            else
            {
                displayScale = heightRatio;
            }
            DrawingCanvas.ActualScale = displayScale; // That's it.
        }
    }
}
