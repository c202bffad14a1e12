// Stand-in for the suite's common view models (Keysight.BenchVue.Common.UI.ViewModels).
using Keysight.BenchVue.Common.TypeSystem;

namespace Keysight.BenchVue.Common.UI.ViewModels
{
    public class CommonBottomRibbonViewModel : ViewModelBase
    {
        public virtual void ToggleMobileClicked() { }
        public virtual void ClearNotificationsClicked() { }
        public virtual void HandleAboutBoxCommand() { }
        public virtual void NotificationClicked() { }
        public virtual void PauseInstrumentCommunicationClicked() { }
        public virtual void ExportOpenClicked() { }
        public virtual void PlayPauseClicked() { }
        public virtual void SaveStateClicked() { }
        public virtual void LoadStateClicked() { }
    }
}
