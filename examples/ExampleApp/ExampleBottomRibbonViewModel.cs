using System;
using System.Windows.Input;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.ViewModel.BottomRibbon;
using Keysight.BenchVue.Common.TypeSystem;

namespace ExampleApp
{
    /// <summary>The app's bottom ribbon: the export button's targets export through the export manager.</summary>
    public class ExampleBottomRibbonViewModel : BaseBottomRibbonViewModel
    {
        private ICommand _ExportCommand;

        public ExampleBottomRibbonViewModel(BaseBlackoutManager baseBlackoutManager)
            : base(baseBlackoutManager)
        {
        }

        /// <summary>Exports with the option and the target that its parameter names, as "Data Csv".</summary>
        public ICommand ExportCommand
        {
            get
            {
                return _ExportCommand ?? (_ExportCommand = new RelayCommand(param =>
                {
                    string[] optionAndTarget = ((string)param).Split(' ');
                    ExportPopupOpen = false;
                    BaseServiceLocator.BaseExportManager.Export(
                        (BenchInteropExportOptions)Enum.Parse(typeof(BenchInteropExportOptions), optionAndTarget[0]),
                        (BenchInteropExportTargets)Enum.Parse(typeof(BenchInteropExportTargets), optionAndTarget[1]));
                }));
            }
        }
    }
}
