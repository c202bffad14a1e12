/*
 * Builds the CSV export template: a vertical document holding the instrument and datalog metadata,
 * an empty text row, then the measurement table. It is written to the preference's file path using
 * its overwrite flag and column separator.
 */
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model.DataLog;
using Keysight.BenchVue.DataManagerShared;

namespace Keysight.BenchVue.Common.ApplicationBase.Model.Export.BVExportTemplates
{
    public class CSVExportLayout : BaseExportLayout, IBVExortLayout
    {
        public BVDocument GetExportTemplate(BenchInteropExportTargets exportTarget ,ExportDataPreference1 oPreference, bool globalExport)
        {
            BVDocument doc = new BVDocument(BaseServiceLocator.BaseAppService.UniqueID, oPreference.FileNameWithPath, FileExportTypeEnum.Csv, oPreference.IsOverwriteFile)
            {
                ColumnSeperator = oPreference.ColumnSeparator
            };

            LayoutElementFormator myFormator = new LayoutElementFormator();
            doc.Formator = myFormator;
            doc.Orientation = LayoutOrientationEnum.Verticle;

            MetadataLayout metadata = GetExportMetadata(BaseServiceLocator.BaseDataLogManager);
            doc.Add(metadata);

            // The empty text element gives a blank line between the metadata rows and the
            // measurement columns.
            TextLayout br = new TextLayout("", "");
            br.Orientation = LayoutOrientationEnum.Verticle;
            doc.Add(br);

            VariableLayout MeasurementLayout = GetMeasurementLayout(BaseServiceLocator.BaseDataLogManager);
            doc.Add(MeasurementLayout);

            // A global export does not open the file afterwards; a single export does.
            doc.OpenDocAfterExporting = !globalExport;
            return doc;
        }

    }
}
