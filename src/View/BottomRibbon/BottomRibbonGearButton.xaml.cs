/*
 * Gear button for the bottom ribbon: a BottomRibbonToggleButton subclass whose only code loads its
 * markup through InitializeComponent. All appearance and behavior come from that markup and the
 * base class.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using System.Windows.Controls.Primitives;
using Microsoft.Practices.Unity;
using Keysight.BenchVue.Common.UI.Controls;

namespace Keysight.BenchVue.Common.ApplicationBase.View.BottomRibbon
{
   public partial class BottomRibbonGearButton : BottomRibbonToggleButton
   {
      public BottomRibbonGearButton()
      {
         InitializeComponent();        
      }
   }
}
