/*
 * Screenshot mode names itself "Screenshot" in the mode header and holds the file-name editor. Its
 * hooks for language changes and settings persistence are empty, and subclasses extend them.
 */
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.ViewModel;
using Keysight.BenchVue.Common.UI.Controls;
using Keysight.CommunicationsFabric.Protocol;

namespace Keysight.BenchVue.Common.ApplicationBase.ViewModel.Screenshot
{
    public class BaseScreenshotViewModel : BaseModeViewModel
    {
        protected FilenameViewModel _FilenameViewModel;

        public BaseScreenshotViewModel()
        {
            ApplicationMode = "Screenshot";
            BaseServiceLocator.BaseScreenshotManager.SaveSettings += (sender, e) => OnSaveSettings(e.SaveObject);
            BaseServiceLocator.BaseScreenshotManager.LoadSettings += (sender, e) => OnLoadSettings(e.LoadObject);
        }

        public FilenameViewModel FilenameViewModel
        {
            get { return _FilenameViewModel; }
            set { _FilenameViewModel = value; RaiseChanged(() => FilenameViewModel); }
        }

        protected virtual void OnLanguageChanged()
        {
            // An empty property name tells bindings that every property changed; the file-name
            // editor may be unset, hence the check before refreshing its strings.
            OnPropertyChanged(string.Empty);
            if (FilenameViewModel != null)
                FilenameViewModel.UpdateStrings();
        }

        protected virtual void OnSaveSettings(ArgMap settings)
        {

        }

        protected virtual void OnLoadSettings(ArgMap settings)
        {

        }
    }
}
