/*
 * Small-mode tab control with a transparent background and the SmallViewTabControlStyle resource,
 * with its tab strip docked on the right edge.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Keysight.BenchVue.Common.ApplicationBase.View.Layout
{
   public class BaseSmallModeTabControl : TabControl
   {
      public BaseSmallModeTabControl()
      {
         Background = Brushes.Transparent;
         Style = (Style)FindResource("SmallViewTabControlStyle");
         TabStripPlacement = Dock.Right;
      }
   }
}
