/*
 * Code-behind for a user control holding one named TextBlock; the constructor only loads that
 * markup.
 */
namespace Keysight.BenchVue.Common.ApplicationBase.View.BottomRibbon
{
    public partial class BottomRibbonStateFileAutomation
    {
        #region Construction
        public BottomRibbonStateFileAutomation()
        {
            InitializeComponent();
        }
        #endregion
    }
}
