using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Keysight.BenchVue.Common.ApplicationBase.ViewModel;

namespace Keysight.BenchVue.Common.ApplicationBase.View.Converters
{
    /// <summary>
    /// Converts between an application mode and the index of the tab showing that mode.
    /// The converter parameter is the TabControl that holds the mode tabs.
    /// </summary>
    public class ApplicationModeToIndexConverter : IValueConverter
    {
        /// <summary>
        /// Returns the index of the tab whose view model has the given application mode.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                string mode = (string)value;
                TabControl tabControl = (TabControl)parameter;
                foreach (TabItem tabItem in tabControl.Items)
                {
                    if (tabItem.Content != null)
                    {
                        BaseModeViewModel modeViewModel = (BaseModeViewModel)((Control)tabItem.Content).DataContext;
                        if (modeViewModel != null && modeViewModel.ApplicationMode == mode)
                        {
                            return tabControl.Items.IndexOf(tabItem);
                        }
                    }
                }
                return 0;
            }
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Returns the application mode of the tab at the given index.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int)
            {
                int index = (int)value;
                TabControl tabControl = (TabControl)parameter;
                if (index >= 0 && index < tabControl.Items.Count)
                {
                    TabItem tabItem = (TabItem)tabControl.Items[index];
                    if (tabItem.Content != null)
                    {
                        BaseModeViewModel modeViewModel = (BaseModeViewModel)((Control)tabItem.Content).DataContext;
                        if (modeViewModel != null)
                        {
                            return modeViewModel.ApplicationMode;
                        }
                        return null;
                    }
                }
                return null;
            }
            return DependencyProperty.UnsetValue;
        }
    }
}
