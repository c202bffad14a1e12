/*
 * Code-behind for a BottomRibbonToggleButton subclass whose markup sets its command and menu;
 * the constructor only loads that markup.
 */
namespace Keysight.BenchVue.Common.ApplicationBase.View.BottomRibbon
{
    public partial class BottomRibbonSaveButton
    {
        #region Construction
        public BottomRibbonSaveButton()
        {
            InitializeComponent();
        }
        #endregion
    }
}
