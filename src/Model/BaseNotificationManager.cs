using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.Resources;
using Keysight.BenchVue.Common.Resources.Resources;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.UI.ErrorManager;
using System;
using System.Linq;
using System.Text;

namespace Keysight.BenchVue.Common.ApplicationBase.Model
{
    public class NotificationEventArgs : EventArgs
    {
        public NotificationMessageModel Notification { get; set; }

        public NotificationEventArgs(NotificationMessageModel notification)
        {
            Notification = notification;
        }
    }

    /// <summary>
    /// Notification Manager Class
    /// </summary>
    public class BaseNotificationManager : BaseModel
    {
        protected INotificationServiceProxy notificationsProxy;

        protected static object syncRoot = new object();
        private static object syncLock = new object();      

        /// <summary>
        /// Constructor...
        /// 
        /// </summary>
        public BaseNotificationManager()
        {
            LogNotifications = true;
        }

        public virtual void InitManagersAfterBenchVueServicesConnected()
        {

        }

        public virtual void OnServiceConnected()
        {        
            try
            {
                if (!BaseServiceLocator.BaseAppManager.IsStandaloneApplication)
                {
                    notificationsProxy = BenchVueServiceProxyClassFactory.CreateInstance<INotificationServiceProxy>();
                    notificationsProxy.SendEmailCompleted += notificationsProxy_SendEmailCompleted;
                }
            }
            catch (Exception)
            {
                //Not properly connected
                notificationsProxy = null;
            }            
        }

        /// <summary>
        /// Indicates if the notifications should be logged or not
        /// </summary>
        public bool LogNotifications { get; set; }

        /// <summary>
        /// The event for when notifications is raised
        /// </summary>
        public event EventHandler<NotificationEventArgs> NewNotification;

        /// <summary>
        /// This method should be called to raise a new notification. This logs to the log that the notification came in and then
        /// raises the event if someone is subscribed.
        /// </summary>
        /// <param name="notification">the notification</param>
        public void RaiseNotification(NotificationMessageModel notification)
        {
            lock (syncLock)
            {
                //If this is coming in empty set it to default value of Bottom Ribbon
                if (notification.AnchorTag == null)
                {
                    notification.AnchorTag = CommonErrorAnchorTags.BottomRibbonInstrumentErrorAnchor;
                }

                if (notification.DateTime.Equals(default(DateTime)))
                {
                    notification.DateTime = DateTime.Now;
                }

                if (NewNotification != null)
                {
                    NewNotification.Invoke(this, new NotificationEventArgs(notification));
                }

                if (LogNotifications == true)
                {
                    BenchVueLogger.Instance.Log("[NotificationManager.RaiseNotification] Notification:  Date: " + notification.DateTime.ToString() + " Type: " + notification.Severity.ToString() + " Message: " + notification.Message);
                }

                if (notification.SendEmail)
                {
                    try
                    {
                        notificationsProxy.SendEmail(CommonStrings.CommonNotificationEmailGenericSubject, notification.Message, Encoding.UTF8, null, false);
                    }
                    catch (Exception ex)
                    {
                        string errorString = CommonStrings.CommonNotificationEmailFailedToSend + " " + ex.Message;
                        if (NewNotification != null)
                        {
                            var internalNotification = new NotificationMessageModel();
                            internalNotification.Severity = CommonErrorSeverity.Error;
                            internalNotification.DateTime = DateTime.Now;
                            internalNotification.Message = errorString; 
                            internalNotification.AnchorTag = CommonErrorAnchorTags.BottomRibbonExportErrorAnchor;
                            NewNotification.Invoke(this, new NotificationEventArgs(internalNotification));
                        }
                    }
                }
            }
        }

        private void notificationsProxy_SendEmailCompleted(object sender, SendEmailCompleteArgs e)
        {            
            switch (e.ResultCode)
            {
                case -9003:
                case -9004:
                    {
                        String errorMessage = CommonStrings.CommonNotificationEmailFailedToSend + " " + e.ErrorString;
                        RaiseNotification(errorMessage, CommonErrorSeverity.Error);
                        break;
                    }
            }
        }

