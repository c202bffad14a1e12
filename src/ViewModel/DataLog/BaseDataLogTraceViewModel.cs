/*
 * Exposes one data-log trace to the UI. Its Key is read from the wrapped BaseDatalogTrace model,
 * while the label, description, last measurement and chart object are kept in fields, and each
 * setter raises a change notification. The constructor subscribes to the manager's run-control
 * event so that MeasurementEnabled is announced again on each run or stop, and Cleanup must be
 * called to detach that handler. Equality and hashing follow Key.
 */
using System;
using System.Linq.Expressions;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.ApplicationBase.Model.DataLog;
using Keysight.BenchVue.Common.ApplicationBase.Resources.Strings;
using Keysight.BenchVue.Common.ChartControl;
using Keysight.BenchVue.Common.ChartControl.ViewModel.Composite;
using Keysight.BenchVue.Common.TypeSystem;

namespace Keysight.BenchVue.Common.ApplicationBase.ViewModel.DataLog
{
    public class BaseDataLogTraceViewModel : ChannelScaleOffsetViewModel
    {
        #region -- Member Variables

        /// <summary>
        /// The wrapped trace record. Key, ToString, Equals and GetHashCode all read through it, so
        /// it must be set before any of them is used, or a NullReferenceException follows.
        /// </summary>
        protected BaseDatalogTrace model;
        protected bool _MeasurementEnabled;
        protected String _ChartObjectLabel;
        protected String _ChartObjectDescription;
        protected String _LastMeasurement;
        protected ChartObject _chartObject;

        #endregion

        #region -- Constructor(s) --

        public BaseDataLogTraceViewModel(BaseDataLogManager baseDataLogManager)
        {
            // Starts from the enum's default value and hides the numeric adjustment inherited from
            // the base view model.
            InteractionMode = default(ChannelScaleOffsetInteractionMode);
            _IsNumericAdjustmentVisible = false;

            BaseDataLogManager = baseDataLogManager;

            // The manager keeps this handler, and through it this view model, reachable until
            // Cleanup removes it.
            BaseDataLogManager.RunControlEvent += DataLogManager_RunControlEvent;
        }

        #endregion

        #region -- Public Methods --

        public virtual void Cleanup()
        {
            BaseDataLogManager.RunControlEvent -= DataLogManager_RunControlEvent;
        }

        public void OnLanguageChanged()
        {
            // Let the base type do it's job
            base.OnLanguageChanged();

            // Refresh all properties
            OnPropertyChanged(String.Empty);
        }

        #endregion

        #region -- Protected Methods --

        // Measurement enabled will change with the running or stop when the Datalog manager has a runControlEvent

        protected virtual void DataLogManager_RunControlEvent(object sender, RunControlArgs e)
        {
            // Only announces the change and leaves the stored flag as it is, so bindings read the
            // getter again.
            RaiseChanged(() => MeasurementEnabled);
        }
        #endregion

        #region -- Public Properties --

        public BaseDatalogTrace Model
        {
            get { return model; }
            set { model = value; }
        }

        public BaseDataLogManager BaseDataLogManager { get; private set; }

        public bool MeasurementEnabled
        {
            get { return _MeasurementEnabled; }
            set
            {
                // The notification is raised even when the value is unchanged, as in the other
                // setters.
                _MeasurementEnabled = value;
                RaiseChanged(() => MeasurementEnabled);
            }
        }

        public String Key
        {
            get { return model.Key; }
            set
            {
                model.Key = value;
                RaiseChanged(() => Key);
            }
        }

        public String ChartObjectLabel
        {
            get { return _ChartObjectLabel; }
            set
            {
                _ChartObjectLabel = value;
                RaiseChanged(() => ChartObjectLabel);
            }
        }

        public String ChartObjectDescription
        {
            get { return _ChartObjectDescription; }
            set
            {
                _ChartObjectDescription = value;
                RaiseChanged(() => ChartObjectDescription);
            }
        }

        public String LastMeasurement
        {
            get { return _LastMeasurement; }
            set
            {
                _LastMeasurement = value;
                RaiseChanged(() => LastMeasurement);
            }
        }

        public String LastMeasurementToolTip
        {
            // Read from the string resources on each get, so the language refresh above is enough
            // to update it.
            get { return BaseStrings.DataLog_LastMeasurementToolTip; }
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

        public override String ToString()
        {
            return Key;
        }

        public override bool Equals(object obj)
        {
            var otherObject = obj as BaseDataLogTraceViewModel;
            if (otherObject != null)
            {
                // A null or empty Key never matches, so such an instance is not even equal to
                // itself. Otherwise, two view models with the same Key are equal whatever their
                // other properties hold.
                if ((otherObject.Key == Key) && !String.IsNullOrEmpty(Key))
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // A null Key hashes to 0 instead of throwing.
            if (Key == null)
            {
                return 0;
            }

            return Key.GetHashCode();
        }
        #endregion
    }
}
