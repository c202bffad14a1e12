// Stand-in for the suite's licensing library.
namespace Keysight.BenchVue.Common.Licensing
{
    public class AgilentLicenseEventArgs
    {
    }

    public class AgtAppFeatureItem
    {
    }
}
