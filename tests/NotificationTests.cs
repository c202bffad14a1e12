/*
 * Checks what the notification manager passes to NewNotification subscribers, as TestApp records
 * them: message, severity, anchor tag, whether the notification stays open, and a timestamp. The
 * cases are plain messages, exceptions, suite error codes and a notification that asks to be sent
 * by e-mail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.Resources;
using Keysight.BenchVue.Common.Resources.Resources;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.UI.ErrorManager;
using Xunit;

namespace Keysight.BenchVue.Common.ApplicationBase.Tests
{
    public class NotificationTests
    {
        private readonly TestApp app = new TestApp();

        [Fact]
        public void NotificationsAndExceptionsReachTheSubscribersWithSeverityAndMessage()
        {
            var manager = BaseServiceLocator.BaseNotificationManager;

            manager.RaiseNotification("Overload", CommonErrorSeverity.Warning, CommonErrorAnchorTags.BottomRibbonInstrumentErrorAnchor);
            // No severity is given here, and the test expects Information by default.
            manager.RaiseNotification("Saved");
            // An exception is expected to arrive as an Error that stays open, anchored to the
            // instrument error anchor even though no anchor was passed.
            manager.HandleException(new InvalidOperationException("boom"));

            var notes = app.Notifications.Select(n => n.Notification).ToList();
            Assert.Equal(new[] { "Overload", "Saved", "boom" }, notes.Select(n => n.Message));
            Assert.Equal(new List<CommonErrorSeverity> { CommonErrorSeverity.Warning, CommonErrorSeverity.Information, CommonErrorSeverity.Error }, notes.Select(n => n.Severity));
            Assert.Equal(CommonErrorAnchorTags.BottomRibbonInstrumentErrorAnchor, notes[0].AnchorTag);
            Assert.Equal(CommonErrorAnchorTags.BottomRibbonInstrumentErrorAnchor, notes[2].AnchorTag);
            Assert.True(notes[2].StaysOpen);
            // Every notification must carry a timestamp set by the manager.
            Assert.All(notes, n => Assert.NotEqual(default(DateTime), n.DateTime));
        }

        [Fact]
        public void ASuiteErrorCodeIsShownByItsMessageAndOtherExceptionsByTheirOwn()
        {
            var manager = BaseServiceLocator.BaseNotificationManager;

            // For this code the expected message is whatever the error message provider returns
            // for it. For the next code it is the fallback text "Error " followed by the code.
            manager.RaiseNotification(new BenchVueException(-7001));
            manager.RaiseNotification(new BenchVueException(-1234));
            // An exception of another type keeps its own message.
            manager.RaiseNotification(new ArgumentException("bad"));

            Assert.Equal(new[] { new ErrorMessageProvider().GetString("-7001"), "Error -1234", "bad" },
                app.Notifications.Select(n => n.Notification.Message));
        }

        [Fact]
        public void ANotificationThatCannotBeMailedSaysSo()
        {
            // In this setup the e-mail is expected to fail, which adds a second, Error-level
            // notification whose message starts with the failed-to-send text.
            BaseServiceLocator.BaseNotificationManager.RaiseNotification(new NotificationMessageModel { Message = "Limit", SendEmail = true });

            Assert.Equal(2, app.Notifications.Count);
            Assert.StartsWith(CommonStrings.CommonNotificationEmailFailedToSend, app.Notifications[1].Notification.Message);
            Assert.Equal(CommonErrorSeverity.Error, app.Notifications[1].Notification.Severity);
        }
    }
}
