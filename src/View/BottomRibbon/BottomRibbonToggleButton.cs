/*
 * A toggle button that opens an assigned ContextMenu above itself on a left or right click, and
 * unchecks itself when that menu closes. Assigning Menu runs HandleMenuChanged, which moves the
 * Closed handler from the old menu to the new one. It also binds the menu's DataContext to its
 * PlacementTarget's DataContext, so menu items bind to the same view model as the button.
 * ShowContextMenu sets this button as PlacementTarget before opening, which that binding needs.
 * Without a Menu, a click is undone and the button stays unchecked.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Keysight.BenchVue.Common.ApplicationBase.View.BottomRibbon
{
    /// <summary>
    /// Handles the Closed event of its menu, so a cancelled menu selection leaves the button
    /// unchecked.
    /// </summary>
    public class BottomRibbonToggleButton : ToggleButton
    {
        #region Public properties
        /// <summary>
        /// The registered default is null, so the constructor gives each instance its own empty
        /// collection.
        /// </summary>
        public ObservableCollection<MenuItem> MenuItems
        {
            get { return (ObservableCollection<MenuItem>)GetValue(MenuItemsProperty); }
            set { SetValue(MenuItemsProperty, value); }
        }
        #endregion
        public ContextMenu Menu
        {
            get { return (ContextMenu)GetValue(MenuProperty); }
            set { SetValue(MenuProperty, value); }
        }

        public static void HandleMenuChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var self = obj as BottomRibbonToggleButton;
            // Only a non-null new menu is handled; the old menu is unhooked first so one button
            // does not handle Closed from two menus.
            if (args.NewValue != null)
            {
                var oldMenu = (ContextMenu)args.OldValue;
                if (oldMenu != null)
                {
                    oldMenu.Closed -= self.ContextMenu_Closed;
                }
                var newMenu = (ContextMenu)args.NewValue;
                newMenu.Closed += self.ContextMenu_Closed;
                // The binding resolves only once PlacementTarget is set, which ShowContextMenu
                // does before opening.
                newMenu.SetBinding(FrameworkElement.DataContextProperty, new Binding { RelativeSource = RelativeSource.Self, Path = new PropertyPath("PlacementTarget.DataContext") });
            }
        }

        #region Construction

        public BottomRibbonToggleButton()
        {
            this.MenuItems = new ObservableCollection<MenuItem>();
            this.Click += ToggleButton_Click;
            this.MouseRightButtonDown += ToggleButton_MouseRightButtonDown;

            this.HorizontalAlignment = HorizontalAlignment.Center;
            this.VerticalAlignment = VerticalAlignment.Center;
            this.Margin = new Thickness(5);
            //  Use custom style per BenchVue line
            this.Style = (Style)this.FindResource("FunctionToggleButtonStyle");
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Shows the context (right click) menu for the button.
        /// </summary>
        protected bool ShowContextMenu()
        {
            if (Menu != null)
            {
                Menu.PlacementTarget = this;
                Menu.Placement = PlacementMode.Top;
                Menu.HorizontalOffset = -50;
                // A left click has already toggled IsChecked, so the menu opens on check and
                // closes on uncheck; a right click does not toggle, so the menu only follows the
                // current state.
                Menu.IsOpen = IsChecked == true;
                return true;
            }
            // With no menu, undo the toggle so the button never stays checked.
            IsChecked = false;
            return false;
        }

        protected void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // Handled is true only when a menu was shown, so the event keeps routing otherwise.
            e.Handled = ShowContextMenu();
        }

        protected void ToggleButton_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = ShowContextMenu();
        }

        protected void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            // Unchecking on close keeps the button in step when the menu is dismissed or
            // cancelled, so the next click opens it again.
            IsChecked = false;
        }

        protected void ToggleButton_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {

        }
        #endregion

        #region Public dependency properties
        public static readonly DependencyProperty MenuItemsProperty = DependencyProperty.Register("MenuItems",
            typeof(ObservableCollection<MenuItem>), typeof(BottomRibbonToggleButton), new PropertyMetadata(null));
        
        /// <summary>
        /// HandleMenuChanged runs on every change of Menu.
        /// </summary>
        public static readonly DependencyProperty MenuProperty = DependencyProperty.Register("Menu", typeof(ContextMenu),
            typeof(BottomRibbonToggleButton), new UIPropertyMetadata(null, HandleMenuChanged));
        #endregion
    }
}
