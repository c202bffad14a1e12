// Stand-in for the suite's chart control.
namespace Keysight.BenchVue.Common.ChartControl
{
    public class ChartObject
    {
    }

    public class ChannelScaleOffsetViewModel
    {
    }

    public class BaseChartComponent
    {
    }

    public class DatalogChartCommon
    {
    }

    public class DatalogChartCommonViewModel
    {
    }

    public class IsOnChangedEventArgs
    {
    }

    public class ScaleChangedEventArgs
    {
    }

    public class ScaleViewModel
    {
    }

    public class UpdateTraceDataFromDataSourceEventArgs
    {
    }

    public class VerticalOffsetChangedEventArgs
    {
    }

    public class VerticalScaleChangedEventArgs
    {
    }
}
