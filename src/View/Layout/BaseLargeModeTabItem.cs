/*
 * Large-mode counterpart of the small tab item: it uses the LargeViewTopLevelTabItemStyle3
 * resource with the same IsModeVisible and IsModeEnabled bindings, resolved against the inherited
 * data context.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Keysight.BenchVue.Common.ApplicationBase.View.Layout
{
   public class BaseLargeModeTabItem : TabItem
   {
      public static readonly DependencyProperty ModeProperty =
         DependencyProperty.Register("Mode", typeof (string), typeof (BaseLargeModeTabItem),
         new PropertyMetadata(null));
      public string Mode
      {
         get { return (string)GetValue(ModeProperty); }
         set { SetValue(ModeProperty, value); }
      }
      public BaseLargeModeTabItem()
      {
         // This is called in the constructor, before the tab has a parent, so the key can only be
         // found in application-level or theme resources. FindResource throws if the key is
         // missing.
         Style = (Style)FindResource("LargeViewTopLevelTabItemStyle3");
         SetBinding(TabItem.VisibilityProperty, new Binding("IsModeVisible") { Converter = new BooleanToVisibilityConverter() });
         SetBinding(TabItem.IsEnabledProperty, new Binding("IsModeEnabled"));
      }
   }
}
