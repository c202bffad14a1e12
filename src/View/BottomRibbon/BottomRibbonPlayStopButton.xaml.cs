/*
 * Code-behind for a Button whose XAML holds four named Path shapes; the constructor only loads
 * that markup and adds no click or state handling of its own.
 */
using System.Windows;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.ViewModel;

namespace Keysight.BenchVue.Common.ApplicationBase.View.BottomRibbon
{
    /// <summary>
    /// Interaction logic for BottomRibbonPlayStopButton.xaml
    /// </summary>
    public partial class BottomRibbonPlayStopButton
    {
        public BottomRibbonPlayStopButton()
        {
            InitializeComponent();
        }
    }
}
