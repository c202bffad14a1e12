/*
 * Extends the connection helper so that a Connect click finishes the connection. The handler hides
 * the connection view and takes the selected instrument's first resource descriptor as its
 * address. It then names the log after that address, registers it and sets the instrument
 * manager's resource. Last, it tears the view model down and raises HideView. BaseAppManager comes
 * lazily from BaseServiceLocator unless a value was assigned.
 */
using System;
using Keysight.BenchVue.Common.UI.Controls;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.TypeSystem;

namespace Keysight.BenchVue.Common.ApplicationBase.ViewModel
{
    public class BaseInstrumentConnectionHelperViewModel : InstrumentConnectionHelperViewModel
    {
        public BaseInstrumentConnectionHelperViewModel(string instrumentFilter, bool isSimulated)
            : base(isSimulated)
        {
            // A null filter adds no class filter.
            if (instrumentFilter != null)
            {
                AddInstrumentClassFilter(instrumentFilter);
            }
            ConnectClicked += vm_ConnectClicked;
        }

        private BaseAppManager _BaseAppManager;
        public BaseAppManager BaseAppManager
        {
            get
            {
                if (_BaseAppManager == null)
                {
                    _BaseAppManager = BaseServiceLocator.BaseAppManager;
                }
                return _BaseAppManager;
            }

            set
            {
                _BaseAppManager = value;
            }
        }

        /// <summary>
        /// Application specific code that should execute when this view model link is 'shown'.
        /// </summary>
        public virtual void SetShowing(bool isShowing)
        {
            BaseAppManager.SetInstrumentConnectionViewVisible(isShowing);
        }

        protected virtual void vm_ConnectClicked(object sender, EventArgs e)
        {
            InstrumentConnectionHelperViewModel viewModel = (InstrumentConnectionHelperViewModel)sender;
            // Unsubscribing on the first click means one view model completes a connection at most
            // once.
            viewModel.ConnectClicked -= vm_ConnectClicked;
            BaseAppManager.SetInstrumentConnectionViewVisible(false);

            // With nothing selected the view is already hidden and nothing is registered; the view
            // model is still torn down and HideView raised, so the view does not stay up unanswered.
            if (viewModel.SelectedInstrument == null)
            {
                ClearConnectionDisplay();
                return;
            }

            // Only the first related resource is used, so at least one must exist.
            string instrumentAddress = viewModel.SelectedInstrument.Model.RelatedResources[0].ResourceDescriptor;

            // The log name is the display name, a space, then the address.
            BenchVueLogger.ApplicationLogName = string.Format(@"{0} {1}", BaseConstants.ApplicationDisplayName, instrumentAddress);
            BaseAppManager.InstrumentAddress = instrumentAddress;
            BaseServiceLocator.BaseAppService.RegisterInstrument(instrumentAddress);
            CommandLineArgumentsHelper clAH = new CommandLineArgumentsHelper();
            clAH.InstrumentAddress = instrumentAddress;
            BaseServiceLocator.BaseInstrumentManager.InstrumentResource = BaseServiceLocator.BaseInstrumentManager.GetInstrumentResource(clAH.InstrumentAddress, BenchVueServiceProxyClassFactory.CreateInstance<IInstrumentServiceProxy>());
            // Completion is signalled only after the instrument resource has been assigned.
            BaseAppManager.OnInstrumentConnectionViewCompleted();

            ClearConnectionDisplay();
        }

        protected virtual void ClearConnectionDisplay()
        {
            // Destroy runs before HideView is raised, so listeners see an already torn-down view
            // model.
            base.Destroy();

            if (HideView != null)
            {
                HideView(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Event handler for hiding the instrument connection view.
        /// </summary>
        public event EventHandler HideView;
    }
}
