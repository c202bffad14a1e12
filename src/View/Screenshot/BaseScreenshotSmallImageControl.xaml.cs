/*
 * Code-behind for a user control that loads its XAML layout only at run time; in the designer it
 * stays empty.
 */
using Keysight.BenchVue.Common.TypeSystem;
using System.Windows.Controls;

namespace Keysight.BenchVue.Common.ApplicationBase.View.Screenshot
{
    /// <summary>
    /// Interaction logic for BaseScreenshotSmallImageControl.xaml
    /// </summary>
	public partial class BaseScreenshotSmallImageControl : UserControl
	{
		public BaseScreenshotSmallImageControl()
		{
			if (Constant.IsInDesignMode)
			{
				return;
			}
            InitializeComponent();
        }
	}
}
