/*
 * Hosts an application's main content, lays a full-size blackout overlay over it, and answers
 * screenshot export requests by rendering itself to a bitmap. When InsertBlackOutOverlay is true,
 * OnInitialized makes sure Content is a Grid, wrapping any other element in a new one, and then
 * adds an overlay whose properties bind to BlackoutViewModel on the inherited data context. The
 * constructor subscribes to the export manager's request event, so each instance renders its own
 * visual at 96 DPI and its truncated actual size whenever an export is requested. That image is
 * then either copied to the clipboard or encoded and written to a file. Size changes are forwarded
 * to the DetermineDisplay hook, which derived classes can override.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.Model.Export;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Resources.Strings;
using Keysight.BenchVue.Common.ApplicationBase.ViewModel;
using Keysight.BenchVue.Common.Resources.Resources;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.UI.Controls;
using Keysight.BenchVue.Common.UI.ErrorManager;

namespace Keysight.BenchVue.Common.ApplicationBase.View
{
    public class BaseMainContent : PoppableContainer
    {
        #region Public Static DependancyProperties

        /// <summary>
        /// Defaults to true and is read only once, in OnInitialized, so it has to be set in markup
        /// or before initialization to have any effect.
        /// </summary>
        public static readonly DependencyProperty InsertBlackOutOverlayProperty =
            DependencyProperty.Register("InsertBlackOutOverlay", typeof(bool), typeof(BaseMainContent),
                new PropertyMetadata(true));

        #endregion Public Static DependancyProperties

        #region Protected Data Members

        /// <summary>
        /// The Grid that ends up as Content when the overlay is inserted; it stays null when
        /// InsertBlackOutOverlay is false.
        /// </summary>
        protected Grid _mainContentGrid;

        #endregion Protected Data Members

        #region Public Dependancy Propreties

        public bool InsertBlackOutOverlay
        {
            get => (bool) GetValue(InsertBlackOutOverlayProperty);
            set => SetValue(InsertBlackOutOverlayProperty, value);
        }

        #endregion Public Dependancy Propreties

        #region Constructor

        /// <summary>
        ///     Creates a new BaseMainContent object
        /// </summary>
        public BaseMainContent()
        {
            // The handler stays attached for the control's lifetime, and each request passes only
            // its event args on to the overridable OnCreateImageForExportRequest.
            BaseServiceLocator.BaseExportManager.CreateImageForExportRequest += (sender, e) => OnCreateImageForExportRequest(e);
        }

        #endregion Constructor

        #region Protected Implementation

        /// <summary>
        ///     Raises the Initialized event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // A resource reference rather than a fixed brush, so the background follows changes to
            // the theme resource at run time.
            SetResourceReference(BackgroundProperty, "Layout.ApplicationFrame.Content.Fill.Brush");

            SizeChanged += BaseMainContent_SizeChanged;

            if (InsertBlackOutOverlay)
            {
                // Content is usually set to the OutputScreen in the parent controller.
                if (Content != null && Content is Grid)
                {
                    _mainContentGrid = (Grid) Content;
                }
                else
                {
                    // Any other content is moved into a new Grid. Content is cleared before the
                    // add because a WPF element can have only one logical parent, so adding it
                    // while it is still Content would throw. Null content yields a grid that holds
                    // only the overlay.
                    _mainContentGrid = new Grid();
                    UIElement content = (UIElement) Content;
                    Content = null;
                    if (content != null)
                    {
                        _mainContentGrid.Children.Add(content);
                    }
                }

                var blackoutOverlay = new AppBlackoutOverlay();
                Grid.SetRow(blackoutOverlay, 0);
                Grid.SetColumn(blackoutOverlay, 0);
                // A grid with no definitions has one implicit row and column, hence the fallback
                // to 1. With 3 rows and 2 columns the overlay spans 3 by 2 and so covers the whole
                // grid.
                Grid.SetRowSpan(blackoutOverlay,
                    _mainContentGrid.RowDefinitions.Count != 0 ? _mainContentGrid.RowDefinitions.Count : 1);
                Grid.SetColumnSpan(blackoutOverlay,
                    _mainContentGrid.ColumnDefinitions.Count != 0 ? _mainContentGrid.ColumnDefinitions.Count : 1);
                // One above 1000000, the value the following comment gives for the popup host, so
                // the overlay draws over that popup.
                Panel.SetZIndex(blackoutOverlay, 1000001);

                // AppBlackoutOverlay actually sits on top of the ImmersivePopup from ApplicationShellView
                // ApplicationShellView.MainContentHostPopupControl has the ZIndex set to 1000000.

                // Setup the Databindings
                blackoutOverlay.SetBinding(VisibilityProperty, new Binding("BlackoutViewModel.IsBlackoutVisible")
                    {Converter = new BooleanToVisibilityConverter()});
                // These paths resolve against the DataContext the overlay inherits, so the view
                // model in scope has to expose a BlackoutViewModel for the overlay to show, hide
                // or fill in its text.
                blackoutOverlay.SetBinding(AppBlackoutOverlay.TitleProperty,
                    new Binding("BlackoutViewModel.BlackoutTitle"));
                blackoutOverlay.SetBinding(AppBlackoutOverlay.SubTitleProperty,
                    new Binding("BlackoutViewModel.BlackoutSubTitle"));
                blackoutOverlay.SetBinding(AppBlackoutOverlay.IconOptionsProperty,
                    new Binding("BlackoutViewModel.BlackoutIconOptions"));
                blackoutOverlay.SetBinding(AppBlackoutOverlay.ActionOptionsProperty,
                    new Binding("BlackoutViewModel.BlackoutActionOptions"));
                blackoutOverlay.SetBinding(AppBlackoutOverlay.ProgressValueProperty,
                    new Binding("BlackoutViewModel.BlackoutProgressValue"));

                _mainContentGrid.Children.Add(blackoutOverlay);
                // Reassigning Content puts the grid back, or installs the new wrapper, with the
                // overlay as its last child.
                Content = _mainContentGrid;
            }
        }

        protected virtual void BaseMainContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Called on every size change; the base DetermineDisplay does nothing, so any
            // switching of layout by size is left to overrides.
            DetermineDisplay();
        }

        protected virtual void DetermineDisplay()
        {
        }

        protected virtual void OnCreateImageForExportRequest(CreateImageForExportRequestEventArgs e)
        {
            // JPEG remains the encoder only when no FilePath is given. Any path switches to PNG,
            // and for a File target the FileType can then pick PNG, BMP or JPEG, with PNG kept for
            // any other format.
            BitmapEncoder bitmapEncoder = new JpegBitmapEncoder();
            string fullPath = "";
            if (e.FilePath != null)
            {
                bitmapEncoder = new PngBitmapEncoder();
                fullPath = e.FilePath;
                if (e.Target == BenchInteropExportTargets.File)
                {
                    if (e.FileType == ImageFormat.Png)
                    {
                        bitmapEncoder = new PngBitmapEncoder();
                    }
                    else if (e.FileType == ImageFormat.Bmp)
                    {
                        bitmapEncoder = new BmpBitmapEncoder();
                    }
                    else if (e.FileType == ImageFormat.Jpeg)
                    {
                        bitmapEncoder = new JpegBitmapEncoder();
                    }
                } 
            }

            //Initialize the bitmap.
            // Write only the current window.
            RenderTargetBitmap bmp = new RenderTargetBitmap((int) (this.ActualWidth), (int) (this.ActualHeight), 96d,
                96d, System.Windows.Media.PixelFormats.Pbgra32);

            // Render window to a Bitmap Render Target.
            bmp.Render(this);

            // Create a BitmapFrame from the RenderTargetBitmap.
            BitmapFrame frame = BitmapFrame.Create(bmp);

            // PNGBitmapEncoder, BmpBitmapEncoder or JpegBitmapEncoder.
            bitmapEncoder.Frames.Add(frame);

            // The clipboard branch copies the raw rendered bitmap, so the encoder chosen above is
            // used only on the file branch.
            if (e.Target == BenchInteropExportTargets.Clipboard)
            {
                try
                {
                    // The clipboard is force-closed before SetImage. Any exception from either
                    // call becomes an error notification instead of propagating.
                    Utility.TryForceCloseClipboard();
                    Clipboard.SetImage(bmp);
                }
                catch (Exception)
                {
                    BaseServiceLocator.BaseNotificationManager.RaiseNotification(
                        CommonStrings.NOTIFICATION_MESSAGE_Copy_Failed,
                        CommonErrorSeverity.Error,
                        CommonErrorAnchorTags.BottomRibbonExportErrorAnchor);
                }
            }
            else
            {
                try
                {
                    // File.Create overwrites any existing file at fullPath, and the using block
                    // closes the stream before Explorer is asked to select the file.
                    using (FileStream fileStream = File.Create(fullPath))
                    {
                        bitmapEncoder.Save(fileStream);
                    }

                    if (e.OpenExplorer)
                    {
                        // The /select, switch opens the containing folder with the new file
                        // highlighted.
                        System.Diagnostics.Process.Start("explorer.exe", @"/select," + fullPath);
                    }
                }
                catch (Exception exception) when (exception is UnauthorizedAccessException || exception is IOException || exception is ArgumentException)
                {
                    // Only access, I/O and argument errors are turned into a critical notification
                    // that carries the exception text; any other exception propagates to whoever
                    // raised the export request.
                    BaseServiceLocator.BaseNotificationManager.RaiseNotification(
                        string.Format(BaseStrings.Screenshot_FailedExportScreenToFile,
                            exception.Message),
                        CommonErrorSeverity.Critical, CommonErrorAnchorTags.BottomRibbonExportErrorAnchor);
                }
            }
        }

        #endregion Protected Implementation
    }
}
