/*
 * Holds the binding error messages that the errors window shows. The trace listener edits this
 * collection in place, so the view learns of new and changed entries from ObservableCollection's
 * own notifications, while the property setter raises a change only when the whole collection is
 * replaced.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Keysight.BenchVue.Common.TypeSystem;

namespace Keysight.BenchVue.Common.ApplicationBase.Utilities.BindingErrors
{
    public class BindingErrorsViewModel : ViewModelBase
    {
        protected ObservableCollection<string> _Errors;

        public ObservableCollection<string> Errors
        {
            get
            {
                return _Errors;
            }
            set
            {
                _Errors = value;

                RaiseChanged(() => Errors);
            }
        }

        public BindingErrorsViewModel()
        {
            Errors = new ObservableCollection<string>();
        }
    }
}
