/*
 * Drives the export manager through the bench app service the way a host does. A bench export is
 * initiated with a context whose preferences name a directory, and host status notifications
 * (started, in progress, completed, cancelled, error) are then fed in. The tests check the
 * export-in-progress flag, the blackouts TestApp records and the statuses echoed to the context's
 * progress handler. Each test builds a fresh TestApp in a field initializer, which rebuilds the
 * static service locator before the constructor initializes the export manager. A last test checks
 * which export targets the template factory turns into a document.
 */
using System;
using System.Collections.Generic;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.Model.Export.BVExportTemplates;
using Keysight.BenchVue.Common.ApplicationBase.Model.Services;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.TypeSystem.Interop.BenchInterop2;
using Keysight.BenchVue.DataManagerShared;
using Xunit;

namespace Keysight.BenchVue.Common.ApplicationBase.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// Declared first because field initializers run in declaration order, so the static
        /// locator is rebuilt before bench is read from it on the next line.
        /// </summary>
        private readonly TestApp app = new TestApp();
        private readonly BaseBenchAppService bench = BaseServiceLocator.BaseAppService.BaseBenchAppService;
        /// <summary>
        /// Collects each status the context's progress handler receives, so the tests can compare
        /// the order in which the host's notifications reached it.
        /// </summary>
        private readonly List<ExportActionEnum> hostHandler = new List<ExportActionEnum>();

        /// <summary>
        /// Set only by StartBenchExport and null before it runs.
        /// </summary>
        private AppExportContext context;

        /// <summary>
        /// Runs after the field initializers, so it initializes the export manager of the TestApp
        /// just built.
        /// </summary>
        public ExportTests()
        {
            // As BaseAppManager.InitManagersAfterBenchVueServicesConnected does.
            BaseServiceLocator.BaseExportManager.InitManagersAfterBenchVueServicesConnected();
        }

        /// <summary>
        /// Leaves the bench in an export the host has already started. Tile 3 is reported as
        /// updated first, which the tests expect to give the file name its Tile3_ prefix. Then the
        /// context is initiated and the host's ExportStarted is sent.
        /// </summary>
        private void StartBenchExport()
        {
            bench.OnTileUpdated(new TileModel { TileIndex = 3 });
            context = new AppExportContext
            {
                IsBenchExport = true,
                ExportPreferences = new ExportDataPreference1 { ExportOption = BenchInteropExportOptions.Screenshot, ExportTarget = BenchInteropExportTargets.Png, ExportDirectoryPath = "/tmp" }
            };
            // Subscribed before the export is initiated, so every status from then on is captured.
            context.ExportProgressHandler += status => hostHandler.Add(status.Status);
            bench.InitiateBenchExport(context);
            bench.NotifyExportStatus(new BVExportStatusNotification(ExportActionEnum.ExportStarted, true, null));
        }

        /// <summary>
        /// Runs once for each way an export can end. With ExportCancelled the bench cancels first,
        /// and in either case the flag is expected to clear and the blackout to show and hide
        /// exactly once.
        /// </summary>
        [Theory]
        [InlineData(ExportActionEnum.ExportCompleted)]
        [InlineData(ExportActionEnum.ExportCancelled)]
        public void HostStatusDrivesTheExportBlackoutUntilTheExportEnds(ExportActionEnum end)
        {
            var export = BaseServiceLocator.BaseExportManager;
            StartBenchExport();
            Assert.True(export.IsExportInProgress);
            // The expected path joins the preference directory with the Tile3_ prefix taken from
            // the tile index; only the start of the name is checked.
            Assert.StartsWith(System.IO.Path.Combine("/tmp", "Tile3_"), context.ExportPreferences.FileNameWithPath);

            // A 40 percent progress status is expected to reach the ExportInProgress blackout's
            // Progress unchanged.
            bench.NotifyExportStatus(new BVExportStatusNotification(ExportActionEnum.ExportInProgress, true, null) { PercentageComplete = 40 });
            Assert.Equal(40, app.Resolve<BaseBlackoutManager>().GetBlackout("ExportInProgress").Progress);
            if (end == ExportActionEnum.ExportCancelled)
            {
                // Cancel is requested before the host confirms; the end status sent next is what
                // the test expects to clear the flag.
                bench.CancelExport();
            }
            bench.NotifyExportStatus(new BVExportStatusNotification(end, true, null));

            Assert.False(export.IsExportInProgress);
            // A single show is expected even though both the started and in-progress statuses
            // arrived; the end status hides it.
            Assert.Equal(new[] { "show ExportInProgress", "hide ExportInProgress" }, app.Blackouts);
            Assert.Equal(new List<ExportActionEnum> { ExportActionEnum.ExportStarted, ExportActionEnum.ExportInProgress, end }, hostHandler);
        }

        [Fact]
        public void AnExportErrorClearsTheBlackoutAndIsReported()
        {
            StartBenchExport();

            // An error status carries its exception, and the test expects that exception's message
            // to become exactly one notification while the blackout is hidden.
            bench.NotifyExportStatus(new BVExportStatusNotification(ExportActionEnum.ExportError, true, null) { ExceptionInfo = new Exception("disk full") });

            Assert.False(BaseServiceLocator.BaseExportManager.IsExportInProgress);
            Assert.Equal(new[] { "show ExportInProgress", "hide ExportInProgress" }, app.Blackouts);
            Assert.Single(app.Notifications, n => n.Notification.Message == "disk full");
        }

        [Fact]
        public void ALocalExportIsInProgressFromTheHostsStartUntilItsEnd()
        {
            var export = BaseServiceLocator.BaseExportManager;

            // No context is initiated here, so the host's ExportStarted alone is expected to set
            // the flag and ExportCompleted to clear it.
            bench.NotifyExportStatus(new BVExportStatusNotification(ExportActionEnum.ExportStarted, true, null));
            Assert.True(export.IsExportInProgress);
            bench.NotifyExportStatus(new BVExportStatusNotification(ExportActionEnum.ExportCompleted, true, null));

            Assert.False(export.IsExportInProgress);
        }

        [Fact]
        public void TheTemplateFactoryGivesADocumentPerTargetAndRefusesOthers()
        {
            // Only the file path is set on the preference given to both template requests.
            var preference = new ExportDataPreference1 { FileNameWithPath = "/tmp/trace.mat" };
            // As BaseDataLogManager.Init leaves it: no trace logged yet.
            BaseServiceLocator.BaseDataLogManager.Traces = new List<Model.DataLog.BaseDatalogTrace>();
            // Both lists are replaced with empty ones, so the template sees no logged traces.
            BaseServiceLocator.BaseDataLogManager.DataloggedTraceKeys = new List<string>();

            // A MatLab document is expected not to open after exporting. Png has no document
            // template, so asking for it must throw NotImplementedException.
            BVDocument matlab = BVExportTemplateFactory.GetBVExportTemplate(BenchInteropExportTargets.MatLab, preference, true);

            Assert.False(matlab.OpenDocAfterExporting);
            Assert.Throws<NotImplementedException>(() => BVExportTemplateFactory.GetBVExportTemplate(BenchInteropExportTargets.Png, preference, false));
        }
    }
}
