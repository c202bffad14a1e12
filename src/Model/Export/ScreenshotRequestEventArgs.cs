/*
 * Event data for a screenshot request. It carries a public bitmap Image field that starts out
 * null.
 */
namespace Keysight.BenchVue.Common.ApplicationBase.Model.Export
{
    using System;
    using System.Windows.Media.Imaging;

    using Keysight.BenchVue.Common.TypeSystem;

    public class ScreenshotRequestEventArgs : EventArgs
    {
        public BitmapImage Image;
        public ScreenshotRequestEventArgs()
        {
        }
    }
}
