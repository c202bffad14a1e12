/*
 * Top-level tab for the small display mode: it applies the SmallViewTopLevelTabItemStyle resource
 * and ties its visibility and enabled state to IsModeVisible and IsModeEnabled on whatever data
 * context it inherits.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Keysight.BenchVue.Common.ApplicationBase.View.Layout
{
   public class BaseSmallModeTabItem : TabItem
   {
      public static readonly DependencyProperty ModeProperty =
         DependencyProperty.Register("Mode", typeof (string), typeof (BaseSmallModeTabItem),
         new PropertyMetadata(null));
      public string Mode
      {
         get { return (string)GetValue(ModeProperty); }
         set { SetValue(ModeProperty, value); }
      }
      public BaseSmallModeTabItem()
      {
         Style = (Style)FindResource("SmallViewTopLevelTabItemStyle");
         // A false IsModeVisible collapses the tab, so it takes no space in the tab strip.
         SetBinding(TabItem.VisibilityProperty, new Binding("IsModeVisible") { Converter = new BooleanToVisibilityConverter() });
         SetBinding(TabItem.IsEnabledProperty, new Binding("IsModeEnabled"));
      }
   }
}
