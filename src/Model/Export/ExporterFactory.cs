/*
 * Creates an exporter for a given export option. The static constructor maps each supported option
 * to a creator: Screenshot to ImageExporter, Data to DataExporter. Create returns a new instance
 * on every call, passing the global flag and notification proxy through, and throws
 * ArgumentException for any option that has no creator.
 */
namespace Keysight.BenchVue.Common.ApplicationBase.Model.Export
{
    using System;
    using System.Collections.Generic;

    using Keysight.BenchVue.Common.TypeSystem;

    public static class ExporterFactory
    { 
        private static Dictionary<BenchInteropExportOptions, Func<bool, INotificationServiceProxy, IExporter>> Creators;

        static ExporterFactory()
        {
            Creators = new Dictionary<BenchInteropExportOptions, Func<bool, INotificationServiceProxy, IExporter>>();
            Creators.Add(BenchInteropExportOptions.Screenshot, CreateScreenShotExporter);
            Creators.Add(BenchInteropExportOptions.Data, CreateDataExporter);
        }

        public static IExporter Create(BenchInteropExportOptions type, bool bGlobalExport, INotificationServiceProxy noteProxy)
        {
            if (Creators.ContainsKey(type))
            {
                // Each call builds a new exporter; no instance is cached or shared.
                return Creators[type](bGlobalExport, noteProxy);
            }

            throw new ArgumentException(String.Format("BenchInteropExportOptions {0} not implemented.", type.ToString()));
        }

        private static IExporter CreateDataExporter(bool bGlobalExport, INotificationServiceProxy noteProxy)
        {
            return new DataExporter(bGlobalExport, noteProxy);
        }

        private static IExporter CreateScreenShotExporter(bool bGlobalExport, INotificationServiceProxy noteProxy)
        {
            return new ImageExporter(bGlobalExport, noteProxy);
        }
    }
}
