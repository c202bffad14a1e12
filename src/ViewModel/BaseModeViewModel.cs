/*
 * Holds the state shared by every application mode: the header text and tool tips shown for the
 * mode, whether the mode is visible and usable, and the blackout overlay that can cover it.
 * Subclasses fill in the header and the mode name, as the screenshot mode does. Each setter stores
 * the value and then calls RaiseChanged with the property.
 */
using Keysight.BenchVue.Common.TypeSystem;

namespace Keysight.BenchVue.Common.ApplicationBase.ViewModel
{
    public class BaseModeViewModel : ViewModelBase
    {
        #region Blackout
        protected BaseBlackoutViewModel _BlackoutViewModel;
        public BaseBlackoutViewModel BlackoutViewModel
        {
            get { return _BlackoutViewModel; }
            set { _BlackoutViewModel = value; RaiseChanged(() => BlackoutViewModel); }
        }
        #endregion Blackout
        #region Application header
        protected string _ApplicationMode;
        public string ApplicationMode
        {
            get { return _ApplicationMode; }
            set { _ApplicationMode = value; RaiseChanged(() => ApplicationMode); }
        }

        protected string _HeaderText;
        public string HeaderText
        {
            get { return _HeaderText; }
            set { _HeaderText = value; RaiseChanged(() => HeaderText); }
        }

        protected string _HeaderToolTip;
        public string HeaderToolTip
        {
            get { return _HeaderToolTip; }
            set { _HeaderToolTip = value; RaiseChanged(() => HeaderToolTip); }
        }

        protected string _HeaderSettingsToolTip;
        public string HeaderSettingsToolTip
        {
            get { return _HeaderSettingsToolTip; }
            set { _HeaderSettingsToolTip = value; RaiseChanged(() => HeaderSettingsToolTip); }
        }
        #endregion Application header   
        #region Mode Visible/Enable

        protected bool _IsModeVisible;
        public bool IsModeVisible
        {
            get { return _IsModeVisible; }
            set { _IsModeVisible = value; RaiseChanged(() => IsModeVisible); }
        }

        protected bool _IsModeEnabled;
        public bool IsModeEnabled
        {
            get { return _IsModeEnabled; }
            set { _IsModeEnabled = value; RaiseChanged(() => IsModeEnabled); }
        }
        #endregion Mode Visible/Enable
        public BaseModeViewModel()
        {
            // Each mode gets its own overlay instance, so showing the blackout on one mode leaves
            // the others uncovered; it is never null after construction unless reassigned.
            BlackoutViewModel = new BaseBlackoutViewModel();
            // Modes start shown and enabled, so a subclass must clear these to hide or lock
            // itself.
            IsModeVisible = true;
            IsModeEnabled = true;
        }
    }
}
