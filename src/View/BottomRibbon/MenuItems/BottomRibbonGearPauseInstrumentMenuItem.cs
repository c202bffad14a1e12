/*
 * A gear menu item that binds header, tool tip and command by path, with no Source, so all three
 * resolve against the inherited DataContext. Inside a BottomRibbonToggleButton menu that is the
 * button's view model. The style follows DefaultStyleKey as a dynamic resource reference.
 */
namespace Keysight.BenchVue.Common.ApplicationBase.View.BottomRibbon.MenuItems
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using UI.Controls;

    /// <summary>
    /// Gear menu item bound to the pause/resume instrument header, tool tip and communication command.
    /// </summary>
    public class BottomRibbonGearPauseInstrumentMenuItem : MenuItem
    {
        #region Construction

        public BottomRibbonGearPauseInstrumentMenuItem()
        {
            SetBinding(HeaderProperty, new Binding { Path = new PropertyPath("GearPauseResumeInstrumentHeader") });
            SetBinding(ToolTipProperty, new Binding { Path = new PropertyPath("GearPauseResumeInstrumentToolTip") });
            SetBinding(CommandProperty, new Binding { Path = new PropertyPath("PauseInstrumentCommunicationCommand") });
            SetResourceReference(StyleProperty, DefaultStyleKey);
        }
        #endregion
    }
}
