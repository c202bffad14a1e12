/*
 * Builds a tab header in code as a two-column grid, with a 25-unit square icon box beside a
 * centered text label, and mirrors three dependency properties (text, tooltip, icon) onto those
 * parts. The grid is only created in OnInitialized through the virtual CreateHeaderContent, so
 * values set before that are picked up by reading the properties there, and values set afterwards
 * are pushed in by the change callbacks. A subclass that overrides CreateHeaderContent must assign
 * the three protected fields for the callbacks to keep working.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Keysight.BenchVue.Common.ApplicationBase.View.Layout
{
   public class BaseLargeModeTabItemHeader : UserControl
   {
      /// <summary>
      /// Null until CreateHeaderContent runs, which is why every change callback checks the field
      /// before using it.
      /// </summary>
      protected Grid _headerGrid;
      protected TextBlock _headerText;
      protected Viewbox _headerIconViewbox;

      public static readonly DependencyProperty HeaderTextProperty =
         DependencyProperty.Register("HeaderText", typeof (string), typeof (BaseLargeModeTabItemHeader), 
            new UIPropertyMetadata(null, HandleHeaderTextChanged));
      public string HeaderText
      {
         get { return (string) GetValue(HeaderTextProperty); }
         set { SetValue(HeaderTextProperty, value); }
      }
      /// <summary>
      /// Handles a change to the HeaderText dependency property.
      /// </summary>
      public static void HandleHeaderTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
      {
         // Runs on every HeaderText change. A null new value is ignored, so clearing the property
         // leaves the last text on screen. Before initialization _headerText is null and nothing
         // happens here; CreateHeaderContent applies the value later instead.
         if (obj is BaseLargeModeTabItemHeader)
         {
            BaseLargeModeTabItemHeader header = obj as BaseLargeModeTabItemHeader;
            if (args.NewValue != null)
            {
               string text = (string)args.NewValue;
               if (header._headerText != null)
               {
                  header._headerText.Text = text;
               }
            }
         }
      }

      public static readonly DependencyProperty HeaderToolTipProperty =
         DependencyProperty.Register("HeaderToolTip", typeof(string), typeof(BaseLargeModeTabItemHeader),
            new UIPropertyMetadata(null, HandleHeaderToolTipChanged));
      public string HeaderToolTip
      {
         get { return (string)GetValue(HeaderToolTipProperty); }
         set { SetValue(HeaderToolTipProperty, value); }
      }
      /// <summary>
      /// Handles a change to the HeaderToolTip dependency property.
      /// </summary>
      public static void HandleHeaderToolTipChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
      {
         if (obj is BaseLargeModeTabItemHeader)
         {
            BaseLargeModeTabItemHeader header = obj as BaseLargeModeTabItemHeader;
            if (args.NewValue != null)
            {
               string text = (string)args.NewValue;
               // The tooltip is set on the whole grid rather than on the text, so hovering
               // anywhere over the header, icon included, shows it.
               if (header._headerGrid != null)
               {
                  header._headerGrid.ToolTip = text;
               }
            }
         }
      }

      public static readonly DependencyProperty HeaderIconProperty =
         DependencyProperty.Register("HeaderIcon", typeof(UIElement), typeof(BaseLargeModeTabItemHeader),
            new UIPropertyMetadata(null, HandleHeaderIconChanged));
      public UIElement HeaderIcon
      {
         get { return (UIElement)GetValue(HeaderIconProperty); }
         set { SetValue(HeaderIconProperty, value); }
      }
      /// <summary>
      /// Handles a change to the HeaderIcon dependency property.
      /// </summary>
      public static void HandleHeaderIconChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
      {
         if (obj is BaseLargeModeTabItemHeader)
         {
            BaseLargeModeTabItemHeader header = obj as BaseLargeModeTabItemHeader;
            if (args.NewValue != null)
            {
               UIElement element = (UIElement)args.NewValue;
               if (header._headerIconViewbox != null)
               {
                  // Viewbox.Child holds a single element, so a new icon replaces the previous one.
                  // A UIElement can have only one visual parent, so the same icon instance cannot
                  // be shared between headers.
                  header._headerIconViewbox.Child = element;
               }
            }
         }
      }
      
      /// <summary>
      /// Header construction runs once the element is initialized, which for XAML-created instances
      /// is after their attribute values are set, so CreateHeaderContent can read them directly.
      /// </summary>
      protected override void OnInitialized(EventArgs e)
      {
         base.OnInitialized(e);
         CreateHeaderContent();
      }

      protected virtual void CreateHeaderContent()
      {
         _headerGrid = new Grid();

         // header icon column
         _headerGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
         // header text column
         _headerGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

         // create/set header icon
         _headerIconViewbox = new Viewbox();
         // Fixed 25 by 25 box; the Viewbox scales any icon, whatever its own size, uniformly to
         // fit it.
         _headerIconViewbox.Width = 25;
         _headerIconViewbox.Height = 25;
         // Put icon on column 0 in the Grid (default)
         _headerGrid.Children.Add(_headerIconViewbox);
         // Set the icon, if we have been provided one already via the dependency property.
         if (HeaderIcon != null)
         {
            _headerIconViewbox.Child = HeaderIcon;
         }

         // create/set hader text
         Label label = new Label();
         label.VerticalContentAlignment = VerticalAlignment.Center;
         label.HorizontalContentAlignment = HorizontalAlignment.Center;
         // Wrapping the TextBlock in a Label lets the label's content alignment center the text,
         // while the field keeps a direct handle for later text updates.
         _headerText = new TextBlock();
         _headerText.Text = HeaderText;
         _headerText.Margin = new Thickness(5, 2, 5, 2);
         label.Content = _headerText;
         // Put header text on column 1
         Grid.SetColumn(label, 1);
         _headerGrid.Children.Add(label);

         // Set grid qualities
         _headerGrid.Background = Brushes.Transparent; // Ensures that there is a background so that the entire header area, not just the text, is hit test visible.  This improves the feel of the header when setting focus to this tab item.
         _headerGrid.IsHitTestVisible = true;
         _headerGrid.ToolTip = HeaderToolTip;

         // Add header grid to top level
         this.AddChild(_headerGrid);
      }
   }
}
