// Stand-in for the host's service proxies and app-service bases (Keysight.BenchVue.Common.TypeSystem).
// The host services they talk to (shell, instruments, notifications, mobile, language, interop) are
// not here: these are plain stand-ins that answer as a host with no instruments, no e-mail set up and
// no mobile shell does.
using System;
using System.Collections.Generic;
using System.Text;
using Keysight.BenchVue.Common.Automation;
using Keysight.BenchVue.Common.Resources;

namespace Keysight.BenchVue.Common.TypeSystem
{
    public class InstrumentConnection
    {
        public string VISAAddress { get; set; }
    }

    public class Instrument
    {
        public string Address { get; set; }
        public string DisplayName { get; set; }
        public string ModelNumber { get; set; }
        public string SerialNumber { get; set; }
        public string FirmwareVersion { get; set; }
        public InstrumentConnection SelectedConnection { get; set; }
    }

    public class InstrumentResource
    {
        public string ResourceDescriptor { get; set; }
        public string Alias { get; set; }
        public Instrument Instrument { get; set; }
    }

    public class EmailSettings
    {
        public bool UseCustom { get; set; }
        public bool UseOutlook { get; set; }
        public string Recipient { get; set; }
    }

    public class SendEmailCompleteArgs : EventArgs
    {
        public SendEmailCompleteArgs(int resultCode, string errorString, bool useOutlook)
        {
            ResultCode = resultCode;
            ErrorString = errorString;
            UseOutlook = useOutlook;
        }

        public int ResultCode { get; private set; }
        public string ErrorString { get; private set; }
        public bool UseOutlook { get; private set; }
    }

    public interface INotificationServiceProxy : IDisposable
    {
        event EventHandler<SendEmailCompleteArgs> SendEmailCompleted;
        void SendEmail(string subject, string body, Encoding encoding, string attachmentPath, bool showDialog);
        EmailSettings RecallEmailSettings();
    }

    public interface IInstrumentServiceProxy : IDisposable
    {
        InstrumentResource GetResource(string resourceDescriptor);
        List<InstrumentResource> GetResourceIcons(List<InstrumentResource> resources, int width, int height);
        void DeviceClear(List<InstrumentResource> resources);
        void GetIDNInformation(List<InstrumentResource> resources);
        bool IsSimulationMode();
        bool IsShowOnlyFavorites();
    }

    public interface IMobileServiceProxy : IDisposable
    {
        void SetMobileAccessSupported(string appId, bool isSupported);
        void SetMobileIsVisible(string appId, bool isVisible);
        bool IsMobileShellRunning();
        bool IsMobileShellPasswordSet();
        bool IsMobileRunningOnAppStartup();
        void RequestMobileShellStart();
        void SetAppIsRunning(string appId, string pluginName, string pluginServicePath);
        void SetAppIsStopped(string appId, string pluginName);
    }

    public interface ILanguageServiceProxy : IDisposable
    {
        enumLanguages GetLanguage();
    }

    /// <summary>Hands out the proxy for a host service interface.</summary>
    public static class BenchVueServiceProxyClassFactory
    {
        private static readonly Dictionary<Type, Func<object>> Creators = new Dictionary<Type, Func<object>>
        {
            { typeof(INotificationServiceProxy), () => new NotificationServiceProxy() },
            { typeof(IInstrumentServiceProxy), () => new InstrumentServiceProxy() },
            { typeof(IMobileServiceProxy), () => new MobileServiceProxy() },
            { typeof(ILanguageServiceProxy), () => new LanguageServiceProxy() },
        };

        public static T CreateInstance<T>()
        {
            return (T)Creators[typeof(T)]();
        }
    }

    /// <summary>No mail service: every send completes with "no e-mail settings" (-9001).</summary>
    public class NotificationServiceProxy : INotificationServiceProxy
    {
        public event EventHandler<SendEmailCompleteArgs> SendEmailCompleted;

        public void SendEmail(string subject, string body, Encoding encoding, string attachmentPath, bool showDialog)
        {
            SendEmailCompleted?.Invoke(this, new SendEmailCompleteArgs(-9001, "No e-mail settings.", false));
        }

