
/*
 * Contracts for building an export document layout, which WordExportLayout implements, and for
 * exporting data to a target for a given context.
 */
namespace Keysight.BenchVue.Common.ApplicationBase.Model.Export
{
    public interface IBVExortLayout
    {
        DataManagerShared.BVDocument GetExportTemplate(TypeSystem.BenchInteropExportTargets exportTarget, TypeSystem.ExportDataPreference1 oPreference, bool globalExport);
    }

    public interface IExporter
    {
        void ExportData(TypeSystem.BenchInteropExportOptions exportType, TypeSystem.BenchInteropExportTargets exportDestination, TypeSystem.AppExportContext context);
    }
}
