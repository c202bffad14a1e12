using System.Windows;
using System.Windows.Controls;

namespace Keysight.BenchVue.Common.ApplicationBase.Model
{
    /// <summary>
    /// Application mode constants.
    /// </summary>
    public class BaseApplicationMode
    {
        /// <summary>
        /// Instrument settings mode.
        /// </summary>
        public const string InstrumentSettings = "InstrumentSettings";

        /// <summary>
        /// Data log mode.
        /// </summary>
        public const string DataLog = "DataLog";

        /// <summary>
        /// Screenshot mode.
        /// </summary>
        public const string Screenshot = "Screenshot";
    }
}
