/*
 * Model types for data-log traces and the event data that goes with them. A BaseDatalogTrace is
 * identified only by its Key: equality and hashing ignore the check state and units, so
 * collections match traces by key. Toggling IsChecked raises IsCheckedChanged with the new value,
 * while Key and Units report changes through the base RaiseChanged mechanism.
 */
namespace Keysight.BenchVue.Common.ApplicationBase.Model.DataLog
{
    using System;

    using Keysight.BenchVue.Common.TypeSystem;
    using Keysight.BenchVue.DataManagerShared;

    public class BaseDatalogTrace : ModelBase
    {
        protected bool isChecked;
        protected string key;
        protected Units units;

        public event EventHandler<IsCheckedChangedEventArgs> IsCheckedChanged;

        public bool IsChecked
        {
            get
            {
                return this.isChecked;
            }

            set
            {
                // The event fires only on a real change; assigning the current value again raises
                // nothing.
                if (this.isChecked != value)
                {
                    this.isChecked = value;
                    if (this.IsCheckedChanged != null)
                    {
                        this.IsCheckedChanged(this, new IsCheckedChangedEventArgs(value));
                    }
                }
            }
        }

        public string Key
        {
            get
            {
                return this.key;
            }

            set
            {
                // Unlike IsChecked, Key and Units raise a change notification on every assignment,
                // even when the new value equals the old one.
                this.key = value;
                this.RaiseChanged(() => this.Key);
            }
        }

        public Units Units
        {
            get
            {
                return this.units;
            }

            set
            {
                this.units = value;
                this.RaiseChanged(() => this.Units);
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is BaseDatalogTrace)
            {
                // Two traces are equal only when their keys match and are non-empty, so a trace
                // with a null or empty key is never equal to anything, not even to itself.
                if (((BaseDatalogTrace)obj).Key == this.Key && !string.IsNullOrEmpty(this.Key))
                {
                    return true;
                }

                return false;
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            // This agrees with Equals: traces that compare equal share a non-empty key and
            // therefore the same hash. A null key hashes to 0, and an empty key uses the string
            // hash of "".
            if (this.Key == null)
            {
                return 0;
            }
            else
            {
                return this.Key.GetHashCode();
            }
        }
    }

    public class TestEmailResultArgs : EventArgs
    {
        public bool Success;
        public string ErrorMessage;

        /// <summary>
        /// The error message is optional and stays null when only a success flag is reported.
        /// </summary>
        public TestEmailResultArgs(bool suc, string err = null)
        {
            this.Success = suc;
            this.ErrorMessage = err;
        }
    }

    public class IsCheckedChangedEventArgs : EventArgs
    {
        public bool IsChecked { get; set; }

        public IsCheckedChangedEventArgs(bool isChecked)
        {
            this.IsChecked = isChecked;
        }
    }

    public class BaseDataLogTraceMeasurementData
    {
        public string Key { get; set; }

        public double CurrentValue { get; set; }

        public BaseDataLogTraceMeasurementData()
        {
            this.Key = "";
            // CurrentValue starts as NaN rather than 0, so an unset reading is not confused with a
            // real zero. NaN compares unequal to everything, including itself, so test it with
            // double.IsNaN.
            this.CurrentValue = double.NaN;
        }
    }
}
