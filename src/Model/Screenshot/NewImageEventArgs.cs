/*
 * Event arguments carrying a BitmapImage to subscribers; the constructor stores it, and it stays
 * settable afterwards.
 */
using System;
using System.Windows.Media.Imaging;

namespace Keysight.BenchVue.Common.ApplicationBase.Model.Screenshot
{
    public class NewImageEventArgs : EventArgs
    {
        public BitmapImage NewScreen { get; set; }

        public NewImageEventArgs(BitmapImage nScreen)
        {
           NewScreen = nScreen;
        }
    }
}
