// Stand-in for the Data Manager's shared document model (Keysight.BenchVue.DataManagerShared).
namespace Keysight.BenchVue.DataManagerShared
{
    public class BVDocument
    {
    }
}
