// Stand-in for the suite's TypeSystem export types (Keysight.BenchVue.Common.TypeSystem):
// the export targets and options the host and the apps exchange.
namespace Keysight.BenchVue.Common.TypeSystem
{
    public enum BenchInteropExportOptions
    {
        Data,
        Screenshot,
        GUI
    }

    public enum BenchInteropExportTargets
    {
        File,
        Clipboard,
        Email,
        Csv,
        Excel,
        ExcelSpreadsheet,
        Docx,
        WordDocument,
        MatLab,
        Png,
        Bmp,
        ScreenShotJpeg,
        ScreenShotPng
    }

    public class ExportDataPreference1
    {
    }

    public class AppExportContext
    {
    }
}
