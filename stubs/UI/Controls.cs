// Stand-in for the suite's UI controls.
namespace Keysight.BenchVue.Common.UI.Controls
{
    public class FilenameModel
    {
    }

    public class FilenameViewModel
    {
    }

    public class GenericExportDialogSettings
    {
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
