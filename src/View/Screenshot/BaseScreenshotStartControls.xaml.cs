/*
 * Code-behind for a user control whose XAML layout is loaded at run time only.
 */
using System.Windows;
using System.Windows.Controls;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.ViewModel.Screenshot;
using Keysight.BenchVue.Common.TypeSystem;

namespace Keysight.BenchVue.Common.ApplicationBase.View.Screenshot
{
    /// <summary>
    /// Interaction logic for BaseScreenshotStartControls.xaml
    /// </summary>
	public partial class BaseScreenshotStartControls : UserControl
	{
		public BaseScreenshotStartControls()
		{
			// In the designer the constructor returns early, so InitializeComponent never runs and
			// the control stays empty.
			if (Constant.IsInDesignMode)
			{
				return;
			}
            InitializeComponent();
        }
	}
}
