/*
 * Code-behind for the window that lists binding errors; its constructor only loads the XAML
 * markup.
 */
using System.Windows;

namespace Keysight.BenchVue.Common.ApplicationBase.Utilities.BindingErrors
{
    public partial class BindingErrorsView : Window
    {
        public BindingErrorsView()
        {
            InitializeComponent();
        }
    }
}
