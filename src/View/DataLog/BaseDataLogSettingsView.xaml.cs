/*
 * Code-behind for a user control whose layout comes entirely from its XAML; the constructor only
 * loads that markup and adds no behaviour of its own.
 */
using Keysight.BenchVue.Common.ApplicationBase.Resources.Strings;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using System.Windows.Controls;
using System.Windows;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.ApplicationBase.Model;

namespace Keysight.BenchVue.Common.ApplicationBase.View.DataLog
{
	/// <summary>
	/// Interaction logic for BaseDataLogSettingsView.xaml
	/// </summary>
	public partial class BaseDataLogSettingsView : UserControl
	{
		public BaseDataLogSettingsView()
		{
            InitializeComponent();
		}
	}
}
