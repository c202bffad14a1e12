/*
 * Lists the conditions that can start a data log and the conditions that can end one.
 */
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model.Services;
using Keysight.BenchVue.Common.ApplicationBase.ViewModel;
using Keysight.BenchVue.Common.Resources;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.DataManagerShared;

namespace Keysight.BenchVue.Common.ApplicationBase.Model.DataLog
{
    public enum DatalogStartConditions
    {
        /// <summary>
        /// Logging starts when start is clicked.
        /// </summary>
        StartClicked,
        /// <summary>
        /// Logging starts at a set time.
        /// </summary>
        AtTime,
    }

    public enum DatalogEndConditions
    {
        /// <summary>
        /// Logging ends when stop is clicked.
        /// </summary>
        StopClicked,
        /// <summary>
        /// Logging ends after a set duration.
        /// </summary>
        Duration,
    }
}
