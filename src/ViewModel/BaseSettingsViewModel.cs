/*
 * Base for settings dialogs: the title comes from a shared resource string, and help and OK are
 * hooks that do nothing until a subclass overrides them.
 */
using Keysight.BenchVue.Common.Resources.Resources;
using Keysight.BenchVue.Common.TypeSystem;
using System.Windows.Input;

namespace Keysight.BenchVue.Common.ApplicationBase.ViewModel
{
    public class BaseSettingsViewModel : ViewModelBase
    {
        protected ICommand _HelpCommand;
        public ICommand HelpCommand
        {
            get
            {
                // The command is built once and calls the virtual handler, so overrides are picked
                // up without replacing the command.
                if (_HelpCommand == null)
                    _HelpCommand = new RelayCommand((param) => HandleHelpCommand());
                return _HelpCommand;
            }
        }

        public virtual void HandleHelpCommand()
        {

        }

        public virtual string Title { get { return CommonStrings.CommonUIGearIconSettings; } }

        public virtual void OnOK()
        {
            
        }
    }
}
