// Stand-in for the suite's defect reporter (Keysight.BenchVue.Common.DefectReporter). The report
// window and its mail service are not here: the report is written to the application log.
using System;
using System.Reflection;
using System.Windows;
using Keysight.BenchVue.Common.TypeSystem;

namespace Keysight.BenchVue.Common.DefectReporter
{
    public class DefectReporterSetup
    {
        public string TitleText { get; set; }
        public string AppName { get; set; }
        public Assembly AppAssembly { get; set; }
        public string EmailReportAddress { get; set; }
        public bool TakeScreenshot { get; set; }
    }

    public class DefectReporter
    {
        public DefectReporter()
        {
            Setup = new DefectReporterSetup();
        }

        public DefectReporterSetup Setup { get; private set; }

        public void ReadConfig() { }

        public void Show(Window owner, string message, Exception exception)
        {
            BenchVueLogger.Instance.LogError("[DefectReporter] " + Setup.AppName + ": " + message, exception);
            BenchVueLogger.Instance.CloseLog();
        }
    }
}
