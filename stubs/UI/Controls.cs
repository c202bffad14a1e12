// Stand-in for the suite's UI controls.
namespace Keysight.BenchVue.Common.UI.Controls
{
    public class GenericExportDialogSettings
    {
        public System.Collections.Generic.Dictionary<string, object> TraceSummeryKeyValuePair { get; } = new System.Collections.Generic.Dictionary<string, object>();
    }

    public enum AppBlackoutIconOptions
    {
    }

    public class PoppableContainer : System.Windows.Controls.ContentControl
    {
    }

    public class BenchVueWindow : System.Windows.Window
    {
    }

    public class BenchVueDialogWindow : System.Windows.Window
    {
    }

    public class InstrumentConnectionHelperViewModel
    {
    }

    public enum BottomRibbonExportOptions
    {
    }
}