        public EmailSettings RecallEmailSettings()
        {
            return new EmailSettings();
        }

        public void Dispose() { }
    }

    /// <summary>No instrument service: a resource is known only by the address it was asked for.</summary>
    public class InstrumentServiceProxy : IInstrumentServiceProxy
    {
        public InstrumentResource GetResource(string resourceDescriptor)
        {
            return new InstrumentResource
            {
                ResourceDescriptor = resourceDescriptor,
                Instrument = new Instrument
                {
                    Address = resourceDescriptor,
                    SelectedConnection = new InstrumentConnection { VISAAddress = resourceDescriptor }
                }
            };
        }

        public List<InstrumentResource> GetResourceIcons(List<InstrumentResource> resources, int width, int height)
        {
            return resources;
        }

        public void DeviceClear(List<InstrumentResource> resources) { }
        public void GetIDNInformation(List<InstrumentResource> resources) { }
        public bool IsSimulationMode() { return false; }
        public bool IsShowOnlyFavorites() { return false; }
        public void Dispose() { }
    }

    /// <summary>No mobile shell runs here.</summary>
    public class MobileServiceProxy : IMobileServiceProxy
    {
        public void SetMobileAccessSupported(string appId, bool isSupported) { }
        public void SetMobileIsVisible(string appId, bool isVisible) { }
        public bool IsMobileShellRunning() { return false; }
        public bool IsMobileShellPasswordSet() { return false; }
        public bool IsMobileRunningOnAppStartup() { return false; }
        public void RequestMobileShellStart() { }
        public void SetAppIsRunning(string appId, string pluginName, string pluginServicePath) { }
        public void SetAppIsStopped(string appId, string pluginName) { }
        public void Dispose() { }
    }

    public class LanguageServiceProxy : ILanguageServiceProxy
    {
        public enumLanguages GetLanguage() { return enumLanguages.English_US; }
        public void Dispose() { }
    }

    /// <summary>The host shell: it reports itself ready.</summary>
    public class ShellServiceProxy : IDisposable
    {
        public bool IsApplicationReady() { return true; }
        public void CancelGlobalExport() { }
        public void Dispose() { }
    }

    public enum InteropsServiceType
    {
        ShellService
    }

    public interface IInteropService
    {
    }

    public class ApplicationInteropServiceProxy
    {
        private class InteropService : IInteropService
        {
        }

        public IInteropService GetInteropService(InteropsServiceType type, bool create)
        {
            return new InteropService();
        }

        public List<IInteropService> GetAllInteropsServices()
        {
            return new List<IInteropService> { new InteropService() };
        }
    }

    public abstract class MobileAppServiceBase
    {
        protected MobileAppServiceBase(string commUniqueId)
        {
        }

        public virtual void Start() { }
        public virtual void Stop() { }
        public virtual bool IsRunning { get { return false; } }
    }

    /// <summary>An app's connection to the host's communications fabric.</summary>
    public abstract class BenchVueAppServiceBase : IDisposable
    {
        protected string _CommUniqueId;
        private readonly List<object> _interopsServices = new List<object>();
        private readonly List<string> _instruments = new List<string>();

        protected BenchVueAppServiceBase(string displayName)
        {
            _CommUniqueId = displayName;
        }

        public string UniqueID { get { return _CommUniqueId; } }
        public bool AutomationAvailablity { get; set; }

        public static void CreateAppRegistyEntries(CommandLineArgumentsHelper commandLineArgs) { }

        protected void RegisterInteropsService(object service, bool isPublic)
        {
            _interopsServices.Add(service);
        }

        protected void StartInterop() { }

        public void RegisterInstrument(string resourceDescriptor)
        {
            if (!_instruments.Contains(resourceDescriptor))
            {
                _instruments.Add(resourceDescriptor);
            }
        }

        protected void DeregisterAllInstruments()
        {
            _instruments.Clear();
        }

        public virtual AppAutomationServer GetAutomationServer() { return null; }

        public virtual void Dispose() { }
    }
}
