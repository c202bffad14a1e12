// Stand-in for the Windows API Code Pack shell property system and task bar (Microsoft.WindowsAPICodePack).
// The Windows shell is not here: the task bar keeps the application id it is given and window
// properties are not stored anywhere.
using System;
using System.Windows;

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    public struct PropertyKey
    {
    }

    public static class SystemProperties
    {
        public static class System
        {
            public static class AppUserModel
            {
                public static PropertyKey PreventPinning
                {
                    get { return new PropertyKey(); }
                }
            }
        }
    }
}

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

    public class TaskbarManager
    {
        private static readonly TaskbarManager _instance = new TaskbarManager();

        public static TaskbarManager Instance
        {
            get { return _instance; }
        }

        public string ApplicationId { get; set; }

        public void SetApplicationIdForSpecificWindow(IntPtr windowHandle, string appId)
        {
        }
    }

    public static class WindowProperties
    {
        public static void SetWindowProperty(Window window, PropertyKey propertyKey, string value)
        {
        }
    }
}
