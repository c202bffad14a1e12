/*
 * Builds the MATLAB export template, which holds only the measurement table from the data log
 * manager, with no metadata or chart. The file path and overwrite flag come from the preference,
 * and the file opens afterwards only for a non-global export.
 */
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model.DataLog;
using Keysight.BenchVue.DataManagerShared;

namespace Keysight.BenchVue.Common.ApplicationBase.Model.Export.BVExportTemplates
{
    public class MatLabExportLayout : BaseExportLayout, IBVExortLayout
    {
        public BVDocument GetExportTemplate(BenchInteropExportTargets exportTarget, ExportDataPreference1 oPreference, bool globalExport)
        {
            BVDocument doc = new BVDocument(BaseServiceLocator.BaseAppService.UniqueID, oPreference.FileNameWithPath, FileExportTypeEnum.MatLab, oPreference.IsOverwriteFile);

            VariableLayout MeasurementLayout = GetMeasurementLayout(BaseServiceLocator.BaseDataLogManager);
            doc.Add(MeasurementLayout);

            doc.OpenDocAfterExporting = !globalExport;
            return doc;
        }
    }
}
