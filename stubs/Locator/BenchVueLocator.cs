// Stand-in for the suite's host locator (Keysight.BenchVue.Common.Locator): it says the host shell is
// running, so an app takes its hosted start-up path.
namespace Keysight.BenchVue.Common.Locator
{
    public class BenchVueLocator
    {
        private static readonly BenchVueLocator _instance = new BenchVueLocator();

        public static BenchVueLocator Instance
        {
            get { return _instance; }
        }

        public bool RequiresBenchVueRunning
        {
            get { return true; }
        }

        public bool RequiresBenchVueServiceRunning
        {
            get { return false; }
        }
    }
}
