/*
 * Holds three elements for the left, center and right parts of a bottom ribbon as dependency
 * properties. The layout itself comes from the markup that InitializeComponent loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace Keysight.BenchVue.Common.ApplicationBase.View.BottomRibbon
{
   public partial class BottomRibbonContainer : UserControl
   {
      /// <summary>
      /// The property has no change callback and a null default, so this code only stores the
      /// element and an unset part stays empty. The value is typed FrameworkElement, so each
      /// element can appear in only one place in the visual tree at a time.
      /// </summary>
      public static readonly DependencyProperty LeftContentProperty =
         DependencyProperty.Register("LeftContent", typeof(FrameworkElement), typeof(BottomRibbonContainer),
            new PropertyMetadata(null));
      public FrameworkElement LeftContent
      {
         get { return (FrameworkElement)GetValue(LeftContentProperty); }
         set { SetValue(LeftContentProperty, value); }
      }

      public static readonly DependencyProperty CenterContentProperty =
         DependencyProperty.Register("CenterContent", typeof(FrameworkElement), typeof(BottomRibbonContainer),
            new PropertyMetadata(null));
      public FrameworkElement CenterContent
      {
         get { return (FrameworkElement)GetValue(CenterContentProperty); }
         set { SetValue(CenterContentProperty, value); }
      }

      public static readonly DependencyProperty RightContentProperty =
         DependencyProperty.Register("RightContent", typeof(FrameworkElement), typeof(BottomRibbonContainer),
            new PropertyMetadata(null));
      public FrameworkElement RightContent
      {
         get { return (FrameworkElement)GetValue(RightContentProperty); }
         set { SetValue(RightContentProperty, value); }
      }
    
      public BottomRibbonContainer()
      {
         InitializeComponent();
      }
   }
}
