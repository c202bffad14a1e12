// Stand-in for the suite's TypeSystem export types (Keysight.BenchVue.Common.TypeSystem):
// the export targets and options the host and the apps exchange, and the context of one export.
using System;
using System.Collections.Generic;
using Keysight.BenchVue.DataManagerShared;

namespace Keysight.BenchVue.Common.TypeSystem
{
    public delegate void ExportStatusNotificationHandler(BVExportStatusNotification status);

    public delegate void delegateThreadedExceptionReported(Exception exception);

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
        public BenchInteropExportOptions ExportOption { get; set; }
        public BenchInteropExportTargets ExportTarget { get; set; }
        public string ExportDirectoryPath { get; set; }
        public string FileNameWithPath { get; set; }
        public string ColumnSeparator { get; set; } = ",";
        public bool IsOverwriteFile { get; set; }
        public bool IsIncludeSetupInfo { get; set; }
    }

    /// <summary>One export: its preferences, where its progress and errors go, and what the app adds to it.</summary>
    public class AppExportContext
    {
        public ExportStatusNotificationHandler ExportProgressHandler;
        public delegateThreadedExceptionReported ExceptionReportHandler;

        public bool IsBenchExport { get; set; }
        public ExportDataPreference1 ExportPreferences { get; set; }
        public InstrumentResource InstrumentResource { get; set; }
        public List<HeaderRow> HeaderMetaData { get; set; }
        public DateTime AcquisitionDate { get; set; }
    }
}
