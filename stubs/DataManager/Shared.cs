// Stand-in for the Data Manager shared types.
namespace Keysight.BenchVue.DataManagerShared
{
    public class Units
    {
    }

    public class BVDataBundle
    {
    }

    public class DataHandle
    {
    }

    public class DatasetHandle
    {
    }

    public class VarHandle
    {
    }

    public class HeaderRow
    {
    }

    public interface ISpoolableDataArray<T>
    {
    }

    public class ImageLayout
    {
    }

    public class KeyValueTableLayoutEntity
    {
    }

    public class MetadataLayout
    {
    }

    public class VariableLayout
    {
    }

    public class BVExportStatusNotification
    {
    }
}
