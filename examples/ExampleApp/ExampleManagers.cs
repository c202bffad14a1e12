using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.Model.Licensing;
using Keysight.BenchVue.Common.ApplicationBase.Model.Services;

namespace ExampleApp
{
    /// <summary>
    /// The app's manager: makes the calls the base leaves to the app once the host's services are connected.
    /// </summary>
    public class ExampleAppManager : BaseAppManager
    {
        public ExampleAppManager(BaseAppService baseAppService, BaseInstrumentManager baseInstrumentManager,
            BaseSettingsManager baseSettingsManager, BaseBlackoutManager baseBlackoutManager, BaseNotificationManager baseNotificationManager, BaseMobileManager baseMobileManager)
            : base(baseAppService, baseInstrumentManager, baseSettingsManager, baseBlackoutManager, baseNotificationManager, baseMobileManager)
        {
        }

        public override void OnServiceConnected()
        {
            Init();
            BaseInstrumentManager.Init();
            BaseNotificationManager.OnServiceConnected();
            BaseServiceLocator.BaseDataLogManager.OnServiceConnected();
            BaseServiceLocator.BaseDataLogManager.Init(BaseInstrumentManager);
        }
    }

    public class ExampleAppService : BaseAppService
    {
        public ExampleAppService()
            : base(BaseConstants.ApplicationId)
        {
        }
    }

    public class ExampleStateManager : BaseStateManager
    {
    }

    public class ExampleLicenseManager : BaseLicenseManager
    {
    }
}
