/*
 * Large-mode tab control that only makes its background transparent and sets nothing else.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace Keysight.BenchVue.Common.ApplicationBase.View.Layout
{
   public class BaseLargeModeTabControl : TabControl
   {
      public BaseLargeModeTabControl()
      {
         Background = Brushes.Transparent;
      }
   }
}
