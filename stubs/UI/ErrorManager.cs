// Stand-in for the suite's UI error manager (Keysight.BenchVue.Common.UI.ErrorManager): notification
// messages, their severities and anchors, and the manager that shows them in popups. The popups
// are the host UI's; the manager keeps the notifications it is given.
using System;
using System.Collections.Generic;

namespace Keysight.BenchVue.Common.UI.ErrorManager
{
    public enum CommonErrorSeverity
    {
        None,
        Normal,
        Information,
        Success,
        Warning,
        Error,
        Critical
    }

    public static class CommonErrorAnchorTags
    {
        public const string BottomRibbonInstrumentErrorAnchor = "BottomRibbonInstrumentErrorAnchor";
        public const string BottomRibbonExportErrorAnchor = "BottomRibbonExportErrorAnchor";
    }

    public enum StartupType
    {
        Standalone,
        Bench
    }

    public class NotificationMessageModel
    {
        public CommonErrorSeverity Severity { get; set; }
        public DateTime DateTime { get; set; }
        public string Message { get; set; }
        public string AnchorTag { get; set; }
        public bool StaysOpen { get; set; }
        public bool SendEmail { get; set; }
        public TimeSpan TimeOut { get; set; }
        public Action ClickDelegate { get; set; }
        public Action HelpDelegate { get; set; }
    }

    public class CommonUIErrorManager
    {
        private static readonly CommonUIErrorManager _instance = new CommonUIErrorManager();
        private readonly List<NotificationMessageModel> _notifications = new List<NotificationMessageModel>();

        public static CommonUIErrorManager Instance
        {
            get { return _instance; }
        }

        public void AddNotification(NotificationMessageModel notification)
        {
            lock (_notifications)
            {
                _notifications.Add(notification);
            }
        }

        public void HostWindowActivated(StartupType startupType) { }
        public void SetHostAppVisible(bool isVisible, StartupType startupType) { }
        public void RealignPopups() { }
    }

    public class CommonUIMessageBus
    {
        private static readonly CommonUIMessageBus _instance = new CommonUIMessageBus();

        public static CommonUIMessageBus Instance
        {
            get { return _instance; }
        }

        public event EventHandler AlignPopups;

        public void PublishAlignPopupsMessage()
        {
            AlignPopups?.Invoke(this, EventArgs.Empty);
        }
    }
}
