using System.Windows;
using System.Windows.Controls;
using Keysight.BenchVue.Common.TypeSystem;

namespace Keysight.BenchVue.Common.ApplicationBase.Model
{
    /// <summary>
    /// Blackout target constants.
    /// </summary>
    public class BaseBlackoutTarget
    {
        /// <summary>
        /// Global target.
        /// </summary>
        public const string Global = "Global";

        /// <summary>
        /// All modes target.
        /// </summary>
        public const string AllModes = "AllModes";
    }
}
