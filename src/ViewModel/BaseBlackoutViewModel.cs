/*
 * Carries the content of the overlay a mode shows over itself: whether it is visible, its title
 * and subtitle, an icon choice, a list of action items and a progress value. The owning mode holds
 * one instance and the view reads these properties. Nothing here validates or links them, so
 * callers set each one.
 */
using Keysight.BenchVue.Common.UI.Controls;
using Keysight.BenchVue.Common.TypeSystem;
using System.Collections.ObjectModel;

namespace Keysight.BenchVue.Common.ApplicationBase.ViewModel
{
    public class BaseBlackoutViewModel : ViewModelBase
    {
        #region Properties
        protected bool _IsBlackoutVisible;
        public bool IsBlackoutVisible
        {
            get { return _IsBlackoutVisible; }
            set { _IsBlackoutVisible = value; RaiseChanged(() => IsBlackoutVisible); }
        }

        protected string _BlackoutTitle;
        public string BlackoutTitle
        {
            get { return _BlackoutTitle; }
            set { _BlackoutTitle = value; RaiseChanged(() => BlackoutTitle); }
        }

        protected string _BlackoutSubTitle;
        public string BlackoutSubTitle
        {
            get { return _BlackoutSubTitle; }
            set { _BlackoutSubTitle = value; RaiseChanged(() => BlackoutSubTitle); }
        }
        
        protected AppBlackoutIconOptions _BlackoutIconOptions;
        public AppBlackoutIconOptions BlackoutIconOptions
        {
            get { return _BlackoutIconOptions; }
            set { _BlackoutIconOptions = value; RaiseChanged(() => BlackoutIconOptions); }
        }

        /// <summary>
        /// Assigning a new collection raises a change; adding or removing items instead relies on
        /// the collection's own notifications. The items are typed as object, so any kind of action
        /// item fits.
        /// </summary>
        protected ObservableCollection<object> _BlackoutActionOptions;
        public ObservableCollection<object> BlackoutActionOptions
        {
            get { return _BlackoutActionOptions; }
            set { _BlackoutActionOptions = value; RaiseChanged(() => BlackoutActionOptions); }
        }

        protected int _BlackoutProgressValue;
        public int BlackoutProgressValue
        {
            get { return _BlackoutProgressValue; }
            set { _BlackoutProgressValue = value; RaiseChanged(() => BlackoutProgressValue); }
        }
        #endregion Properties
    }
}
