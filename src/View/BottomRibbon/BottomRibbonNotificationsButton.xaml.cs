/*
 * Code-behind for a user control that holds a toggle button and a notifications popup; the
 * constructor only builds that XAML tree.
 */
namespace Keysight.BenchVue.Common.ApplicationBase.View.BottomRibbon
{
    using System.Windows.Controls.Primitives;
    using UI.Controls;

    public partial class BottomRibbonNotificationsButton
    {
        #region Construction
        public BottomRibbonNotificationsButton()
        {
            InitializeComponent();
        }
        #endregion
    }
}
