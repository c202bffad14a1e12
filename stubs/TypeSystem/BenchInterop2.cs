// Stand-in for the host's bench interop (Keysight.BenchVue.Common.TypeSystem.Interop.BenchInterop2):
// the app side of the bench connection. The host that calls these members is not here; the
// virtual members do nothing until an app overrides them.
using System;
using System.Collections.Generic;
using System.Windows;
using Keysight.BenchVue.Common.Resources;
using Keysight.CommunicationsFabric.Protocol;

namespace Keysight.BenchVue.Common.TypeSystem.Interop.BenchInterop2
{
    public enum BenchPopInClientStates
    {
        Floating,
        Tabbed
    }

    public enum BenchOperation
    {
        Close,
        Export,
        StateSave,
        StateLoad,
        AllInputs
    }

    public class IsAppSafeMessage
    {
        public IsAppSafeMessage(bool isSafe, string message, int errorCode, bool canOverride)
        {
            Safe = isSafe;
            Message = message;
            ErrorCode = errorCode;
            CanOverride = canOverride;
        }

        public bool Safe { get; private set; }
        public string Message { get; private set; }
        public int ErrorCode { get; private set; }
        public bool CanOverride { get; private set; }
    }

    public class RelatedResource
    {
        public string InstrumentClass { get; set; }
        public Instrument Instrument { get; set; }
        public string UserFriendlyDescriptor { get; set; }
    }

    public class TileModel
    {
        public int TileIndex { get; set; }
        public string TileTitle { get; set; }
        public List<RelatedResource> RelatedResources { get; set; }
    }

    public class BenchIndexChangedEventArgs : EventArgs
    {
        public BenchIndexChangedEventArgs(int index)
        {
            Index = index;
        }

        public int Index { get; private set; }
    }

    public class TitleChangedEventArgs : EventArgs
    {
        public TitleChangedEventArgs(string title)
        {
            Title = title;
        }

        public string Title { get; private set; }
    }

    public class BenchAppService : IDisposable
    {
        public BenchAppService(string displayName, bool viewerMode)
        {
            DisplayName = displayName;
            ViewerMode = viewerMode;
            State = BenchPopInClientStates.Floating;
        }

        public string DisplayName { get; private set; }
        public bool ViewerMode { get; private set; }
        public BenchPopInClientStates State { get; protected set; }
        public TileModel ConnectedTile { get; set; }
        public bool IsInSmallView { get; set; }
        public bool IsSmallViewAllowed { get; set; }

        public event EventHandler HostPopIn;
        public event EventHandler HostPopOut;
        public event ExportStatusNotificationHandler ExportStatusNotification;

        public virtual void ConnectToTile() { }
        public virtual void SetTileTitle(string fullCaption, string caption, string resourceSummary) { }

        public void PopIn(UIElement content)
        {
            State = BenchPopInClientStates.Tabbed;
        }

        public UIElement PopOut()
        {
            State = BenchPopInClientStates.Floating;
            return null;
        }

        /// <summary>The host reports the progress of a bench-wide export here.</summary>
        public void NotifyExportStatus(Keysight.BenchVue.DataManagerShared.BVExportStatusNotification status)
        {
            ExportStatusNotification?.Invoke(status);
        }

        public void SimulateHostPopIn()
        {
            State = BenchPopInClientStates.Tabbed;
            HostPopIn?.Invoke(this, EventArgs.Empty);
        }

        public virtual void WindowActivated() { }
        public virtual void AppVisible(bool isVisible) { }
        public virtual void WindowMoved() { }
        public virtual void PauseErrorLogging() { }
        public virtual IsAppSafeMessage IsAppSafeToPerformOperation(BenchOperation eOperation) { return new IsAppSafeMessage(true, string.Empty, 0, false); }
        public virtual void CloseApplication(bool appCanCancel) { }
        public virtual void LanguageChange(enumLanguages eLanguage) { }
        public virtual bool BenchAvailability() { return false; }
        public virtual void AppDataClear() { }
        public virtual void InitiateBenchExport(AppExportContext oCxt) { }
        public virtual void CancelExport() { }
        public virtual bool VerifyExportPrerequisites(BenchInteropExportOptions options, BenchInteropExportTargets target) { return false; }
        public virtual ArgMap StateSave() { return new ArgMap(); }
        public virtual int StateLoad(byte[] stateFileData) { return 0; }
        public virtual void Play(DateTime startTime) { }
        public virtual void Stop() { }
        public virtual void DeviceRefresh() { }
        public virtual void DeviceClear() { }
        public virtual void Help() { }
        public virtual void LicenseEnable(bool bEnableAllLicesesFeatures) { }
        public virtual void OnTileUpdated(TileModel newTile) { }

        public virtual void Dispose() { }
    }
}
