// Stand-in for the suite's logger (Keysight.BenchVue.Common.TypeSystem): appends time-stamped lines
// to "<ApplicationLogName>.log" (a character no file name may hold made '_') in the user's local
// application data folder.
using System;
using System.IO;

namespace Keysight.BenchVue.Common.TypeSystem
{
    public class BenchVueLogger
    {
        private static readonly BenchVueLogger _instance = new BenchVueLogger();
        private readonly object _lock = new object();
        private StreamWriter _writer;

        public static string ApplicationLogName { get; set; }

        public static BenchVueLogger Instance
        {
            get { return _instance; }
        }

        public static string LogDirectory
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "InstrumentAppLogs");
            }
        }

        public void Log(string message)
        {
            Write("INFO", message);
        }

        public void Log(string format, params object[] args)
        {
            Write("INFO", args == null || args.Length == 0 ? format : string.Format(format, args));
        }

        public void LogError(string message)
        {
            Write("ERROR", message);
        }

        public void LogError(string message, Exception exception)
        {
            Write("ERROR", message + Environment.NewLine + exception);
        }

        public void FlushLog()
        {
            lock (_lock)
            {
                _writer?.Flush();
            }
        }

        public void CloseLog()
        {
            lock (_lock)
            {
                _writer?.Dispose();
                _writer = null;
            }
        }

        private void Write(string level, string message)
        {
            lock (_lock)
            {
                if (_writer == null)
                {
                    Directory.CreateDirectory(LogDirectory);
                    string name = string.IsNullOrEmpty(ApplicationLogName) ? "Application" : ApplicationLogName;
                    foreach (char c in Path.GetInvalidFileNameChars())
                    {
                        name = name.Replace(c, '_');
                    }
                    _writer = new StreamWriter(Path.Combine(LogDirectory, name + ".log"), true) { AutoFlush = true };
                }
                _writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, message);
            }
        }
    }
}
