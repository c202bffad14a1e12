// Stand-in for the suite's WSL skin assets.
namespace Keysight.BenchVue.Common.UI.Assets.Wsl
{
    public class BenchVueSkinInfo
    {
    }

    public class BenchVueSkinChangedEventArgs
    {
    }
}
