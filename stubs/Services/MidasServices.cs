// Stand-in for the host's online service client (Keysight.BenchVue.Common.Services.MidasServices).
// The service is not here, so no login ever succeeds.
namespace Keysight.BenchVue.Common.Services.MidasServices
{
    public static class MIDASServices
    {
        public static bool IsLoginSucess
        {
            get { return false; }
        }
    }
}
