/*
 * Picks the layout class for an export target and returns the document template it builds. The
 * preference and the global-export flag pass through unchanged, and MatLab, Csv, Excel and Docx
 * each get a new layout instance on every call.
 */
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.DataManagerShared;
using System;

namespace Keysight.BenchVue.Common.ApplicationBase.Model.Export.BVExportTemplates
{
    public static class BVExportTemplateFactory
    {
        public static BVDocument GetBVExportTemplate(BenchInteropExportTargets exportTarget,ExportDataPreference1 oPreference, bool globalExport)
        {
            switch (exportTarget)
            {
                case BenchInteropExportTargets.MatLab:
                    return new MatLabExportLayout().GetExportTemplate(exportTarget,oPreference,globalExport);
                case BenchInteropExportTargets.Csv:
                    return new CSVExportLayout().GetExportTemplate(exportTarget, oPreference, globalExport);
                case BenchInteropExportTargets.Excel:
                    return new ExcelExportLayout().GetExportTemplate(exportTarget, oPreference, globalExport);
                case BenchInteropExportTargets.Docx:
                    return new WordExportLayout().GetExportTemplate(exportTarget, oPreference, globalExport);
            }
            // Reached by any target without a case, such as File or Email; the message names the
            // target, e.g. "Clipboard not implemented in factory".
            throw new NotImplementedException(string.Format("{0} not implemented in factory", exportTarget.ToString()));
        }
    }
}
