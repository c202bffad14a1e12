// Stand-in for the suite's drawing tools.
namespace Keysight.BenchVue.Common.UI.Controls.DrawingTools
{
    public class DrawingCanvas : System.Windows.Controls.Canvas
    {
    }

    public enum ToolType
    {
    }

    public class ClipboardSaveArgs
    {
    }
}
