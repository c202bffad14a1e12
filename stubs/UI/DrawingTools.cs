// Stand-in for the suite's drawing tools: the canvas that annotations are drawn on over a
// screenshot, and its tool bar. Drawing is the suite's; the canvas saves what it shows with the
// screenshot under it.
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Keysight.BenchVue.Common.Resources;

namespace Keysight.BenchVue.Common.UI.Controls.DrawingTools
{
    public enum ToolType
    {
    }

    public enum EnumSaveTo
    {
        ToClipBoard,
        ToFile
    }

    public enum ImageFileFormat
    {
        Png,
        Bmp,
        Jpg
    }

    public class ClipboardSaveArgs : EventArgs
    {
        public bool Status { get; set; }
    }

    public class DrawingCanvas : Canvas
    {
        public event EventHandler<ClipboardSaveArgs> ClipboardSaveEvent;

        public double ActualScale { get; set; }

        public void LanguageChange(enumLanguages language)
        {
        }

        public void DeleteAll()
        {
            Children.Clear();
        }

        public void RefreshClip()
        {
            Clip = new RectangleGeometry(new Rect(RenderSize));
        }

        /// <summary>
        /// Renders the canvas with the screenshot under it (its parent) to the clipboard or to a file in
        /// the given format.
        /// </summary>
        public bool SaveTo(EnumSaveTo target, string path, ImageFileFormat format)
        {
            FrameworkElement shown = VisualTreeHelper.GetParent(this) as FrameworkElement ?? this;
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)shown.ActualWidth, (int)shown.ActualHeight, 96d, 96d, PixelFormats.Pbgra32);
            bitmap.Render(shown);
            if (target == EnumSaveTo.ToClipBoard)
            {
                Clipboard.SetImage(bitmap);
                return true;
            }

            BitmapEncoder encoder = format == ImageFileFormat.Bmp ? new BmpBitmapEncoder()
                : format == ImageFileFormat.Jpg ? (BitmapEncoder)new JpegBitmapEncoder() : new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (FileStream stream = File.Create(path))
            {
                encoder.Save(stream);
            }
            return true;
        }
    }

    public class DrawingToolBar : Control
    {
        public DrawingCanvas DrawingCanvasElement { get; set; }
    }
}
