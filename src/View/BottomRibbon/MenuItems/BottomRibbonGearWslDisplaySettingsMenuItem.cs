/*
 * The bindings have no Source, so they resolve against the inherited DataContext; inside a
 * BottomRibbonToggleButton menu that is the button's DataContext. The style follows
 * DefaultStyleKey as a dynamic resource, and the item shows only once something sets Visibility.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Keysight.BenchVue.Common.ApplicationBase.View.BottomRibbon.MenuItems
{
    /// <summary>
    /// Gear menu item bound to the WSL display settings header and command; collapsed by default.
    /// </summary>
    public class BottomRibbonGearWslDisplaySettingsMenuItem : MenuItem
    {
        #region Construction

        public BottomRibbonGearWslDisplaySettingsMenuItem()
        {
            SetBinding(HeaderProperty, new Binding { Path = new PropertyPath("GearWslDisplaySettingsHeader") });
            SetBinding(CommandProperty, new Binding { Path = new PropertyPath("WslDisplaySettingsCommand") });
            SetResourceReference(StyleProperty, DefaultStyleKey);
            Visibility = Visibility.Collapsed;
        }
        #endregion
    }
}
