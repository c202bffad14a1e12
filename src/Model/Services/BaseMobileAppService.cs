/*
 * Forwards the MobileAppServiceBase Start, Stop and IsRunning members to the mobile manager from
 * BaseServiceLocator, which is looked up on each call; this class keeps no state.
 */
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.TypeSystem;

namespace Keysight.BenchVue.Common.ApplicationBase.Model.Services
{
    public class BaseMobileAppService : MobileAppServiceBase
    {
        /// <summary>
        /// The id is only passed to the base constructor.
        /// </summary>
        public BaseMobileAppService(string commUniqueId)
            : base(commUniqueId)
        {
        }

        public override void Start()
        {
            BaseServiceLocator.BaseMobileManager.Start();
        }

        public override void Stop()
        {
            BaseServiceLocator.BaseMobileManager.Stop();
        }

        public override bool IsRunning
        {
            get { return BaseServiceLocator.BaseMobileManager.IsRunning; }
        }
    }
}
