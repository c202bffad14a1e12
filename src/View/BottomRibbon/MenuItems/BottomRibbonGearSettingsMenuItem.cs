/*
 * The bindings have no Source, so the header and command resolve against the inherited
 * DataContext; inside a BottomRibbonToggleButton menu that is the button's view model. The style
 * follows DefaultStyleKey as a dynamic resource.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Keysight.BenchVue.Common.ApplicationBase.View.BottomRibbon.MenuItems
{
    /// <summary>
    /// Gear menu item bound to the settings header and command.
    /// </summary>
    public class BottomRibbonGearSettingsMenuItem : MenuItem
    {
        #region Construction

        public BottomRibbonGearSettingsMenuItem()
        {
            SetBinding(HeaderProperty, new Binding { Path = new PropertyPath("GearSettingsHeader") });
            SetBinding(CommandProperty, new Binding { Path = new PropertyPath("SettingsCommand") });
            SetResourceReference(StyleProperty, DefaultStyleKey);
        }
        #endregion
    }
}
