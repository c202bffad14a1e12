/*
 * Builds the two blocks that the export layouts assemble into a document: a vertical table of
 * measurement variables and a vertical list of instrument and datalog metadata. Both are read from
 * the data log manager the caller passes in. Derived layouts choose which blocks to add and where
 * to place them.
 */
using Keysight.BenchVue.Common.ApplicationBase.Model.DataLog;
using Keysight.BenchVue.DataManagerClientInterface;
using Keysight.BenchVue.DataManagerShared;
using Keysight.BenchVue.Common.ApplicationBase.IoC;

namespace Keysight.BenchVue.Common.ApplicationBase.Model.Export.BVExportTemplates
{
    public class BaseExportLayout
    {
        protected VariableLayout GetMeasurementLayout(BaseDataLogManager baseDataLogManager)
        {
            string TimeAbbr = "Time (s)";
            VariableLayout MeasurementLayout = new VariableLayout();
            MeasurementLayout.Orientation = LayoutOrientationEnum.Verticle;
            // Excel charts find this table by the name "Measurement", so a rename must be matched
            // in ChartLayout.DataSourceName.
            MeasurementLayout.Name = "Measurement";
            // Each exportable variable becomes one column, headed by its name and the abbreviated
            // unit from the data manager's metadata; a variable "Voltage" with unit "V" gets the
            // header "Voltage (V)". Times use the ISO date format, with "Time (s)" passed as the
            // time label.
            foreach (var var in baseDataLogManager.GetExportableMeasurementDataVariables())
            {
                BVDataBundle bundle = DataManagerClientProxy.GetMetadata(var);
                string name = var.Name;
                string units = bundle.Get<Units>().GetAbbreviatedDisplayString(0);
                name += " (" + units + ")";
                MeasurementLayout.AddVariable(var, true, TimeFormat.IsoDateFormat, TimeAbbr, new string[] { name }, false, false);
            }
            return MeasurementLayout;
        }

        protected MetadataLayout GetExportMetadata(BaseDataLogManager baseDataLogManager)
        {
            MetadataLayout metadata = new MetadataLayout("");
            metadata.Orientation = LayoutOrientationEnum.Verticle;

            DatasetHandle dataset = baseDataLogManager.GetActiveDatasetHandle;
            {
                // System Information
                metadata.AddMetadata<InstrumentAddress>(dataset, Common.Resources.Resources.CommonStrings.LBL_Address, null);
                metadata.AddMetadata<InstrumentModel>(dataset, Common.Resources.Resources.CommonStrings.LBL_Model, null);
                metadata.AddMetadata<InstrumentSerialNo>(dataset, Common.Resources.Resources.CommonStrings.CommonUISerial, null);
                metadata.AddMetadata<InstrumentFirmwareVersion>(dataset, Common.Resources.Resources.CommonStrings.LBL_FirmwareVersion, null);
                // Datalogging
                metadata.AddMetadata<StartTime>(dataset, Common.Resources.Resources.CommonStrings.LBL_StartTime, null);
                // Stop time exists only once logging has ended, so the row is left out while a
                // datalog is running.
                if(!baseDataLogManager.IsDatalogInProgress)
                {
                    metadata.AddMetadata<StopTime>(dataset, Common.Resources.Resources.CommonStrings.LBL_StopTime, null);
                }
                // Sample period comes from a custom double entry stored under the key
                // "DatalogSampleRate".
                metadata.AddMetadata<CustomDoubleMetadata>(dataset, Common.Resources.Resources.CommonStrings.LBL_SamplePeriod, "DatalogSampleRate");
            }

            return metadata;
        }
    }
}
