/*
 * Holds a limit trace for the chart: a Key kept in a field and a ChartObject, each setter raising
 * a change notification, with equality and hashing based on Key.
 */
using System;
using System.Linq.Expressions;
using Keysight.BenchVue.Common.ChartControl;
using Keysight.BenchVue.Common.TypeSystem;
namespace Keysight.BenchVue.Common.ApplicationBase.ViewModel.DataLog
{
    public class BaseLimitDataLogTraceViewModel : ViewModelBase
    {
        #region -- Member Variables --
        protected string _Key;
        protected ChartObject _chartObject;
        #endregion

        #region -- Public Properties --
        public String Key
        {
            get { return _Key; }
            set
            {
                // Kept in this object rather than in a model, and announced even if the value did
                // not change.
                _Key = value;
                RaiseChanged(() => Key);
            }
        }
        public ChartObject ChartObject
        {
            get { return _chartObject; }
            set
            {
                _chartObject = value;
                RaiseChanged(() => ChartObject);
            }
        }
        #endregion

        #region -- Public Methods --
        public override String ToString()
        {
            return Key;
        }
        #endregion

        #region -- ObjectBase --
        public override bool Equals(object obj)
        {
            var other = obj as BaseLimitDataLogTraceViewModel;
            if(other == null)
            {
                return false;
            }
            // Both keys must compare equal and this Key must be non-empty, so instances with null
            // or empty keys never equal anything, themselves included.
            if((!String.IsNullOrEmpty(Key)) && (String.Compare(other.Key, Key) == 0))
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // A null Key hashes to 0 instead of throwing.
            if(Key == null)
            {
                return 0;
            }
            return Key.GetHashCode();
        }
        #endregion
    }
}
