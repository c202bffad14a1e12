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
        public string FileNameWithPath { get; set; }
        public string ColumnSeparator { get; set; }
        public bool IsOverwriteFile { get; set; }
        public bool IsIncludeSetupInfo { get; set; }
    }

    public class AppExportContext
    {
        public System.Collections.Generic.List<Keysight.BenchVue.DataManagerShared.HeaderRow> HeaderMetaData { get; set; }
        public System.DateTime AcquisitionDate { get; set; }
    }
}
