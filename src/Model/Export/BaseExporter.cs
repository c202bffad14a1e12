/*
 * Abstract base for the exporters that ExporterFactory creates. It holds the global-export flag,
 * the notification proxy and the managers passed in at construction. It shows the same
 * "ExportInProgress" blackout that BaseExportManager later updates and hides. Its ExportData does
 * nothing unless a subclass overrides it.
 */
namespace Keysight.BenchVue.Common.ApplicationBase.Model.Export
{
    using System;
    using System.Windows;

    using Keysight.BenchVue.Common.ApplicationBase.IoC;
    using Keysight.BenchVue.Common.TypeSystem;
    using Keysight.BenchVue.Common.UI.Controls;
    using Keysight.BenchVue.Common.UI.ErrorManager;

    public abstract class BaseExporter : IExporter
    {
        protected INotificationServiceProxy _noteProxy;
        protected bool _bGlobalExport = false;

        public event EventHandler<ScreenshotRequestEventArgs> ScreenshotExportRequest;

        public BaseExporter(bool bGlobalExport, INotificationServiceProxy noteProxy,
            BaseExportManager baseExportManager,
            BaseNotificationManager baseNotificationManager,
            BaseAppManager baseAppManager)
        {
            this._bGlobalExport = bGlobalExport;
            this._noteProxy = noteProxy;
            this.BaseExportManager = baseExportManager;
            this.BaseNotificationManager = baseNotificationManager;
            this.BaseAppManager = baseAppManager;
        }

        protected void ShowExportBlackout(bool isCancelVisible = true)
        {
            // The blackout manager comes from the service locator, not from an injected
            // dependency. The key must match the one BaseExportManager uses, or its progress
            // updates and ClearExportBlackout will not find this blackout.
            BaseServiceLocator.BaseBlackoutManager.ShowBlackout("ExportInProgress", new ExportInProgressBlackout(isCancelVisible));
        }

        public virtual void ExportData(BenchInteropExportOptions exportType, BenchInteropExportTargets exportDestination, AppExportContext context)
        {
        }

        protected FilenameModel ExportScreenFilename
        {
            get
            {
                // Returns a new model on every read, so callers can edit it freely.
                return new FilenameModel { IncludeDate = false, IncludeTime = false, IncludeTestNumber = true, TestName = "Screen" };
            }
        }

        /// <summary>
        /// IoC BaseExportManager instance
        /// </summary>
        public BaseExportManager BaseExportManager { get; private set; }

        public BaseNotificationManager BaseNotificationManager { get; private set; }

        /// <summary>
        /// IoC BaseAppManager instance
        /// </summary>
        public BaseAppManager BaseAppManager { get; private set; }
    }
}
