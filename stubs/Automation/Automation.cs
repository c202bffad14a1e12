// Stand-in for the suite's automation library (Keysight.BenchVue.Common.Automation): the automation
// server an app exposes to the host's automation layer. The host that drives it is not here.
using System;
using Keysight.CommunicationsFabric.Protocol;

namespace Keysight.BenchVue.Common.Automation
{
    public enum SCPISequenceStepReturnType
    {
        Text,
        Float,
        Boolean
    }

    public enum AutomationLayerError
    {
        NoError = 0
    }

    public interface IBenchVueAutomationApplication
    {
    }

    public class BenchVueAutomationApplication : IBenchVueAutomationApplication
    {
    }

    public class BenchVueAutomationProperty
    {
    }

    public class AutomationDesignModeChangedArgs : EventArgs
    {
    }

    public abstract class AppAutomationServer : IDisposable
    {
        protected AppAutomationServer(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; private set; }

        public event EventHandler AutomationSequenceStarted;
        public event EventHandler AutomationSequenceStopped;
        public event EventHandler<AutomationDesignModeChangedArgs> AutomationDesignModeChanged;
        public event EventHandler AutomationAppInUse;
        public event EventHandler AutomationAppNotInUse;

        public abstract IBenchVueAutomationApplication ApplicationMetaData { get; }

        public virtual ArgMap AppCanRespondToAutomation()
        {
            return MakeReturnArgmap((int)AutomationLayerError.NoError);
        }

        public virtual ArgMap SendSCPI(string cmd, bool isQuery, bool clearErrors, SCPISequenceStepReturnType returnType)
        {
            return new ArgMap();
        }

        public virtual void RefreshSettings() { }

        public virtual void Dispose() { }

        protected ArgMap MakeReturnArgmap(int errorCode)
        {
            ArgMap map = new ArgMap();
            map["ErrorCode"] = errorCode;
            return map;
        }
    }
}
