/*
 * Toggle button whose code only loads its markup; its toggling comes from ToggleButton.
 */
using System.Windows.Controls.Primitives;

namespace Keysight.BenchVue.Common.ApplicationBase.View.BottomRibbon
{
   public partial class BottomRibbonMobileButton : ToggleButton
   {
      public BottomRibbonMobileButton()
      {
         InitializeComponent();
      }
   }
}
