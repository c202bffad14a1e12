using System.Windows;
using System.Windows.Controls;
using Keysight.BenchVue.Common.TypeSystem;

namespace Keysight.BenchVue.Common.ApplicationBase.Model
{
    /// <summary>
    /// Instrument run control mode.
    /// </summary>
    public class BaseRunControlMode
    {
        /// <summary>
        /// Initialize instrument.
        /// </summary>
        public const string Initialize = "Initialize";

        /// <summary>
        /// Start instrument.
        /// </summary>
        public const string Started = "Started";

        /// <summary>
        /// Stop instrument.
        /// </summary>
        public const string Stopped = "Stopped";

        /// <summary>
        /// Abort instrument.
        /// </summary>
        public const string Aborting = "Aborting";

        /// <summary>
        /// Waiting for trigger.
        /// </summary>
        public const string WaitingForTrigger = "WaitingForTrigger";

        /// <summary>
        /// Cancel waiting for trigger.
        /// </summary>
        public const string CancelWaitingForTrigger = "CancelWaitingForTrigger";
    }
}
