/*
 * Builds the Excel export template, laid out horizontally: a vertical group holding the metadata
 * on the left, an empty text element, the measurement table, and a chart over that table. The file
 * path and overwrite flag come from the preference, and the file opens after export only when this
 * is not a global export.
 */
using System.Drawing;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model.DataLog;
using Keysight.BenchVue.DataManagerShared;

namespace Keysight.BenchVue.Common.ApplicationBase.Model.Export.BVExportTemplates
{
    public class ExcelExportLayout : BaseExportLayout, IBVExortLayout
    {
        public BVDocument GetExportTemplate(BenchInteropExportTargets exportTarget, ExportDataPreference1 oPreference, bool globalExport)
        {
            BVDocument doc = new BVDocument(BaseServiceLocator.BaseAppService.UniqueID, oPreference.FileNameWithPath, FileExportTypeEnum.Excel, oPreference.IsOverwriteFile);

            LayoutElementFormator myFormator = new LayoutElementFormator();
            doc.Formator = myFormator;
            doc.Orientation = LayoutOrientationEnum.Horizontal;

            GroupLayout leftGroup = new GroupLayout("");
            leftGroup.Orientation = LayoutOrientationEnum.Verticle;

            MetadataLayout metadata = GetExportMetadata(BaseServiceLocator.BaseDataLogManager);
            leftGroup.Add(metadata);
            doc.Add(leftGroup);

            TextLayout br = new TextLayout("", "");
            br.Orientation = LayoutOrientationEnum.Verticle;
            doc.Add(br);

            VariableLayout MeasurementLayout = GetMeasurementLayout(BaseServiceLocator.BaseDataLogManager);
            doc.Add(MeasurementLayout);

            ChartLayout Barchat = new ChartLayout("");
            // Must equal the name GetMeasurementLayout gives its table, "Measurement", or the
            // chart has no data source.
            Barchat.DataSourceName = "Measurement";
            Barchat.XAxisTitle = "Time(s)";
            Barchat.YAxisTitle = "";
            Barchat.Height = 400;
            Barchat.Width = 400;
            // The chart has a fixed 400 by 400 size at (650, 50), no matter how many measurement
            // columns come before it.
            Barchat.Location = new Point(650,50);
            doc.Add(Barchat);

            doc.OpenDocAfterExporting = !globalExport;
            return doc;
        }
    }
}
