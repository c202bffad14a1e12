// Stand-in for the suite's TypeSystem helpers (Keysight.BenchVue.Common.TypeSystem): the app's folders
// and file names, thread culture and dispatcher helpers, Office detection and window helpers.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using Microsoft.Win32;

namespace Keysight.BenchVue.Common.TypeSystem
{
    public static class Constant
    {
        private static string Folder(Environment.SpecialFolder root, params string[] parts)
        {
            string path = Environment.GetFolderPath(root);
            foreach (string part in parts)
            {
                path = Path.Combine(path, part);
            }
            return path;
        }

        /// <summary>The app's settings folder, ending with a separator.</summary>
        public static string LocalApplicationDataForApp(string applicationDirectory)
        {
            return Folder(Environment.SpecialFolder.LocalApplicationData, applicationDirectory) + Path.DirectorySeparatorChar;
        }

        public static string DatalogDirectoryForApp(string documentsDirectory)
        {
            return Folder(Environment.SpecialFolder.MyDocuments, documentsDirectory, "Data Logs");
        }

        public static string ExportDirectoryForApp(string documentsDirectory)
        {
            return Folder(Environment.SpecialFolder.MyDocuments, documentsDirectory, "Exports");
        }

        public static string StateFileDirectoryForApp(string documentsDirectory)
        {
            return Folder(Environment.SpecialFolder.MyDocuments, documentsDirectory, "States");
        }

        public static string GetSettingsFilename(string applicationName, string instrumentAddress, string model, string serial)
        {
            string name = applicationName;
            foreach (string part in new[] { model, serial })
            {
                if (!string.IsNullOrEmpty(part))
                {
                    name += "_" + part;
                }
            }
            if (string.IsNullOrEmpty(model) && string.IsNullOrEmpty(serial) && !string.IsNullOrEmpty(instrumentAddress))
            {
                name += "_" + instrumentAddress;
            }
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return name + ".settings.json";
        }

        /// <summary>The support address is part of the suite's app metadata, which is not here.</summary>
        public static string GetSupportEmailUsingAppMetaData(string applicationName)
        {
            return string.Empty;
        }

        public static bool IsInDesignMode
        {
            get { return System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject()); }
        }

        /// <summary>A bench tile narrower or lower than this shows the app's small view.</summary>
        public static bool ShouldBenchAppBeInSmallView(double width, double height)
        {
            return width < 800 || height < 500;
        }
    }

    public static class Utility
    {
        private static readonly CultureInfo MainThreadUICulture = Thread.CurrentThread.CurrentUICulture;

        /// <summary>Runs the action on the UI dispatcher when there is one, else on this thread.</summary>
        public static void BeginInvokeSafe(Action action)
        {
            if (!TryDispatch(action, false))
            {
                action();
            }
        }

        public static void InvokeSafe(Action action)
        {
            if (!TryDispatch(action, true))
            {
                action();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool TryDispatch(Action action, bool wait)
        {
            try
            {
                return DispatchToApplication(action, wait);
            }
            catch (FileNotFoundException)
            {
                return false; // no WPF on this runtime
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool DispatchToApplication(Action action, bool wait)
        {
            Application application = Application.Current;
            if (application == null || application.Dispatcher == null)
            {
                return false;
            }
            if (application.Dispatcher.CheckAccess())
            {
                action();
            }
            else if (wait)
            {
                application.Dispatcher.Invoke(action);
            }
            else
            {
                application.Dispatcher.BeginInvoke(action);
            }
            return true;
        }

        public static CultureInfo SetThreadToCulture(CultureInfo culture)
        {
            CultureInfo previous = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = culture;
            return previous;
        }

        public static void ReturnThreadToCulture(CultureInfo culture)
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }

        public static CultureInfo SetThreadUICultureToMainThreadCulture()
        {
            CultureInfo previous = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = MainThreadUICulture;
            return previous;
        }

        public static bool IsValidFilename(string filename)
        {
            return !string.IsNullOrWhiteSpace(filename) && filename.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        public static bool IsValidDirectoryPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return false;
            }
            try
            {
                return Path.IsPathRooted(path) && Path.GetFullPath(path) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string GetFileName4GlobalExport(int tileIndex, InstrumentResource resource)
        {
            string model = resource != null && resource.Instrument != null ? resource.Instrument.ModelNumber : null;
            return string.Format(CultureInfo.InvariantCulture, "Tile{0}_{1}_{2:yyyyMMdd_HHmmss}", tileIndex, string.IsNullOrEmpty(model) ? "App" : model, DateTime.Now);
        }

        public static string GetVersionForAboutBox()
        {
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return assembly.GetName().Version.ToString();
        }

        public static double GetExcelVersion()
        {
            return OfficeVersion("Excel.Application");
        }

        public static bool IsMSOfficeExcelInstalled()
        {
            return GetExcelVersion() > 0;
        }

        public static bool IsMSOfficeWordInstalled()
        {
            return OfficeVersion("Word.Application") > 0;
        }

        /// <summary>Reads the Office version from the ProgID's CurVer key ("Excel.Application.16" gives 16).</summary>
        private static double OfficeVersion(string progId)
        {
            try
            {
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(progId + "\\CurVer"))
                {
                    string curVer = key == null ? null : key.GetValue(null) as string;
                    double version;
                    if (curVer != null && double.TryParse(curVer.Substring(curVer.LastIndexOf('.') + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out version))
                    {
                        return version;
                    }
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>The host shell is not installed here.</summary>
        public static bool DoesShellExist()
        {
            return false;
        }

        /// <summary>The host's licensing service is not installed here.</summary>
        public static bool DoesLicensingServiceExist()
        {
            return false;
        }

        public static void SetForegroundWindow(Window window)
        {
            window.Activate();
        }

        public static void SetActiveWindow(Window window)
        {
            window.Activate();
        }

        public static void SetWindowRestoredAndActive(Window window, bool topmost)
        {
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            window.Topmost = topmost;
            window.Activate();
        }

        // Win32 window-handle helpers: the desktop they act on is not here.
        public static bool SetForegroundWindow(IntPtr handle) { return false; }
        public static bool BringWindowToTop(IntPtr handle) { return false; }
        public static IntPtr SetFocus(IntPtr handle) { return IntPtr.Zero; }

        public static void TryForceCloseClipboard()
        {
        }
    }
}

namespace Keysight.BenchVue.Common.TypeSystem
{
    /// <summary>Stand-in for the help viewer: the host's help content is not here, so the request is logged.</summary>
    public static class HelpFileExtractor
    {
        public static void ShowHelpFile(string topic, bool isPoppedIn, string helpFile)
        {
            BenchVueLogger.Instance.Log("[Help] " + topic);
        }
    }
}
