using System;
using System.Windows;
using System.Windows.Controls;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.Model.Screenshot;
using Keysight.BenchVue.Common.ApplicationBase.Resources;

namespace Keysight.BenchVue.Common.ApplicationBase.Model
{
    /// <summary>
    /// General application constants.
    /// </summary>
    public class BaseConstants
    {
        /// <summary>
        /// The name displayed to the user
        /// </summary>
        public static string ApplicationDisplayName = @"Keysight BenchVue Application Template";
        /// <summary>
        /// The "id" used to connect between this application and BenchVue, and maybe as a datastore id
        /// Recommendations: keep it short, just ASCII, avoid spaces and punctuation
        /// </summary>
        public static string ApplicationId = @"Keysight BenchVue Application Template";
        /// <summary>
        /// Documents folder will be My Documents\DocumentsDirectory.
        /// </summary>
        public static string DocumentsDirectory = @"Application Template";
        /// <summary>
        /// Application settings folder ProgramData\ApplicationDirectory.
        /// </summary>
        public static string ApplicationDirectory = @"Keysight BenchVue Application Template";

        public static string InstrumentConnectionViewFilter = "";

    }
}
