using System;
using System.Globalization;
using System.Windows.Data;
using Keysight.BenchVue.Common.UI.Controls.DrawingTools;

namespace Keysight.BenchVue.Common.ApplicationBase.View.Converters
{
    /// <summary>
    /// Compares a drawing tool type with the tool name given as converter parameter.
    /// </summary>
    [ValueConversion(typeof(ToolType), typeof(bool))]
    public class ToolTypeConverter : IValueConverter
    {
        /// <summary>
        /// True when the tool type has the name given as parameter.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Enum.GetName(typeof(ToolType), value) == (string)parameter;
        }

        /// <summary>
        /// Returns the tool type named by the parameter when checked; an unchecked button leaves the tool alone.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true.Equals(value) ? Enum.Parse(typeof(ToolType), (string)parameter) : Binding.DoNothing;
        }
    }
}
