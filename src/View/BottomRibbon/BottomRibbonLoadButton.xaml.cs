/*
 * Code-behind for a BottomRibbonToggleButton subclass whose markup sets its command and menu;
 * the constructor only loads that markup.
 */
namespace Keysight.BenchVue.Common.ApplicationBase.View.BottomRibbon
{
    public partial class BottomRibbonLoadButton
    {
        #region Construction
        public BottomRibbonLoadButton()
        {
            InitializeComponent();
        }
        #endregion
    }
}