        /// <summary>
        /// This method should be called to raise a new notification. This logs to the log that the notification came in and then
        /// raises the event if someone is subscribed.
        /// </summary>
        /// <param name="message">the notification message</param>
        public void RaiseNotification(String message, CommonErrorSeverity severity, String anchorTag = null, bool staysOpen = false, Action clickDelegate = null, Action helpDelegate = null)
        {
            lock (syncLock)
            {            
                NotificationMessageModel notification = new NotificationMessageModel();
                notification.Severity = severity;
                notification.DateTime = DateTime.Now;
                notification.Message = message;
                notification.ClickDelegate = clickDelegate;
                notification.HelpDelegate = helpDelegate;
                notification.StaysOpen = staysOpen;
                //If this is coming in empty set it to default value of Bottom Ribbon
                notification.AnchorTag = (anchorTag == null) ? CommonErrorAnchorTags.BottomRibbonExportErrorAnchor : anchorTag;
                RaiseNotification(notification);
            }
        }

        /// <summary>
        /// This method should be called to raise an informational notification.
        /// </summary>
        /// <param name="message">the notification message</param>
        public void RaiseNotification(String message)
        {
            RaiseNotification(message, CommonErrorSeverity.Information);
        }
        
        /// <summary>
        /// This method should be called to raise an error notification for an exception.
        /// The message is looked up by the error code of the exception, and otherwise
        /// falls back to the exception's own message.
        /// </summary>
        /// <param name="oExp">the exception</param>
        /// <param name="anchorTag">the located tag (for where the notification should be directed)</param>
        public void RaiseNotification(Exception oExp, String anchorTag = null, bool staysOpen = false, Action clickDelegate = null, Action helpDelegate = null)
        {
            lock (syncLock)
            {                
                string strErrorMessage = null;
                int i32ErrorCode = GetErrorCode(oExp);
                // Only map the errors that have a valid error number.
                if (i32ErrorCode != -1)
                {
                    strErrorMessage = CommonStringProvider.Instance.AppErrorMsgProvider.GetString(i32ErrorCode.ToString());
                    // If the error was not in our array, ask the exception to return it's own message
                    if (string.IsNullOrEmpty(strErrorMessage))
                    {
                        strErrorMessage = GetErrorMessageFromInstStudiException(oExp);
                    }
                }
                //If strErrorMessage is empty - ask the exception to return its own message
                if (string.IsNullOrEmpty(strErrorMessage))
                {
                    strErrorMessage = oExp.Message;
                }


                NotificationMessageModel notification = new NotificationMessageModel();
                notification.Severity = CommonErrorSeverity.Error;
                notification.DateTime = DateTime.Now;
                notification.Message = strErrorMessage;                
                notification.ClickDelegate = clickDelegate;
                notification.HelpDelegate = helpDelegate;
                notification.StaysOpen = staysOpen;

                //If this is coming in empty set it to default value of Bottom Ribbon
                notification.AnchorTag = (anchorTag == null) ? CommonErrorAnchorTags.BottomRibbonExportErrorAnchor : anchorTag;
                RaiseNotification(notification);
            }
        }

        /// <summary>
        /// This method retrieve the Error Code from the given exception.
        /// </summary>
        /// <param name="oExp"></param>
        /// <returns></returns>
        public int GetErrorCode(Exception oExp)
        {
            int i32ErrorCode = -1; // Value that indicates error is not found

            // If it's a base exception, we can return the data as is
            if (oExp is BenchVueException)
            {
                BenchVueException b = (BenchVueException)oExp;
                i32ErrorCode = b.ErrorCode;
            }
            return i32ErrorCode;
        }

        /// <summary>
        /// This method retrieve the Error Message from the given exception.
        /// </summary>
        /// <param name="oExp"></param>
        /// <returns></returns>
        protected string GetErrorMessageFromInstStudiException(Exception oExp)
        {
            // If it's a base exception, we can return the data as is
            string strMsg = "";
            if (oExp is BenchVueException)
            {
                BenchVueException b = (BenchVueException)oExp;
                strMsg = b.Message;
            }
            return strMsg;
        }


        /// <summary>
        /// Some app logic to handle an exception.
        /// </summary>
        public void HandleException(Exception ex, Boolean showCallStack = false, string locationLabel = "", Boolean raiseDefectReporter = false)
        {
            BenchVueLogger.Instance.Log(locationLabel + " {0}\n{1}", ex.Message, ex.StackTrace);

            string exceptionMessage = ex.Message;
            var notification = new NotificationMessageModel();

            //Assemble the error message
            notification.Message = exceptionMessage;
            if (showCallStack)
            {
                notification.Message = notification.Message + "\n\n" + ex.StackTrace;
            }
            notification.Severity = CommonErrorSeverity.Error;

            notification.StaysOpen = true;
            notification.TimeOut = new TimeSpan(0);

            RaiseNotification(notification);

        }
    }
}
