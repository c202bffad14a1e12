using System.Windows;
using System.Windows.Input;
using Keysight.BenchVue.Common.ApplicationBase.ViewModel;
using Keysight.BenchVue.Common.UI.Controls;

namespace Keysight.BenchVue.Common.ApplicationBase.View
{
    /// <summary>
    /// Base dialog window for application settings
    /// </summary>
    public class BaseSettingsView : BenchVueDialogWindow
    {
        public BaseSettingsView()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            BenchVueDialogButton = BenchVueDialogButtonOptions.Default;
            HelpButtonVisible = true;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            SetBinding(TitleProperty, new System.Windows.Data.Binding(nameof(ViewModel.BaseSettingsViewModel.Title)));
            SetBinding(HelpCommandProperty, new System.Windows.Data.Binding(nameof(ViewModel.BaseSettingsViewModel.HelpCommand)));
        }

        /// <summary>
        /// Intercepts the Settings PreviewKeyDown event
        /// </summary>
        /// <param name="sender">Source that wired kb event</param>
        /// <param name="e">kb event args</param>
        protected virtual void Settings_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Listen for the F1 key being pressed and route it to the help command
            if (e.Key == Key.F1)
            {
                ((ViewModel.BaseSettingsViewModel)this.DataContext).HandleHelpCommand();
            }
        }
        
    }
}
